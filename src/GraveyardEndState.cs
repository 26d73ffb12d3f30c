/// <summary>
/// End of a graveyard defense level: the zombies stop and the grave summary is shown, once.
/// </summary>
public class GraveyardEndState : GameState
{
	private bool _ended;

	public override void Start()
	{
		if (_ended)
		{
			return;
		}
		_ended = true;
		ZombieManager.GetInstance().SetPaused(true);
		HideWindows();
		UIManager.GetInstance().ShowLevelSummary();
	}

	/// <summary>
	/// Hides the level's own windows before the summary shows.
	/// </summary>
	protected virtual void HideWindows()
	{
	}
}

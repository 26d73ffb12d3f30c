/// <summary>
/// End of the rail defense: the zombies stop and the grave summary is shown, once.
/// </summary>
public class RailEndState : GameState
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
		UIManager.GetInstance().ShowLevelSummary();
	}
}

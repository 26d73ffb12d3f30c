/// <summary>
/// End of the stone defense: the zombies stop and the grave summary is shown, once.
/// </summary>
public class StoneEndState : GameState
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
		UIManager.GetInstance().GetWindow(UI_Type.SLINGSHOT).Hide();
		UIManager.GetInstance().ShowLevelSummary();
	}
}

/// <summary>
/// End of a funeral-home level: the customers stop, a surviving VIP is thanked, and the HUD hands
/// over to the summary with the score against the goal. The summary's buttons end the level.
/// </summary>
public class EndState : GameState
{
	private bool _ended;
	private FunerariaSummary _summary;
	
	public override void Start()
	{
		if(_ended)
		{
			return;
		}
		_ended = true;
		
		ZombieManager.GetInstance().SetPaused(true);
		SideQuestManager.GetInstance().CheckLevelEnd();
		
		MainHud hud = (MainHud)UIManager.GetInstance().GetWindow(UI_Type.HUD);
		hud._gameEnded = true;
		_summary = (FunerariaSummary)UIManager.GetInstance().GetWindow(UI_Type.FUNERARIA_SUMMARY);
		UIManager.GetInstance().ShowLevelSummary();
		UIManager.GetInstance().ShowBlackFade();
	}
	
	public override void Update(float dt)
	{
		_summary.Update();
	}
}

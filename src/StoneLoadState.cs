/// <summary>
/// Loading stage of the stone defense: one step a frame under the loading screen (level data and
/// tutorials, then the windows, then the graves, the zombies and the slingshot), then the
/// finished event.
/// </summary>
public class StoneLoadState : GameState
{
	public Loading _loadScreen;
	private int _step;

	public override void Start()
	{
		_step = 0;
	}

	public override void Update(float dt)
	{
		_step++;
		if (_loadScreen != null)
		{
			_loadScreen.SetFrame(_step * 3);
		}

		switch (_step)
		{
		case 1:
			LevelManager.GetInstance().LoadCurrentLevelData();
			TutorialManager.GetInstance().PrepareTutorial();
			break;
		case 2:
			UIManager.GetInstance().AddWindow(new StoneHud());
			UIManager.GetInstance().AddWindow(new GraveSummary());
			UIManager.GetInstance().AddWindow(new PauseWindow());
			UIManager.GetInstance().AddWindow(new OptionsWindow());
			UIManager.GetInstance().AddWindow(new ConfirmationWindow());
			break;
		case 3:
			StationManager.GetInstance().LoadStations();
			ZombieManager.GetInstance().LoadZombies();
			ZombieManager.GetInstance().CreatePowerUps();
			StoneDefenseManager.GetInstance().Load();
			break;
		default:
			FinishState();
			break;
		}
	}
}

/// <summary>
/// Loading stage of the rail defense: one step a frame under the loading screen (level data and
/// tutorials, then the windows, then the zombies and the cart), then the finished event.
/// </summary>
public class RailLoadState : GameState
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
			UIManager.GetInstance().AddWindow(new WhackHud());
			UIManager.GetInstance().AddWindow(new GraveSummary());
			UIManager.GetInstance().AddWindow(new PauseWindow());
			UIManager.GetInstance().AddWindow(new OptionsWindow());
			UIManager.GetInstance().AddWindow(new ConfirmationWindow());
			break;
		case 3:
			ZombieManager.GetInstance().LoadZombies();
			RailDefenseManager.GetInstance().Load();
			break;
		default:
			FinishState();
			break;
		}
	}
}

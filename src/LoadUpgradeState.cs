/// <summary>
/// Loading before the upgrade stage of a funeral-home level: one step a frame under the loading
/// screen (level data, the stations and the main character, the upgrade windows, the assistants), then
/// the finished event.
/// </summary>
public class LoadUpgradeState : GameState
{
	public Loading _loadscreen;
	private int _step;
	
	public override void Start()
	{
		_step = 0;
	}
	
	public override void Update(float dt)
	{
		_step++;
		if(_loadscreen != null)
		{
			_loadscreen.SetFrame(_step * 2);
		}
		
		switch(_step)
		{
		case 1:
			LevelManager.GetInstance().LoadCurrentLevelData();
			UpgradeManager.GetInstance().Load();
			break;
		case 2:
			StationManager.GetInstance().LoadStations();
			Singleton.GetInstance()._mainCharacter = new MainCharacter();
			break;
		case 3:
			UIManager.GetInstance().AddWindow(new UpgradeHud());
			UIManager.GetInstance().AddWindow(new UpgradeConfirmWindow());
			UIManager.GetInstance().AddWindow(new UpgradeHoverWindow());
			break;
		case 4:
			AssistantManager.GetInstance().CreateUpgradeAssets();
			TutorialManager.GetInstance().PrepareTutorial();
			break;
		default:
			// The upgrade stage is played without the loading screen; LoadState shows it again.
			if(_loadscreen != null)
			{
				_loadscreen.SetVisible(false);
			}
			FinishState();
			break;
		}
	}
}

/// <summary>
/// Loading of a funeral-home level: one step a frame under the loading screen (level data, stations
/// and main character when no upgrade stage loaded them, the assistants, the customers, the windows,
/// the microgames, the grave helper (given the mouse) and power-ups, the side quest and tutorials),
/// then the finished event.
/// </summary>
public class LoadState : GameState
{
	public Loading _loadScreen;
	private int _step;
	
	public override void Start()
	{
		_step = 0;
		if(_loadScreen != null)
		{
			_loadScreen.SetVisible(true);
		}
	}
	
	public override void Update(float dt)
	{
		_step++;
		if(_loadScreen != null)
		{
			_loadScreen.SetFrame(_step);
		}
		
		switch(_step)
		{
		case 1:
			// Without the upgrade stage (the first level) nothing is loaded yet; after it, its art goes.
			if(!LevelManager.GetInstance()._allowUpgradeScene)
			{
				LevelManager.GetInstance().LoadCurrentLevelData();
				StationManager.GetInstance().LoadStations();
				Singleton.GetInstance()._mainCharacter = new MainCharacter();
			}
			else
			{
				AssistantManager.GetInstance().DestroyUpgradeAssets();
				StationManager.GetInstance().DestroyUpgradeIndicators();
			}
			break;
		case 2:
			AssistantManager.GetInstance().LoadAssistants();
			break;
		case 3:
			// Started afresh for each level, then the whole queue, the path that finds the first
			// customer not met before.
			ZombieManager.GetInstance().Initialize();
			ZombieManager.GetInstance().LoadSeveralZombies(LevelManager.GetInstance()._selectedQueueData._zombieQueue.Count);
			ZombieManager.GetInstance().SetupParticles();
			ZombieManager.GetInstance().CreatePowerUps();
			ZombieManager.GetInstance().CreatePowerupTimer();
			break;
		case 4:
			UIManager.GetInstance().AddWindow(new MainHud());
			UIManager.GetInstance().AddWindow(new FunerariaSummary());
			UIManager.GetInstance().AddWindow(new NewZombieWindow());
			UIManager.GetInstance().AddWindow(new PauseWindow());
			UIManager.GetInstance().AddWindow(new OptionsWindow());
			UIManager.GetInstance().AddWindow(new ConfirmationWindow());
			break;
		case 5:
			MicrogameManager.GetInstance().LoadMicrogames();
			MicrogameManager.GetInstance().LoadWhackHelper(LevelManager.GetInstance()._townID);
			InputManager.GetInstance().PushLayer(eInputLayers.GRAVEYARDGAME, MicrogameManager.GetInstance().GetWhackHelper(), LayerControl.PROCESS_THIS_LAYER_IF_HIT);
			break;
		case 6:
			PowerUpManager.GetInstance().LoadPowerUps();
			break;
		case 7:
			// The notices first: Initialize drops any made before, and the side quest adds its own.
			NotificationManager.GetInstance().Initialize();
			NotificationManager.GetInstance().CreateNotifications();
			SideQuestManager.GetInstance().Initialize();
			SideQuestManager.GetInstance().Prepare();
			break;
		case 8:
			TutorialManager.GetInstance().PrepareTutorial();
			// A level whose unseen tutorials hold the queue one watches the drops for it.
			ZombieManager.GetInstance()._tutorialZombieStations = TutorialManager.GetInstance()._availableTutorials.ContainsKey(4);
			break;
		case 9:
			AppManager.GetInstance().PlayBGM("funeraria", true);
			break;
		default:
			FinishState();
			break;
		}
	}
}

/// <summary>
/// Loading stage of a graveyard level played in game states: one step a frame under the loading
/// screen (level data and tutorials, then the windows, then the level's own pieces), then the
/// finished event.
/// </summary>
public abstract class GraveyardLoadState : GameState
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
			UIManager.GetInstance().AddWindow(CreateHud());
			UIManager.GetInstance().AddWindow(new GraveSummary());
			UIManager.GetInstance().AddWindow(new PauseWindow());
			UIManager.GetInstance().AddWindow(new OptionsWindow());
			UIManager.GetInstance().AddWindow(new ConfirmationWindow());
			break;
		case 3:
			LoadLevel();
			break;
		default:
			FinishState();
			break;
		}
	}

	protected virtual Window CreateHud()
	{
		return new WhackHud();
	}

	/// <summary>
	/// The last step: the level's own pieces.
	/// </summary>
	protected abstract void LoadLevel();
}

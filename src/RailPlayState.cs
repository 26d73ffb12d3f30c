/// <summary>
/// Play of the rail defense: the HUD clock runs, the zombies walk to the cart, clicks stop them,
/// and the level ends when every zombie is stopped or gone.
/// </summary>
public class RailPlayState : GameState
{
	private WhackHud _hud;

	public override void Start()
	{
		_hud = (WhackHud)UIManager.GetInstance().GetWindow(UI_Type.HUD);
	}

	public override void Update(float dt)
	{
		if (Singleton.GetInstance().CheckPause())
		{
			return;
		}
		_hud.Update();
		RailDefenseManager.GetInstance().Update(dt);
		ZombieManager.GetInstance().UpdateRailDefense();
		ZombieManager.GetInstance().CheckAllZombieLeft();
	}

	public override bool MouseDown(float x, float y)
	{
		return RailDefenseManager.GetInstance().MouseDown(x, y);
	}
}

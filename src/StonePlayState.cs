/// <summary>
/// Play of the stone defense: the HUD clock runs, the zombies come down, clicks open crates or
/// fire the slingshot, and the level ends when every zombie is down or gone.
/// </summary>
public class StonePlayState : GameState
{
	private StoneHud _hud;

	public override void Start()
	{
		_hud = (StoneHud)UIManager.GetInstance().GetWindow(UI_Type.HUD);
	}

	public override void Update(float dt)
	{
		if (Singleton.GetInstance().CheckPause())
		{
			return;
		}
		_hud.Update();
		StoneDefenseManager.GetInstance().Update(dt);
		ZombieManager.GetInstance().UpdateStoneDefense();
		ZombieManager.GetInstance().CheckAllZombieLeft();
	}

	public override bool MouseDown(float x, float y)
	{
		return StoneDefenseManager.GetInstance().OpenCrate(x, y) || StoneDefenseManager.GetInstance().Fire(x, y);
	}
}

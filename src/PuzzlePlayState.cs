/// <summary>
/// Play of the puzzle level: the HUD clock runs and clicks turn the pieces over.
/// </summary>
public class PuzzlePlayState : GameState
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
		PuzzleManager.GetInstance().Update(dt);
	}

	public override bool MouseDown(float x, float y)
	{
		return PuzzleManager.GetInstance().MouseDown(x, y);
	}
}

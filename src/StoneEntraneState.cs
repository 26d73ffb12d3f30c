/// <summary>
/// Entrance of the stone defense: the HUD and the slingshot counter slide in, and the stage ends
/// once the HUD's show tween is done.
/// </summary>
public class StoneEntraneState : GameState
{
	private Window _hud;
	private bool _finished;

	public override void Start()
	{
		_hud = UIManager.GetInstance().GetWindow(UI_Type.HUD);
		_hud.Show();
		UIManager.GetInstance().GetWindow(UI_Type.SLINGSHOT).Show();
		_finished = false;
	}

	public override void Update(float dt)
	{
		if (!_finished && _hud._gameObject.GetComponent<GMTween>().IsShown())
		{
			_finished = true;
			FinishState();
		}
	}
}

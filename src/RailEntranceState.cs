/// <summary>
/// Entrance of the rail defense: the HUD slides in, and the stage ends once its show tween is done.
/// </summary>
public class RailEntranceState : GameState
{
	private Window _hud;
	private bool _finished;

	public override void Start()
	{
		_hud = UIManager.GetInstance().GetWindow(UI_Type.HUD);
		_hud.Show();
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

/// <summary>
/// One state of the achievements screen: started when the screen switches to it, updated every
/// frame while current, given the input, and destroyed with the screen.
/// </summary>
public abstract class AchievementsUpdateState : InputHandler
{
	public abstract void Start();
	public abstract void Update();
	public abstract void Destroy();
	public abstract bool MouseDown(float x, float y);
	public abstract bool MouseUp(float x, float y);
	public abstract void MouseMove(float x, float y);
}

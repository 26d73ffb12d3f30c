/// <summary>
/// One postcard shown large over the black fade; any click removes the focus.
/// </summary>
public class AchievementsFocusedState : AchievementsUpdateState
{
	public override void Start()
	{
	}

	public override void Update()
	{
	}

	public override void Destroy()
	{
	}

	public override bool MouseDown(float x, float y)
	{
		return true;
	}

	public override bool MouseUp(float x, float y)
	{
		PostcardsManager.GetInstance().RemoveFocus();
		return true;
	}

	public override void MouseMove(float x, float y)
	{
	}
}

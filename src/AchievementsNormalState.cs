/// <summary>
/// The postcard wall: every postcard is shown and an unlocked one can be clicked to focus it.
/// </summary>
public class AchievementsNormalState : AchievementsUpdateState
{
	public override void Start()
	{
		PostcardsManager.GetInstance().ShowPostcards();
	}

	public override void Update()
	{
	}

	public override void Destroy()
	{
	}

	public override bool MouseDown(float x, float y)
	{
		return PostcardsManager.GetInstance().MouseDown(x, y);
	}

	public override bool MouseUp(float x, float y)
	{
		return PostcardsManager.GetInstance().MouseUp(x, y);
	}

	public override void MouseMove(float x, float y)
	{
		PostcardsManager.GetInstance().MouseMove(x, y);
	}
}

/// <summary>
/// Builds the postcards behind the load screen over a few frames, then calls _endLoadEvent.
/// </summary>
public class AchievementsLoadState : AchievementsUpdateState
{
	public delegate void EndLoadEvent();

	public EndLoadEvent _endLoadEvent;
	public Loading _loadScreen;

	private int _step;

	public override void Start()
	{
		_step = 0;
	}

	/// <summary>
	/// Step 1 loads the postcards; the frame after, loading ends.
	/// </summary>
	public override void Update()
	{
		_step++;
		if (_loadScreen != null)
		{
			_loadScreen.SetFrame(_step * 5);
		}

		if (_step == 1)
		{
			PostcardsManager.GetInstance().Load();
		}
		else if (_step == 2 && _endLoadEvent != null)
		{
			_endLoadEvent();
		}
	}

	public override void Destroy()
	{
		_endLoadEvent = null;
		_loadScreen = null;
	}

	public override bool MouseDown(float x, float y)
	{
		return false;
	}

	public override bool MouseUp(float x, float y)
	{
		return false;
	}

	public override void MouseMove(float x, float y)
	{
	}
}

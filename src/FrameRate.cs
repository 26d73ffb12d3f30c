/// <summary>
/// Measures frames per second: counts the frames of each second and keeps the last full count.
/// </summary>
public class FrameRate
{
	private int _frames;
	private float _elapsed;
	private int _frameRate;

	public void Update(float dt)
	{
		_frames++;
		_elapsed += dt;
		if (_elapsed >= 1.0f)
		{
			_frameRate = (int)(_frames / _elapsed);
			_frames = 0;
			_elapsed = 0.0f;
		}
	}

	public int GetFrameRate()
	{
		return _frameRate;
	}
}

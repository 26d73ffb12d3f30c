/// <summary>
/// A step of a state machine: played, updated each frame, paused and resumed, stopped, and asked
/// whether it has finished. StateAdapter gives every step an empty default.
/// </summary>
public interface State
{
	string GetName();
	void Play();
	void Update();
	void Pause();
	void Resume();
	void Stop();
	bool IsFinished();
}

/// <summary>
/// State of a brushing arrow; DONE stays until the arrow is started again.
/// </summary>
public enum ToothbrushDirectionState
{
	IDLE,
	DOWN,
	DONE
}

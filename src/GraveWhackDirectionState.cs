/// <summary>
/// State of a grave helper arrow; DONE stays until Setup.
/// </summary>
public enum GraveWhackDirectionState
{
	IDLE,
	DOWN,
	DONE
}

/// <summary>
/// State of a zombie's parachute in the stone defense: coming down or shot down.
/// </summary>
public enum ParachuteState
{
	FLYING,
	DESTROYED
}

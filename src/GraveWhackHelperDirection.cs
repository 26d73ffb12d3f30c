/// <summary>
/// Directions of a grave helper drag prompt.
/// </summary>
public enum GraveWhackHelperDirection
{
	RIGHT,
	UP,
	DOWN,
	LEFT
}

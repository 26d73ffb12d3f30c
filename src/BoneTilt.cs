/// <summary>
/// Tilt of a bone part; CENTER counts as fixed.
/// </summary>
public enum BoneTilt
{
	CENTER,
	LEFT,
	RIGHT
}

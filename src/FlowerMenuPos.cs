/// <summary>
/// Slots on the flower menu.
/// </summary>
public enum FlowerMenuPos
{
	FIRST,
	SECOND,
	THIRD,
	FOURTH
}

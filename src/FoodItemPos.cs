/// <summary>
/// Spots on the feeding plate.
/// </summary>
public enum FoodItemPos
{
	TOP_LEFT,
	TOP_RIGHT,
	BOTTOM_LEFT,
	BOTTOM_RIGHT
}

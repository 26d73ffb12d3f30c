/// <summary>
/// Dish slots on the feeding menu.
/// </summary>
public enum FoodMenuItemPos
{
	FIRST,
	SECOND,
	THIRD,
	FOURTH
}

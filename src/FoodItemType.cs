/// <summary>
/// Dishes of the feeding microgame; NONE leaves a slot empty.
/// </summary>
public enum FoodItemType
{
	NONE,
	BBQ,
	BRAINS,
	CAKE,
	CHICKEN,
	COOKIES,
	CUPCAKE,
	EYEBALL,
	FISH,
	PASTA,
	SALAD,
	WORMS
}

/// <summary>
/// Dirt items of the cleansing microgame.
/// </summary>
public enum CleansingItemType
{
	BUG,
	RAZOR,
	COBWEB,
	NEEDLE,
	SCREW,
	SHARDS,
	BLOOD,
	GOO
}

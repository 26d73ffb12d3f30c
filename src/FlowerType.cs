/// <summary>
/// Flowers of the flower arrangement; NONE (the default) marks an empty menu slot.
/// </summary>
public enum FlowerType
{
	NONE,
	ROSE,
	DAISY,
	CALLALILY,
	DAFFODIL,
	SWEETPEA
}

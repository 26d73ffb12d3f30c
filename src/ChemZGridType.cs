/// <summary>
/// Pipe grid layouts: the 2x2 corners or the full 3x3.
/// </summary>
public enum ChemZGridType
{
	GRID_2x2,
	LARGE
}

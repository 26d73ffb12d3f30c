/// <summary>
/// Cells of the chemical Z grid, row by row.
/// </summary>
public enum ChemZGridPos
{
	TOP_LEFT,
	TOP_CENTER,
	TOP_RIGHT,
	MID_LEFT,
	MID_CENTER,
	MID_RIGHT,
	BOT_LEFT,
	BOT_CENTER,
	BOT_RIGHT
}

/// <summary>
/// Rows for the entry and exit pipes.
/// </summary>
public enum ChemZPipePos
{
	TOP,
	MID,
	BOT
}

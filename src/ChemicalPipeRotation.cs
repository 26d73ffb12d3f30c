/// <summary>
/// Quarter turns of a pipe, counterclockwise; the index is the number of turns.
/// </summary>
public enum ChemicalPipeRotation
{
	ROT_0,
	ROT_90,
	ROT_180,
	ROT_270
}

/// <summary>
/// Sides of a pipe, counterclockwise from the top; rotations add to the index.
/// </summary>
public enum ChemicalPipeChannel
{
	TOP,
	LEFT,
	BOTTOM,
	RIGHT
}

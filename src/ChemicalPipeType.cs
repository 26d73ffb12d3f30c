/// <summary>
/// Pipe shapes.
/// </summary>
public enum ChemicalPipeType
{
	CROSS,
	ELBOW,
	STRAIGHT
}

/// <summary>
/// Shape and solved rotation of the pipe in one grid cell.
/// </summary>
public class ChemicalPipeInfo
{
	public ChemicalPipeType pipeType;
	public ChemicalPipeRotation pipeRotation;
}

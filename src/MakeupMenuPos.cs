/// <summary>
/// Choice slots on the makeup menu.
/// </summary>
public enum MakeupMenuPos
{
	FIRST,
	SECOND,
	THIRD
}

/// <summary>
/// Pages of the bone fixing microgame, each holding a group of parts.
/// </summary>
public enum FixBonesPageType
{
	SKULL,
	ARMS,
	LEGS
}

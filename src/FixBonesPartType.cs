/// <summary>
/// Bone parts of the bone fixing microgame.
/// </summary>
public enum FixBonesPartType
{
	SKULL,
	L_ARM,
	R_ARM,
	L_LEG,
	R_LEG
}

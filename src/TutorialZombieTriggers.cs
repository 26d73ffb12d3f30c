/// <summary>
/// Steps of a tutorial zombie's route that move the running tutorial on to another node.
/// </summary>
public enum TutorialZombieTriggers
{
	TO_CHEMICALZ,
	FINISHED_CHEMICALZ,
	TO_BONEFIX,
	FINISHED_BONEFIX,
	TO_CASKET,
	FINISHED_CASKET,
	MOVED_TO_TRASH,
	ZOMBIE_WHACKED
}

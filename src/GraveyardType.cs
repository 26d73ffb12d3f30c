/// <summary>
/// Mini-game played by a level that is not an interior level; LevelManager picks its scene from it.
/// </summary>
public enum GraveyardType
{
	WHACK_ZOMBIE,
	WHACK_ZOMBIE_PATTERN,
	STONE_DEFENSE,
	TRAIN_DEFENSE,
	PUZZLE
}

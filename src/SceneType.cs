/// <summary>
/// Scenes that LevelManager can load by type.
/// </summary>
public enum SceneType
{
	MAINMENU,
	MAP,
	FUNERARIA,
	MATCH3,
	WHACK_ZOMBIE,
	WHACK_ZOMBIE_PATTERN,
	STONE_DEFENSE,
	PUZZLE,
	RAIL_DEFENSE,
	CUTSCENE,
	HELP,
	ACHIEVEMENT,
	LOADING
}

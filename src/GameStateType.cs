/// <summary>
/// Stages of a level scene, in the order they run.
/// </summary>
public enum GameStateType
{
	UPGRADE_LOADING,
	UPGRADE,
	LOADING,
	ENTRY,
	PLAY,
	END
}

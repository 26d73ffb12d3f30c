/// <summary>
/// Difficulty chosen for a profile: relaxed has no level timer, loca keeps the game running during
/// microgames.
/// </summary>
public enum GameMode
{
	RELAXED,
	NORMAL,
	LOCA
}

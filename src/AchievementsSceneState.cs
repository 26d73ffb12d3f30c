/// <summary>
/// States of the achievements screen.
/// </summary>
public enum AchievementsSceneState
{
	LOADING,
	NORMAL,
	FOCUSED
}

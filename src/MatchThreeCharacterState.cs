/// <summary>
/// Animation states of the match-three heroes and maniac.
/// </summary>
public enum MatchThreeCharacterState {
	LOADING,
	INTRO,
	POST_INTRO,
	IDLE,
	HIT,
	DODGE,
	WIN,
	LOSE
}

/// <summary>
/// Stages of the match-three board's state machine.
/// </summary>
public enum MatchThreeState {
	INITIALIZING,
	IDLE,
	SWAPPING,
	SWAPPINGBACK,
	DISPLAYINGMATCHES,
	REFILLING
}

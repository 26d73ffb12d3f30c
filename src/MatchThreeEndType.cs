/// <summary>
/// Goal of a match-three level: reach the finish line or beat the maniac.
/// </summary>
public enum MatchThreeEndType {
	FINISH_LINE,
	KILL,
	// The summary reads KILL and the manager KILL_MANIAC: one goal under two names.
	KILL_MANIAC = KILL
}

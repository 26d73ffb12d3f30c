/// <summary>
/// Dodge mood of the match-three maniac.
/// </summary>
public enum MatchThreeManiacState {
	NORMAL,
	HIGH,
	LOW
}

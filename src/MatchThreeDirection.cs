/// <summary>
/// Direction of a swap on the match-three board.
/// </summary>
public enum MatchThreeDirection {
	UP,
	DOWN,
	LEFT,
	RIGHT
}

/// <summary>
/// Vehicle the heroes ride in a match-three level.
/// </summary>
public enum MatchThreeWagonType {
	WAGON,
	TRAIN,
	PLANE,
	BOAT
}

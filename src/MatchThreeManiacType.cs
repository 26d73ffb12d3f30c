/// <summary>
/// How the match-three maniac travels, naming its prefab.
/// </summary>
public enum MatchThreeManiacType {
	WALKING,
	FLYING
}

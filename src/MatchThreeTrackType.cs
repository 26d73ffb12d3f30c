/// <summary>
/// Scenery of a match-three track, naming its moving background prefab BG_<track>.
/// </summary>
public enum MatchThreeTrackType {
	ROAD,
	RAILS,
	SKY,
	SEA
}

/// <summary>
/// Whether a match-three track starts or ends halfway between two towns.
/// </summary>
public enum MatchThreeDistanceType {
	START_HALFWAY,
	END_HALFWAY
}

/// <summary>
/// Weight class of a thrown match-three projectile.
/// </summary>
public enum MatchThreeProjectileType {
	LIGHT,
	HEAVY
}

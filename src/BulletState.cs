/// <summary>
/// Life of a slingshot stone: hidden until thrown, flying, then bursting on a hit.
/// </summary>
public enum BulletState
{
	HIDDEN,
	THROWN,
	EXPLODING
}

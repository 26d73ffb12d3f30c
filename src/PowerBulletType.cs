/// <summary>
/// Kind of shot the slingshot fires: one stone, or the power stones from a crate.
/// </summary>
public enum PowerBulletType
{
	NORMAL,
	DUAL,
	TRIPLE,
	SCATTER
}

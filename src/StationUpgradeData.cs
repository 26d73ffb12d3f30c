/// <summary>
/// Price and effects of one station upgrade level. Effect slots: 0 patience rate, 1 add patience,
/// 2 task rate; a value of 1 or more means the station has that effect at this level, the value
/// being its size (Station.GetUpgradeEffect).
/// </summary>
public class StationUpgradeData
{
	public int _stationID;
	public int _level;
	public int _cost;
	public float[] _upgradeEffects = new float[3];
}

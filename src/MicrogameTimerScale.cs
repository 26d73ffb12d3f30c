/// <summary>
/// Stage of the microgame timer bar, from full to nearly out.
/// </summary>
public enum MicrogameTimerScale
{
	HIGH,
	MID,
	LOW
}

/// <summary>
/// Mood face shown on the microgame timer.
/// </summary>
public enum MicrogameFeedbackState
{
	NEUTRAL,
	HAPPY,
	ANGRY
}

/// <summary>
/// Fade stages shared by the black fader and the splash sprites.
/// </summary>
public enum BlackFadeState
{
	HIDDEN,
	FADING_IN,
	SHOWN,
	FADING_OUT
}

/// <summary>
/// Which volume a Slider previews: music or sound effects.
/// </summary>
public enum VolumeType
{
	BGM,
	SFX
}

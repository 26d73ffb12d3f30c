/// <summary>
/// Poses of the photo booth, in the order of their sprite numbers.
/// </summary>
public enum PhotoGamePoseType
{
	HAPPY,
	SHY,
	ANGRY,
	SLEEPING,
	PHOTOBOMB
}

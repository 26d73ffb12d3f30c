/// <summary>
/// One pose of a photo round and how many seconds it is held.
/// </summary>
public class PhotoGamePoseData
{
	public PhotoGamePoseType type;
	public float duration;
}

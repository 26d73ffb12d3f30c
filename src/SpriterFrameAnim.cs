/// <summary>
/// One step of a Spriter animation: the frame shown and for how long, in seconds.
/// </summary>
public class SpriterFrameAnim
{
    public string _frameName;
    public float _duration;

    public SpriterFrameAnim()
    {
        _frameName = string.Empty;
        _duration = 0.0f;
    }
}

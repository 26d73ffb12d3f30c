using System.Collections.Generic;

/// <summary>
/// One named animation of a Spriter character: the frames it shows, in order.
/// </summary>
public class SpriterAnimationData
{
    public string _animName;
    public List<SpriterFrameAnim> _frames; //From SpriterFrameAnim.cs

    public SpriterAnimationData()
    {
        _animName = string.Empty;
        _frames = new List<SpriterFrameAnim>();
    }
}

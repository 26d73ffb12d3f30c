using UnityEngine;
using System.Collections.Generic;

/*
    Stores a list of SpriterFrameSpriteData. The parent is the SpriterAnimation.
*/
public class SpriterFrameData
{
    public string _frameDataName;
    /// <summary>
    /// Sprites are stored in file order. The parent animation keys this frame by _frameDataName.
    /// </summary>
    public List<SpriterFrameSpriteData> _frameSprites; //From SpriterFrameSpriteData.cs

    public SpriterFrameData()
    {
        _frameDataName = string.Empty;
        _frameSprites = new List<SpriterFrameSpriteData>();
    }
}

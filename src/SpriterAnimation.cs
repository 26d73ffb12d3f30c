using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One loaded Spriter character: its hotspots, named animations, frames and hit box.
/// SpriterAnimationManager fills it from Data/CharacterData and caches it by _name.
/// </summary>
public class SpriterAnimation
{
    public string _name;
    public Dictionary<string, Vector2> _frameHotspots;
    public Dictionary<string, SpriterAnimationData> _animations;
    public Dictionary<string, SpriterFrameData> _frames;
    /// <summary>
    /// Box in file pixels around the character's feet, used for hit tests.
    /// </summary>
    public Rect _box;
    /// <summary>
    /// Largest number of sprites in any single frame.
    /// </summary>
    public int _spriteCount;

    public SpriterAnimation()
    {
        _name = string.Empty;
        _frameHotspots = new Dictionary<string, Vector2>();
        _animations = new Dictionary<string, SpriterAnimationData>();
        _frames = new Dictionary<string, SpriterFrameData>();
        _spriteCount = 0;
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Maps the image names of a Spriter file to the sprite IDs and pixel sizes of one tk2d collection.
/// </summary>
public class SpriterFrameSpriteNames
{
    public string _collection;
    public Dictionary<string, int> _nameToSpriteIDs;
    public Dictionary<string, Vector2> _originalSpriteSizes;

    public SpriterFrameSpriteNames()
    {
        _collection = string.Empty;
        _nameToSpriteIDs = new Dictionary<string, int>();
        _originalSpriteSizes = new Dictionary<string, Vector2>();
    }
}

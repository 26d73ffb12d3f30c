using UnityEngine;

/*
    This class keeps track of data for a single sprite in a frame of a Spriter animation.
    This class keeps track of the image, color, alpha, angle and position (to name a few)
    for a single sprite.
*/
public class SpriterFrameSpriteData
{
    /// <summary>
    /// _index is 1-based when set by the loader.
    /// </summary>
    public int _index;
    public string _image;
    public float _color;
    public float _alpha;
    public float _angle;
    /// <summary>
    /// 0 means not flipped. The loader sets -1 for a negative width or height.
    /// </summary>
    public int _xflip;
    public int _yflip;
    public float _width;
    public float _height;
    public float _x;
    public float _y;
    public float _scaleX;
    public float _scaleY;

    public SpriterFrameSpriteData()
    {
        _image = string.Empty;
        // The loader overwrites these defaults from file data.
        _color = 0.5f;
        _alpha = 1.0f;
        _angle = 0.0f;
        _xflip = 0;
        _yflip = 0;
        _width = 1.0f;
        _height = 1.0f;
        _x = 0.0f;
        _y = 0.0f;
        _scaleX = 1.0f;
        _scaleY = 1.0f;
    }
}

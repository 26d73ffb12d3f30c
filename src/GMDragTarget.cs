/*
 * Marks a drag target by swapping its arrow sprite within the current collection: SetDone shows
 * the done arrow and Reset the idle one, each picking the small or full-size sprite name by
 * _isSmallVersion.
 */
using UnityEngine;

public class GMDragTarget : GMSpriteObject
{
    const string IDLE_ARROW = "mini-arrow-yellow ";
    const string DONE_ARROW = "mini-arrow-hover_";
    const string IDLE_ARROW_SMALL = "mini-arrow-yellow";
    const string DONE_ARROW_SMALL = "mini-arrow-green";
    public bool _followXVector = false;
	public bool _isSmallVersion = false;
	public void SetDone()
	{
        if (_isSmallVersion)
        {
            _sprite.SwitchSprite(DONE_ARROW_SMALL);
        }
        else
        {
            _sprite.SwitchSprite(DONE_ARROW);
        }
    }

    public void Reset()
    {
        if (_isSmallVersion)
        {
            _sprite.SwitchSprite(IDLE_ARROW_SMALL);
        }
        else
        {
            _sprite.SwitchSprite(IDLE_ARROW);
        }
    }
}

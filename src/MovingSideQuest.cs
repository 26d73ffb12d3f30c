using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Side quest won by dragging the level's items onto the drop spot named by "target" ("x,y,radius"
/// in screen pixels); an item dropped elsewhere goes back to where it was picked up.
/// </summary>
public class MovingSideQuest : SideQuest
{
    private List<GMSprite> _items;
    private GMSprite _heldItem;
    private Vector2 _heldStart;
    private Vector2 _target;
    private float _radius;

    public override void Prepare()
    {
        base.Prepare();
        _items = CreateItems();
        string[] target = _data.GetData("target").Split(',');
        _target = new Vector2(float.Parse(target[0]), float.Parse(target[1]));
        _radius = float.Parse(target[2]);
    }

    public override bool MouseDown(float x, float y)
    {
        foreach (GMSprite item in _items)
        {
            if (item.HitTest(x, y))
            {
                _heldItem = item;
                _heldStart = item.GetAbsolutePosition();
                return true;
            }
        }
        return false;
    }

    public override void MouseMove(float x, float y)
    {
        if (_heldItem != null)
        {
            _heldItem.SetPosition(x, y);
        }
    }

    public override bool MouseUp(float x, float y)
    {
        if (_heldItem == null)
        {
            return false;
        }
        if (Vector2.Distance(new Vector2(x, y), _target) <= _radius)
        {
            _items.Remove(_heldItem);
            _heldItem.DestroySprite();
            AddProgress();
        }
        else
        {
            _heldItem.SetPosition(_heldStart.x, _heldStart.y);
        }
        _heldItem = null;
        return true;
    }
}

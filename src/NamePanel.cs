/*
 * Wraps one numbered name slot. Initialize must run first, after _index is set, because it finds
 * the child sprite and text by that index and adds the Scaling component that every mouse handler
 * uses. The mouse handlers only hit-test the background and grow or shrink the panel; selection
 * changes only through SetSelected.
 */
using UnityEngine;

public class NamePanel : MonoBehaviour
{
    public int _index;
    public GMSprite _sprite;
    public GMText _text;

    public bool _selected;
    public Scaling _scaling;
    public bool _withData;

    public void Initialize()
    {
        _selected = false;
        _withData = false;

        // With _index 2 this looks up the children "bg2" and "text_name2"; if a child is missing,
        // FindChild returns null and the chained call throws.
        _sprite = transform.FindChild("bg" + _index).gameObject.GetComponent<GMSprite>();
        _sprite.SetHitBox();

        _text = transform.FindChild("text_name" + _index).gameObject.GetComponent<GMText>();

        _scaling = gameObject.AddComponent<Scaling>();
        _scaling._maxScale = 1.1f;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    
    }

    public bool MouseDown(float x, float y)
    {
        if( _sprite.HitTest(x,y) )
        {
            _scaling.ScaleUp();
            return true;

        }

        return false;
    }

    public void MouseUp(float x, float y)
    {
        if( _sprite.HitTest(x,y) )
        {
            _scaling.ScaleUp();
        }
    }

    public void MouseMove(float x, float y)
    {
        if (_sprite.HitTest(x, y))
        {
            _scaling.ScaleUp();
        }
        else
        {
            _scaling.ScaleDown();
        }
    }

    public void SetSelected(bool val)
    {
        // Returning on an unchanged value avoids looking up and switching the sprite again.
        // Otherwise the background switches between the "panel2" and "panel" sprites of its own
        // collection.
        if (_selected == val)
            return;

        _selected = val;

        if (_selected)
        {
            int spriteID = _sprite.collection.GetSpriteIdByName("panel2");
            _sprite.SwitchCollectionAndSprite(_sprite.collection, spriteID);
        }
        else
        {
            int spriteID = _sprite.collection.GetSpriteIdByName("panel");
            _sprite.SwitchCollectionAndSprite(_sprite.collection, spriteID);
        }

    }

    public string GetName()
    {
        return _text.text;
    }

    public void SetName( string name )
    {
        _text.SetTextScaled(name);
    }

}

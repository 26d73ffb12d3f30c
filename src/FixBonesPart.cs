/*
 * One clickable bone. It keeps a tilt and a count of remaining clicks, and builds its sprite name
 * from the body part plus the tilt. While the pointer is over it, it swaps to a hover sprite and a
 * custom cursor through its page. Each click cracks the bone to the other side until the count
 * runs out, then the bone is centered and its page is told.
 */
using UnityEngine;

public class FixBonesPart : MonoBehaviour 
{
    private const string BONEFIX_COLLECTION_PATH = "SpriteCollections/microgames/fixbody";
    private const string HEAD_PREFIX = "head_";
    private const string PART_LEFT_PREFIX = "left_";
    private const string PART_RIGHT_PREFIX = "right_";
    private const string ARM_PREFIX = "arm_";
    private const string LEG_PREFIX = "leg_";

    private const string TILT_CENTER_SUFFIX = "center";
    private const string TILT_LEFT_SUFFIX = "left";
    private const string TILT_RIGHT_SUFFIX = "right";
    private const string HOVER_SUFFIX = "_hover";

    public FixBonesPartType _type;
    
    private FixBonesPage _parentPage = null;
    private GMSpriteObject _boneSprite = null;
    private BoneTilt _tilt;
    private int _clicks = 0;

    /// <summary>
    /// A centered bone counts as fixed, and the page skips parts that start this way.
    /// </summary>
    public bool IsFixed()
    {
        return _tilt == BoneTilt.CENTER;
    }
    
    /// <summary>
    /// The prefix comes from the part and the suffix from the tilt. For example, L_ARM tilted LEFT
    /// gives "left_arm_left", and a centered SKULL gives "head_center".
    /// </summary>
    private string GetCurrentSpriteName()
    {
        string name = string.Empty;
        
        switch( _type )
        {
            case FixBonesPartType.SKULL:{ name += HEAD_PREFIX; break;}
            case FixBonesPartType.L_ARM:{ name += PART_LEFT_PREFIX + ARM_PREFIX; break;}
            case FixBonesPartType.R_ARM:{ name += PART_RIGHT_PREFIX + ARM_PREFIX; break;}
            case FixBonesPartType.L_LEG:{ name += PART_LEFT_PREFIX + LEG_PREFIX; break;}
            case FixBonesPartType.R_LEG:{ name += PART_RIGHT_PREFIX + LEG_PREFIX; break;}
        }
        
        switch( _tilt )
        {
            case BoneTilt.CENTER:{ name += TILT_CENTER_SUFFIX; break;}
            case BoneTilt.LEFT:{ name += TILT_LEFT_SUFFIX; break;}
            case BoneTilt.RIGHT:{ name += TILT_RIGHT_SUFFIX; break;}
        }
        
        return name;
    }
    
    public void Initialize( FixBonesPage parent )
    {
        _parentPage = parent;
        _boneSprite = gameObject.GetComponent<GMSpriteObject>();
        // The sprite callbacks set below are how hover and click reach this part.
        Assertion.AssertNotNull( _boneSprite, "Missing bone sprite: " + _type.ToString() );

        _boneSprite._onHoverIn = HoverIn;
        _boneSprite._onHoverOut = HoverOut;
        _boneSprite._onClick = Click;
    }

    public void Setup( FixBonesInfo info )
    {
        _tilt = info.BoneTilt;
        _clicks = info.ClicksToFix;
        _boneSprite.SetSpriteDetails( BONEFIX_COLLECTION_PATH, GetCurrentSpriteName() );
        // The hit box is refreshed after the sprite changes, so clicks match the new image.
        _boneSprite._sprite.SetHitBox();
    }

    public void HoverIn( GMSpriteObject sprObj )
    {
        _boneSprite.SetSpriteDetails( BONEFIX_COLLECTION_PATH, GetCurrentSpriteName() + HOVER_SUFFIX );
        _parentPage.SetCustomCursor( CursorType.BONE_FIX );
    }
    
    public void HoverOut( GMSpriteObject sprObj )
    {
        _boneSprite.SetSpriteDetails( BONEFIX_COLLECTION_PATH, GetCurrentSpriteName() );
        _parentPage.SetCustomCursor( CursorType.NORMAL );
    }
    
    public void Click( GMSpriteObject sprObj )
    {
        // With ClicksToFix 3 and tilt LEFT, the first click leaves 2 and tilts RIGHT, the second
        // leaves 1 and tilts LEFT, and the third reaches 0 and centers the bone. A value of 0 or
        // less fixes it on the first click.
        _clicks--;
        if( _clicks <= 0 )
        {
            _tilt = BoneTilt.CENTER;
            _boneSprite.SetSpriteDetails( BONEFIX_COLLECTION_PATH, GetCurrentSpriteName() );
            _parentPage.PartFixed( this );
        }
        else
        {
            if( _tilt == BoneTilt.LEFT )
            {
                _tilt = BoneTilt.RIGHT;
            }
            else
            {
                _tilt = BoneTilt.LEFT;
            }
            // The hover sprite is used because the pointer is still over the bone after the click.
            _boneSprite.SetSpriteDetails( BONEFIX_COLLECTION_PATH, GetCurrentSpriteName() + HOVER_SUFFIX );
            _boneSprite._sprite.SetHitBox();
        }
        AppManager.GetInstance().PlaySFX("microgames/bone_crack");
    }
    
    public bool MouseUp( float x, float y )
    {
        return _boneSprite.MouseUp( x, y );
    }
    
    public bool MouseDown( float x, float y )
    {
        return _boneSprite.MouseDown( x, y );
    }
    
    public void MouseMove( float x, float y )
    {
        _boneSprite.MouseMove( x, y, true );
    }
}

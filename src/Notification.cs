/*
 * Runs a popup notification built from child objects named "bg" (background sprite), "icon"
 * (optional sprite) and "text" (label). It starts hidden. SetAnimation should run before Show,
 * because Show plays the clip stored there, and SetAnimation points the animation event handler at
 * EndNotification. EndNotification hides the popup and passes the type from SetType to the
 * _endNotification callback, if one is set.
 */
using UnityEngine;

public class Notification : MonoBehaviour
{
    public delegate void EndNotificationEvent( NotificationType type );

    GMSprite _sprite;
    GMSprite _spriteIcon;
    GMText _text;

    NotificationType _type;
    public EndNotificationEvent _endNotification;

    public string _animation = string.Empty;

    // Use this for initialization
    void Awake()
    {
        Transform childBg = gameObject.transform.FindChild("bg");
        _sprite = childBg.gameObject.GetComponent< GMSprite >();

        Transform childIcon = gameObject.transform.FindChild("icon");
        // The icon child is optional; SetIcon returns early when it is missing.
        if( childIcon != null )
        {
            _spriteIcon = childIcon.gameObject.GetComponent< GMSprite >();
        }

        Transform childText = gameObject.transform.FindChild("text");
        _text = childText.gameObject.GetComponent< GMText >();

        // Deactivates the object and its children, so nothing shows until Show.
        Hide();
    }

    void Update()
    {

    }

    public void SetAnimation( string animation )
    {
        _animation = animation;
        // The clip is registered under the same name that Show later plays.
        AnimationClip ap = ( AnimationClip )Resources.Load( "Animation/LevelPopups/" + animation, typeof( AnimationClip ) );
        gameObject.animation.AddClip( ap, animation );

        AnimationEventHandler eh = gameObject.GetComponent<AnimationEventHandler>();
        Assertion.AssertNotNull( eh, "Animation event handler for " + gameObject.name );
        eh._animationEvent = EndNotification;
        // Only the end-of-clip event is handled; no callback runs when the clip is shown.
        eh._animationShownEvent = null;
    }

    public void Hide()
    {
        gameObject.SetActiveRecursively( false );
    }

    public void Show()
    {
        gameObject.SetActiveRecursively( true );
        gameObject.animation.Play( _animation );
    }

    public void EndNotification()
    {
        Hide();

        if( _endNotification != null )
        {
            _endNotification( _type );
        }        
    }

    public void SetText( string message )
    {
        _text.SetText( message );
    }

    public void WrapText( string message, float width )
    {
        _text.WrapText( message, width );
    }

    public void SetSprite( string spriteName )
    {
        int newId = _sprite.GetSpriteIdByName( spriteName );
        // Keeps the current collection and changes only the sprite id.
        _sprite.SwitchCollectionAndSprite( _sprite.collection, newId );        
    }

    public void SetIcon( string iconName )
    {
        if( _spriteIcon == null )
        {
            return;
        }
        int newId = _spriteIcon.GetSpriteIdByName( iconName );
        _spriteIcon.SwitchCollectionAndSprite( _spriteIcon.collection, newId );        
    }

    public void SetType( NotificationType type )
    {
        _type = type;
    }    
}

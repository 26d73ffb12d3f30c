/*
 * One menu button in the feeding game. It has a background panel that reacts to hover and click,
 * and a food sprite that flies to the plate when the button is clicked. FindMatch decides at setup
 * whether this food has a slot on the plate and picks the sprite's arrival callback to match. A
 * match lands the food in its slot and scores, while no match sends it back home. The State value
 * keeps a button from being reused while its food is moving or after it has been placed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodMenuItem : MonoBehaviour 
{
    /// <summary>
    /// IDLE accepts clicks, MOVING_TO_PLATE and RETURNING are the two legs of a trip, and IN_PLATE
    /// ends the item's use for the round.
    /// </summary>
    private enum State
    { 
        IDLE,
        MOVING_TO_PLATE,
        RETURNING,
        IN_PLATE
    };

    private const float RETURN_SPEED = 800f;

    private const string FOOD_ITEM_PATH = "SpriteCollections/microgames/feeding_game";
    private const string MENU_ITEM_SUFFIX = "c";

    private const string MENU_BG_DEFAULT = "panel";
    private const string MENU_BG_HOVER = "panel_hover";

    public FoodMenuItemPos _position;

    private FeedingGamePlate _parentWindow = null;

    private GMSpriteObject _backgroundPanel = null;
    private GMSpriteObject _foodSprite = null;
    private FoodItem _targetItem = null;
    private FoodItemType _foodType = FoodItemType.NONE;

	/// <summary>
	/// This is the enum default, so the item starts as IDLE.
	/// </summary>
	private State _state = new State();

    public void Initialize( FeedingGamePlate parent )
    {
        GMSpriteObject[] sprites = gameObject.GetComponentsInChildren<GMSpriteObject>();
        foreach( GMSpriteObject sprite in sprites )
        {
            if( sprite.name == "bg" )
            {
                _backgroundPanel = sprite;
            }
            else if( sprite.name == "item" )
            {
                _foodSprite = sprite;
            }
        }
        // Reparenting makes the food sprite move with the background panel.
        _foodSprite.transform.parent = _backgroundPanel.transform;
        _parentWindow = parent;
    }

    public void UpdateSprites( FoodItemType type )
    {
        _foodSprite.SetSpriteDetails( FOOD_ITEM_PATH , FoodItem.GetType( type ) + MENU_ITEM_SUFFIX ) ;
        _foodType = type;
    }

    public void SetVisible( bool show )
    {
        gameObject.SetActiveRecursively( show );
    }

    /// <summary>
    /// Takes the first plate food of the same type, so two menu items of one type both target that
    /// same slot.
    /// </summary>
    public bool FindMatch( List<FoodItem> foodsInPlate )
    {
        if( _targetItem != null )
        {
            _targetItem = null;
        }

        foreach( FoodItem food in foodsInPlate )
        {
            if( food.foodType == _foodType )
            {
                _targetItem = food;
                // The arrival callback is chosen here, at setup, not at click time.
                _foodSprite._onIdle = CorrectItem;
                return true;
            }
        }
        _foodSprite._onIdle = TranslateBack;
        return false;
    }

    public void SetupFunctions()
    {
        _backgroundPanel.UpdateHitBox();
        _backgroundPanel._onHoverIn = SetHover;
        _backgroundPanel._onHoverOut = ResetHover;
        _backgroundPanel._onClick = FoodSelected;

        _foodSprite.UpdateHitBox();
        // This speed is set for every later translation, including the trip to the plate.
        _foodSprite.translationSpeed = RETURN_SPEED;

        _state = State.IDLE;
        
    }

    public void FoodSelected( GMSpriteObject obj )
    {
        // Clicks while the food is moving, returning or placed are ignored.
        if( _state == State.IDLE )
        {
            if( _targetItem != null )
            {
                _foodSprite.TranslateFromAbsolute( _targetItem.FoodSprite.GetAbsolutePosition() );
            }
            else
            {
                // Without a matching slot, the food flies to the plate sprite's position and then
                // returns through TranslateBack.
                _foodSprite.TranslateFromAbsolute( _parentWindow.PlateSprite.GetAbsolutePosition() );
            }
            _state = State.MOVING_TO_PLATE;
        }
    }

    public void TranslateBack( GMSpriteObject obj )
    {
        // Called twice per failed trip. The first call, in MOVING_TO_PLATE, starts the return leg,
        // and the second, in RETURNING, frees the button for another click.
        if(_state == State.MOVING_TO_PLATE)
        {
            obj.TranslateFromAbsolute( obj.GetOriginalPosition() );
            _state = State.RETURNING;
        }
        else if(_state == State.RETURNING)
        {
            _state = State.IDLE;
        }
    }

    public void CorrectItem( GMSpriteObject obj )
    {
        // The sprite is put back at its start before the button is hidden, so it is in place if
        // the button is shown again.
        obj.SetPosition( obj.GetOriginalPosition() );
        SetVisible( false );
        _targetItem.ShowFoodSprite();
        _parentWindow.UpdateScore( this );
        _state = State.IN_PLATE;
    }

    public void FoodDropped( GMSpriteObject obj )
    {
        if( _targetItem == null )
        {
            obj.translationSpeed = RETURN_SPEED;
            obj.TranslateFromAbsolute( obj.GetOriginalPosition() );
            return;
        }

        // A drop counts only when the food overlaps the matching slot's silhouette. Otherwise the
        // food slides home at RETURN_SPEED.
        if( obj.HitTest( _targetItem.silhouetteSprite ) )
        {
            obj.SetPosition( obj.GetOriginalPosition() );
            SetVisible( false );
            _targetItem.ShowFoodSprite();
            _parentWindow.UpdateScore( this );
        }
        else
        {
            obj.translationSpeed = RETURN_SPEED;
            obj.TranslateFromAbsolute( obj.GetOriginalPosition() );
        }
    }

    public void SetHover( GMSpriteObject obj )
    {
        obj.SetSpriteDetails( FOOD_ITEM_PATH, MENU_BG_HOVER );
    }

    public void ResetHover( GMSpriteObject obj )
    {
        obj.SetSpriteDetails( FOOD_ITEM_PATH, MENU_BG_DEFAULT );
    }

    public bool MouseDown( float x, float y )
    {
        bool value = false;
        // Both sprites always receive the press, and the result is true if either one took it.
        if( _foodSprite.MouseDown( x, y ) )
        {
            value = true;
        }
        
        if( _backgroundPanel.MouseDown( x, y ) )
            value = true ;
        return value;
    }
    
    public void MouseMove( float x, float y )
    {
        _foodSprite.MouseMove( x, y, false );
        _backgroundPanel.MouseMove( x, y, false );
    }
    
    public bool MouseUp( float x, float y )
    {
        bool value = false;
        if( _foodSprite.MouseUp( x, y ) )
        {
            value = true;
        }
        if( _backgroundPanel.MouseUp( x, y ) )
            value = true ;
        return value;
    }
}

/*
 * Runs one round of the feeding microgame. The plate holds food slots keyed by position, and the
 * menu holds food buttons that the player sends to the plate. Level data decides which slots and
 * buttons show which food. Initialize must run before Setup or Setup_Test, because it fills the
 * lookup tables that level setup indexes. Setup fills the sprites and lists the menu items that
 * must reach a matching plate food, and Show resets them for play. Each delivery calls
 * UpdateScore, which wins the round when that list empties.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeedingGamePlate : MonoBehaviour
{
    private MicrogamesWindow _mainWindow = null;
    private FeedingGameData _feedingData = null;
    /// <summary>
    /// Filled once in SetupPrefabSprites. Every position used by the level data must exist here, or
    /// the indexing in SetupLevelSprites throws KeyNotFoundException.
    /// </summary>
    private Dictionary<FoodMenuItemPos, FoodMenuItem> _foodsInMenu = null;
    private Dictionary<FoodItemPos, FoodItem> _foodsInPlate = null;

    /// <summary>
    /// Slots that the level sets to NONE. They are rebuilt on each setup and hidden again in Show.
    /// </summary>
    private List<FoodMenuItem> _keepHiddenMenu = null;
    private List<FoodItem> _keepHiddenPlate = null;

    /// <summary>
    /// Menu items whose food also sits on the plate. The round is won when UpdateScore removes the
    /// last one.
    /// </summary>
    private List<FoodMenuItem> _activeItems = null;

    private GMSpriteObject _plateSprite =null;
	public GMSpriteObject PlateSprite
	{
		get {return _plateSprite;}
	}

    public void SetMainWindow( MicrogamesWindow window )
    {
        _mainWindow = window;
    }

    public float GetGameTime()
    {
        return _feedingData.gameTime;
    }

    public void Initialize()
    {
        SetupPrefabSprites();
    }

    public void Setup_Test( int testLevel )
    {
        _feedingData = MicrogameManager.GetInstance().GetFeedingGameData( testLevel );
        SetupFeedingGame();
    }
    
    public void Setup( Zombie zombie )
    {
        _feedingData = MicrogameManager.GetInstance().GetFeedingGameData( zombie.GetCurrentActivity()._activityVariable );
        SetupFeedingGame();
    }

    private void SetupFeedingGame()
    {
        // The two hidden lists are created together, so checking one is enough. Later rounds clear
        // them, because SetupLevelSprites only appends and would otherwise keep the last round's
        // slots.
        if( _keepHiddenMenu == null )
        {
            _keepHiddenMenu = new List<FoodMenuItem>();
            _keepHiddenPlate = new List<FoodItem>();
        }
        else
        {
            _keepHiddenMenu.Clear();
            _keepHiddenPlate.Clear();
        }
        SetupLevelSprites();
    }

    private void SetupPrefabSprites()
    {
        // Runs only once, so a second Initialize keeps the tables built by the first.
        if( _foodsInMenu != null )
        {
            return;
        }
        _activeItems = new List<FoodMenuItem>();
        _foodsInMenu = new Dictionary<FoodMenuItemPos,FoodMenuItem>();
        _foodsInPlate = new Dictionary<FoodItemPos,FoodItem>();

		// The true argument includes inactive children, so the plate is found even while it is
		// hidden.
		GMSpriteObject[] sprites = gameObject.GetComponentsInChildren<GMSpriteObject>(true);
		foreach (GMSpriteObject sprite in sprites) {
			if (sprite.name == "plate") {
				_plateSprite = sprite;
			}
		}

        FoodItem[] foods = gameObject.GetComponentsInChildren<FoodItem>(true);
        foreach( FoodItem food in foods )
        {
            food.Initialize();
            // If two children share a position, the one found later replaces the earlier one.
            if( _foodsInPlate.ContainsKey( food._position ) )
            {
                _foodsInPlate[ food._position ] = food;
            }
            else
            {
                _foodsInPlate.Add( food._position, food );
            }
        }

        FoodMenuItem[] menuItems = gameObject.GetComponentsInChildren<FoodMenuItem>(true);
        foreach( FoodMenuItem item in menuItems )
        {
            item.Initialize(this);
            if (_foodsInMenu.ContainsKey(item._position))
            {
                _foodsInMenu[item._position] = item;
            }
            else
            {
                _foodsInMenu.Add(item._position, item);
            }
        }
    }

    private void SetupLevelSprites()
    {
        _activeItems.Clear();

        List<FoodItem> foodItems = new List<FoodItem>();

        // Plate slots are filled first because the menu pass needs the list of foods actually on
        // the plate.
        foreach( FoodItemPos pos in _feedingData.foodsOnPlate.Keys )
        {
            if( _feedingData.foodsOnPlate[ pos ] != FoodItemType.NONE )
            {
                _foodsInPlate[ pos ].UpdateSprites( _feedingData.foodsOnPlate[ pos ] );
                foodItems.Add( _foodsInPlate[ pos ] );
            }
            else
            {
                _keepHiddenPlate.Add( _foodsInPlate[ pos ] );
                _foodsInPlate[ pos ].SetVisible( false );
            }
        }

        foreach( FoodMenuItemPos pos in _feedingData.foodsOnMenu.Keys )
        {
            if( _feedingData.foodsOnMenu[ pos ] != FoodItemType.NONE )
            {
                _foodsInMenu[ pos ].UpdateSprites( _feedingData.foodsOnMenu[ pos ] );
                // A menu item counts toward the win only if FindMatch finds a plate food of its
                // type. For example, with CAKE and PASTA on the menu and only CAKE on the plate,
                // there is one active item, and PASTA just flies back when picked.
                if( _foodsInMenu[pos].FindMatch( foodItems ) )
                {
                    _activeItems.Add( _foodsInMenu[ pos ] );
                }
            }
            else
            {
                _keepHiddenMenu.Add( _foodsInMenu[ pos ] );
                _foodsInMenu[ pos ].SetVisible( false );
            }
        }
    }

    public void Show()
    {
        SetupFoods();

        // Runs after SetupFoods so that NONE slots end up hidden. The null checks cover a Show
        // before any setup has run.
        if( _keepHiddenMenu != null )
        {
            foreach( FoodMenuItem item in _keepHiddenMenu )
            {
                item.SetVisible( false );
            }
        }

        if( _keepHiddenPlate != null )
        {
            foreach( FoodItem plate in _keepHiddenPlate )
            {
                plate.SetVisible( false );
            }
        }
    }

    public void SetupFoods()
    {
        foreach( FoodMenuItemPos pos in _foodsInMenu.Keys )
        {
            _foodsInMenu[pos].SetupFunctions();
        }

        foreach( FoodItemPos pos in _foodsInPlate.Keys )
        {
            _foodsInPlate[pos].ResetSprites();
        }
    }

    public bool MouseDown( float x, float y )
    {
        // Once the main window has set its end flag, all pointer input is ignored.
        if(_mainWindow._endFlag)
        {
            return false;
        }
        // Stops at the first menu item that reports a hit, so later items do not receive this
        // press.
        foreach( FoodMenuItem item in _foodsInMenu.Values )
        {
           if( item.MouseDown(x,y) )
            {
                return true;
            }
        }
        return false;
    }

    public void MouseMove( float x, float y )
    {
        if(_mainWindow._endFlag)
        {
            return;
        }
        // Moves go to every item without stopping, so each one can update its hover state.
        foreach( FoodMenuItem item in _foodsInMenu.Values )
        {
            item.MouseMove(x,y);
        }
    }

    public bool MouseUp( float x, float y )
    {
        if(_mainWindow._endFlag)
        {
            return false;
        }
        foreach( FoodMenuItem item in _foodsInMenu.Values )
        {
            if( item.MouseUp(x,y) )
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateScore( FoodMenuItem item )
    {
        // A menu item calls this after its food lands. The sound plays on every delivery, but the
        // win fires only on the call that empties the list.
        _activeItems.Remove( item );
        AppManager.GetInstance().PlaySFX("microgames/feeding_changeplate");
        if( _activeItems.Count == 0 )
        {
            _mainWindow.MicrogameWon();
            _mainWindow.PlayDefaultUltraLoca();
			AchievementManager.GetInstance().Trigger(AchievementTriggerType.MIC_FEED);
        }
    }
}

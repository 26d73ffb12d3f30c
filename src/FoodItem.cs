/*
 * One food slot on the plate. It has a full food sprite, a silhouette sprite that serves as the
 * drop target, and a burst effect played when food arrives. Both sprites take their names from the
 * shared type-to-name table, and the silhouette adds "b". ResetSprites prepares the slot for a
 * round, and ShowFoodSprite reveals the food.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodItem : MonoBehaviour 
{
    private const string FOOD_ITEM_PATH = "SpriteCollections/microgames/feeding_game";
    private const string ITEM_SUFFIX = "";
    private const string SHADOW_SUFFIX = "b";

    public FoodItemPos _position;

	private GMSprite _foodSprite = null;
	public GMSprite FoodSprite
	{
		get { return _foodSprite;}
	}

    private GMSprite _silhouetteSprite = null;

    private FoodItemType _foodType = FoodItemType.NONE;
    public FoodItemType foodType
    {
        get{ return _foodType;}
    }
    public GMSprite silhouetteSprite
    {
        get{ return _silhouetteSprite;}
    }

    private GMParticles _burstParticles = null;
	public GMParticles burstParticles
	{
		get { return _burstParticles; }
	}

    /// <summary>
    /// Base sprite names for each food type. The silhouette here and the menu item add their own
    /// suffix to these names, and GetType(string) reads the table in reverse.
    /// </summary>
    private static Dictionary<FoodItemType,string> _foodNames = new Dictionary<FoodItemType,string>()
    {
        { FoodItemType.NONE, string.Empty},
        { FoodItemType.BBQ, "bbq"},
        { FoodItemType.BRAINS, "brains"},
        { FoodItemType.CAKE, "cake"},
        { FoodItemType.CHICKEN, "chicken"},
        { FoodItemType.COOKIES, "cookies"},
        { FoodItemType.CUPCAKE, "cupcake"},
        { FoodItemType.EYEBALL, "eyeball"},
        { FoodItemType.FISH, "fish"},
        { FoodItemType.PASTA, "pasta"},
        { FoodItemType.SALAD, "salad"},
        { FoodItemType.WORMS, "worms"},
    };

    public void Initialize()
    {
        // Children are found by object name, and only active ones are searched, since no true
        // argument is passed.
        GMSpriteObject[] sprites = gameObject.GetComponentsInChildren<GMSpriteObject>();
        foreach (GMSpriteObject sprite in sprites)
        {
            if (sprite.name == "food")
            {
                _foodSprite = sprite.GetComponent<GMSprite>();
            }
            else if (sprite.name == "silhouette")
            {
                _silhouetteSprite = sprite.GetComponent<GMSprite>();
            }
        }
        // Built only once, so repeated Initialize calls reuse the same effect.
        if (_burstParticles == null)
        {
            _burstParticles = new GMParticles("feeding_burst");
            // Parented to the slot's parent rather than the slot, at the slot's local position. It
            // sits over the slot, and SetVisible on the slot does not switch it.
            _burstParticles._gameObject.transform.parent = this.gameObject.transform.parent;
            _burstParticles._gameObject.transform.localPosition = this.gameObject.transform.localPosition;
        }
    }

    /// <summary>
    /// Hides the food and the burst effect, and refreshes the silhouette's hit box for drops.
    /// </summary>
    public void ResetSprites()
    {
        _silhouetteSprite.UpdateHitBox();
        _foodSprite.SetVisible( false );
        _burstParticles._gameObject.SetActiveRecursively( false );
    }

    public void ShowFoodSprite()
    {
        _foodSprite.SetVisible( true );
        _silhouetteSprite.SetVisible( false );
        _burstParticles.Play();
    }

    public void UpdateSprites( FoodItemType type )
    {
        // For example, CAKE gives the sprite "cake" and the silhouette "cakeb".
        _foodSprite.SetSpriteDetails( FOOD_ITEM_PATH , GetType( type ) + ITEM_SUFFIX ) ;
        _silhouetteSprite.SetSpriteDetails( FOOD_ITEM_PATH , GetType( type ) + SHADOW_SUFFIX ) ;
        _foodType = type;
    }

    public void SetVisible( bool show )
    {
        gameObject.SetActiveRecursively( show );
    }

    /// <summary>
    /// A linear search of the table; text with no match returns NONE.
    /// </summary>
    public static FoodItemType GetType( string typeStr )
    {
        foreach( FoodItemType type in _foodNames.Keys )
        {
            if( _foodNames[type] == typeStr )
            {
                return type;
            }
        }
        return FoodItemType.NONE;
    }

    public static string GetType( FoodItemType type )
    {
        return _foodNames[type];
    }
}

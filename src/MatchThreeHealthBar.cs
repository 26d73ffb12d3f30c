/*
 * Provides three match-three HUD behaviours. MatchThreeHealthBar shows remaining health by
 * widening a black cover over the meter. MatchThreeProjectile picks the sprite, animation and
 * crash sound for a thrown object from static tables, and plays a hit effect that hides itself
 * when done. MatchThreeTrack places the hero and pursuer markers along a line between two town
 * sprites. Each finds its child sprites by object name, and each needs its setup call (Awake,
 * Initialize or Load) before its update methods.
 */
using UnityEngine;
using System.Collections.Generic;
public class MatchThreeHealthBar : MonoBehaviour
{
    // Constants
    public const float LOW_HP_STATE = 0.33f;
    private const string SPRITE_COLLECTION = "SpriteCollections/MatchThree/match_three_hud";
    private const string FULL_HEALTH = "healthbar_full";
    private const string LOW_HEALTH = "healthbar_low";

    // Properties
    public int _health;
    public int _totalHealth;

    // Components
    private GMSprite _healthBar;
    private GMSprite _blackCover;
    private GMText _name;

    // Base Methods
    private void Awake()
    {
        // Components
        // Children are matched by object name, so renaming "hp_meter" or "hp_cover" in the prefab
        // leaves that field null.
        foreach (GMSprite spr in this.GetComponentsInChildren<GMSprite>())
        {
            if (spr.name == "hp_meter")
            {
                _healthBar = spr;
            }
            else if (spr.name == "hp_cover")
            {
                _blackCover = spr;
                // The cover starts at zero width, showing full health.
                _blackCover.SetScale(0, 1f, 1f);
            }
        }
        foreach (GMText text in this.GetComponentsInChildren<GMText>())
        {
            if (text.name == "name")
            {
                _name = text;
            }
        }
    }

    public void UpdateHealtBar()
    {
        // Both values are converted to float, so 45 of 90 gives 0.5 rather than integer 0; a
        // _totalHealth of 0 yields NaN or infinity instead of an exception.
        float newHealth = (float)_health / (float)_totalHealth;
        SetHealthBar(newHealth);
    }

    // Public Methods
    public void SetHealthBar(float scale)
    {
        
        // Example: 29 of 90 is about 0.322, below LOW_HP_STATE, so the meter turns low, while 30
        // of 90 is about 0.333 and stays unchanged. This method only ever switches to the low
        // sprite.
        if (scale <= LOW_HP_STATE)
        {
            SetLowHPState();
        }
        
        // The cover spans the missing share: at 0.322 it is scaled to 0.678 in x.
        _blackCover.SetScale(1f - scale, 1f, 1f);
    }

    public void SetLowHPState()
    {
        _healthBar.SetSpriteDetails(SPRITE_COLLECTION, LOW_HEALTH);
    }

    /// <summary>
    /// Sets current and total health to the same value but does not redraw; the bar changes on the
    /// next UpdateHealtBar or SetHealthBar call.
    /// </summary>
    public void Load(int health, string name)
    {
        _health = health;
        _totalHealth = health;
        _name.SetText(name);
    }
}

public class MatchThreeProjectile : MonoBehaviour
{
    // Constants
    // Asset Names
    private const string LIGHT_ANIMATION = "projectile_light";
    private const string HEAVY_ANIMATION = "projectile_heavy";
    private const string HIT_ANIMATION = "hint_bg";

    // Other
    private const float HIT_FADETIME = 1.0f;

    // Mappings
    private static Dictionary<MatchThreeObjType, string> PROJECTILE_ANIMATIONS;
    private static Dictionary<MatchThreeObjType, string> PROJECTILE_SPRITES;
    private static Dictionary<MatchThreeObjType, string> PROJECTILE_SFX;

    public GMSprite _sprite;
    public GMSprite _hitSprite;

    // Private Properties
    private int _damage;
    private string _sfx;
    private MatchThreeProjectileType _type;
    private bool _fadingOut = false;
    private Animation _animation;

    /// <summary>
    /// Each object type maps to a light or heavy animation, a base sprite name and a crash sound;
    /// the tables are static and shared by every projectile.
    /// </summary>
    private static void LoadStatic()
    {
        PROJECTILE_ANIMATIONS = new Dictionary<MatchThreeObjType, string>();
        PROJECTILE_ANIMATIONS.Add(MatchThreeObjType.BOMB, LIGHT_ANIMATION);
        PROJECTILE_ANIMATIONS.Add(MatchThreeObjType.CHAIR, LIGHT_ANIMATION);
        PROJECTILE_ANIMATIONS.Add(MatchThreeObjType.COFFIN, HEAVY_ANIMATION);
        PROJECTILE_ANIMATIONS.Add(MatchThreeObjType.FREEZER, HEAVY_ANIMATION);
        PROJECTILE_ANIMATIONS.Add(MatchThreeObjType.HAMMER, LIGHT_ANIMATION);
        PROJECTILE_ANIMATIONS.Add(MatchThreeObjType.PIANO, HEAVY_ANIMATION);
        PROJECTILE_ANIMATIONS.Add(MatchThreeObjType.TABLE, HEAVY_ANIMATION);
        PROJECTILE_ANIMATIONS.Add(MatchThreeObjType.TV, LIGHT_ANIMATION);

        PROJECTILE_SPRITES = new Dictionary<MatchThreeObjType, string>();
        PROJECTILE_SPRITES.Add(MatchThreeObjType.BOMB, "throwcanon");
        PROJECTILE_SPRITES.Add(MatchThreeObjType.CHAIR, "throwchair");
        PROJECTILE_SPRITES.Add(MatchThreeObjType.COFFIN, "throwcoffin");
        PROJECTILE_SPRITES.Add(MatchThreeObjType.FREEZER, "throwfreezer0");
        PROJECTILE_SPRITES.Add(MatchThreeObjType.HAMMER, "throwhammer");
        PROJECTILE_SPRITES.Add(MatchThreeObjType.PIANO, "throwpiano");
        PROJECTILE_SPRITES.Add(MatchThreeObjType.TABLE, "throwtable");
        PROJECTILE_SPRITES.Add(MatchThreeObjType.TV, "throwtv");

        PROJECTILE_SFX = new Dictionary<MatchThreeObjType, string>();
        PROJECTILE_SFX.Add(MatchThreeObjType.BOMB, "crash_cannonball");
        PROJECTILE_SFX.Add(MatchThreeObjType.CHAIR, "crash_chair");
        PROJECTILE_SFX.Add(MatchThreeObjType.COFFIN, "crash_coffin");
        PROJECTILE_SFX.Add(MatchThreeObjType.FREEZER, "crash_fridge");
        PROJECTILE_SFX.Add(MatchThreeObjType.HAMMER, "crash_hammer");
        PROJECTILE_SFX.Add(MatchThreeObjType.PIANO, "crash_piano");
        PROJECTILE_SFX.Add(MatchThreeObjType.TABLE, "crash_table");
        PROJECTILE_SFX.Add(MatchThreeObjType.TV, "crash_tv");
    }

    // Properties
    public int Damage { get { return _damage; } }
    public string SFX { get { return _sfx; } }
    public MatchThreeProjectileType Type { get { return _type; } }
    public bool IsPlaying { get { return _animation.isPlaying; } }

    public Vector2 GetPosition()
    {
        return gameObject.transform.localPosition;
    }

    public void Initialize()
    {
        // Load mappings assuming assets don't change
        if (PROJECTILE_ANIMATIONS == null || PROJECTILE_SPRITES == null)
        {
            // Only two tables are checked, but LoadStatic fills all three together.
            LoadStatic();
        }

        _animation = this.gameObject.GetComponent<Animation>();

        _sprite.SetVisible(false);
        _hitSprite.SetVisible(false);
    }

    // Public Methods
    public void ThrowObject(MatchThreeObjType objectType, int level, int damage)
    {
        // A type missing from the tables throws KeyNotFoundException from the dictionary indexer.
        _sfx = PROJECTILE_SFX[objectType];

        // Picks the sprite variant from the level: for a chair, level 4 gives offset 2 and
        // throwchair2, and any level above 5 is capped at 3. Only the upper end is capped.
        int offset = (level - 2);

        if (offset > 3)
        {
            offset = 3;
        }

        _damage = damage;
        _sprite.SwitchSprite(PROJECTILE_SPRITES[objectType] + offset);

        // Light or heavy follows the animation that the object type maps to.
        if (PROJECTILE_ANIMATIONS[objectType] == LIGHT_ANIMATION)
        {
            _type = MatchThreeProjectileType.LIGHT;
        }
        else
        {
            _type = MatchThreeProjectileType.HEAVY;
        }

        _sprite.SetVisible(true);
        // StopSameLayer stops other animations on the same layer before this one plays.
        _animation.Play(PROJECTILE_ANIMATIONS[objectType], PlayMode.StopSameLayer);
    }

    public void Reset()
    {
        _sprite.SetVisible(false);
        _hitSprite.SetVisible(false);
        _fadingOut = false;
    }

    /// <summary>
    /// Update resets the projectile once the hit animation stops playing.
    /// </summary>
    public void SetHit()
    {
        _sprite.SetVisible(false);
        _animation.Stop();
        
        _hitSprite.SetVisible(true);
        _hitSprite.animation.Play("hit");

        _fadingOut = true;
    }

    private void Update()
    {
        // Checked every frame; after Reset clears _fadingOut the check does nothing.
        if (_fadingOut && !_hitSprite.animation.isPlaying)
        {
            Reset();
        }
    }
}

public class MatchThreeTrack : MonoBehaviour
{
    private const string THROW_ITEM_COLLECTION = "SpriteCollections/MatchThree/match_three_hud";
    private const string TOWN_SPRITE_COLLECTION = "SpriteCollections/MatchThree/match_three_towns";
    private const string CHARACTER_COLLECTION = "SpriteCollections/MatchThree/match_three_characters";

    private GMSprite _startTownSprite;
    private GMSprite _endTownSprite;
    private GMSprite _heroTrackSprite;
    private GMSprite _maniacTrackSprite;

    private MatchThreeEndType _endType;

    private float _startingPos;
    private float _endPos;
    private float _distance;

    private float _maniacMaxGap;

    private float _heroYPos;
    private float _maniacYPos;

    public void Initialize(MatchThreeData levelData)
    {
        _endType = levelData.goal;

        // Initialize sprites & mappings
        AssignSprites(levelData.vehicleType);

        InitializeTownSprites(levelData.townID, levelData.distanceType);

        // Must run after AssignSprites, since it reads the sprite fields that method sets.
        CalculateTrackPositions(levelData.distanceType);
    }

    private void AssignSprites(MatchThreeWagonType vehicleType)
    {
        // Basic Props
        foreach (GMSprite spr in this.gameObject.GetComponentsInChildren<GMSprite>())
        {
            // Fist load placeholder sprites and assign all properties
            if (spr.name == "town_from")
            {
                _startTownSprite = spr;
            }
            else if (spr.name == "town_to")
            {
                _endTownSprite = spr;
            }
            else if (spr.name == "minicarriage")
            {
                _heroTrackSprite = spr;
                switch (vehicleType)
                {
                    case MatchThreeWagonType.WAGON:
                        _heroTrackSprite.SetSpriteDetails(CHARACTER_COLLECTION, "carriage_mini"); 
                        break;
                    case MatchThreeWagonType.TRAIN:
                        _heroTrackSprite.SetSpriteDetails(CHARACTER_COLLECTION, "train-mini"); 
                        break;
                    case MatchThreeWagonType.PLANE:
                        _heroTrackSprite.SetSpriteDetails(CHARACTER_COLLECTION, "plane-mini"); 
                        break;
                    case MatchThreeWagonType.BOAT:
                        _heroTrackSprite.SetSpriteDetails(CHARACTER_COLLECTION, "tugboat-mini"); 
                        break;
                    default:
                        break;
                }
                _heroTrackSprite.UpdateHitBox();
            }
            else if (spr.name == "mininemesis")
            {
                _maniacTrackSprite = spr;
                _maniacTrackSprite.UpdateHitBox();
            }
        }

        // Outside FINISH_LINE mode the markers and towns are hidden, and UpdateTrackPosition
        // leaves them where they are.
        if (_endType != MatchThreeEndType.FINISH_LINE)
        {
            _heroTrackSprite.SetVisible(false);
            _maniacTrackSprite.SetVisible(false);
            _startTownSprite.SetVisible(false);
            _endTownSprite.SetVisible(false);
        }
    }

    private void InitializeTownSprites(int previousTown, MatchThreeDistanceType trackType)
    {
        // Example with townID 3: a normal track runs town3 to town4, START_HALFWAY shows town2 to
        // town4 and END_HALFWAY town3 to town5; the halfway end is set to the midpoint in
        // CalculateTrackPositions.
        LoadTownSprite(_startTownSprite, (trackType == MatchThreeDistanceType.START_HALFWAY) ? previousTown - 1 : previousTown);
        LoadTownSprite(_endTownSprite, (trackType == MatchThreeDistanceType.END_HALFWAY) ? previousTown + 2 : previousTown + 1);
    }

    private void LoadTownSprite(GMSprite townSprite, int townID)
    {
        townSprite.SetSpriteDetails(TOWN_SPRITE_COLLECTION, "town" + townID);
    }

    private void CalculateTrackPositions(MatchThreeDistanceType trackType)
    {
        float leftTown = _startTownSprite.GetPosition().x;
        float rightTown = _endTownSprite.GetPosition().x;

        // Starting, ending positions and distance
        _startingPos = (trackType == MatchThreeDistanceType.START_HALFWAY) ? (leftTown + ((rightTown - leftTown) / 2f)) : leftTown;
        _endPos = (trackType == MatchThreeDistanceType.END_HALFWAY) ? (rightTown - ((rightTown - leftTown) / 2f)) : rightTown;

        _distance = _endPos - _startingPos;

        _heroYPos = _heroTrackSprite.GetPosition().y;
        _maniacYPos = _maniacTrackSprite.GetPosition().y;

        // The gap is the hero-to-pursuer x distance at the time Initialize runs;
        // maniacDistanceRatio scales it.
        _maniacMaxGap = _heroTrackSprite.GetPosition().x - _maniacTrackSprite.GetPosition().x;
    }

    public void UpdateTrackPosition(float currentPositionRatio, float maniacDistanceRatio)
    {
        if (_endType == MatchThreeEndType.FINISH_LINE)
        {
            // Example: start 100, distance 100 and ratio 0.5 put the hero at 150; with gap 40 and
            // maniac ratio 0.25 the pursuer is at 140, and at ratio 0 it sits level with the hero.
            float newX = _startingPos + (_distance * currentPositionRatio);
            _heroTrackSprite.SetPosition(newX, _heroYPos);
            _maniacTrackSprite.SetPosition(newX - (_maniacMaxGap * maniacDistanceRatio), _maniacYPos);
        }
    }
}

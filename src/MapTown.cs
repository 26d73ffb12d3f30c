/*
 * Runs one town marker on the world map. Awake gathers the child sprites into the town icon and
 * numbered level markers, and builds up to three looping hand animations. Once _id is set,
 * SetLevelSprites reads the active profile's scores and the town's level list. From them it gives
 * each marker a medal or unlock sprite, decides whether the town is playable, and caches the
 * normal and hover icon sprite IDs. The mouse handlers use those cached IDs for hover feedback.
 * They fire _clickedTownEvent only when press and release both land on the icon of an active,
 * playable town.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MapTown : MonoBehaviour
{
    /// <summary>
    /// Parameterless callback type, stored in _clickedTownEvent and invoked by MouseUp on a
    /// completed click.
    /// </summary>
    public delegate void CLickedTownEvent();
    
    /// <summary>
    /// Town number used as the key for town data and profile scores. Town 1 is where level
    /// unlocking starts, so its first level is always playable.
    /// </summary>
    public int _id = -1;
    public GMSprite _sprite;
    public bool _active;
    /// <summary>
    /// Level markers keyed by the number parsed from each child sprite's name. Key n maps to level
    /// index n-1 in the town's level list.
    /// </summary>
    public Dictionary<int, GMSprite> _levelSprites;
    public CLickedTownEvent _clickedTownEvent;
    public bool _selected;
    /// <summary>
    /// Written by CheckTownPlayable, SetCheat and the icon lock/unlock methods. It gates hovering
    /// and clicking, but not MouseDown.
    /// </summary>
    public bool _isPlayable;
    
    /// <summary>
    /// Whether the last press landed on the icon, so MouseUp only counts a click that both started
    /// and ended on it.
    /// </summary>
    private bool _hitMouseDown;
    
    /// <summary>
    /// The icon sprite currently showing. SetHovered compares it with the normal and hover IDs and
    /// switches only when the state really changes.
    /// </summary>
    private int _currentSpriteID;
    private int _normalSpriteID;
    private int _hovredSpriteID;
    
    /// <summary>
    /// Last scale given to ScaleIcon, so repeated calls with the same value skip SetScale.
    /// </summary>
    private float _prevScale = 1.0f;

    private List<SpriterAnimatedSprite> _spriters;

    public void Awake()
    {
        if(this.gameObject == null)
        {
            Debug.Log("MapTown object is null");
        }

        _prevScale = 1.0f;

        // Every child GMSprite except the one named icon must have a name that int.Parse accepts,
        // or Awake throws. Two markers with the same number make Dictionary.Add throw.
        GMSprite[] sprites = this.gameObject.GetComponentsInChildren<GMSprite>();
        _levelSprites = new Dictionary<int, GMSprite>();

        for(int i = 0; i < sprites.Length; ++i)
        {
            sprites[i].SetHitBox();
            if(sprites[i].name == "icon")
            {
                _sprite = sprites[i];
            }
            else
            {
                _levelSprites.Add(int.Parse(sprites[i].name), sprites[i]);
            }
        }

        CreateSpriters();
    }

    public void SetLevelSprites()
    {
        // With no markers there is nothing to update. The lookups below read the marker keyed 1,
        // so a town that has markers needs one named 1.
        if(_levelSprites.Count <= 0)
        {
            return;
        }

        // IDs are looked up once in marker 1's collection and then applied to every marker inside
        // that marker's own collection.
        int bronzeID = _levelSprites[1].collection.GetSpriteIdByName("tiny_nbronze");
        int silverID = _levelSprites[1].collection.GetSpriteIdByName("tiny_nsilver");
        int goldID = _levelSprites[1].collection.GetSpriteIdByName("tiny_ngold");
        int lockedID = _levelSprites[1].collection.GetSpriteIdByName("tiny_nunlocked");
        int munlockedID = _levelSprites[1].collection.GetSpriteIdByName("tiny_munlocked");
        int msuccessID = _levelSprites[1].collection.GetSpriteIdByName("tiny_msuccess");

        TownData data = LevelDataManager.GetInstance().GetTownData(_id);
        
        foreach(int i in _levelSprites.Keys)
        {
            // Marker names start at 1 and level indices at 0, so marker "3" shows level index 2.
            int index = i - 1;
            int score = PlayerDataManager.GetInstance().GetActiveProfile().GetScore(_id, index);

            // Markers beyond the town's level list keep whatever sprite they already have.
            if(index >= data._levelList.Length)
            {
                continue;
            }

            LevelData currentLevel = LevelDataManager.GetInstance().GetLevelData(data._levelList[index]);
            // Interior levels are checked from the highest tier down. With perfect 100, expert 80
            // and goal 50, a score of 85 gets silver. A score under the goal gets the unlocked
            // marker only if the previous level is done; otherwise the sprite is left unchanged.
            if(currentLevel._interior)
            {
                if(score >= currentLevel._perfectScore)
                {
                    _levelSprites[i].SwitchCollectionAndSprite(_levelSprites[i].collection, goldID);
                }
                else if(score >= currentLevel._expertScore)
                {
                    _levelSprites[i].SwitchCollectionAndSprite(_levelSprites[i].collection, silverID);
                }
                else if(score >= currentLevel._goalScore)
                {
                    _levelSprites[i].SwitchCollectionAndSprite(_levelSprites[i].collection, bronzeID);
                }
                else if(IsLevelPlayable(index))
                {
                    _levelSprites[i].SwitchCollectionAndSprite(_levelSprites[i].collection, lockedID);
                }
            }
            else
            {
                // Levels that are not interior count as done with any positive score.
                if(score > 0)
                {
                    _levelSprites[i].SwitchCollectionAndSprite(_levelSprites[i].collection, msuccessID);
                }
                else if(IsLevelPlayable(index))
                {
                    _levelSprites[i].SwitchCollectionAndSprite(_levelSprites[i].collection, munlockedID);
                }
            }
        }

        // Must run before the icon choice below, which reads _isPlayable.
        CheckTownPlayable();

        // Town 1's icon is not switched here. Later towns show their unlocked or locked icon, and
        // a playable town also hides its hand animations.
        if(data._ID > 1)
        {
            int iconID = 0;
            if(_isPlayable)
            {
                iconID = _sprite.GetSpriteIdByName("town" + data._ID.ToString() + "_unlocked");
                HideSpriters();
            }
            else
            {
                iconID = _sprite.GetSpriteIdByName("town" + data._ID.ToString() + "_locked");
            }
            _sprite.SwitchCollectionAndSprite(_sprite.collection, iconID);
        }
        
        // Cached whether or not the town is playable. SetHovered only toggles between these two
        // IDs.
        _normalSpriteID = _sprite.GetSpriteIdByName("town" + data._ID.ToString() + "_unlocked");
        _hovredSpriteID = _sprite.GetSpriteIdByName("town" + data._ID.ToString() + "_unlocked_hover");
        _currentSpriteID = _normalSpriteID;
    }
    
    public void CreateSpriters()
    {
        _spriters = new List<SpriterAnimatedSprite>();
        
        // Looks for children hand1 to hand3 and stops at the first one missing. Each animation
        // sits at its hand's origin at unit scale and loops from a random frame.
        for(int i = 1; i <= 3; ++i)
        {
            string name = "hand" + i.ToString();
            Transform parent = this.gameObject.transform.FindChild(name);
            if(parent == null)
            {
                break;
            }

            SpriterAnimatedSprite animation = new SpriterAnimatedSprite("lock_unlock", "map_vfx");
            animation._gameObject.transform.parent = parent;
            animation._gameObject.transform.localPosition = Vector3.zero;
            animation._gameObject.transform.localScale = Vector3.one;
            animation.PlayRandomFrame("hand_tiny", true);
            
            _spriters.Add(animation);
        }
    }
    
    public void SetTownIconLocked()
    {
        _isPlayable = false;
        // Builds the icon name from _id rather than from the town data's ID.
        int iconID = _sprite.GetSpriteIdByName("town" + _id + "_locked");
        _sprite.SwitchCollectionAndSprite(_sprite.collection, iconID);
    }
    
    public void SetTownIconUnlocked()
    {
        _isPlayable = true;
        // Shows the hover icon through SetHovered, which switches only if the current sprite is
        // the cached normal one.
        SetHovered(true);
    }
    
    public void RandomizeSpriterTiming()
    {
        // Only the first hand animation gets its frame timing randomized, with the bounds 3 and 6.
        if(_spriters.Count > 0)
        {
            _spriters[0].RandomizeCurrentFrameTiming("hand_tiny", 3f, 6f);
        }
    }
    
    public void HideSpriters()
    {
        for(int i = 0; i < _spriters.Count; ++i)
        {
            _spriters[i].SetVisible(false);
        }
    }
    
    public void SetVisibleLevelSprites(bool visible)
    {
        foreach(int i in _levelSprites.Keys)
        {
            _levelSprites[i].SetVisible(visible);
        }
    }
    
    /// <summary>
    /// Marks the town playable. Every level not yet done (below its goal score, or a mini-game
    /// without a score) shows the unlocked marker, and done levels keep their sprite.
    /// </summary>
    public void SetCheat()
    {
        if(_levelSprites.Count <= 0)
        {
            return;
        }
        
        TownData data = LevelDataManager.GetInstance().GetTownData(_id);
        // UPDATE ICON
        {
            int unlockedIconID = _sprite.GetSpriteIdByName("town" + data._ID.ToString() + "_unlocked");
            _sprite.SwitchCollectionAndSprite(_sprite.collection, unlockedIconID);
            _isPlayable = true;
        }
        
        
        // UPDATE LEVELS
        {
            int lockedID = _levelSprites[1].collection.GetSpriteIdByName("tiny_nunlocked");
            int munlockedID = _levelSprites[1].collection.GetSpriteIdByName("tiny_munlocked");
            
            foreach(int i in _levelSprites.Keys)
            {
                int index = i - 1;
                int score = PlayerDataManager.GetInstance().GetActiveProfile().GetScore(_id, index);
                if(index >= data._levelList.Length)
                {
                    continue;
                }
                LevelData currentLevel = LevelDataManager.GetInstance().GetLevelData(data._levelList[index]);

                if(currentLevel._interior)
                {
                    if(score < currentLevel._goalScore)
                    {
                        _levelSprites[i].SwitchCollectionAndSprite(_levelSprites[i].collection, lockedID);
                    }
                }
                else
                {
                    if(score <= 0)
                    {
                        _levelSprites[i].SwitchCollectionAndSprite(_levelSprites[i].collection, munlockedID);
                    }
                }
            }
        }
    }
    
    public void CheckTownPlayable()
    {
        // A town is playable exactly when its first level is unlocked.
        _isPlayable = IsLevelPlayable(0);

        // Survey and demo builds lock every town numbered above SURVEY_TOWN_LIMIT, even if it is
        // otherwise unlocked.
        if(_isPlayable && _id > GlobalVariables.SURVEY_TOWN_LIMIT)
        {
            _isPlayable = !(GlobalVariables.SURVEY_BUILD || GlobalVariables.DEMO_BUILD);
        }
    }

    /// <summary>
    /// A level unlocks when the level before it is done. For index 0 that is the last level of the
    /// previous town; for example, town 3 index 0 looks at town 2 index Length-1. Town 1 index 0
    /// has no predecessor and is always playable.
    /// </summary>
    public bool IsLevelPlayable(int levelIndex)
    {
        if(_id == 1 && levelIndex == 0)
        {
            return true;
        }

        int previousTown = _id;
        int previousLevelIndex = levelIndex - 1;

        if(previousLevelIndex < 0)
        {
            previousLevelIndex = 0;
            previousTown -= 1;
            
            if(previousTown > 0)
            {
                TownData previousTownData = LevelDataManager.GetInstance().GetTownData(previousTown);
                previousLevelIndex = previousTownData._levelList.Length - 1;
            }
        }

        int previousScore = PlayerDataManager.GetInstance().GetActiveProfile().GetScore(previousTown, previousLevelIndex);
        TownData data = LevelDataManager.GetInstance().GetTownData(previousTown);
        LevelData level = LevelDataManager.GetInstance().GetLevelData(data._levelList[previousLevelIndex]);

        // Same "done" rule as the markers: a score above zero for non-interior levels, and the
        // goal score for interior ones.
        if(!level._interior)
        {
            return previousScore > 0;
        }
        else
        {
            return previousScore >= level._goalScore;
        }
    }

    public void Update()
    {
        // Advances the hand animations each frame; they are never removed from the list, only
        // hidden.
        foreach(SpriterAnimatedSprite sprite in _spriters)
        {
            sprite.Update();
        }
    }

    public bool HitTest(float x, float y)
    {
        return _sprite.ColliderHitTest(x, y);
    }

    /// <summary>
    /// Returns true only while an active, playable icon is under the pointer. Moving off the icon
    /// removes the hover look unless the town is selected, so selection keeps it.
    /// </summary>
    public bool MouseMove(float x, float y)
    {
        if(!_active)
        {
            return false;
        }

        if(!_isPlayable)
        {
            return false;
        }

        if(HitTest(x, y))
        {
            SetHovered(true);
            return true;
        }
        else
        {
            if(!_selected)
            {
                SetHovered(false);
            }
        }

        return false;
    }

    public bool MouseDown(float x, float y)
    {
        if(!_active)
        {
            return false;
        }

        // The hit is recorded even for unplayable towns; playability is checked only on release.
        bool hit = HitTest(x, y);
        _hitMouseDown = hit;
        return hit;
    }

    public bool MouseUp(float x, float y)
    {
        if(!_active)
        {
            return false;
        }

        bool hit = HitTest(x, y);
        // A click needs the release on the icon, the press on the icon and a playable town.
        // Otherwise the method reports false even if the release landed on the icon.
        if(hit && _hitMouseDown && _isPlayable)
        {
            if(_clickedTownEvent != null)
            {
                _clickedTownEvent();             
            }
        }
        else
        {
            hit = false;
        }
        // Cleared so the next release needs a new press.
        _hitMouseDown = false;
        return hit;
    }

    // Private Methods
    private void SetHovered(bool hover)
    {
        // Switches only when the current sprite is the opposite cached state, so repeated calls
        // with the same value do nothing.
        if(hover && _currentSpriteID == _normalSpriteID)
        {
            _sprite.SwitchCollectionAndSprite(_sprite.collection, _hovredSpriteID);
            _currentSpriteID = _hovredSpriteID;
        }
        else if(!hover && _currentSpriteID == _hovredSpriteID)
        {
            _sprite.SwitchCollectionAndSprite(_sprite.collection, _normalSpriteID);
            _currentSpriteID = _normalSpriteID;
        }
    }
    
    public void ScaleIcon(float f)
    {
        if(_prevScale == f)
        {
            return;
        }

        _sprite.SetScale(f);
        _prevScale = f;
    }
    
    public void SetSelected(bool val)
    {
        // Selecting forces the hover look on; deselecting clears it. Setting the same value again
        // does nothing.
        if(_selected == val)
        {
            return;
        }
        
        if(_selected && !val)
        {
            SetHovered(false);
        }
        else
        {
            SetHovered(true);
        }
        
        _selected = val;
    }
}

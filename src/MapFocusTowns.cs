/*
 * Runs a town's level-selection panel on the world map. Awake gathers child sprites named level_N
 * into dictionaries keyed by N. SetTownId then loads the town's data and gives each icon a normal
 * sprite and a hover sprite, chosen from the active profile's score, the level's score thresholds
 * and whether the level is unlocked. A level unlocks once the level before it, or the last level
 * of the previous town, has been passed. Mouse handlers swap sprites on hover and select a level
 * on a matching press and release. Show and Hide slide the panel, and the tween's callbacks update
 * the window state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Pairs the sprite ids an icon shows normally and under the mouse. SetIconSprite picks one of the
/// two.
/// </summary>
public struct StructLevelSpriteIds
{
	public int _normal;
	public int _hovered;
	
	public StructLevelSpriteIds(int normal, int hovered)
	{
		_normal		= normal;
		_hovered	= hovered;
	}
}

public class MapFocusedTown : MonoBehaviour
{
    private const int _FIRST_LEVEL = 1;
    private const int _GRAVEYARD_LEVEL = 6;
    
    public TownData _townData;
    public int      _ID;
    /// <summary>
    /// Keyed by the number in each icon's object name, so "level_3" is key 3. The matching index
    /// into the town's level list is the key minus 1.
    /// </summary>
    public Dictionary<int, GMSprite> _levelIcons;
    public Dictionary<int, bool> _levelAccessible;
	/// <summary>
	/// Filled with (0, 0) in Awake. SetTownId and SetCheat then give each icon its real ids.
	/// </summary>
	public Dictionary<int, StructLevelSpriteIds> _levelSpriteIDs;
    /// <summary>
    /// _selectedLevel, _mouseDownLevel and _lastHoveredLevel hold 1-based icon keys, with -1
    /// meaning none.
    /// </summary>
    public int _selectedLevel   = _FIRST_LEVEL;
    public int _mouseDownLevel  = -1;
    
    private int _lastHoveredLevel = -1;

    /// <summary>
    /// When set, IsLevelPlayable reports every level as playable.
    /// </summary>
    public bool _cheatOn = false;
    
    private WindowState _state;
    public List<Transform> _spriterTransforms = new List<Transform>();

    void Start()
    {
    }

    public void Awake()
    {
        if( gameObject == null )
            Debug.Log("MapFocusedTown object is null");
            
        GMSprite[] sprites = gameObject.GetComponentsInChildren<GMSprite>();
        _levelIcons = new Dictionary<int, GMSprite>();
        _levelAccessible = new Dictionary<int, bool>();
		_levelSpriteIDs = new Dictionary<int, StructLevelSpriteIds>();

        for( int i = 0; i < sprites.Length; ++i )
        {
            // parse names to get level ids
            if( sprites[i].gameObject.name.Contains( "level_" ) )
            {
                string id = sprites[i].gameObject.name;
                id = id.Replace( "level_", string.Empty );
                // int.Parse throws on a remainder that is not a whole number, and Add throws when
                // two icons share a number. Every sprite whose name contains level_ therefore
                // needs a unique number.
                int id_val = int.Parse( id );
  
                sprites[i].SetHitBox();
                _levelIcons.Add( id_val, sprites[i] );
				_levelSpriteIDs.Add( id_val, new StructLevelSpriteIds(0, 0));
            }
        }

		// Grab the spriter nodes for level selection.
		_spriterTransforms.Clear();
		// Expects children named spriter1 to spriter3. Missing ones are logged and skipped, so the
		// list may hold fewer than three.
		for( int i = 1; i <= 3; i++ )
		{
			string spriterName = "spriter" + i.ToString();
			Transform t = gameObject.transform.FindChild( spriterName );
			if( t )
			{
				_spriterTransforms.Add( t );
			}
			else
			{
				Debug.LogError( "Focused towns, Cannot find: " + spriterName );
			}
		}

        // With _selectedLevel at its default of 1, this takes the same-level branch. It only sets
        // the profile's current level index to 0, and allowPlay false keeps the level from
        // opening.
        SetSelectedLevel(_FIRST_LEVEL, false);
        _selectedLevel = _FIRST_LEVEL;
        _mouseDownLevel = -1;
        _lastHoveredLevel = -1;
        _cheatOn = false;
    }

    public void SetTownId( int id )
    {
        GMTween tween = gameObject.GetComponent<GMTween>();
        // Prepares the slide-in tween and routes its finish callbacks to Shown and Hidden, which
        // drive the window state.
        tween.SetupFromAbove(1.5f );
        tween._time = 0.33f;
        tween._windowShowEvent = Shown;
        tween._windowHideEvent = Hidden;
        _state = WindowState.HIDDEN;
        LogY();        
        
        _ID = id;
        // _ID must be set before the sprite refresh below, because IsLevelPlayable reads it.
        _townData = LevelDataManager.GetInstance().GetTownData( _ID );
        
        if( _levelIcons.Count <= 0 )
            return;
            
        // init normal state
        int normal_bronze = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_bronze");
        int normal_silver = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_silver");
        int normal_gold = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_gold");
        int normal_locked = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_locked");
        int normal_unlocked = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_unlocked");
        int normal_bronze_h = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_bronze_h");
		int normal_silver_h = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_silver_h");
		int normal_gold_h = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_gold_h");
		int normal_locked_h = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_locked_h");
		int normal_unlocked_h = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_unlocked_h");
        
        // init mini game states
        int mini_success = _levelIcons[_GRAVEYARD_LEVEL].collection.GetSpriteIdByName("minigame_success");
        int mini_unlocked = _levelIcons[_GRAVEYARD_LEVEL].collection.GetSpriteIdByName("minigame_unlocked");
        int mini_locked = _levelIcons[_GRAVEYARD_LEVEL].collection.GetSpriteIdByName("minigame_locked");
   		int mini_success_h = _levelIcons[_GRAVEYARD_LEVEL].collection.GetSpriteIdByName("minigame_success_h");
		int mini_unlocked_h = _levelIcons[_GRAVEYARD_LEVEL].collection.GetSpriteIdByName("minigame_unlocked_h");
		int mini_locked_h = _levelIcons[_GRAVEYARD_LEVEL].collection.GetSpriteIdByName("minigame_locked_h");
        
        // refresh our current theme
        foreach( int key in _levelIcons.Keys )
        {
            int currentLevelIndex = key - 1;
            
            int currentScore = PlayerDataManager.GetInstance().GetActiveProfile().GetScore( _ID, currentLevelIndex );
            // The score is read before this check. Icons beyond the town's level list keep
            // whatever sprite and ids they already had.
            if( currentLevelIndex >= _townData._levelList.Length )
                continue;
                
            LevelData data = LevelDataManager.GetInstance().GetLevelData( _townData._levelList[currentLevelIndex] );
            // change the sprite
            if( data._interior )
            {
                // Thresholds are tested from the highest down. With goal 1000, expert 2000 and
                // perfect 3000, a score of 2500 shows silver.
                if( currentScore >= data._perfectScore)
				{
                     _levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, normal_gold);
                   		_levelSpriteIDs[key] = new StructLevelSpriteIds(normal_gold, normal_gold_h);
				}
                else if( currentScore >= data._expertScore)
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, normal_silver);
                        _levelSpriteIDs[key] = new StructLevelSpriteIds(normal_silver, normal_silver_h);
				}
                else if( currentScore >= data._goalScore)
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, normal_bronze);
                        _levelSpriteIDs[key] = new StructLevelSpriteIds(normal_bronze, normal_bronze_h);
				}
                else if( IsLevelPlayable( currentLevelIndex ) )
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, normal_unlocked);
                    	_levelSpriteIDs[key] = new StructLevelSpriteIds(normal_unlocked, normal_unlocked_h);
				}
                else
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, normal_locked);
                  		_levelSpriteIDs[key] = new StructLevelSpriteIds(normal_locked, normal_locked_h);
				}
            }
            else // (it`s a game)
            {
                // Mini-games have no medal tiers, so any positive score counts as success.
                if( currentScore > 0 )
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, mini_success);
                    	_levelSpriteIDs[key] = new StructLevelSpriteIds(mini_success, mini_success_h);
				}
                else if( IsLevelPlayable( currentLevelIndex ) )
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, mini_unlocked);
                    	_levelSpriteIDs[key] = new StructLevelSpriteIds(mini_unlocked, mini_unlocked_h);
				}
                else
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, mini_locked);
                    	_levelSpriteIDs[key] = new StructLevelSpriteIds(mini_locked, mini_locked_h);
				}

            }
        }
    }

    public void SetStartY()
    {
        GMTween tween = gameObject.GetComponent<GMTween>();
        Vector3 pos = gameObject.transform.localPosition;
        // Sets the panel's y to the tween's _showStartY, leaving x and z as they are.
        pos.y = tween._showStartY;
        gameObject.transform.localPosition = pos;
    }

    public void LogY()
    {
    }
    
    /// <summary>
    /// Unlocks every unfinished level; icons beyond the town's level list are left as they are.
    /// </summary>
    public void SetCheat()
    {
        _cheatOn = true;
        // refresh our current theme
        int normal_unlocked = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_unlocked");
		int normal_unlocked_h = _levelIcons[_FIRST_LEVEL].collection.GetSpriteIdByName("normal_unlocked_h");
        
        int mini_unlocked = _levelIcons[_GRAVEYARD_LEVEL].collection.GetSpriteIdByName("minigame_unlocked");
		int mini_unlocked_h = _levelIcons[_GRAVEYARD_LEVEL].collection.GetSpriteIdByName("minigame_unlocked_h");
        
        foreach( int key in _levelIcons.Keys )
        {
            int currentLevelIndex = key - 1;
            
            
            int currentScore = PlayerDataManager.GetInstance().GetActiveProfile().GetScore( _ID, currentLevelIndex );
            if( currentLevelIndex >= _townData._levelList.Length )
                continue;
            LevelData data = LevelDataManager.GetInstance().GetLevelData( _townData._levelList[currentLevelIndex] );
            
            // change the sprite
            if( data._interior )
            {
                // Only levels below their goal score change sprite. Medal sprites on finished
                // levels stay.
                if( currentScore < data._goalScore) // lvl not played
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, normal_unlocked);
                   		_levelSpriteIDs[key] = new StructLevelSpriteIds(normal_unlocked, normal_unlocked_h);
				}
            }
            else { 
                if( currentScore <= 0 ) // lvl not played 
				{
					_levelIcons[key].SwitchCollectionAndSprite(_levelIcons[key].collection, mini_unlocked);
                    	_levelSpriteIDs[key] = new StructLevelSpriteIds(mini_unlocked, mini_unlocked_h);
				}
            }
        }
    }
    
    public bool IsLevelPlayable( int levelIndex )
    {
        if( _cheatOn )
            return true;
            
        // The first level of town 1 has no predecessor and is always open.
        if( _ID == 1 && levelIndex == 0 )
            return true;

        int prevTown_ID = _ID;
        // Otherwise the predecessor is the previous level in this town or, for index 0, the last
        // level of the town before it. For example, town 3 index 0 checks town 2 at its last
        // index.
        int prevLevelIndex = levelIndex - 1;
        if( prevLevelIndex < 0 )
            prevTown_ID--;

        if( prevTown_ID < 1 )
            return false;
            
        TownData townData = LevelDataManager.GetInstance().GetTownData( prevTown_ID );
        if( prevLevelIndex < 0 )
            prevLevelIndex = townData._levelList.Length - 1;
            
        int prevScore = PlayerDataManager.GetInstance().GetActiveProfile().GetScore( prevTown_ID, prevLevelIndex );
        LevelData levelData = LevelDataManager.GetInstance().GetLevelData( townData._levelList[prevLevelIndex] );
        
        // An interior predecessor must reach its goal score, while a mini-game predecessor needs
        // only a positive score.
        bool isPlayable = prevScore >= levelData._goalScore;
        if( !levelData._interior )
            isPlayable = prevScore > 0;
            
        return isPlayable;
    }
    
    public int GetPlayableLevelIndex()
    {
        // When the selected level is playable, this returns 1 and leaves _selectedLevel unchanged,
        // whichever level is selected.
        if( IsLevelPlayable( _selectedLevel - 1 ) )
            return 1;
                
        TownData townData = LevelDataManager.GetInstance().GetTownData( _ID );
        int returnIndex = 0;
        
        // Counts levels from the start of the town whose score meets _goalScore, mini-games
        // included, and stops at the first that falls short. If indices 0 and 1 meet it and 2 does
        // not, key 3 is selected. If every level meets it, the key is one past the last level and
        // may have no icon.
        for( int i = 0; i < _townData._levelList.Length; ++i )
        {
            int prevScore = PlayerDataManager.GetInstance().GetActiveProfile().GetScore( _ID, i );
            LevelData levelData = LevelDataManager.GetInstance().GetLevelData( townData._levelList[i] );
            
            if( prevScore >= levelData._goalScore)
            {
                returnIndex++;      
            }
            else
            {
                break;
            }
        }
        
        _selectedLevel = returnIndex + 1;
        return _selectedLevel;
    }
    
    void Update()
    {
    }
    
    public void SetSelectedLevel( int selected, bool allowPlay = true)
    {
        
        // second click on the same level.
        if( _selectedLevel == selected )
        {
            PlayerDataManager.GetInstance().GetActiveProfile()._currentLevelIndex = _selectedLevel-1;
            if( allowPlay )
            {
                WorldMapManager.GetInstance().GoToLevel();
            }
            return;
        }        
        
        if( selected < 1 )
            selected = 1;

        // A locked level is ignored, and the current selection stays.
        if( !IsLevelPlayable( selected - 1 ) )
            return;
            
        
        _selectedLevel = selected;
        
        if( _levelIcons.ContainsKey( _selectedLevel ) )
			WorldMapManager.GetInstance().ShowSelectedEffect(_levelIcons[_selectedLevel].GetGameObject());
        
        // The profile stores the 0-based level index, one less than the icon key.
        PlayerDataManager.GetInstance().GetActiveProfile()._currentLevelIndex = _selectedLevel-1;
    }
    
    public void RefreshScalingAnimations()
    {
		// if our focused town is the first town, and we cant reach our selected level, auto switch to the first level.
		if( !_levelIcons.ContainsKey( _selectedLevel ) )
		{
			// Falls back to key 1 whenever the selected key has no icon, such as a key one past
			// the last level.
			_selectedLevel = 1;
		}
        
        if( _levelIcons.ContainsKey( _selectedLevel ) )
            WorldMapManager.GetInstance().ShowSelectedEffect(_levelIcons[_selectedLevel].GetGameObject());
    }
    
    // -- mouse handling
    public void MouseMove( float x, float y )
    {
        if( !gameObject.active)
            return;
            
        bool hit = false;
        
        int oldHover = _lastHoveredLevel;
        // Every icon is tested, so if hit boxes overlap, the last hit in enumeration order becomes
        // the hovered level.
        foreach( int key in _levelIcons.Keys )
        {
            if( _levelIcons[ key ].HitTest(x, y) )
            {
                WorldMapManager.GetInstance().ShowHoverEffect( _levelIcons[ key ].GetGameObject(), key == _GRAVEYARD_LEVEL );
                hit = true;
                _lastHoveredLevel = key;
            }
        }
        
        if( !hit )
        {
            WorldMapManager.GetInstance().HideHoverEffect();
            _lastHoveredLevel = -1;
        }
        
        // On a change, the old icon returns to its normal sprite and the new one takes its hover
        // sprite. SetIconSprite ignores -1, so moving onto or off empty space swaps only one icon.
        if( oldHover != _lastHoveredLevel )
        {
            SetIconSprite( oldHover, false );   
            SetIconSprite( _lastHoveredLevel, true );
            AppManager.GetInstance().PlaySFX( "button_hover", false );
        }
    }
    
    public bool MouseDown( float x, float y )
    {
        // Hover is cleared first, so a press on empty space leaves nothing hovered. Returns true
        // only when an icon took the press.
        _lastHoveredLevel = -1;
        foreach ( int key in _levelIcons.Keys )
        {
            if( _levelIcons[key].HitTest(x, y) )
            {
                _mouseDownLevel = key;
                _lastHoveredLevel = key;
                return true;
            }
        }
        
        return false;
    }
    
    public bool MouseUp( float x, float y )
    {
        int clickLevel = -1;
        
        foreach( int key in _levelIcons.Keys )
        {
            if( _levelIcons[ key ].HitTest(x, y) )
            {
                clickLevel = key;
                break;
            }
        }

        // A click counts only when the release lands on the same icon that was pressed.
        if( clickLevel != -1 && clickLevel == _mouseDownLevel )
        {
            SetSelectedLevel( clickLevel );
            AppManager.GetInstance().PlaySFX( "button_click", false );
            return true;
        }
        
        return false;
    }
    
    private void SetIconSprite( int id, bool hovered )
    {   
        if( _levelIcons.ContainsKey( id ) )
        {
            int spriteID = 0;
			if( hovered )
			{
				spriteID = _levelSpriteIDs[id]._hovered;
			}
			else
			{
				spriteID = _levelSpriteIDs[id]._normal;
			}
            _levelIcons[id].SwitchCollectionAndSprite(_levelIcons[id].collection, spriteID);
        }
    }
    
    // -- window state --
    public void Hide()
    {
        gameObject.GetComponent<GMTween>().Hide();
        // Shown returns early while the state is LEAVING, so a show completion that arrives after
        // Hide changes nothing.
        _state = WindowState.LEAVING;
    }

    public void Show()
    {
        gameObject.GetComponent<GMTween>().Show();
        _state = WindowState.ENTERING;
    }

    public void Shown()
    {
        if (_state == WindowState.LEAVING)
            return ;
            
        _state = WindowState.NORMAL;
        // Re-applies the selection effect and updates every icon's hit box for where the panel now
        // sits.
        RefreshScalingAnimations();
        if( _levelIcons.ContainsKey( _selectedLevel ) )
        	WorldMapManager.GetInstance().ShowSelectedEffect(_levelIcons[_selectedLevel].GetGameObject());
        
        foreach( int key in _levelIcons.Keys )
        {
            _levelIcons[key].UpdateHitBox();
        }
    }

    public void Hidden()
    {
        // Deactivating the panel also makes MouseMove ignore input until it is shown again.
        gameObject.SetActiveRecursively( false );
        _state = WindowState.HIDDEN;
    }
    
    public WindowState GetState()
    {
        return _state;
    }
}

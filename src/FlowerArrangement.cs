/*
 * Runs a flower-placing microgame. The window passes setup, show and pointer events to a
 * FlowerBoquet. The bouquet lays out FlowerItem targets from FlowerArrangementData, fills
 * FlowerMenu buttons with flower types and makes one target ACTIVE per interval. Clicking a menu
 * moves its icon toward the active target; a matching type locks the bouquet until the icon
 * arrives, then CurrentTargetHit removes that target, and the game is won when none remain. The
 * call order is Initialize, then Setup or Setup_Test, then Shown. FlowerItemEditorManager loads,
 * edits and saves the same flower positions in edit mode.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using UnityEngine;

public class FlowerArrangement : MicrogamesWindow
{
	private const string INSTRUCTION_TEXT = "MICROGAME_FLOWER";

	private FlowerBoquet _flowerBoquet;

	//////////////////////////////////////////////////////////

	public FlowerArrangement() 
	{
		// The window owns this prefab instance; Initialize later looks up the FlowerBoquet inside
		// it, so the prefab must contain one.
		_gameObject = (GameObject)UnityEngine.Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Microgame/FlowerArrangement"));
		_gameObject.name = "FlowerArrangement";
		
		_uiType = UI_Type.MG_FLOWER;
	}


	public override void Initialize()
	{
		// The bouquet is wired to this window before its own Initialize, since its input handlers
		// read _mainWindow._endFlag and it reports the win through the window.
		_flowerBoquet = _gameObject.GetComponentInChildren<FlowerBoquet>();
		_flowerBoquet.SetMainWindow(this);
		_flowerBoquet.Initialize();

		InitializeBase();
	}
	
	public override void SetupMicrogame_Test(int testLevel)
	{
		_testMode = true;

		// Only the test path activates the hierarchy here; the station path leaves activation
		// alone.
		_gameObject.SetActiveRecursively(true);
		SetupBase(INSTRUCTION_TEXT);

		_flowerBoquet.Setup_Test(testLevel);
	}

	public override void SetupMicrogame(Station station)
	{
		_station = station;
		SetupBase(INSTRUCTION_TEXT);

		// The _activityVariable of the zombie's current activity selects which flower data set is
		// played.
		_flowerBoquet.Setup(_station._zombie);
	}

	public override void AssignButtonFunctions() 
	{
		// No buttons are bound: all input arrives through the mouse overrides below.
		return;
		
	}

	public override void Destroy()
	{
		return;
	}

	public override void Shown()
	{
		ShownBase();

		_flowerBoquet.Shown();

		// The timer length comes from the data loaded in Setup, so Shown must follow a Setup call
		// or _flowerData is still null.
		float time = _flowerBoquet.GameTime;
		_timer.StartTimer(time);
	}
	
	////////////////////////////////

	public override bool MouseUp(float x, float y)
	{
		// While paused the bouquet gets no input, but the base handler still runs and its result
		// is returned.
		if(!_paused)
		{
			_flowerBoquet.MouseUp(x, y);
		}
		return base.MouseUp(x, y);
	}

	public override void MouseMove(float x, float y)
	{
		// Unlike MouseUp and MouseDown, a paused move also skips the base handler.
		if(_paused)
		{
			return;
		}

		_flowerBoquet.MouseMove(x, y);
		base.MouseMove(x, y);
	}

	public override bool MouseDown(float x, float y)
	{
		if(!_paused)
		{
			_flowerBoquet.MouseDown(x, y);
		}
		return base.MouseDown(x, y);
	}

	////////////////////////////////

}


public class FlowerBoquet : MonoBehaviour
{
	/// <summary>
	/// Used only to read _endFlag and to report the win.
	/// </summary>
	private MicrogamesWindow _mainWindow;

	private FlowerArrangementData _flowerData;
	/// <summary>
	/// One menu per FlowerMenuPos found under this object; two menus with the same position would
	/// make Dictionary.Add throw.
	/// </summary>
	private Dictionary<FlowerMenuPos, FlowerMenu> _flowerChoices;

	private List<FlowerPositions> _flowerAnswers;
	/// <summary>
	/// Pooled target sprites reused across setups; sprites beyond the current data are kept but
	/// marked UNUSED.
	/// </summary>
	private List<FlowerItem> _flowerSprites;

	/// <summary>
	/// Play order of the remaining targets; hits remove entries, and the game is won when it is
	/// empty.
	/// </summary>
	private List<FlowerItem> _flowerChoiceList;
	/// <summary>
	/// -1 means no target has been picked yet; otherwise an index into _flowerChoiceList.
	/// </summary>
	private int _activeFlowerIdx = -1;
	/// <summary>
	/// Seconds left before Update moves on to the next target.
	/// </summary>
	private float _currentIntervalTime;

	private bool _playing;
	/// <summary>
	/// Set from the moment a correct flower is launched until CurrentTargetHit; it freezes both the
	/// countdown and input.
	/// </summary>
	private bool _selectionLock;

	
	///////////////
	#region properties

	public float GameTime
	{
		get
		{	
			return _flowerData.gameTime;
		}
	}

	#endregion
	///////////////

	public void SetMainWindow(MicrogamesWindow window)
	{
		_mainWindow = window;
	}

	public void Initialize()
	{
		InitializeSprites();

		if(_flowerAnswers == null)
		{
			_flowerAnswers = new List<FlowerPositions>();
		}
		
		if(_flowerSprites == null)
		{
			_flowerSprites = new List<FlowerItem>();
		}
	}
	
	private void InitializeSprites()
	{
		// Built once, so later Initialize calls reuse the map; the true argument includes inactive
		// menus.
		if(_flowerChoices == null)
		{
			_flowerChoices = new Dictionary<FlowerMenuPos, FlowerMenu>();
			FlowerMenu[] children = gameObject.GetComponentsInChildren<FlowerMenu>(true);
			foreach(FlowerMenu flowerObj in children)
			{
				_flowerChoices.Add(flowerObj._position, flowerObj);
				flowerObj.Initialize(this);
			}
		}
	}

	////////////////////////////////

	public void Setup_Test(int testLevel)
	{
		_flowerData = MicrogameManager.GetInstance().GetFlowerData(testLevel);
		SetupFlowerArrangement();
	}

	public void Setup(Zombie zombie) 
	{
		_flowerData = MicrogameManager.GetInstance().GetFlowerData(zombie.GetCurrentActivity()._activityVariable);
		SetupFlowerArrangement();
	}
	
	/// <summary>
	/// Items are loaded before Show so each sprite's active flag matches its state, and the first
	/// target is picked without hiding anything.
	/// </summary>
	private void SetupFlowerArrangement()
	{
		LoadFlowerItems();
		SetupMenu();

		Show();
		GetNextTargetItem(false);
	}

	private void LoadFlowerItems()
	{
		// i counts data entries and ends as the number of sprites in use. Example: with 5 pooled
		// sprites and 3 flowers, sprites 0 to 2 are reloaded and the loop below marks 3 and 4
		// UNUSED; with 3 sprites and 5 flowers, all 3 are reloaded and 2 new ones are created.
		int i = 0;
		foreach(FlowerPositions data in _flowerData.flowers)
		{
			i++;
			if(i <= _flowerSprites.Count)
			{
				_flowerSprites[i-1].Load(data);
				continue;
			}

			GameObject flowerInstance = (GameObject)UnityEngine.Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Microgame/FlowerItem"));
			flowerInstance.name = data.type.ToString();
			flowerInstance.transform.parent = gameObject.transform;
			
			FlowerItem flowerBase = flowerInstance.GetComponent<FlowerItem>();
			flowerBase.Load( data );
			_flowerSprites.Add( flowerBase );
		}

		for(; i < _flowerSprites.Count; i++)
		{
			_flowerSprites[i].SetState(FlowerItem.State.UNUSED);
		}

		// Resetting to -1 makes the first GetNextTargetItem land on index 0.
		_activeFlowerIdx = -1;
		LoadChoiceList();
	}

	private void LoadChoiceList()
	{
		if(_flowerChoiceList == null)
		{
			_flowerChoiceList = new List<FlowerItem>();
		}
		else
		{
			_flowerChoiceList.Clear();
		}

		// Only sprites loaded from the current data take part; Load left each of them HIDDEN.
		List<FlowerItem> tempItemHolder = new List<FlowerItem>();
		foreach(FlowerItem item in _flowerSprites)
		{
			if(item.CurrentState == FlowerItem.State.UNUSED)
			{
				continue;
			}
			tempItemHolder.Add(item);
		}


		int total = tempItemHolder.Count;
		for(int i = 0; i < total; i++)
		{
			// Random mode draws without replacement from the remaining items, giving a shuffle;
			// otherwise the pooled order is kept. Integer Random.Range excludes its upper bound,
			// so newIdx is always valid.
			if(_flowerData.randomizeSequence)
			{
				int newIdx = UnityEngine.Random.Range(0, tempItemHolder.Count);
				_flowerChoiceList.Add(tempItemHolder[newIdx]);
				tempItemHolder.RemoveAt(newIdx);
				continue;
			}

			_flowerChoiceList.Add(tempItemHolder[0]);
			tempItemHolder.RemoveAt(0);
		}
	}

	private void SetupMenu()
	{
		// Random mode deals one data item to every menu position, so menuItems needs at least as
		// many entries as there are menus; extra items go unused.
		if(_flowerData.randomizeMenu)
		{
			List<FlowerMenuItem> temp = new List<FlowerMenuItem>( _flowerData.menuItems.Values );
			foreach(FlowerMenuPos position in _flowerChoices.Keys)
			{
				int idx = UnityEngine.Random.Range(0, temp.Count);
				_flowerChoices[position].Setup(temp[idx]);
				temp.RemoveAt(idx);
			}
			return;
		}

		// Ordered mode touches only positions present in the data, and each must exist in
		// _flowerChoices or the indexer throws.
		foreach(FlowerMenuPos position in _flowerData.menuItems.Keys)
		{
			_flowerChoices[position].Setup( _flowerData.menuItems[position] );
		}
	}

	////////////////////////////////
	
	public void Show()
	{
		// FlowerMenu.Show only hides menus whose type is NONE.
		foreach(FlowerMenuPos position in _flowerData.menuItems.Keys)
		{
			_flowerChoices[position].Show();
		}

		// UNUSED sprites are deactivated here.
		foreach(FlowerItem item in _flowerSprites)
		{
			item.Show();
		}
	}

	public void Shown()
	{
		foreach(FlowerMenuPos position in _flowerData.menuItems.Keys)
		{
			_flowerChoices[position].Shown();
		}

		// Enables the interval countdown in Update.
		_playing = true;
	}
	
	////////////////////////////////

	public bool MouseDown(float x, float y)
	{
		// Input is ignored once the window has ended or while a correct flower is in flight.
		if(_mainWindow._endFlag || _selectionLock)
		{
			return false;
		}

		// The first menu whose background claims the press consumes it.
		foreach(FlowerMenu menu in _flowerChoices.Values)
		{
			if(menu.MouseDown(x, y))
			{
				return true;
			}
		}

		return false;
	}

	public void MouseMove(float x, float y)
	{
		if(_mainWindow._endFlag || _selectionLock)
		{
			return;
		}

		// Every menu receives moves so each can update its own hover.
		foreach(FlowerMenu menu in _flowerChoices.Values)
		{
			menu.MouseMove(x, y);
		}
	}

	public bool MouseUp(float x, float y)
	{
		if(_mainWindow._endFlag || _selectionLock)
		{
			return false;
		}

		foreach(FlowerMenu menu in _flowerChoices.Values)
		{
			if(menu.MouseUp(x, y))
			{
				return true;
			}
		}

		return false;
	}


	////////////////////////////////

	private void Update()
	{
		// Nothing cycles before Shown, after the win, or during a locked hit.
		if(!_playing || _selectionLock)
		{
			return;
		}

		_currentIntervalTime -= Time.deltaTime;
		// Example: with interval 2 the active target changes about every 2 seconds; any overshoot
		// below zero is dropped, because the time is reset rather than added.
		if(_currentIntervalTime <= 0)
		{
			GetNextTargetItem(true);
		}
	}

	private void GetNextTargetItem( bool hidePrevious )
	{
		// hidePrevious is false on the first pick and after a hit, where the index is -1 or the
		// old entry is already removed.
		if(_activeFlowerIdx != -1 && hidePrevious)
		{
			_flowerChoiceList[_activeFlowerIdx].SetState(FlowerItem.State.HIDDEN);
		}

		// Wraps around: with 3 targets, index 2 advances to 0. An empty list would make the access
		// below throw, so at least one target is required.
		_activeFlowerIdx++;
		if(_activeFlowerIdx >= _flowerChoiceList.Count)
		{
			_activeFlowerIdx = 0; //loop around
		}

		_flowerChoiceList[_activeFlowerIdx].SetState(FlowerItem.State.ACTIVE);
		_currentIntervalTime = _flowerData.interval;
	}


	public Vector2 GetCurrentTargetPosition()
	{
		// Vector3.zero converts to a zero Vector2, the fallback when no target is active.
		Vector2 position = Vector3.zero;
		if(_activeFlowerIdx != -1 && _activeFlowerIdx < _flowerChoiceList.Count)
		{
			position = _flowerChoiceList[_activeFlowerIdx].GetAbsolutePosition();
		}
		return position;
	}

	public FlowerType GetCurrentTargetType()
	{
		// NONE when no target is active; FlowerMenu treats NONE as never matching.
		FlowerType type = FlowerType.NONE;
		if(_activeFlowerIdx != -1 && _activeFlowerIdx < _flowerChoiceList.Count)
		{
			type = _flowerChoiceList[_activeFlowerIdx].Type;
		}
		return type;
    }

	public void SetTargetSelectionLock()
	{
		_selectionLock = true;
	}

	/// <summary>
	/// Removing the entry leaves _activeFlowerIdx pointing at the next spot, so it steps back one
	/// for GetNextTargetItem to add it again. The lock is released last, so Update and input
	/// restart only once the next spot is set.
	/// </summary>
	public void CurrentTargetHit()
	{
		// SHOWN gives the sprite its plain icon before it leaves the play list. Example: with list
		// A,B,C and B active, removing B leaves A,C, the index drops from 1 to 0 and the next pick
		// is C; if C was active, the index drops to 1 and wraps to A.
		_flowerChoiceList[_activeFlowerIdx].SetState(FlowerItem.State.SHOWN);
		_flowerChoiceList.RemoveAt(_activeFlowerIdx);

		if(_flowerChoiceList.Count == 0)
		{
			// Stops Update before the win is reported, so no further target is activated.
			_playing = false;
			_mainWindow.MicrogameWon();
			_mainWindow.PlayDefaultUltraLoca();

			AchievementManager.GetInstance().Trigger( AchievementTriggerType.MIC_FLOWER );
		}
		else
		{
			_activeFlowerIdx--;
			GetNextTargetItem(false);
		}

		_selectionLock = false;
	}
}


public class FlowerItem : GMSpriteObject
{
	/// <summary>
	/// UNUSED sprites are deactivated by Show; HIDDEN shows the outline, ACTIVE the glow of the
	/// current target, and SHOWN the plain icon of a hit target.
	/// </summary>
	public enum State
	{
		UNUSED = 0,
		HIDDEN,
		ACTIVE,
		SHOWN
	}

	private const string OUTLINE_SUFFIX = "_outline";
	private const string ACTIVE_SUFFIX = "_glow";

	///////////////

	private State _currentState;
	private FlowerType _flowerType;

	///////////////

	#region properties

	public State CurrentState
	{
		get
		{
			return _currentState;
		}
	}

	public FlowerType Type
	{
		get
		{
			return _flowerType;
		}
		
		set
		{
			// Setting the same type does nothing. A new type applies the plain icon and renames
			// the object, unlike SetType, which applies the outline and leaves the name.
			if(_flowerType == value)
			{
				return;
			}

			_flowerType = value;
			SetSpriteDetails("SpriteCollections/microgames/flowerarrangement", FlowerMenu.FlowerIcons[value]);
			gameObject.name = value.ToString();
		}
	}

	#endregion

	public void Load(FlowerPositions data)
	{
		// Assigns HIDDEN directly rather than through SetState, so a later SetState(HIDDEN) does
		// nothing; the outline from SetType is already showing.
		_currentState = State.HIDDEN;
		SetType(data.type);
		gameObject.transform.localPosition = data.position;
	}

	public void SetType(FlowerType type)
	{
		_flowerType = type;
		SetSpriteDetails("SpriteCollections/microgames/flowerarrangement", FlowerMenu.FlowerIcons[type] + OUTLINE_SUFFIX);
	}

	public void SetState(State newState)
	{
		// Repeating the current state leaves the sprite untouched.
		if(newState == _currentState)
		{
			return;
		}
		
		_currentState = newState;
		
		// UNUSED and SHOWN both keep the plain icon name.
		string spriteToUse = FlowerMenu.FlowerIcons[_flowerType];
		if(_currentState == State.HIDDEN)
		{
			spriteToUse += OUTLINE_SUFFIX;
		}
		else if(_currentState == State.ACTIVE)
		{
			spriteToUse += ACTIVE_SUFFIX;
		}
				
		SetSpriteDetails("SpriteCollections/microgames/flowerarrangement", spriteToUse);
	}

	////////////////////////
	
	public void Show()
	{
		// Activation depends only on state; SHOWN also reapplies the plain sprite.
		gameObject.SetActiveRecursively(_currentState != State.UNUSED);
		if(_currentState == State.SHOWN)
		{
			SetSpriteDetails("SpriteCollections/microgames/flowerarrangement", FlowerMenu.FlowerIcons[_flowerType]);
		}
	}
}


/// <summary>
/// ExecuteInEditMode lets this component's callbacks run outside play mode, where Destroy is not
/// allowed; that is why DestroyImmediate is used below.
/// </summary>
[ExecuteInEditMode]
public class FlowerItemEditorManager : MonoBehaviour
{
	private FlowerArrangementData _data;
	public List<FlowerItem> _flowerItems;

	public FlowerArrangementData Data
	{
		get
		{
			return _data;
		}
	}
		
	public bool IsLoaded
	{
		get
		{
			return _data != null;
		}
	}

	/// <summary>
	/// Data set id that Reload passes to GetFlowerData.
	/// </summary>
	public int _dataID = 1;

	public void Add()
	{
		FlowerPositions posData;
		posData.position = new Vector3(0.0f, 0.0f, -0.09999847f);
		posData.type = FlowerType.ROSE;
		CreateFlowerItem(posData);
	}

	public void Clear()
	{
		if(_flowerItems == null)
		{
			_flowerItems = new List<FlowerItem>();
		}
		else
		{
			// The null checks skip items already deleted by hand in the scene.
			foreach(FlowerItem item in _flowerItems)
			{
				if(item != null && item.gameObject != null)
				{
					DestroyImmediate(item.gameObject);
				}
			}
			_flowerItems.Clear();
		}
		
		_data = null;
	}

	public void Reload()
	{
		Clear();
		_data = MicrogameManager.GetInstance().GetFlowerData(_dataID);
		FlowerMenu.InitializeStatic();

		// One item is built per saved flower, so the scene mirrors the loaded data.
		foreach(FlowerPositions item in _data.flowers)
		{
			CreateFlowerItem(item);
		}
	}

	private void CreateFlowerItem(FlowerPositions data)
	{
		GameObject flowerInstance = (GameObject)UnityEngine.Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Microgame/FlowerItem"));
		flowerInstance.name = data.type.ToString();
		flowerInstance.transform.parent = gameObject.transform;

		FlowerItem flowerBase = flowerInstance.GetComponent<FlowerItem>();
		flowerBase.Awake();
		flowerBase.Load( data );
		// Load leaves the item HIDDEN with its outline; SHOWN switches it to the plain icon for
		// editing.
		flowerBase.SetState( FlowerItem.State.SHOWN );
		_flowerItems.Add( flowerBase );	
	}

	public void DeleteFlowerItem( FlowerItem fItem )
	{
		// Items this manager did not create are neither removed nor destroyed.
		if( _flowerItems.Contains(fItem) )
		{
			_flowerItems.Remove(fItem);
			if(fItem != null && fItem.gameObject != null)
			{
				DestroyImmediate(fItem.gameObject);
			}
		}
	}

	public void LoadPositions()
	{
		Reload();
	}

	public void SavePositions()
	{
		// Replaces the saved list with the current items in list order, so hand-moved transforms
		// and Type changes get written; _data must be loaded first (see IsLoaded).
		_data.flowers.Clear();
		foreach(FlowerItem item in _flowerItems)
		{
			// FlowerPositions is a value type, so each item's values are copied into the data
			// list.
			FlowerPositions posData;
			posData.position = item.gameObject.transform.localPosition;
			posData.type = item.Type;
			_data.flowers.Add(posData);
		}
		
		_data.Save();
	}
}


public class FlowerMenu : MonoBehaviour
{
	public const string FLOWER_COLLECTION = "SpriteCollections/microgames/flowerarrangement";

	/// <summary>
	/// Icon translation speed, applied in Shown.
	/// </summary>
	private const float RETURN_SPEED = 800.0f;

	private const string MENU_BG_DEFAULT = "panel_tiny";
	private const string MENU_BG_HOVER = "panel_tiny_hover";
	private const string ITEM_ICON_HOVER = "_hover";

	/// <summary>
	/// IDLE accepts clicks; MOVING_TO_POSITION and RETURNING track the icon's two trips; HIDDEN
	/// follows a hit when hideOnCorrect is set.
	/// </summary>
	private enum State
	{
		IDLE,
		MOVING_TO_POSITION,
		RETURNING,
		HIDDEN
	}

	/// <summary>
	/// Shared by all menus and by FlowerItem, and built on first use.
	/// </summary>
	static private Dictionary<FlowerType, string> ICON_NAMES;
	static public Dictionary<FlowerType, string> FlowerIcons
	{
		get
		{
			if(ICON_NAMES == null)
			{
				InitializeStatic();
			}
			return ICON_NAMES;
		}
	}

	////////////////////

	public FlowerMenuPos _position;

	private FlowerBoquet _parentWindow;
	
	private GMSpriteObject _backgroundPanel;
	private GMSpriteObject _flowerIcon;

	private FlowerType _flowerType;
	private bool _hideOnCorrect;
	private State _state;
	
	////////////////////

	public void Initialize(FlowerBoquet parent)
	{
		InitializeStatic();
	
		GMSpriteObject[] sprites = gameObject.GetComponentsInChildren<GMSpriteObject>();
		foreach(GMSpriteObject obj in sprites)
		{
			// Children are matched by object name: "bg" is the clickable panel and "item" the
			// flower icon.
			if(obj.name == "bg")
			{
				_backgroundPanel = obj;
				continue;
			}

			if(obj.name == "item")
			{
				_flowerIcon = obj;
				continue;
			}
		}

		_parentWindow = parent;
	}

	static public void InitializeStatic()
	{
		if(ICON_NAMES == null)
		{
			ICON_NAMES = new Dictionary<FlowerType, string>();
			ICON_NAMES.Add( FlowerType.NONE, string.Empty );	//NOTE: SHOULD *NOT* try to set this out
			ICON_NAMES.Add( FlowerType.ROSE, "pieces-roses" );
			ICON_NAMES.Add( FlowerType.DAISY, "pieces-daisy" );
			ICON_NAMES.Add( FlowerType.CALLALILY, "pieces-callaliliy" );
			ICON_NAMES.Add( FlowerType.DAFFODIL, "pieces-daffodil" );
			ICON_NAMES.Add( FlowerType.SWEETPEA, "pieces-sweetpea" );
		}
	}

	////////////////////

	public void Setup(FlowerMenuItem data)
	{
		_hideOnCorrect = data.hideOnCorrect;
		UpdateSprites(data.type);
	}

	////////////////////

	public void Show()
	{
		if(_flowerType == FlowerType.NONE)
		{
			SetVisible(false);
		}
	}

	public void Shown()
	{
		_backgroundPanel.UpdateHitBox();
		// Callbacks are assigned, not added, so repeated Shown calls do not stack handlers.
		_backgroundPanel._onHoverIn = SetHover;
		_backgroundPanel._onHoverOut = ResetHover;
		_backgroundPanel._onClick = FlowerSelected;

		_flowerIcon.translationSpeed = RETURN_SPEED;
		_state = State.IDLE;
	}

	////////////////////

	private void UpdateSprites(FlowerType type)
	{
		_flowerType = type;
		// NONE keeps whatever icon sprite is already set, and Show then hides the menu.
		if(type == FlowerType.NONE)
		{
			return;
		}

		_flowerIcon.SetSpriteDetails(FLOWER_COLLECTION, ICON_NAMES[_flowerType]);
	}

	public void SetVisible(bool show)
	{
		gameObject.SetActiveRecursively(show);
	}

	////////////////////////////////

	public void FlowerSelected( GMSpriteObject obj )
	{
		// Clicks are ignored while the icon travels or the menu is hidden, so one flower is
		// launched at a time.
		if(_state == State.IDLE)
		{
			// A NONE menu never matches, even when GetCurrentTargetType reports NONE for no active
			// target. A match locks the bouquet at once, so the target cannot move on while the
			// icon travels.
			if(_flowerType != FlowerType.NONE && _flowerType == _parentWindow.GetCurrentTargetType())
			{
				_flowerIcon._onIdle = CorrectItem;
				_parentWindow.SetTargetSelectionLock();
				AppManager.GetInstance().PlaySFX("add_flower_correct", false);
			}
			else
			{
				_flowerIcon._onIdle = TranslateBack;
				AppManager.GetInstance().PlaySFX("add_flower", false);
			}
			
			// Both cases move the icon to the target; the _onIdle handler chosen above decides
			// what happens when it stops.
			_flowerIcon.TranslateFromAbsolute( _parentWindow.GetCurrentTargetPosition() );
			_state = State.MOVING_TO_POSITION;
		}
	}

	public void TranslateBack( GMSpriteObject obj )
	{
		// As the idle handler this runs twice per miss: at the target it starts the trip home, and
		// once home it returns to IDLE.
		if(_state == State.MOVING_TO_POSITION)
		{
			obj.TranslateFromAbsolute( obj.GetOriginalPosition() );
			_state = State.RETURNING;
		}
		else if(_state == State.RETURNING)
		{
			_state = State.IDLE;
		}
	}

	public void CorrectItem(GMSpriteObject obj)
	{
		// The icon snaps home instead of travelling back, and CurrentTargetHit releases the
		// selection lock.
		obj.SetPosition( obj.GetOriginalPosition() );
		_parentWindow.CurrentTargetHit();

		// A hidden menu stays HIDDEN, so FlowerSelected ignores it from then on.
		if(_hideOnCorrect)
		{
			_state = State.HIDDEN;
			SetVisible(false);
			return;
		}
		else
		{
			_state = State.IDLE;
		}
	}
		
	public void SetHover(GMSpriteObject obj)
	{
		_backgroundPanel.SetSpriteDetails(FLOWER_COLLECTION, MENU_BG_HOVER);
		// Reads ICON_NAMES directly, which Initialize has already built.
		_flowerIcon.SetSpriteDetails(FLOWER_COLLECTION, ICON_NAMES[_flowerType] + ITEM_ICON_HOVER);
	}
	
	public void ResetHover(GMSpriteObject obj)
	{
		_backgroundPanel.SetSpriteDetails(FLOWER_COLLECTION, MENU_BG_DEFAULT);
		_flowerIcon.SetSpriteDetails(FLOWER_COLLECTION, ICON_NAMES[_flowerType]);
	}

	public bool MouseDown(float x, float y)
	{
		return _backgroundPanel.MouseDown(x, y);
	}

	public void MouseMove(float x, float y)
	{
		_backgroundPanel.MouseMove(x, y, false);
	}

	public bool MouseUp(float x, float y)
	{
		return _backgroundPanel.MouseUp(x, y);
	}
}

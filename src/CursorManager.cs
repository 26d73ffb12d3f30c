/*
 * Draws a sprite cursor that follows the mouse in world space and swaps between a resting sprite
 * and a pressed sprite for the active cursor type. Initialize must run first: it caches the
 * sprite, fills two lookup tables from cursor type to sprite name, and applies the normal type.
 * Update then moves the object every frame and switches sprites when the left button is pressed or
 * released. SetCursor re-resolves both sprite ids whenever the type changes.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CursorManager : MonoBehaviour
{
	private const string ZOMBIE_POINT = "default";
	private const string ZOMBIE_CLICK = "default_click";
	private const string ZOMBIE_OPEN = "drag";
	private const string ZOMBIE_GRAB = "drag_click";
	private const string HAMMER = "micro_bonefix";
	private const string HAMMER_TIME = "micro_bonefix_click";
	private const string MALLET = "whack";
	private const string MALLET_TIME = "whack_click";
	private const string CLIPPER = "micro_cleansing";
	private const string TOOTHBRUSH = "micro_toothbrush";
	private const string CROSSHAIR = "target";
	
	/// <summary>
	/// Sprite names shown while the button is up, keyed by cursor type; _cursorDragAssignment holds
	/// the pressed names. Crosshair, clipper and toothbrush map to the same name in both tables, so
	/// pressing the button does not change their look.
	/// </summary>
	private Dictionary<CursorType, string> _cursorDefaultAssignment;
	private Dictionary<CursorType, string> _cursorDragAssignment;
	/// <summary>
	/// Sprite ids resolved from the collection for the current type; Update and SetCursor pass them
	/// to the sprite without any name lookup.
	/// </summary>
	private int _currentCursor;
	private int _currentClick;
	private CursorType _currentType;
	
	private tk2dSprite _cursorSprite;
	
	/// <summary>
	/// Depth captured at initialization, so following the mouse keeps the cursor on its original z
	/// plane.
	/// </summary>
	private float z;
	
	/// <summary>
	/// Tracks whether the left button is held, so SetCursor picks the pressed sprite if the type
	/// changes in the middle of a drag.
	/// </summary>
	private bool _click;
	
	public void Initialize()
	{
		this.z = transform.position.z;
		_click = false;
		
		_cursorSprite = gameObject.GetComponent<tk2dSprite>();
		
		_cursorDefaultAssignment = new Dictionary<CursorType, string>();
		_cursorDragAssignment = new Dictionary<CursorType, string>();
		
		
		_cursorDefaultAssignment.Add(CursorType.NORMAL, ZOMBIE_POINT);
		_cursorDefaultAssignment.Add(CursorType.DRAG, ZOMBIE_OPEN);
		_cursorDefaultAssignment.Add(CursorType.WHACK, MALLET);
		_cursorDefaultAssignment.Add(CursorType.BONE_FIX, HAMMER);
		_cursorDefaultAssignment.Add(CursorType.CROSSHAIR, CROSSHAIR);
		_cursorDefaultAssignment.Add(CursorType.CLIPPER, CLIPPER);
		_cursorDefaultAssignment.Add(CursorType.TOOTHBRUSH, TOOTHBRUSH);
		
		
		_cursorDragAssignment.Add(CursorType.NORMAL, ZOMBIE_CLICK);
		_cursorDragAssignment.Add(CursorType.DRAG, ZOMBIE_GRAB);
		_cursorDragAssignment.Add(CursorType.WHACK, MALLET_TIME);
		_cursorDragAssignment.Add(CursorType.BONE_FIX, HAMMER_TIME);
		_cursorDragAssignment.Add(CursorType.CROSSHAIR, CROSSHAIR);
		_cursorDragAssignment.Add(CursorType.CLIPPER, CLIPPER);
		_cursorDragAssignment.Add(CursorType.TOOTHBRUSH, TOOTHBRUSH);
		

		SetCursor(CursorType.NORMAL);
	}
	
	private void Update()
	{
		float x = ScreenUtils.ScreenToWorldX(Input.mousePosition.x);
		float y = ScreenUtils.ScreenToWorldY(Input.mousePosition.y);
		
		 
		transform.position = new Vector3(x, y, z);
		
		if (Input.GetMouseButtonDown(0))
		{
			_click = true;
			_cursorSprite.SwitchCollectionAndSprite(_cursorSprite.collection, _currentClick);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			_click = false;
			_cursorSprite.SwitchCollectionAndSprite(_cursorSprite.collection, _currentCursor);
		}
	}
	
	public void SetCursor(CursorType type)
	{	
		// Passing the current type returns without touching the sprite. Any type passed must have
		// an entry in both tables, or the dictionary lookup throws KeyNotFoundException.
		if (_currentType == type)
			return;
		
		_currentType = type;
		SetCursorIds(_cursorDefaultAssignment[_currentType], _cursorDragAssignment[_currentType]);
		if(_click)
        {
			_cursorSprite.SwitchCollectionAndSprite(_cursorSprite.collection, _currentClick);	
		}
		else
		{
			_cursorSprite.SwitchCollectionAndSprite(_cursorSprite.collection, _currentCursor);
		}
	}
	
	private void SetCursorIds(string normal, string click)
	{
		_currentCursor = _cursorSprite.collection.GetSpriteIdByName(normal);
		_currentClick = _cursorSprite.collection.GetSpriteIdByName(click);
	}
	
	public void SetVisibility(bool show)
	{
		// Showing the sprite cursor hides the system cursor, and hiding it shows the system cursor
		// again.
		gameObject.SetActiveRecursively(show);
        Screen.showCursor = !show;
	}
	
}

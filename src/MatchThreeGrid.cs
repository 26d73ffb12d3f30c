/*
 * Runs a 6x6 match-three board as a state machine driven by the pieces' own callbacks. Awake loads
 * the pieces into a MatchThreeGridLibrary and wires their mouse and idle delegates. Initialize
 * must supply the item types before Start fills the board. While INITIALIZING, each piece that
 * finishes falling is counted, and the board then opens for input or reshuffles. In IDLE, a click
 * or drag onto a valid neighbour swaps two pieces. The swap either shows matches or swaps back.
 * Matches are removed after half a second, and the refill cascades until no match remains. A hint
 * appears after four idle seconds, and every match is reported through OnThrow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MatchThreeGrid : MonoBehaviour
{
	public delegate void ThrowObject(MatchThreeObjType type, int numObjects);
	/// <summary>
	/// OnMatch calls this without a null check, so a handler must be assigned before the first
	/// match is reported.
	/// </summary>
	public ThrowObject OnThrow;

	#region Private Members and Parameters
	private MatchThreeSolver _solver;
	private MatchThreeGridLibrary _gridObjectCollection;
	private MatchThreeObject _selectedObject;
	private GMSprite _hintBG1;
	private GMSprite _hintBG2;
	private GMSprite _selectionIndicator;

	private List<MatchThreeObjType> _gridItemsToUse;
	/// <summary>
	/// SetupGrid and the lookups address cells from 1 to 6 in each direction, not from 0.
	/// </summary>
	public const int GRID_WIDTH = 6;
	public const int GRID_HEIGHT = 6;

	private const float HINT_TIME = 4f;
	private const float DISPLAY_MATCH_TIME = 0.5f;

	private const float SELECTION_FADEIN_TIME = 0.2f;
	#endregion

	#region State Machine parameters
	private MatchThreeState _state;
	private MatchThreeMove _lastMove;
	private int _refillCount;
	private int _objectCounter;
	/// <summary>
	/// SetState resets this timer, so both DISPLAY_MATCH_TIME and HINT_TIME count from the moment
	/// the current state was entered.
	/// </summary>
	private float stateTimer;
	private float _selectionFadeInTime;
	#endregion

	private bool _showingHint;
	private MatchThreeObject _hintItem;

	#region Properties
	public int Height
	{
		get {return GRID_HEIGHT;}
	}

	public int Width
	{
		get {return GRID_WIDTH;}
	}
	#endregion

	#region Initialization
	void Awake()
	{
		_solver = GetComponent<MatchThreeSolver>();
		_state = MatchThreeState.INITIALIZING;
		AssignGridObjects();
	}

	void Start()
	{
		//Selection Indicator
		GameObject obj = new GameObject();
		// The indicator is parented to the grid's parent rather than to the grid, so HideGrid has
		// to hide it separately.
		obj.transform.parent = gameObject.transform.parent;
		obj.name = "selected_sprite";
		_selectionIndicator = obj.AddComponent<GMSprite>();
		_selectionIndicator.SetSpriteDetails("SpriteCollections/MatchThree/match_three_hud", "selected");
		_selectionIndicator.SetVisible(false);
		_selectionIndicator.SetZLayer(GlobalVariables.MICROGAME_LAYER * -1);

		// SetupGrid reads _gridItemsToUse, which is only set by Initialize, so that call must come
		// before Start.
		SetupGrid();
		_gridObjectCollection.LoadSolutions();
	}

	//This is to set up the List of used objects before Start
	public void Initialize(MatchThreeData levelData)
	{
		_gridItemsToUse = levelData.gridItemList;
	}
	#endregion

	#region In-Game Methods
	void Update()
	{
		// While the game is paused no timer advances, so neither the match display nor the hint
		// wait moves forward.
		if (Singleton.GetInstance().CheckPause())
			return;

		_gridObjectCollection.UpdateSpriterAnimations();
		stateTimer += Time.deltaTime;

		if (_state == MatchThreeState.DISPLAYINGMATCHES)
		{
			if (stateTimer >= DISPLAY_MATCH_TIME)
			{
				_gridObjectCollection.RemoveActiveSolutions();
				SetState(MatchThreeState.REFILLING);
			}
		}
		else if (_state == MatchThreeState.IDLE)
		{
			// _showingHint is cleared only when DISPLAYINGMATCHES is entered, so the hint is shown
			// once and stays up until the next match.
			if (_showingHint == false && stateTimer >= HINT_TIME)
			{
				ShowHint();
			}
		}

		if (_selectionFadeInTime > 0)
		{
			_selectionFadeInTime -= Time.deltaTime;
			if (_selectionFadeInTime <= 0)
				_selectionFadeInTime = 0;
			// The alpha rises linearly over SELECTION_FADEIN_TIME. After 0.1 s, 0.1 s remain, so
			// the alpha is 1 - 0.1/0.2 = 0.5.
			_selectionIndicator.SetAlpha(1 - _selectionFadeInTime/SELECTION_FADEIN_TIME);
		}

	}

	public void SetState(MatchThreeState state)
	{
		// The hint animation is stopped and its rotation is reset only here, when matches start to
		// show.
		if (state == MatchThreeState.DISPLAYINGMATCHES)
		{
			if (_showingHint)
			{
				_showingHint = false;
				_hintItem.animation.Stop();
				_hintItem.transform.rotation = Quaternion.Euler(Vector3.zero);
				_hintBG1.animation.Stop();
				_hintBG1.SetVisible(false);
			}
		}
		_state = state;
		stateTimer = 0f;
	}

	public MatchThreeState GetState()
	{
		return _state;
	}
	#endregion

	#region Grid Object Reference

	private void AssignGridObjects()
	{
		_gridObjectCollection = new MatchThreeGridLibrary(this);
		_gridObjectCollection.OnMatch = OnMatch;

		// Passing true includes inactive children, so pieces that are hidden at load time are
		// still registered and wired.
		foreach (MatchThreeObject mtObj in gameObject.GetComponentsInChildren<MatchThreeObject>(true))
		{
			mtObj.InitializeSplatterEffect();
			_gridObjectCollection.Load(mtObj);
			
			mtObj._onMouseDown = ObjectClicked;
			mtObj._onMouseUp = ObjectReleased;
			mtObj._onMouseMove = ObjectDragged;
			mtObj._onIdle = ObjectStops;
		}

		foreach (GMSprite sprite in gameObject.GetComponentsInChildren<GMSprite>(true))
		{
			// The first two sprites named "hint_bg" become the hint backgrounds, and the search
			// stops once the second is found. SetupGrid expects both to exist.
			if (sprite.name == "hint_bg")
			{
				if (_hintBG1 == null)
				{
					_hintBG1 = sprite;
					_hintBG1.UpdateHitBox();
				}
				else if (_hintBG2 == null)
				{
					_hintBG2 = sprite;
					_hintBG2.UpdateHitBox();
					break;
				}
			}
		}

		// Both calls come after every piece has been loaded, so the count and move lists cover the
		// whole board.
		_gridObjectCollection.UpdateItemCount();
		_gridObjectCollection.GenerateMoveLists();
	}

	public void SetupGrid()
	{
		// Cells are filled in row order, so when a cell is typed the two cells above it and the
		// two to its left already hold their new types.
		for (int row = 1; row <= GRID_WIDTH; row++)
		{
			for (int col = 1; col <= GRID_HEIGHT; col++)
			{
				MatchThreeObject mtObj = _gridObjectCollection.GetObject(row,col);
				mtObj.SetType(RandomizeObjectComplex(row, col));
				// Each fall ends in the piece's idle callback. ObjectStops counts these callbacks
				// while the state is INITIALIZING.
				mtObj.StartFallAnimation(true);
			}
		}

		_selectionIndicator.SetVisible(false);
		_selectedObject = null;
		
		// The count restarts here because a reshuffle calls SetupGrid again, and it must count a
		// fresh set of falls.
		_objectCounter = 0;
		
		_hintBG1.SetVisible(false);
		_hintBG2.SetVisible(false);
	}

	public MatchThreeObjType RandomizeObjectSimple()
	{
		// The int overload of Random.Range leaves out the count, so the index always falls inside
		// the list.
		return _gridItemsToUse[UnityEngine.Random.Range(0, _gridItemsToUse.Count)];
	}

	private MatchThreeObjType RandomizeObjectComplex(int row, int column)
	{
		MatchThreeObjType lastType1 = MatchThreeObjType.NONE;
		MatchThreeObjType lastType2 = MatchThreeObjType.NONE;

		// If the two cells above share a type, that type is excluded. For example, if (1,c) and
		// (2,c) are both A, cell (3,c) cannot be A, so the deal never starts with a vertical
		// three.
		if (row > 2 && _gridObjectCollection.GetObject(row-1, column).Type == _gridObjectCollection.GetObject(row-2,column).Type)
			lastType1 = _gridObjectCollection.GetObject(row-1, column).Type;

		if (column > 2 && _gridObjectCollection.GetObject(row, column-1).Type == _gridObjectCollection.GetObject(row, column-2).Type)
			lastType2 = _gridObjectCollection.GetObject(row, column-1).Type;

		MatchThreeObjType type = RandomizeObjectSimple();
		// The loop draws until it gets a type that is neither excluded one, so the list needs at
		// least one other type for the loop to end.
		while (type == lastType1 || type == lastType2)
			type = RandomizeObjectSimple();

		return type;
	}

	private void SelectObject(MatchThreeObject obj)
	{
		_selectedObject = obj;
		_selectionIndicator.SetPosition(_selectedObject.GetAbsolutePosition());
		_selectionIndicator.SetVisible(true);
		_selectionIndicator.SetAlpha(0);
		_selectionFadeInTime = SELECTION_FADEIN_TIME;
	}

	private void SwapObjects(MatchThreeObject obj)
	{
		// The move is built before Swap runs. CheckSwapResult and the SWAPPINGBACK check both read
		// it later from _lastMove.
		MatchThreeMove move = _gridObjectCollection.GetMove(_selectedObject, obj);
		_gridObjectCollection.Swap(_selectedObject, obj);
		_lastMove = move;
		SetState(MatchThreeState.SWAPPING);
		_selectionIndicator.SetVisible(false);
		_selectedObject = null;

		AppManager.GetInstance().PlaySFX("match3_tile", false);
	}
	#endregion

	#region Delegate Handlers
	public void ObjectClicked(MatchThreeObject obj)
	{
		if (_state != MatchThreeState.IDLE)
			return;

		// The first click selects a piece. A click on a valid neighbour of the selected piece
		// swaps the two. A click on any other piece moves the selection there.
		if (_selectedObject == null)
		{
			SelectObject(obj);
		}
		else if (_selectedObject.SwapValid(obj))
		{
			SwapObjects(obj);
		}
		else if (_selectedObject != obj)
		{
			SelectObject(obj);
		}
	}

	public void ObjectDragged(MatchThreeObject obj)
	{
		if (_state != MatchThreeState.IDLE)
			return;

		// A drag swaps only after a press has already selected a piece and the pointer reaches a
		// valid neighbour.
		if (_selectedObject != null && _selectedObject.SwapValid(obj))
			SwapObjects(obj);
	}

	public void ObjectReleased(MatchThreeObject obj)
	{
		if (_state != MatchThreeState.IDLE)
			return;

		// Releasing over the piece that is still selected clears the selection and hides the
		// indicator.
		if (_selectedObject == obj)
		{
			_selectedObject = null;
			_selectionIndicator.SetVisible(false);
		}
	}

	public void ObjectStops(GMSpriteObject spriteObject)
	{
		if (_state == MatchThreeState.INITIALIZING)
		{
			_objectCounter ++;
			// The board opens only after every loaded piece has reported one stop since SetupGrid
			// reset the counter.
			if (_objectCounter == _gridObjectCollection.ObjectCount)
			{
				ReadyForInput();
			}
		}
		else if (_state == MatchThreeState.SWAPPING)
		{
			// The first piece to stop decides the result. The state then changes, so the other
			// piece's stop is handled by DISPLAYINGMATCHES or SWAPPINGBACK.
			if (_gridObjectCollection.CheckSwapResult(_lastMove))
			{
				SetState(MatchThreeState.DISPLAYINGMATCHES);
			}
			else
			{
				SetState(MatchThreeState.SWAPPINGBACK);
			}
		}
		else if (_state == MatchThreeState.SWAPPINGBACK)
		{
			// Input opens only once both pieces are back in their cells.
			if (_gridObjectCollection.GetObject(_lastMove.Item1).State == SpriteObjectState.IDLE && _gridObjectCollection.GetObject(_lastMove.Item2).State == SpriteObjectState.IDLE)
				SetState(MatchThreeState.IDLE);
		}
		else if (_state == MatchThreeState.REFILLING)
		{
			Refill();
		}
	}
	#endregion

	#region Refill and Hint

	private void Refill()
	{
		// Each stopped piece uses up one pending fall. The board is checked only when the last
		// fall ends, and a new match starts another display-and-refill round.
		_gridObjectCollection.FallTweenCount --;
		if (_gridObjectCollection.FallTweenCount == 0)
		{
			if (_gridObjectCollection.LoadSolutions())
			{
				_gridObjectCollection.ShowActiveSolutions();
				SetState(MatchThreeState.DISPLAYINGMATCHES);
				AppManager.GetInstance().PlaySFX("item_use", false);
			}
			else
			{
				ReadyForInput();
			}
		}
	}

	private void ReadyForInput()
	{
		// Without a MatchThreeSolver component nothing happens here, and the state stays as it
		// was.
		if (_solver != null)
		{
			if (_gridObjectCollection.HasSolution())
			{
				SetState(MatchThreeState.IDLE);
			}
			else
			{
				//Auto Reshuffle
				SetState(MatchThreeState.INITIALIZING);
				SetupGrid();
				_gridObjectCollection.LoadSolutions();
			}
		}
	}

	public MatchThreeObjType GetObjType(int row, int column)
	{
		return _gridObjectCollection.GetObjectType(row, column);
	}

	public MatchThreeObject GetObj(int row, int column)
	{
		return _gridObjectCollection.GetObject(row, column);
	}

	public void HideGrid()
	{
		// Deactivates the whole grid hierarchy, pieces and hint sprites included.
		gameObject.SetActiveRecursively(false);
		_selectionIndicator.SetVisible(false);
	}

	public MatchThreeMove GetRandomSolution()
	{
		return _gridObjectCollection.GetRandomSolution();
	}

	public void ShowHint()
	{
		_showingHint = true;

		MatchThreeMove solution = _gridObjectCollection.GetRandomSolution();
		// A move stores the row in x and the column in y, and these are cast back to ints for the
		// lookup.
		_hintItem = GetObj((int)solution.Item1.x, (int)solution.Item1.y);
		_hintItem.animation.Play();

		_hintBG1.SetPosition(_hintItem.GetAbsolutePosition());
		_hintBG1.SetVisible(true);
		_hintBG1.animation.Play();

		AppManager.GetInstance().PlaySFX("match3_hint1", false);
	}
	#endregion

	#region Match and Throw
	public void OnMatch(MatchThreeMatch match)
	{
		OnThrow(match.Type, match.Items.Count);
	}
	#endregion

	#region Input
	public bool MouseDown(float x, float y)
	{
		if (_state != MatchThreeState.IDLE)
			return false;
		return _gridObjectCollection.MouseDown(x,y);
	}

	public bool MouseUp(float x, float y)
	{
		// Outside IDLE the release is still passed to the library without coordinates, and its
		// result is returned.
		if (_state != MatchThreeState.IDLE)
			return _gridObjectCollection.MouseUp();
		return _gridObjectCollection.MouseUp(x,y);
	}

	public void MouseMove(float x, float y)
	{
		if (_state != MatchThreeState.IDLE)
			return;
		_gridObjectCollection.MouseMove(x,y);
	}
	#endregion
}

/*
 * Keeps the match-three board as rows of cells keyed by row, then column, finds runs of three or
 * more equal types, and drives the clear-and-drop cycle. After objects are loaded,
 * GenerateMoveLists must run before LoadSolutions. LoadSolutions records the runs already on the
 * board in _activeMatches. It also tries every adjacent swap with virtual coordinates and records
 * the swaps that would create runs in _activeSolutions. CheckSwapResult accepts or rejects a
 * player swap against those solutions; ShowActiveSolutions empties the matched cells and
 * RemoveActiveSolutions drops blocks down and refills the gaps. Mouse input is routed to the cells
 * and to their per-object callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchThreeGridLibrary {
	
	/// <summary>
	/// ShowActiveSolutions invokes OnMatch once per run without a null check, so a handler must be
	/// attached before runs are shown.
	/// </summary>
	public delegate void MatchedObject(MatchThreeMatch match);
	
	public MatchedObject OnMatch;
	
	/// <summary>
	/// Cells are keyed first by original row, then by original column. Rows and columns start at 1,
	/// and row numbers grow downward, since DOWN is row+1.
	/// </summary>
	private Dictionary<int, Dictionary<int, MatchThreeObject>> _objectList;
	/// <summary>
	/// Holds every horizontally or vertically adjacent pair, built by GenerateMoveLists; it is null
	/// until that runs.
	/// </summary>
	private List<MatchThreeMove> _moveMasterList;
	
	/// <summary>
	/// Runs that exist on the board now, split by alignment. The constructor adds both keys and
	/// later code only clears their lists, so indexing by either alignment never fails.
	/// </summary>
	private Dictionary<MatchThreeAlignment, List<MatchThreeMatch>> _activeMatches;
	/// <summary>
	/// Swaps that would create a run, each mapped to the runs it would produce.
	/// </summary>
	private Dictionary<MatchThreeMove, List<MatchThreeMatch>> _activeSolutions;
	
	/// <summary>
	/// Last item pressed. Pressing it again clears it, and MouseUp skips its up callback.
	/// </summary>
	private MatchThreeObject _recentlySelected;
	private bool _mouseDown;
	/// <summary>
	/// Set once the pointer travels more than 5 units while pressed.
	/// </summary>
	private bool _dragStart;
	private Vector2 _mouseDownPos;
	private int _objectCount;
	/// <summary>
	/// Raised once per cell cleared in ShowActiveSolutions and once per block dropped in
	/// RefillUpward. This class never lowers it; the setter is the only other way it changes.
	/// </summary>
	private int _fallTweenCount;
	private MatchThreeGrid _parentGrid;
	/// <summary>
	/// Cells whose splat effect has been started; UpdateSpriterAnimations ticks each one.
	/// </summary>
	private List<MatchThreeObject> _solvedObjects;
	
	public MatchThreeGridLibrary(MatchThreeGrid parent) {
		
		_parentGrid = parent;
		
		_objectList = new Dictionary<int, Dictionary<int, MatchThreeObject>>();
		
		_solvedObjects = new List<MatchThreeObject>();
		
		_activeMatches = new Dictionary<MatchThreeAlignment, List<MatchThreeMatch>>();
		_activeMatches.Add(MatchThreeAlignment.VERTICAL, new List<MatchThreeMatch>());
		_activeMatches.Add(MatchThreeAlignment.HORIZONTAL, new List<MatchThreeMatch>());
		
		_activeSolutions = new Dictionary<MatchThreeMove, List<MatchThreeMatch>>();
		
		_mouseDown = false;
		_dragStart = false;
		_mouseDownPos = new Vector2(0,0);
	}
	
	public int ObjectCount {
		get {
			return _objectCount;
		}
	}
	
	public int FallTweenCount {
		get {
			return _fallTweenCount;
		}
		set {
			_fallTweenCount = value;
		}
	}
	
	public bool HasSolution() {
		return _activeSolutions.Count > 0;
	}
	
	public void UpdateSpriterAnimations() {
		foreach(MatchThreeObject m3Object in _solvedObjects) {
			m3Object.UpdateSplatEffect();
		}
	}
	
	/// <summary>
	/// Recomputes the total as the sum of every row's cell count; ObjectCount is stale until this
	/// runs.
	/// </summary>
	public void UpdateItemCount() {
		_objectCount = 0;
		foreach(Dictionary<int, MatchThreeObject> objectRow in _objectList.Values) { 
			_objectCount += objectRow.Count;
		}
	}
	
	/// <summary>
	/// Adds the pair below and the pair to the right of each cell, so each adjacent pair appears
	/// once; a 6 by 6 board gives 30 vertical plus 30 horizontal moves. The row below is indexed by
	/// column without a check, so each row present must hold every column of the row above it.
	/// </summary>
	public void GenerateMoveLists() {
		
		_moveMasterList = new List<MatchThreeMove>();
		foreach(int row in _objectList.Keys) {
			foreach(int col in _objectList[row].Keys) {
				if( _objectList.ContainsKey(row+1) ) {
					_moveMasterList.Add(new MatchThreeMove(_objectList[row][col], _objectList[row+1][col]));
				}
				if( _objectList[row].ContainsKey(col+1) ) {
					_moveMasterList.Add(new MatchThreeMove(_objectList[row][col], _objectList[row][col+1]));
				}
			}
		}
	}
	
	/// <summary>
	/// Searches linearly with Compare. An unknown pair is logged and returned as a fresh move, so
	/// the caller still gets a value.
	/// </summary>
	public MatchThreeMove GetMove(MatchThreeObject object1, MatchThreeObject object2) {
		
		foreach(MatchThreeMove move in _moveMasterList) {
			if( move.Compare(object1, object2) ) {
				return move;
			}
		}
		Debug.LogWarning("Warning, move not in list. (" + object1.OriginalRow + ", " + object1.OriginalColumn + ") != (" + object2.OriginalRow + ", " + object2.OriginalColumn + ")");
		return new MatchThreeMove(object1, object2);
	}
	
	/// <summary>
	/// Virtual coordinates are reset first so later lookups treat the object at its own slot. A
	/// second object at the same slot replaces the first after a warning.
	/// </summary>
	public void Load(MatchThreeObject newObject) { 
	   	newObject.ResetVirtualCoordinates();
		if( !_objectList.ContainsKey(newObject.OriginalRow) ) {
			_objectList.Add(newObject.OriginalRow, new Dictionary<int, MatchThreeObject>());
		}
		Dictionary<int, MatchThreeObject> col = _objectList[newObject.OriginalRow];
		if( !col.ContainsKey(newObject.OriginalColumn) ) {
			col.Add(newObject.OriginalColumn, newObject);
		} else {
			Debug.LogWarning("Warning. Duplicate object on grid. Row " + newObject.OriginalRow + " Column " + newObject.OriginalColumn);
			col[newObject.OriginalColumn] = newObject;
		}
		_objectList[newObject.OriginalRow] = col;
	}
	
	public MatchThreeObject GetObject(int row, int col) {
		if( ContainsItem(row, col) ) {
			return _objectList[row][col];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Looks up a cell on the same line as source: for VERTICAL, other is a row within source's
	/// column; for HORIZONTAL, it is a column within source's row. It uses source's virtual
	/// position, so a virtually swapped object is searched from the slot it would move to.
	/// </summary>
	public MatchThreeObject GetObject(MatchThreeAlignment alignment, MatchThreeObject source, int other) {
		switch(alignment) {
			case MatchThreeAlignment.VERTICAL:
				return GetObject(other, source.VirtualColumn);
			case MatchThreeAlignment.HORIZONTAL:
				return GetObject(source.VirtualRow, other);
		}
		return null;
	}
	
	/// <summary>
	/// Returns the neighbour one step from the virtual position, with UP as row-1; off-grid
	/// neighbours give null.
	/// </summary>
	public MatchThreeObject GetObject(MatchThreeObject sourceObject, MatchThreeDirection direction) {
		switch(direction) {
			case MatchThreeDirection.UP:
				return GetObject(sourceObject.VirtualRow-1, sourceObject.VirtualColumn);
			case MatchThreeDirection.DOWN:
				return GetObject(sourceObject.VirtualRow+1, sourceObject.VirtualColumn);
			case MatchThreeDirection.LEFT:
				return GetObject(sourceObject.VirtualRow, sourceObject.VirtualColumn-1);
			case MatchThreeDirection.RIGHT:
				return GetObject(sourceObject.VirtualRow, sourceObject.VirtualColumn+1);
		}
		return null;
	}
	
	/// <summary>
	/// x is taken as the row and y as the column, each truncated to int.
	/// </summary>
	public MatchThreeObject GetObject(Vector2 coordinates) {
		return GetObject((int)coordinates.x, (int)coordinates.y);
	}
	
	/// <summary>
	/// Missing cells read as NONE, the same as emptied ones.
	/// </summary>
	public MatchThreeObjType GetObjectType(int row, int col) {
		if( ContainsItem(row, col) ) {
			return _objectList[row][col].Type;
		} else {
			return MatchThreeObjType.NONE;
		}
	}
	
	private bool ContainsItem(int row, int col) {
		
		if( !_objectList.ContainsKey(row) ) {
			return false;
		}
		if( !_objectList[row].ContainsKey(col) ) {
			return false;
		}
		return true;
	}
	
	//*** Match generation ***//
	
	public bool LoadSolutions() {
		// Returns true only when runs are already on the board; whether any swap would make a run
		// is reported by HasSolution.
		CheckForActiveMatches();
		CheckMovesForSolutions();
		return _activeMatches[MatchThreeAlignment.VERTICAL].Count > 0 || _activeMatches[MatchThreeAlignment.HORIZONTAL].Count > 0;
	}
	
	private void CheckForActiveMatches() {
		_activeMatches[MatchThreeAlignment.VERTICAL].Clear();
		_activeMatches[MatchThreeAlignment.HORIZONTAL].Clear();
		
		// An item already inside a recorded run of an alignment is skipped for that alignment, so
		// each run is stored once, from the first of its cells visited.
		foreach(Dictionary<int, MatchThreeObject> objectRow in _objectList.Values) { 
			foreach(MatchThreeObject item in objectRow.Values) {
				if( !AlreadyMatched(item, MatchThreeAlignment.VERTICAL) ) {
					LookForMatches(item, MatchThreeAlignment.VERTICAL, false);
				}
				if( !AlreadyMatched(item, MatchThreeAlignment.HORIZONTAL) ) {
					LookForMatches(item, MatchThreeAlignment.HORIZONTAL, false);					
				}
			}
		}
	}
	
	private bool AlreadyMatched(MatchThreeObject m3Object, MatchThreeAlignment alignment) {
		
		foreach(MatchThreeMatch match in _activeMatches[alignment]) {
			if( match.Items.Contains(m3Object) ) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Collects the run of m3Object's type through its virtual position. It walks toward index 1
	/// and toward index 6 and stops in each direction at the first different type. The list holds
	/// the objects sitting in those slots, so during a virtual swap the slot m3Object would move
	/// into is listed as the swap partner. Once CheckSwapResult exchanges the two types, those
	/// listed slots are exactly the cells holding the run. With virtualCompare false, the run is
	/// stored and null is returned.
	/// </summary>
	private List<MatchThreeObject> LookForMatches(MatchThreeObject m3Object, MatchThreeAlignment alignment, bool virtualCompare) {
		List<MatchThreeObject> matchedItems = new List<MatchThreeObject>();
		List<int> matchedIndices = new List<int>();
		
		MatchThreeObject m3ObjectToUse = GetObject(m3Object.VirtualRow, m3Object.VirtualColumn);
		
		matchedItems.Add(m3ObjectToUse);
		matchedIndices.Add(m3Object.GetOtherRowOrColumn(alignment));
		
		int low = m3Object.GetOtherRowOrColumn(alignment) - 1;
		
		// The lower scan stops above 0 and the upper scan at 6, so runs are searched only within
		// indices 1 to 6. For example, with types A A A B in rows 1 to 4 of a column and a start
		// at row 2, the scan collects rows 2, 1 and 3 and stops at row 4.
		for(int x=low; x > 0; x--) {
			if( CheckMatch(x, alignment, m3Object, ref matchedIndices, ref matchedItems) ) {
				break;
			}
		}
		for(int x=m3Object.GetOtherRowOrColumn(alignment)+1; x <= 6; x++) {
			if( CheckMatch(x, alignment, m3Object, ref matchedIndices, ref matchedItems) ) {
				break;
			}
		}
		if( !virtualCompare ) {
			AddToMatches(matchedItems, alignment);
			return null;
		} else {
			return matchedItems;			
		}
	}
	
	/// <summary>
	/// Returns true to end the scan. Reaching m3Object's own original slot ends it, so during a
	/// virtual swap the cell being vacated never counts toward the run; a different type ends it as
	/// well. An equal type adds the slot's object once and the scan continues.
	/// </summary>
	private bool CheckMatch(int i, MatchThreeAlignment alignment, MatchThreeObject m3Object, ref List<int> matchedIndices, ref List<MatchThreeObject> matchedItems) {
		
		MatchThreeObject nextObject = GetObject(alignment, m3Object, i);
		if( m3Object == nextObject ) {
			return true;
		}
		if( nextObject.Type == m3Object.Type ) {

			MatchThreeObject m3ObjectToUse = GetObject(nextObject.VirtualRow, nextObject.VirtualColumn);
			
			if( m3ObjectToUse != null && !matchedItems.Contains(m3ObjectToUse) ) {
				matchedItems.Add(m3ObjectToUse);
				matchedIndices.Add(i);
			}
		} else {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Fewer than MATCH_COUNT (3) cells do not form a run; the run's type is taken from its first
	/// cell.
	/// </summary>
	private void AddToMatches(List<MatchThreeObject> m3ObjectList, MatchThreeAlignment alignment) {
		if( m3ObjectList.Count >= MatchThreeMatch.MATCH_COUNT ) {
			MatchThreeMatch newMatch = new MatchThreeMatch(m3ObjectList, alignment, m3ObjectList[0].Type);
			_activeMatches[alignment].Add(newMatch);
		}
	}
	
	/// <summary>
	/// Requires GenerateMoveLists to have run. For each adjacent pair, each object is pointed at
	/// the other's slot and runs through both new positions are recorded. Both objects are then
	/// reset, so no virtual offset survives the loop.
	/// </summary>
	private void CheckMovesForSolutions() {
		_activeSolutions.Clear();
		
		foreach(MatchThreeMove move in _moveMasterList) {
			MatchThreeObject object1 = GetObject(move.Item1);
			MatchThreeObject object2 = GetObject(move.Item2);

			object1.VirtualSwap(object2);
			object2.VirtualSwap(object1);
			
			FindNewMatches(object1, move);
			FindNewMatches(object2, move);
			
			object1.ResetVirtualCoordinates();
			object2.ResetVirtualCoordinates();
		}
	}
	
	/// <summary>
	/// A swap that makes both a vertical and a horizontal run through one object stores both runs
	/// under the move.
	/// </summary>
	private void FindNewMatches(MatchThreeObject m3Object, MatchThreeMove m3Move) {
		List<MatchThreeObject> verticals = LookForMatches(m3Object, MatchThreeAlignment.VERTICAL, true);
		List<MatchThreeObject> horizontals = LookForMatches(m3Object, MatchThreeAlignment.HORIZONTAL, true);
		
		if( verticals.Count >= MatchThreeMatch.MATCH_COUNT ) {
			AddSolution(new MatchThreeMatch(verticals, MatchThreeAlignment.VERTICAL, m3Object.Type), m3Move);			
		}
		
		if( horizontals.Count >= MatchThreeMatch.MATCH_COUNT ) {
			AddSolution(new MatchThreeMatch(horizontals, MatchThreeAlignment.HORIZONTAL, m3Object.Type), m3Move);
		}
	}
	
	/// <summary>
	/// Moves are matched by Compare rather than by key identity, so an equal pair built separately
	/// joins the existing entry instead of adding a second key.
	/// </summary>
	private void AddSolution(MatchThreeMatch m3Match, MatchThreeMove m3Move) {
		
		foreach(MatchThreeMove listedMove in _activeSolutions.Keys) {
			if( listedMove.Compare(m3Move) ) {
				if( !_activeSolutions[listedMove].Contains(m3Match) ) {
					_activeSolutions[listedMove].Add(m3Match);
				} else {
					Debug.LogWarning("Active solution already contains m3Match " + m3Match.ToString());
				}
				return;
			}
		}
		_activeSolutions.Add(m3Move, new List<MatchThreeMatch>());
		_activeSolutions[m3Move].Add(m3Match);
	}
	
	/// <summary>
	/// Adds each given run to _activeMatches unless a run of the same alignment already compares
	/// equal to it. The flag isNew is set when such an equal run is found, so only runs without an
	/// equal are added.
	/// </summary>
	private void AddToActiveSolutions(List<MatchThreeMatch> matchesSolved) {
		
		List<MatchThreeMatch> newMatches = new List<MatchThreeMatch>();
		foreach(MatchThreeMatch m3Match in matchesSolved) {
			bool isNew = false;
			foreach(MatchThreeMatch listedMatch in _activeMatches[m3Match.Alignment]) {
				if( listedMatch.Compare(m3Match) ) {
					isNew = true;
					break;
				}
			}
			if( !isNew ) {
				newMatches.Add(m3Match);
			}
		}
		
		foreach(MatchThreeMatch m3Match in newMatches) {
			_activeMatches[m3Match.Alignment].Add(m3Match);
		}
	}
	
	/// <summary>
	/// Fires OnMatch for each run and empties its cells. SetAsSolved returns false for a cell
	/// already emptied, so a cell shared by a vertical and a horizontal run is counted in
	/// _fallTweenCount once.
	/// </summary>
	public void ShowActiveSolutions() {
		foreach(MatchThreeMatch match in _activeMatches[MatchThreeAlignment.VERTICAL]) {
			OnMatch(match);
			foreach(MatchThreeObject m3Object in match.Items) {
				if( m3Object.SetAsSolved() ) {
					if( !_solvedObjects.Contains(m3Object) ) {
						_solvedObjects.Add(m3Object);
					}
					_fallTweenCount++;
				}
			}
			PlayMatchedSFX(match.Items.Count);
		}
		foreach(MatchThreeMatch match in _activeMatches[MatchThreeAlignment.HORIZONTAL]) {
			OnMatch(match);
			foreach(MatchThreeObject m3Object in match.Items) {
				if( m3Object.SetAsSolved() ) {
					if( !_solvedObjects.Contains(m3Object) ) {
						_solvedObjects.Add(m3Object);
					}
					_fallTweenCount++;
				}			
			}
			PlayMatchedSFX(match.Items.Count);
		}
	}
	
	/// <summary>
	/// Chooses the sound by run length: lengths 3 and 4 have their own clips, and 5 or any other
	/// length uses the last clip.
	/// </summary>
	private void PlayMatchedSFX(int count) {
		switch(count) {
		case 3:
			AppManager.GetInstance().PlaySFX("match3_hit3", false);
			break;
		case 4:
			AppManager.GetInstance().PlaySFX("match3_hit4", false);
			break;
		case 5:
		default:
			AppManager.GetInstance().PlaySFX("match3_hit5", false);
			break;
		}
	}
	
	/// <summary>
	/// Cells shared by two runs are listed twice here. RefillGrid keeps only one cell per column,
	/// so the repeats do not change the result.
	/// </summary>
	public void RemoveActiveSolutions() {
		List<MatchThreeObject> objectsRemoved = new List<MatchThreeObject>();
		
		foreach(MatchThreeMatch match in _activeMatches[MatchThreeAlignment.VERTICAL]) {
			foreach(MatchThreeObject m3Object in match.Items) {
				objectsRemoved.Add(m3Object);
			}
		}
		foreach(MatchThreeMatch match in _activeMatches[MatchThreeAlignment.HORIZONTAL]) {
			foreach(MatchThreeObject m3Object in match.Items) {
				objectsRemoved.Add(m3Object);
			}
		}
		
		RefillGrid(objectsRemoved);		
		_activeSolutions.Clear();
		_activeMatches[MatchThreeAlignment.VERTICAL].Clear();
		_activeMatches[MatchThreeAlignment.HORIZONTAL].Clear();
	}
	
	/// <summary>
	/// Picks a uniform random entry by counting down through the keys. With no solutions, Range(0,
	/// 0) yields 0 and the loop does nothing, so a move between (1,1) and (1,2) is returned after
	/// the error log.
	/// </summary>
	public MatchThreeMove GetRandomSolution() {
		if( _activeSolutions.Count == 0 ) {
			Debug.LogError("No solution available!");
		}
		int index = UnityEngine.Random.Range(0, _activeSolutions.Keys.Count);
		
		foreach(MatchThreeMove m3Move in _activeSolutions.Keys) {
			if( index == 0 ) {
				return m3Move;
			}
			index--;
		}
		return new MatchThreeMove(GetObject(1,1), GetObject(1,2));
	}
	
	/// <summary>
	/// For each column, keeps the removed cell with the largest row, which is the lowest one, since
	/// every gap in that column lies at or above it.
	/// </summary>
	private void RefillGrid(List<MatchThreeObject> objectsRemoved) {
		Dictionary<int, MatchThreeObject> m3FurthestObjects = new Dictionary<int, MatchThreeObject>();
		
		foreach(MatchThreeObject m3Object in objectsRemoved) {
			if( m3FurthestObjects.ContainsKey(m3Object.OriginalColumn) ) {
				if( m3Object.OriginalRow > m3FurthestObjects[m3Object.OriginalColumn].OriginalRow ) {
					m3FurthestObjects[m3Object.OriginalColumn] = m3Object;
				}
			} else {
				m3FurthestObjects.Add(m3Object.OriginalColumn, m3Object);
			}
		}
		
		foreach(MatchThreeObject m3Object in m3FurthestObjects.Values) {
			RefillUpward(m3Object);
		}
	}
	
	/// <summary>
	/// Compacts the column downward, then refills from the top. For example, if rows 4 and 5 of a
	/// column were cleared and the start is row 5, row 3 drops into 5, row 2 into 4 and row 1 into
	/// 3. The second loop then finds rows 2 and 1 empty and gives them random types. Only NONE
	/// cells count as gaps, so matched cells must already be emptied by ShowActiveSolutions.
	/// </summary>
	private void RefillUpward(MatchThreeObject startingObject) {
		
		MatchThreeObject nextQueue = startingObject;
		for(int row=(nextQueue.OriginalRow-1); row >= 1; row--) {
			MatchThreeObject topBlock = GetObject(row, startingObject.OriginalColumn);
			if( topBlock.Type != MatchThreeObjType.NONE ) {
				// Replace moves the type down and animates it from the upper slot. The upper slot
				// is then emptied, and the next gap to fill is one row up.
				nextQueue.Replace(topBlock);
				nextQueue = GetObject(nextQueue.OriginalRow-1, nextQueue.OriginalColumn);
				topBlock.Empty();
				_fallTweenCount++;
			}
		}
		
		for(int row=startingObject.OriginalRow; row > 0; row--) {
			MatchThreeObject topBlock = GetObject(row, startingObject.OriginalColumn);
			if( topBlock.Type == MatchThreeObjType.NONE ) {
				topBlock.Refill(_parentGrid.RandomizeObjectSimple());
			}
		}
	}
	
	/// <summary>
	/// Only animates; grid keys and types stay unchanged until CheckSwapResult decides.
	/// </summary>
	public void Swap(MatchThreeObject m3Object1, MatchThreeObject m3Object2) {
		m3Object1.SwapTo(m3Object2);
		m3Object2.SwapTo(m3Object1);
	}
	
	/// <summary>
	/// An accepted swap exchanges the two types and snaps both sprites home, so cells never change
	/// slots. The move's stored runs then become the active runs and are shown. A rejected swap
	/// animates both objects back.
	/// </summary>
	public bool CheckSwapResult(MatchThreeMove move) {
		foreach(MatchThreeMove m3Move in _activeSolutions.Keys) {
			if( m3Move.Compare(move) ) {
				VirtualSwapBack(move);
				AddToActiveSolutions(_activeSolutions[m3Move]);
				ShowActiveSolutions();
				return true;
			}
		}
		SwapBack(move);
		return false;
	}
	
	/// <summary>
	/// Item1 and Item2 are coordinates, resolved here back to the grid objects.
	/// </summary>
	public void SwapBack(MatchThreeMove move) {
		GetObject(move.Item1).SwapBack();
		GetObject(move.Item2).SwapBack();
	}
	
	private void VirtualSwapBack(MatchThreeMove move) {
		MatchThreeObject object1 = GetObject(move.Item1);
		MatchThreeObject object2 = GetObject(move.Item2);
		MatchThreeObjType type = object1.Type;
		
		object1.SetType(object2.Type);
		object2.SetType(type);
		
		object1.SnapBack();
		object2.SnapBack();
	}
	
	/// <summary>
	/// Hit-tests every cell and handles only the first hit. Pressing the same item twice in a row
	/// clears _recentlySelected. _onMouseDown is invoked without a null check.
	/// </summary>
	public bool MouseDown(float x, float y) {
		
		_mouseDown = false;
		_dragStart = false;
		_mouseDownPos = new Vector2(x, y);
		
		foreach(Dictionary<int, MatchThreeObject> objectRow in _objectList.Values) { 
			foreach(MatchThreeObject item in objectRow.Values) {
				if( item.MouseDown(x, y) ) {
					_mouseDown = true;
					item._onMouseDown(item);
					if( _recentlySelected == item ) {
						_recentlySelected = null;
					} else {
						_recentlySelected = item;
					}
					return true;
				}
			}
		}
		return false;
	}
	
	public bool MouseUp() {
		_mouseDown = false;
		_dragStart = false;
		return false;
	}
	
	/// <summary>
	/// After a drag, cells are only deselected and no up callback fires. Otherwise each hit cell
	/// other than _recentlySelected receives _onMouseUp. Both press flags are cleared in either
	/// case.
	/// </summary>
	public bool MouseUp(float x, float y) {
		
		bool foundValid = false;
		foreach(Dictionary<int, MatchThreeObject> objectRow in _objectList.Values) { 
			foreach(MatchThreeObject item in objectRow.Values) {
				if( _mouseDown && _dragStart ) {
					if( item.State == SpriteObjectState.SELECTED ) {
						item.SetSelected(false);
					}
				} else {
					if( item.MouseUp(x, y) ) {
						foundValid = true;
						if( item != _recentlySelected ) {
							item._onMouseUp(item);
						}
					}
				}
			}
		}
		_mouseDown = false;
		_dragStart = false;
		return foundValid;
	}
	
	/// <summary>
	/// Movement beyond 5 units from the press point marks a drag. While pressed, the first hovered
	/// cell that is not selected and has a move callback receives it. The method returns there, so
	/// cells after it skip MouseMove for this call.
	/// </summary>
	public void MouseMove(float x, float y) {
		
		if( _mouseDown && !_dragStart ) {
			Vector2 thisPos = new Vector2(x, y);
			float dist = (thisPos - _mouseDownPos).magnitude;
			if( dist > 5.0f ) {
				_dragStart = true;
			}
		}
		
		foreach(Dictionary<int, MatchThreeObject> objectRow in _objectList.Values) { 
			foreach(MatchThreeObject item in objectRow.Values) {
				item.MouseMove(x, y, false);
				if( _mouseDown && item.IsMouseIn && item.State != SpriteObjectState.SELECTED ) {			
					if( item._onMouseMove != null ) {
						item._onMouseMove(item);
						return;
					}
				}
			}
		}
	}
	
}

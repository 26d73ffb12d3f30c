/*
 * Describes one run of equal-type cells along a row or column and derives the cells bordering its
 * ends. The line the run lies on is its root coordinate, and the position along that line is the
 * other coordinate. Both are read from each item's virtual row and column according to the
 * alignment.
 */
using UnityEngine;
using System.Collections.Generic;

public enum MatchThreeAlignment {
	VERTICAL,
	HORIZONTAL
}

/// <summary>
/// The struct holds a List reference, so copies share one list and Add through any copy changes
/// them all.
/// </summary>
public struct MatchThreeMatch {
	
	public const int MATCH_COUNT = 3;
	
	private MatchThreeAlignment _alignment;
	private MatchThreeObjType _type;
	private List<MatchThreeObject> _items;
	
	public MatchThreeMatch(List<MatchThreeObject> m3ObjectList, MatchThreeAlignment alignment, MatchThreeObjType type) {
		
		_alignment = alignment;
		_items = m3ObjectList;
		_type = type;
	}
	
	public MatchThreeAlignment Alignment {
		get {
			return _alignment;
		}
	}
	
	public MatchThreeObjType Type {
		get {
			return _type;
		}
	}
	
	public List<MatchThreeObject> Items {
		get {
			return _items;
		}
	}
	
	/// <summary>
	/// Refuses cells of another type with a warning and ignores duplicates.
	/// </summary>
	public void Add(MatchThreeObject item) {
		
		if( item.Type != _type ) {
			Debug.LogWarning("Warning! Trying to add a MatchThreeObject of different type on MatchThreeMatch struct");
			return;
		}
		
		if( !_items.Contains(item) ) {
			_items.Add(item);
		}
	}
	
	public bool Contains(MatchThreeObject item) {
		return _items.Contains(item);
	}
	
	public bool IsMatched() {
		return _items.Count >= MATCH_COUNT;
	}
	
	/// <summary>
	/// Two runs are equal when their types agree and the other run contains this run's first cell.
	/// </summary>
	public bool Compare(MatchThreeMatch otherMatch) {
		
		if( _type != otherMatch.Type ) {
			return false;
		}
		
		foreach(MatchThreeObject otherItem in otherMatch.Items) {
			if( otherItem == _items[0] ) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Bounds include one cell past each end of the run. For example, a horizontal run in row 2 at
	/// columns 3 to 5 gives rows 2 to 2 and columns 2 to 6.
	/// </summary>
	public int GetLowRow() {
		if( _alignment == MatchThreeAlignment.HORIZONTAL ) {
			return GetRootCoordinate();
		}
		return GetLowCoordinate() - 1;
	}
	
	public int GetLowCol() {
		if( _alignment == MatchThreeAlignment.VERTICAL ) {
			return GetRootCoordinate();
		}
		return GetLowCoordinate() - 1;
	}
	
	public int GetHighRow() {
		if( _alignment == MatchThreeAlignment.HORIZONTAL ) {
			return GetRootCoordinate();
		}
		return GetHighCoordinate() + 1;
	}
	
	public int GetHighCol() {
		if( _alignment == MatchThreeAlignment.VERTICAL ) {
			return GetRootCoordinate();
		}
		return GetHighCoordinate() + 1;
	}
	
	private int GetRootCoordinate() {
		if( _items.Count == 0 ) {
			return -1;
		}
		return _items[0].GetRootRowOrColumn(_alignment);
	}
	
	/// <summary>
	/// -1 means unset, so coordinates are assumed to be non-negative; an empty run yields -1.
	/// </summary>
	private int GetLowCoordinate() {
		int low = -1;
		foreach(MatchThreeObject item in _items) {
			int coordinate = item.GetOtherRowOrColumn(_alignment);
			if( low == -1 || coordinate < low ) {
				low = coordinate;
			}
		}
		return low;
	}
	
	private int GetHighCoordinate() {
		int high = -1;
		foreach(MatchThreeObject item in _items) {
			int coordinate = item.GetOtherRowOrColumn(_alignment);
			if( high == -1 || coordinate > high ) {
				high = coordinate;
			}
		}
		return high;
	}
	
	/// <summary>
	/// Each direction points from the border cell at that end back toward the run. The low border
	/// lies above or to the left, so it gives DOWN or RIGHT; the high border lies below or to the
	/// right, so it gives UP or LEFT.
	/// </summary>
	public MatchThreeDirection GetLowMoveException() {
		switch(_alignment) {
			case MatchThreeAlignment.VERTICAL:
				return MatchThreeDirection.DOWN;
			case MatchThreeAlignment.HORIZONTAL:
				return MatchThreeDirection.RIGHT;
		}
		return MatchThreeDirection.DOWN;
	}
	
	public MatchThreeDirection GetHighMoveException() {
		switch(_alignment) {
			case MatchThreeAlignment.VERTICAL:
				return MatchThreeDirection.UP;
			case MatchThreeAlignment.HORIZONTAL:
				return MatchThreeDirection.LEFT;
		}
		return MatchThreeDirection.UP;
	}
	
	public string ToString() {
		return _alignment.ToString() + " " + _type.ToString();
	}
}

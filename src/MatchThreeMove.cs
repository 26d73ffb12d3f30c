/*
 * Records a swap as two board cells, each as a row and column copied from the pieces' OriginalRow
 * and OriginalColumn when the move is built. Item1 and Item2 return a cell with the row in x and
 * the column in y. Compare with another move requires the same order, while Compare with two
 * pieces accepts them in either order. ToString gives text such as "2, 3 to 2, 4".
 */
using UnityEngine;

public struct MatchThreeMove
{
	int _row1;
	int _col1;

	int _row2;
	int _col2;

	public MatchThreeMove(MatchThreeObject object1, MatchThreeObject object2)
	{
		_row1 = object1.OriginalRow;
		_col1 = object1.OriginalColumn;

		_row2 = object2.OriginalRow;
		_col2 = object2.OriginalColumn;
	}

	public Vector2 Item1
	{
		get {return new Vector2(_row1, _col1);}
	}

	public Vector2 Item2
	{
		get {return new Vector2(_row2, _col2);}
	}

	public bool Compare(MatchThreeMove move)
	{
		return (_row1 == move._row1) && (_col1 == move._col1) && (_row2 == move._row2) && (_col2 == move._col2);
	}

	public bool Compare(MatchThreeObject object1, MatchThreeObject object2)
	{
		if (_row1 == object1.OriginalRow && _col1 == object1.OriginalColumn && 
			_row2 == object2.OriginalRow && _col2 == object2.OriginalColumn)
			return true;

		if (_row1 == object2.OriginalRow && _col1 == object2.OriginalColumn && 
			_row2 == object1.OriginalRow && _col2 == object1.OriginalColumn)
			return true;

		return false;
	}

	public string ToString()
	{
		return _row1 + ", " + _col1 + " to " + _row2 + ", " + _col2;
	}
}

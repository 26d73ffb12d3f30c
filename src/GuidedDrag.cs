/*
 * Moves a drag button along a path through the positions of its drag targets, following the
 * pointer. InitializePoints must run before Start or Reset, since MoveToPosition reads the current
 * and next points. MouseMove measures how far the pointer has gone along the current segment and
 * places the node on the segment accordingly. The segment's axis is chosen by the target's
 * _followXVector flag. Passing the segment end moves on to the next segment, and the last point
 * calls _OnFinalPointReached, which is invoked without a null check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuidedDrag
{
	public delegate void GuidedDragEvent();
	
	public GuidedDragEvent _OnFinalPointReached = null;
	public GuidedDragEvent _OnDragFailed = null;
	
	protected Button _dragNode = null;
	protected GMDragTarget[] _dragTargets = null;
	
	protected List<Vector2> _points = null;
	
	protected Vector2 _currentPoint = Vector2.zero;
	protected Vector2 _nextPoint = Vector2.zero;
	
	protected int _currentindex = 0;
	protected bool _active = false;
	
	//Moving Data
	protected bool _currentFollowXVector = false;
	
	protected float _xIncrease = 0;
	protected float _yIncrease = 0;
	
	public GuidedDrag(Button dragNode, GMDragTarget[] dragTargets)
	{
		_dragNode = dragNode;
		_dragTargets = dragTargets;
		
		_points = new List<Vector2>();
		
		// At least two targets are needed because each segment reads the point after the current
		// one.
		Assertion.Assert(_dragTargets.Length >= 2, "GuidedDrag targets must have more than one target");
	}
	
	public void InitializePoints()
	{
		_points.Clear();
		for(int i = 0; i < _dragTargets.Length; ++i)
		{
			_points.Add(_dragTargets[i].GetAbsolutePosition());
			_dragTargets[i].UpdateHitBox();
		}
		_dragNode.UpdateHitBox();
	}
	
	public void Start()
	{
		_currentindex = 0;
		MoveToPosition();
		
		_dragNode.SetPosition(_currentPoint);
		_dragNode.UpdateHitBox();
		
		_active = true;
	}
	
	public void Reset()
	{
		_currentindex = 0;
		MoveToPosition();
		_active = true;
		
		for(int i = 0; i < _dragTargets.Length; ++i)
		{
			_dragTargets[i].Reset();
		}
	}
	
	protected virtual void MoveToPosition()
	{
		_currentPoint = _points[_currentindex];
		_nextPoint = _points[_currentindex + 1];
		
		_xIncrease = _nextPoint.x - _currentPoint.x;
		_yIncrease = _nextPoint.y - _currentPoint.y;
		
		_currentFollowXVector = _dragTargets[_currentindex]._followXVector;
	}
	
	protected void Next()
	{
		_currentindex++;
		// With three points, the second Next raises the index to 2, which has no following point,
		// so the node snaps to the last point and the drag ends.
		if(_currentindex+1 >= _points.Count)
		{
			End();
		}
		else
		{
			MoveToPosition();
		}
	}

	protected void End()
	{
		_active = false;
		_dragNode.SetPosition(_points[_currentindex]);
		_OnFinalPointReached();
	}
	
	public virtual void MouseMove(float x, float y)
	{
		if(!_active)
		{
			return;
		}
		
		float xdiff = x - _currentPoint.x;
		float ydiff = y - _currentPoint.y;
		
		// Each ratio is the fraction of the segment covered on that axis; ratios on an axis with
		// no change are ignored by the check below.
		float xratio = xdiff/_xIncrease;
		float yratio = ydiff/_yIncrease;
		
		// Pointer positions behind the start point on either axis the segment moves along are
		// ignored; a flat axis has no behind.
		if((xratio <= 0 && _xIncrease != 0) || (yratio <= 0 && _yIncrease != 0))
		{
			return;
		}
		
		// Example: for the segment (0,0) to (100,50) following x, a pointer at x = 40 gives a
		// ratio of 0.4 and places the node at (40, 20).
		if(_currentFollowXVector)
		{
			//Vector pointing right, use x as reference
			UpdatePoint(xratio, x, _currentPoint.y + (_yIncrease * xratio));
		}
		else
		{
			//Vector pointing top, use y as reference
			UpdatePoint(yratio, _currentPoint.x + (_xIncrease * yratio), y);
		}
	}
	
	private void UpdatePoint(float ratio, float x, float y)
	{
		// A ratio from 1 up to 3 moves on to the next segment without moving the node. At 3 or
		// more nothing happens, so a pointer far past the end, such as x = 400 in the example
		// above, is ignored.
		if(ratio >= 1)
		{
			if(ratio < 3)
			{
				Next();
			}
		}
		else if(ratio > -3)
		{
			_dragNode.SetPosition(x, y);
		}
	}
}

using UnityEngine;

/// <summary>
/// Guided drag around a centre, from a start target to an end target. An arc runs the short way
/// round and must stay inside its four bounds; a circle runs the long way round and fails in its
/// fail areas or when it backtracks into a backtrack area, while an exceed area past the end counts
/// as the end.
/// </summary>
public class CircularDrag : GuidedDrag
{
	private const float MAX_STEP_ANGLE = 90.0f;

	private GMDragTarget _center;
	private GMDragTarget _start;
	private GMDragTarget _end;

	private GameObject _upperLeftBound;
	private GameObject _bottomLeftBound;
	private GameObject _bottomRightBound;
	private GameObject _upperRightBound;

	private GMSprite[] _failAreas;
	private GMSprite[] _exceedAreas;
	private GMSprite[] _backtrackAreas;

	private bool _isArc;
	private bool _clockwise;
	private Vector2 _centerPoint;
	private float _radius;
	private float _startAngle;
	private float _totalAngle;
	private float _progress;
	private float _lastAngle;
	private Vector2 _boundsMin;
	private Vector2 _boundsMax;

	/// <summary>
	/// Arc drag kept inside the rectangle of the four bound objects.
	/// </summary>
	public CircularDrag(Button dragNode, GMDragTarget center, GMDragTarget start, GMDragTarget end,
		GameObject upperLeft, GameObject bottomLeft, GameObject bottomRight, GameObject upperRight)
		: base(dragNode, new GMDragTarget[] { start, end })
	{
		_isArc = true;
		_center = center;
		_start = start;
		_end = end;
		_upperLeftBound = upperLeft;
		_bottomLeftBound = bottomLeft;
		_bottomRightBound = bottomRight;
		_upperRightBound = upperRight;
	}

	/// <summary>
	/// Full circle drag guarded by fail, exceed and backtrack areas.
	/// </summary>
	public CircularDrag(Button dragNode, GMSprite[] failAreas, GMSprite[] exceedAreas, GMSprite[] backtrackAreas,
		GMDragTarget center, GMDragTarget start, GMDragTarget end)
		: base(dragNode, new GMDragTarget[] { start, end })
	{
		_isArc = false;
		_center = center;
		_start = start;
		_end = end;
		_failAreas = failAreas;
		_exceedAreas = exceedAreas;
		_backtrackAreas = backtrackAreas;
	}

	/// <summary>
	/// Reads the centre, radius, sweep and direction from where the targets are now, so a mirrored
	/// arrow sweeps the mirrored way.
	/// </summary>
	public new void InitializePoints()
	{
		base.InitializePoints();
		_center.UpdateHitBox();
		_centerPoint = _center.GetAbsolutePosition();

		Vector2 toStart = _points[0] - _centerPoint;
		Vector2 toEnd = _points[1] - _centerPoint;
		_radius = toStart.magnitude;
		_startAngle = Mathf.Atan2(toStart.y, toStart.x) * Mathf.Rad2Deg;

		float shortAngle = Mathf.Abs(AngleStep(_startAngle, Mathf.Atan2(toEnd.y, toEnd.x) * Mathf.Rad2Deg));
		float cross = (toStart.x * toEnd.y) - (toStart.y * toEnd.x);
		if (_isArc)
		{
			_clockwise = cross < 0;
			_totalAngle = shortAngle;
		}
		else
		{
			_clockwise = cross > 0;
			_totalAngle = 360.0f - shortAngle;
			UpdateAreas(_failAreas);
			UpdateAreas(_exceedAreas);
			UpdateAreas(_backtrackAreas);
		}
	}

	private void UpdateAreas(GMSprite[] areas)
	{
		foreach (GMSprite area in areas)
		{
			area.UpdateHitBox();
		}
	}

	/// <summary>
	/// Takes the bounds rectangle from the four corners as they stand after the arrow is mirrored
	/// by the flip flags.
	/// </summary>
	public void SetBoundValues(bool xFlip, bool yFlip)
	{
		GameObject left = xFlip ? _upperRightBound : _upperLeftBound;
		GameObject right = xFlip ? _bottomLeftBound : _bottomRightBound;
		GameObject bottom = yFlip ? _upperLeftBound : _bottomLeftBound;
		GameObject top = yFlip ? _bottomRightBound : _upperRightBound;

		_boundsMin = new Vector2(ScreenUtils.WorldToScreen(left.transform.position).x, ScreenUtils.WorldToScreen(bottom.transform.position).y);
		_boundsMax = new Vector2(ScreenUtils.WorldToScreen(right.transform.position).x, ScreenUtils.WorldToScreen(top.transform.position).y);
	}

	public new void Start()
	{
		base.Start();
		_progress = 0.0f;
		_lastAngle = _startAngle;
	}

	public new void Reset()
	{
		base.Reset();
		_progress = 0.0f;
		_lastAngle = _startAngle;
		_dragNode.SetPosition(_points[0]);
		_dragNode.UpdateHitBox();
	}

	/// <summary>
	/// True when the drag node sits on the end point.
	/// </summary>
	public bool CheckNodeFinalPos()
	{
		return (_dragNode.GetAbsolutePosition() - _points[1]).magnitude < 1.0f;
	}

	public override void MouseMove(float x, float y)
	{
		if (!_active)
		{
			return;
		}

		if (_isArc)
		{
			if (x < _boundsMin.x || x > _boundsMax.x || y < _boundsMin.y || y > _boundsMax.y)
			{
				Fail();
				return;
			}
		}
		else
		{
			if (HitsArea(_failAreas, x, y) || (_progress < _totalAngle * 0.5f && HitsArea(_backtrackAreas, x, y)))
			{
				Fail();
				return;
			}
			if (_progress >= _totalAngle * 0.5f && HitsArea(_exceedAreas, x, y))
			{
				ReachEnd();
				return;
			}
		}

		float angle = Mathf.Atan2(y - _centerPoint.y, x - _centerPoint.x) * Mathf.Rad2Deg;
		float step = AngleStep(_lastAngle, angle);
		// Jumps of more than a quarter turn are ignored rather than followed.
		if (Mathf.Abs(step) > MAX_STEP_ANGLE)
		{
			return;
		}
		_lastAngle = angle;
		_progress = Mathf.Max(0.0f, _progress + (_clockwise ? -step : step));

		if (_progress >= _totalAngle)
		{
			ReachEnd();
			return;
		}

		float nodeAngle = (_startAngle + (_clockwise ? -_progress : _progress)) * Mathf.Deg2Rad;
		_dragNode.SetPosition(_centerPoint.x + (Mathf.Cos(nodeAngle) * _radius), _centerPoint.y + (Mathf.Sin(nodeAngle) * _radius));
	}

	/// <summary>
	/// Signed turn from one angle to another, the short way round, in -180..180.
	/// </summary>
	private static float AngleStep(float from, float to)
	{
		float step = to - from;
		while (step > 180.0f)
		{
			step -= 360.0f;
		}
		while (step < -180.0f)
		{
			step += 360.0f;
		}
		return step;
	}

	private bool HitsArea(GMSprite[] areas, float x, float y)
	{
		foreach (GMSprite area in areas)
		{
			if (area.gameObject.active && area.HitTest(x, y))
			{
				return true;
			}
		}
		return false;
	}

	private void ReachEnd()
	{
		_currentindex = 1;
		End();
	}

	private void Fail()
	{
		_active = false;
		if (_OnDragFailed != null)
		{
			_OnDragFailed();
		}
	}
}

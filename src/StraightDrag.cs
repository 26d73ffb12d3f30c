using UnityEngine;

/// <summary>
/// Guided drag along straight segments in any direction: the pointer is projected onto the current
/// segment, so segments that run flat on one axis work too. Straying too far from the line fails
/// the drag.
/// </summary>
public class StraightDrag : GuidedDrag
{
	private const float MAX_DISTANCE_FROM_LINE = 80.0f;

	public StraightDrag(Button dragNode, GMDragTarget[] dragTargets) : base(dragNode, dragTargets)
	{
	}

	/// <summary>
	/// Stops following the pointer until the next Start or Reset.
	/// </summary>
	public void Close()
	{
		_active = false;
	}

	public override void MouseMove(float x, float y)
	{
		if(!_active)
		{
			return;
		}

		Vector2 segment = new Vector2(_xIncrease, _yIncrease);
		Vector2 offset = new Vector2(x - _currentPoint.x, y - _currentPoint.y);
		float ratio = Vector2.Dot(offset, segment) / segment.sqrMagnitude;
		Vector2 onLine = _currentPoint + (segment * ratio);

		if((new Vector2(x, y) - onLine).magnitude > MAX_DISTANCE_FROM_LINE)
		{
			_active = false;
			if(_OnDragFailed != null)
			{
				_OnDragFailed();
			}
			return;
		}

		// Pointer positions behind the start of the segment are ignored.
		if(ratio <= 0)
		{
			return;
		}

		if(ratio >= 1)
		{
			Next();
		}
		else
		{
			_dragNode.SetPosition(onLine.x, onLine.y);
		}
	}
}

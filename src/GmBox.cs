/*
 * Represents an axis-aligned box in screen units by its bottom-left and top-right corners. The
 * constructor, UpdateGmBox and the Set methods rebuild both corners, and the setters keep the
 * current size. HitTest counts points on the edges as inside, while collide reports only real
 * overlap. GetWorldBounds converts the box to a Unity Bounds through ScreenUtils.
 */
using UnityEngine;
using System;

/// <summary>
/// main class for detecting collision 
/// </summary>
public class GmBox 
{
	public Vector2 _bottomLeft;
	public Vector2 _topRight;
	public Vector2 _offset;
	
	public GmBox(Vector2 center, Vector2 size)
	{
		// Example: centre (10, 10) with size (4, 2) gives corners (8, 9) and (12, 11).
		_bottomLeft = center - (size/2f);
		_topRight = center + (size/2f);
		_offset = Vector2.zero;
	}
	
	public void UpdateGmBox(Vector2 center, Vector2 size)
	{
		_bottomLeft = center - (size/2f);
		_topRight = center + (size/2f);
	}
	
	public void SetCenterPosition(Vector2 pos)
	{
		// The box size is kept while the box is moved.
		Vector2 size = _topRight - _bottomLeft;
		_bottomLeft = pos - (size/2f);
		_topRight = pos + (size/2f);
	}
	
	public Vector2 GetCenterPosition()
	{
		return new Vector2((_bottomLeft.x + _topRight.x)/2f, (_bottomLeft.y + _topRight.y)/2f);
	}
	
	public void SetBottomPosition(Vector2 pos)
	{
		// Here the point is the bottom centre: x is centred and the box extends upward by its
		// height.
		Vector2 size = _topRight - _bottomLeft;
		_bottomLeft.x = pos.x - (size.x/2f);
		_topRight.x = pos.x + (size.x/2f);
		_bottomLeft.y = pos.y;
		_topRight.y = pos.y + size.y;
	}
	
	public Boolean HitTest(float pointx, float pointy)
	{
		Boolean hitRet = false;
		// Both ranges are inclusive, so a point exactly on an edge is a hit.
		if (_bottomLeft.x <= pointx && pointx <= _topRight.x)
		{
			hitRet = (_bottomLeft.y <= pointy && pointy <= _topRight.y);
		}
		return hitRet;
	}
	
	public Boolean HitTest(Vector2 point)
	{
		return HitTest(point.x, point.y);	
	}
	
	public float Width
	{
		get
		{
			return (_topRight.x - _bottomLeft.x);
		}
	}
	
	public float Height
	{
		get
		{
			return (_topRight.y - _bottomLeft.y);
		}
	}
	
	// For additional detection
	public bool collide(GmBox box2)
	{
		// Overlap is tested by centre distance against half the summed sizes, using strict
		// less-than. Boxes 4 wide with centres 4 apart only touch, so they don't collide.
		Vector2 box1Center = GetCenterPosition();
		Vector2 box2Center = box2.GetCenterPosition();
		
		return ( Mathf.Abs(box1Center.x - box2Center.x) < (Width+box2.Width)/2.0f && 
			     Mathf.Abs(box1Center.y - box2Center.y) < (Height+box2.Height)/2.0f);
	}
	
	/// <summary>
	/// Abs keeps the size positive in case the screen-to-world conversion flips an axis.
	/// </summary>
	public Bounds GetWorldBounds()
	{
		//Remember, new Bounds(Vector3 center, Vector3 size);
		return new Bounds()
		{
			center = new Vector3(ScreenUtils.ScreenToWorldX((_bottomLeft.x+_topRight.x)/2.0f), ScreenUtils.ScreenToWorldY((_bottomLeft.y+_topRight.y)/2.0f)),
			size = new Vector2(Mathf.Abs(ScreenUtils.ScreenToWorldX(_topRight.x) - ScreenUtils.ScreenToWorldX(_bottomLeft.x)), 
					Mathf.Abs(ScreenUtils.ScreenToWorldY(_topRight.y) - ScreenUtils.ScreenToWorldY(_bottomLeft.y)))
		};
	}
}

using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// The walking graph of the current level, its drag limits (the floor rectangle a held zombie may be
/// dragged over, in screen pixels) and the height of the door, read from Data/waypointData.
/// </summary>
public class LevelWaypointData
{
	public Dictionary<int, Waypoint> _waypoints = new Dictionary<int, Waypoint>();
	private float _dragMinX;
	private float _dragMinY;
	private float _dragMaxX;
	private float _dragMaxY;
	private float _doorInY;
	
	// SINGLE INSTANCE
	private static LevelWaypointData SINGLE_INSTANCE = null;
	public static LevelWaypointData GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new LevelWaypointData();
		}
		return SINGLE_INSTANCE;
	}
	
	public void Load(int id)
	{
		_waypoints.Clear();
		
		XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/waypointData", "Waypoints");
		for(int i = 0; i < nodes.Count; i++)
		{
			XmlNode node = nodes[i];
			if(int.Parse(node.Attributes.GetNamedItem("id").Value) != id)
			{
				continue;
			}
			
			_dragMinX = GetFloat(node, "dragminx");
			_dragMinY = GetFloat(node, "dragminy");
			_dragMaxX = GetFloat(node, "dragmaxx");
			_dragMaxY = GetFloat(node, "dragmaxy");
			_doorInY = GetFloat(node, "doory");
			
			for(int c = 0; c < node.ChildNodes.Count; c++)
			{
				XmlNode pointNode = node.ChildNodes[c];
				XmlNode door = pointNode.Attributes.GetNamedItem("door");
				Waypoint point = new Waypoint(int.Parse(pointNode.Attributes.GetNamedItem("id").Value), GetFloat(pointNode, "x"), GetFloat(pointNode, "y"), door != null && door.Value == "true");
				
				// Links are given one way and kept both ways.
				foreach(string link in pointNode.Attributes.GetNamedItem("links").Value.Split(','))
				{
					point._links.Add(int.Parse(link));
				}
				_waypoints.Add(point._ID, point);
			}
			foreach(Waypoint point in _waypoints.Values)
			{
				foreach(int link in point._links)
				{
					if(!_waypoints[link]._links.Contains(point._ID))
					{
						_waypoints[link]._links.Add(point._ID);
					}
				}
			}
			return;
		}
		
		Debug.LogError("No waypoint data " + id);
	}
	
	private float GetFloat(XmlNode node, string name)
	{
		return float.Parse(node.Attributes.GetNamedItem(name).Value, CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Null for an id the level does not have.
	/// </summary>
	public Waypoint GetWaypoint(int id)
	{
		if(!_waypoints.ContainsKey(id))
		{
			return null;
		}
		return _waypoints[id];
	}
	
	public float GetDoorInY()
	{
		return _doorInY;
	}
	
	public bool IsWithinDragLimits(float x, float y)
	{
		return x >= _dragMinX && x <= _dragMaxX && y >= _dragMinY && y <= _dragMaxY;
	}
	
	public Vector2 GetClosestDragPoint(float x, float y)
	{
		return GetClosestDragPointWithOffset(x, y, 0f);
	}
	
	/// <summary>
	/// Clamps the point into the drag limits shrunk by offset on every side.
	/// </summary>
	public Vector2 GetClosestDragPointWithOffset(float x, float y, float offset)
	{
		float clampX = Mathf.Clamp(x, _dragMinX + offset, _dragMaxX - offset);
		float clampY = Mathf.Clamp(y, _dragMinY + offset, _dragMaxY - offset);
		return new Vector2(clampX, clampY);
	}
}

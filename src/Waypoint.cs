using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point of a level's walking graph, in screen pixels, with the ids of the points it links to.
/// Door points lead in from outside the room.
/// </summary>
public class Waypoint
{
	public int _ID;
	public Vector2 _position;
	public List<int> _links = new List<int>();
	public bool _isDoor;
	
	public Waypoint(int id, float x, float y, bool isDoor)
	{
		_ID = id;
		_position = new Vector2(x, y);
		_isDoor = isDoor;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug view of the current level's walking graph: one line per link between waypoints, shown and
/// hidden by the W cheat.
/// </summary>
public class WaypointToolManager
{
	private GameObject _gameObject;
	private List<GMLine> _lines = new List<GMLine>();
	private bool _visible = false;
	
	// SINGLE INSTANCE
	private static WaypointToolManager SINGLE_INSTANCE = null;
	public static WaypointToolManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new WaypointToolManager();
		}
		return SINGLE_INSTANCE;
	}
	
	public void ToggleWaypointView()
	{
		// The lines are built on first use, so they follow the waypoints of the level in play.
		if(_gameObject == null)
		{
			CreateLines();
		}
		
		_visible = !_visible;
		for(int i = 0; i < _lines.Count; i++)
		{
			_lines[i].SetVisible(_visible);
		}
	}
	
	private void CreateLines()
	{
		_gameObject = new GameObject();
		_gameObject.name = "WaypointTool";
		_lines.Clear();
		
		Dictionary<int, Waypoint> waypoints = LevelWaypointData.GetInstance()._waypoints;
		foreach(Waypoint point in waypoints.Values)
		{
			foreach(int link in point._links)
			{
				// Each link is stored on both points; only the lower id draws it.
				if(link < point._ID)
				{
					continue;
				}
				Waypoint other = waypoints[link];
				GMLine line = new GMLine(point._position.x, point._position.y, other._position.x, other._position.y, _gameObject);
				line.SetIDs(point._ID, link);
				_lines.Add(line);
			}
		}
	}
}

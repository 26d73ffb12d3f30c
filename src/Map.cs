using UnityEngine;

/// <summary>
/// Looks up points of the current level's walking graph (LevelWaypointData) by screen position.
/// </summary>
public class Map
{
	// SINGLE INSTANCE
	private static Map SINGLE_INSTANCE = null;
	public static Map GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new Map();
		}
		return SINGLE_INSTANCE;
	}
	
	/// <summary>
	/// Id of the waypoint nearest to the screen point, or -1 when none qualifies. Door points count
	/// only with includeDoor; with insideDragLimits only points on the draggable floor count.
	/// </summary>
	public int NearestWayPoint(int x, int y, bool includeDoor, bool insideDragLimits)
	{
		LevelWaypointData data = LevelWaypointData.GetInstance();
		Vector2 point = new Vector2(x, y);
		int nearestID = -1;
		float nearestDistance = float.MaxValue;
		
		foreach(Waypoint waypoint in data._waypoints.Values)
		{
			if(waypoint._isDoor && !includeDoor)
			{
				continue;
			}
			if(insideDragLimits && !data.IsWithinDragLimits(waypoint._position.x, waypoint._position.y))
			{
				continue;
			}
			
			float distance = Vector2.Distance(point, waypoint._position);
			if(distance < nearestDistance)
			{
				nearestDistance = distance;
				nearestID = waypoint._ID;
			}
		}
		return nearestID;
	}
}

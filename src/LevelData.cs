using System;
using System.Xml;

/// <summary>
/// One level: an interior (funeral home) level or a graveyard game, the queue and waypoint data it
/// plays with, and the goal, expert and perfect scores of its queue.
/// </summary>
public class LevelData
{
	public int _ID;
	public bool _interior;
	/// <summary>
	/// Only read when _interior is false.
	/// </summary>
	public GraveyardType _graveyardType;
	public int _queueDataID;
	public int _waypointID;
	
	public int _goalScore;
	public int _expertScore;
	public int _perfectScore;
	
	public LevelData(XmlNode node)
	{
		_ID = int.Parse(node.Attributes.GetNamedItem("id").Value);
		_queueDataID = int.Parse(node.Attributes.GetNamedItem("queue").Value);
		
		XmlNode graveyard = node.Attributes.GetNamedItem("graveyard");
		_interior = graveyard == null;
		if(!_interior)
		{
			_graveyardType = (GraveyardType)Enum.Parse(typeof(GraveyardType), graveyard.Value);
		}
		
		// Graveyard games have no waypoints.
		XmlNode waypoint = node.Attributes.GetNamedItem("waypoint");
		_waypointID = (waypoint != null) ? int.Parse(waypoint.Value) : 0;
		
		// The scores come from the level's queue data, the same numbers the level is judged by.
		LevelQueueData queue = LevelQueueManager.GetInstance().GetLevelQueue(_queueDataID);
		_goalScore = queue._goalScore;
		_expertScore = queue._expertScore;
		_perfectScore = queue._perfectScore;
	}
}

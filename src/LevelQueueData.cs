using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The customers of one level in arrival order, with the level's closing time and its goal, expert
/// and perfect scores, read from Data/levelQueueData.
/// </summary>
public class LevelQueueData
{
	public int _ID;
	public int _goalScore;
	public int _expertScore;
	public int _perfectScore;
	/// <summary>
	/// Seconds until closing time.
	/// </summary>
	public float _levelTime;
	public List<ZombieQueue> _zombieQueue = new List<ZombieQueue>();
	
	public void Load(int id)
	{
		XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/levelQueueData", "Queue");
		for(int i = 0; i < nodes.Count; i++)
		{
			XmlNode node = nodes[i];
			if(int.Parse(node.Attributes.GetNamedItem("id").Value) != id)
			{
				continue;
			}
			
			_ID = id;
			_goalScore = int.Parse(node.Attributes.GetNamedItem("goal").Value);
			_expertScore = int.Parse(node.Attributes.GetNamedItem("expert").Value);
			_perfectScore = int.Parse(node.Attributes.GetNamedItem("perfect").Value);
			_levelTime = float.Parse(node.Attributes.GetNamedItem("time").Value, System.Globalization.CultureInfo.InvariantCulture);
			
			// Each child is one customer; its position in the queue is its index.
			_zombieQueue.Clear();
			for(int c = 0; c < node.ChildNodes.Count; c++)
			{
				_zombieQueue.Add(new ZombieQueue(node.ChildNodes[c], c));
			}
			return;
		}
		
		Debug.LogError("No queue data " + id);
	}
}

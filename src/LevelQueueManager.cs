using System.Collections.Generic;

/// <summary>
/// Keeps the queue data of every level asked for, loaded once each.
/// </summary>
public class LevelQueueManager
{
	private Dictionary<int, LevelQueueData> _queues = new Dictionary<int, LevelQueueData>();
	
	// SINGLE INSTANCE
	private static LevelQueueManager SINGLE_INSTANCE = null;
	public static LevelQueueManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new LevelQueueManager();
		}
		return SINGLE_INSTANCE;
	}
	
	public LevelQueueData GetLevelQueue(int id)
	{
		if(!_queues.ContainsKey(id))
		{
			LevelQueueData data = new LevelQueueData();
			data.Load(id);
			_queues.Add(id, data);
		}
		return _queues[id];
	}
}

/*
 * Reads every Town and Level element of Data/levelData into dictionaries keyed by id, once, when
 * GetInstance first builds the manager. Each level's constructor pulls its scores from
 * LevelQueueManager, so building this also loads the queue data of every level.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Towns and levels of the game, read once from Data/levelData.
/// </summary>
public class LevelDataManager
{
	private Dictionary<int, TownData> _towns;
	private Dictionary<int, LevelData> _levels;
	
	public LevelDataManager()
	{
		_towns = new Dictionary<int, TownData>();
		_levels = new Dictionary<int, LevelData>();
		
		XmlNodeList townNodes = XMLReaderUtils.GetMainNodes("Data/levelData", "Town");
		for(int i = 0; i < townNodes.Count; i++)
		{
			TownData town = new TownData(townNodes[i]);
			_towns.Add(town._ID, town);
		}
		
		XmlNodeList levelNodes = XMLReaderUtils.GetMainNodes("Data/levelData", "Level");
		for(int i = 0; i < levelNodes.Count; i++)
		{
			LevelData level = new LevelData(levelNodes[i]);
			// Dictionary.Add throws on a duplicate id, so two levels sharing an id stop the whole
			// load.
			_levels.Add(level._ID, level);
		}
	}
	
	// SINGLE INSTANCE
	private static LevelDataManager SINGLE_INSTANCE = null;
	public static LevelDataManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new LevelDataManager();
		}
		return SINGLE_INSTANCE;
	}
	
	public TownData GetTownData(int id)
	{
		// An unknown id throws KeyNotFoundException rather than returning null.
		return _towns[id];
	}
	
	public LevelData GetLevelData(int id)
	{
		return _levels[id];
	}
}

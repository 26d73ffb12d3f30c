using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Holds the upgrade price lists read from Data/upgradeData (every level of every station and of
/// every assistant) and the station and hero levels the active profile bought.
/// </summary>
public class UpgradeManager
{
	private Dictionary<int, List<StationUpgradeData>> _stationUpgrades;
	private Dictionary<int, List<AssistantUpgradeData>> _assistantUpgrades;
	// "stationID_number" -> level bought
	private Dictionary<string, int> _stationLevels = new Dictionary<string, int>();
	private int _heroLevel = 1;
	private string _loadedProfile;

	public UpgradeManager()
	{
		Load();
	}

	// SINGLE INSTANCE
	private static UpgradeManager SINGLE_INSTANCE = null;
	public static UpgradeManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new UpgradeManager();
		}
		return SINGLE_INSTANCE;
	}

	public void Load()
	{
		_stationUpgrades = new Dictionary<int, List<StationUpgradeData>>();
		_assistantUpgrades = new Dictionary<int, List<AssistantUpgradeData>>();

		XmlNodeList nodes = XMLReaderUtils.GetMainNodesUtf8Xml("Data/upgradeData", "UpgradeData");
		if (nodes.Count == 0)
		{
			Debug.Log("Loading of file UpgradeData was cancelled, no nodes seen.");
			return;
		}
		foreach (XmlNode node in nodes[0].ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			int id = int.Parse(node.Attributes.GetNamedItem("id").Value);
			int level = int.Parse(node.Attributes.GetNamedItem("level").Value);
			int cost = int.Parse(node.Attributes.GetNamedItem("cost").Value);
			if (node.Name == "Station")
			{
				StationUpgradeData data = new StationUpgradeData();
				data._stationID = id;
				data._level = level;
				data._cost = cost;
				data._upgradeEffects[0] = float.Parse(node.Attributes.GetNamedItem("patienceRate").Value);
				data._upgradeEffects[1] = float.Parse(node.Attributes.GetNamedItem("addPatience").Value);
				data._upgradeEffects[2] = float.Parse(node.Attributes.GetNamedItem("taskRate").Value);
				if (!_stationUpgrades.ContainsKey(id))
				{
					_stationUpgrades.Add(id, new List<StationUpgradeData>());
				}
				_stationUpgrades[id].Add(data);
			}
			else if (node.Name == "Assistant")
			{
				AssistantUpgradeData data = new AssistantUpgradeData();
				data._assistantID = id;
				data._level = level;
				data._cost = cost;
				data._taskRate = float.Parse(node.Attributes.GetNamedItem("taskRate").Value);
				if (!_assistantUpgrades.ContainsKey(id))
				{
					_assistantUpgrades.Add(id, new List<AssistantUpgradeData>());
				}
				_assistantUpgrades[id].Add(data);
			}
		}
	}

	/// <summary>
	/// The data of the given level of a station, or null when the station has no such level.
	/// </summary>
	public StationUpgradeData GetStationData(int stationID, int level)
	{
		if (!_stationUpgrades.ContainsKey(stationID))
		{
			return null;
		}
		foreach (StationUpgradeData data in _stationUpgrades[stationID])
		{
			if (data._level == level)
			{
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// The data of the given level of an assistant, or null when it has no such level.
	/// </summary>
	public AssistantUpgradeData GetAssistantData(int assistantID, int level)
	{
		if (!_assistantUpgrades.ContainsKey(assistantID))
		{
			return null;
		}
		foreach (AssistantUpgradeData data in _assistantUpgrades[assistantID])
		{
			if (data._level == level)
			{
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// The next level an assistant can buy; at its last level this stays that last level's data.
	/// </summary>
	public AssistantUpgradeData GetAssistantData(int assistantID)
	{
		int level = AssistantManager.GetInstance().GetAssistantLevel(assistantID);
		return GetAssistantData(assistantID, Mathf.Min(level + 1, GetAssistantMaxLevel(assistantID)));
	}

	public int GetAssistantMaxLevel(int assistantID)
	{
		if (!_assistantUpgrades.ContainsKey(assistantID))
		{
			return 1;
		}
		return _assistantUpgrades[assistantID].Count;
	}

	private string GetSavePath(string profileName)
	{
		return Utils.GetSaveFolder() + "/upgrades_" + profileName + ".xml";
	}

	private void LoadStationLevels()
	{
		string profileName = PlayerDataManager.GetInstance().GetActiveProfile()._name;
		if (_loadedProfile == profileName)
		{
			return;
		}
		_loadedProfile = profileName;
		_stationLevels.Clear();
		_heroLevel = 1;
		string path = GetSavePath(profileName);
		if (!File.Exists(path))
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.Load(path);
		if (doc.DocumentElement.HasAttribute("hero"))
		{
			_heroLevel = int.Parse(doc.DocumentElement.GetAttribute("hero"));
		}
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			if (node.NodeType == XmlNodeType.Element)
			{
				_stationLevels[node.Attributes.GetNamedItem("id").Value + "_" + node.Attributes.GetNamedItem("number").Value] = int.Parse(node.Attributes.GetNamedItem("level").Value);
			}
		}
	}

	/// <summary>
	/// The level a station of the level layout stands at: the one the profile bought, or the
	/// layout's own level when that is higher.
	/// </summary>
	public int GetStationLevel(int stationID, int number, int layoutLevel)
	{
		LoadStationLevels();
		string key = stationID + "_" + number;
		return _stationLevels.ContainsKey(key) ? Mathf.Max(_stationLevels[key], layoutLevel) : layoutLevel;
	}

	/// <summary>
	/// The level the profile bought for the hero.
	/// </summary>
	public int GetHeroLevel()
	{
		LoadStationLevels();
		return _heroLevel;
	}

	/// <summary>
	/// Keeps the levels of the current stations and of the hero for the profile, with the ones of
	/// earlier levels.
	/// </summary>
	public void SaveStationLevels()
	{
		LoadStationLevels();
		_heroLevel = Singleton.GetInstance()._mainCharacter._currentLevel;
		foreach (Station st in StationManager.GetInstance()._stationList)
		{
			_stationLevels[st._ID + "_" + st._stationNumber] = st._dataSaved._upgradeLevel;
		}
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		XmlWriter writer = XmlWriter.Create(GetSavePath(_loadedProfile), settings);
		try
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("Stations");
			WriterUtils.WriteAttribute(writer, "hero", _heroLevel.ToString());
			foreach (string key in _stationLevels.Keys)
			{
				string[] words = key.Split('_');
				writer.WriteStartElement("Station");
				WriterUtils.WriteAttribute(writer, "id", words[0]);
				WriterUtils.WriteAttribute(writer, "number", words[1]);
				WriterUtils.WriteAttribute(writer, "level", _stationLevels[key].ToString());
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
		finally
		{
			writer.Close();
		}
	}
}

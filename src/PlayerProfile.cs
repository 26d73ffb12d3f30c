using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// One player's progress: game mode, where on the map they are, money, best scores per town and
/// level, match-3 scores, finished tutorials, zombies seen, the zombies of each best level and the
/// assistant parts found. Save writes it to "profile_NAME.xml" in the save folder; a temporary
/// profile (the placeholder used before any profile exists) is never written.
/// </summary>
public class PlayerProfile
{
	public const int ASSISTANT_PARTS = 5;

	public string _name;
	public GameMode _gameMode = GameMode.RELAXED;
	public int _currentTownID = 1;
	public int _currentLevelIndex = 0;
	public int _money = 0;
	public int[] _townMatch3Scores = new int[GlobalVariables.LAST_TOWN + 1];
	public int _lastAssistantID = -1;
	public int _lastAssistantPart = -1;

	private bool _temporary;
	private bool _newAssistantPart;
	private Dictionary<string, int> _scores = new Dictionary<string, int>();
	private Dictionary<int, int> _tutorials = new Dictionary<int, int>();
	private List<int> _seenZombies = new List<int>();
	private Dictionary<string, List<string>> _spriters = new Dictionary<string, List<string>>();
	private List<string> _pendingSpriters = null;
	private Dictionary<int, int[]> _assistantParts = new Dictionary<int, int[]>();
	/// <summary>
	/// Achievement id to the distinct values counted towards it so far (AchievementManager).
	/// </summary>
	public Dictionary<string, List<int>> _achievements = new Dictionary<string, List<int>>();

	public PlayerProfile(string name, bool temporary)
	{
		_name = name;
		_temporary = temporary;
	}

	private static string Key(int townID, int levelIndex)
	{
		return townID + "_" + levelIndex;
	}

	public int GetScore(int townID, int levelIndex)
	{
		string key = Key(townID, levelIndex);
		return _scores.ContainsKey(key) ? _scores[key] : 0;
	}

	/// <summary>
	/// Adds the level's earnings to the money and keeps the best score; the zombies given to
	/// SetZombieSpriters before are stored with that level.
	/// </summary>
	public void SaveScore(int townID, int levelIndex, int score)
	{
		string key = Key(townID, levelIndex);
		_money += score;
		if (score > GetScore(townID, levelIndex))
		{
			_scores[key] = score;
		}
		if (_pendingSpriters != null)
		{
			_spriters[key] = _pendingSpriters;
			_pendingSpriters = null;
		}
		Save(false);
	}

	public int GetMatchThreeScore(int townID)
	{
		return _townMatch3Scores[townID];
	}

	public void SaveMatch3Score(int townID, int score)
	{
		if (score > _townMatch3Scores[townID])
		{
			_townMatch3Scores[townID] = score;
		}
		Save(false);
	}

	/// <summary>
	/// 1 when the tutorial is done, 0 otherwise.
	/// </summary>
	public int GetTutorial(int id)
	{
		return _tutorials.ContainsKey(id) ? _tutorials[id] : 0;
	}

	public void SaveTutorial(int id, int value)
	{
		_tutorials[id] = value;
		Save(false);
	}

	/// <summary>
	/// Moves the map position to the level being played; an earlier town than the one reached does
	/// not move it back.
	/// </summary>
	public void UpdateHighestTown(int townID, int levelIndex)
	{
		if (townID < _currentTownID)
		{
			return;
		}
		_currentTownID = townID;
		_currentLevelIndex = levelIndex;
		Save(false);
	}

	/// <summary>
	/// The zombies finished in the level being saved; SaveScore stores them with that level.
	/// </summary>
	public void SetZombieSpriters(List<string> spriters)
	{
		_pendingSpriters = new List<string>(spriters);
	}

	public List<string> GetSpritersAt(int townID, int levelIndex)
	{
		string key = Key(townID, levelIndex);
		return _spriters.ContainsKey(key) ? new List<string>(_spriters[key]) : new List<string>();
	}

	public bool CheckNewZombie(int zombieID)
	{
		return !_seenZombies.Contains(zombieID);
	}

	public void SetNewZombieAsSeen(int zombieID)
	{
		if (!_seenZombies.Contains(zombieID))
		{
			_seenZombies.Add(zombieID);
			Save(false);
		}
	}

	/// <summary>
	/// Counts one more found part of an assistant and remembers it as the newest part.
	/// </summary>
	public void SaveAssistantPart(int assistantID, int part)
	{
		if (!_assistantParts.ContainsKey(assistantID))
		{
			_assistantParts[assistantID] = new int[ASSISTANT_PARTS];
		}
		_assistantParts[assistantID][part]++;
		_lastAssistantID = assistantID;
		_lastAssistantPart = part;
		_newAssistantPart = true;
		Save(false);
	}

	public int GetAssistantBodyPart(int assistantID, int part)
	{
		return _assistantParts.ContainsKey(assistantID) ? _assistantParts[assistantID][part] : 0;
	}

	public bool IsAssistantComplete(int assistantID)
	{
		for (int i = 0; i < ASSISTANT_PARTS; i++)
		{
			if (GetAssistantBodyPart(assistantID, i) <= 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True once after a part was found, so the part is shown in one summary only.
	/// </summary>
	public bool HasNewAssistantPart()
	{
		bool result = _newAssistantPart;
		_newAssistantPart = false;
		return result;
	}

	public static string GetFilePath(string name)
	{
		return Utils.GetSaveFolder() + "/profile_" + name + ".xml";
	}

	/// <summary>
	/// Writes the profile; with setAsActive the profile list also records it as the player to start
	/// with next time.
	/// </summary>
	public void Save(bool setAsActive)
	{
		if (_temporary)
		{
			return;
		}
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		XmlWriter writer = XmlWriter.Create(GetFilePath(_name), settings);
		try
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("Profile");
			WriterUtils.WriteAttribute(writer, "name", _name);
			WriterUtils.WriteAttribute(writer, "mode", _gameMode.ToString());
			WriterUtils.WriteAttribute(writer, "town", _currentTownID.ToString());
			WriterUtils.WriteAttribute(writer, "level", _currentLevelIndex.ToString());
			WriterUtils.WriteAttribute(writer, "money", _money.ToString());
			WriterUtils.WriteAttribute(writer, "lastAssistant", _lastAssistantID.ToString());
			WriterUtils.WriteAttribute(writer, "lastPart", _lastAssistantPart.ToString());
			WriterUtils.WriteAttribute(writer, "newPart", _newAssistantPart.ToString());
			foreach (string key in _scores.Keys)
			{
				writer.WriteStartElement("Score");
				WriterUtils.WriteAttribute(writer, "key", key);
				WriterUtils.WriteAttribute(writer, "value", _scores[key].ToString());
				writer.WriteEndElement();
			}
			for (int town = 0; town < _townMatch3Scores.Length; town++)
			{
				writer.WriteStartElement("Match3");
				WriterUtils.WriteAttribute(writer, "town", town.ToString());
				WriterUtils.WriteAttribute(writer, "value", _townMatch3Scores[town].ToString());
				writer.WriteEndElement();
			}
			foreach (int id in _tutorials.Keys)
			{
				writer.WriteStartElement("Tutorial");
				WriterUtils.WriteAttribute(writer, "id", id.ToString());
				WriterUtils.WriteAttribute(writer, "value", _tutorials[id].ToString());
				writer.WriteEndElement();
			}
			foreach (int id in _seenZombies)
			{
				writer.WriteStartElement("Zombie");
				WriterUtils.WriteAttribute(writer, "id", id.ToString());
				writer.WriteEndElement();
			}
			foreach (string key in _spriters.Keys)
			{
				writer.WriteStartElement("Spriters");
				WriterUtils.WriteAttribute(writer, "key", key);
				WriterUtils.WriteAttribute(writer, "value", string.Join(",", _spriters[key].ToArray()));
				writer.WriteEndElement();
			}
			foreach (int id in _assistantParts.Keys)
			{
				writer.WriteStartElement("Assistant");
				WriterUtils.WriteAttribute(writer, "id", id.ToString());
				string[] parts = new string[ASSISTANT_PARTS];
				for (int i = 0; i < ASSISTANT_PARTS; i++)
				{
					parts[i] = _assistantParts[id][i].ToString();
				}
				WriterUtils.WriteAttribute(writer, "parts", string.Join(",", parts));
				writer.WriteEndElement();
			}
			foreach (string id in _achievements.Keys)
			{
				writer.WriteStartElement("Achievement");
				WriterUtils.WriteAttribute(writer, "id", id);
				WriterUtils.WriteAttribute(writer, "values", string.Join(",", _achievements[id].ConvertAll(v => v.ToString()).ToArray()));
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
		finally
		{
			writer.Close();
		}
		if (setAsActive)
		{
			PlayerDataManager.GetInstance().SaveList();
		}
	}

	/// <summary>
	/// Reads a saved profile; null when its file is missing.
	/// </summary>
	public static PlayerProfile Load(string name)
	{
		string path = GetFilePath(name);
		if (!File.Exists(path))
		{
			Debug.LogWarning("Profile file missing: " + path);
			return null;
		}
		XmlDocument doc = new XmlDocument();
		doc.Load(path);
		XmlElement root = doc.DocumentElement;
		PlayerProfile profile = new PlayerProfile(root.GetAttribute("name"), false);
		profile._gameMode = (GameMode)System.Enum.Parse(typeof(GameMode), root.GetAttribute("mode"));
		profile._currentTownID = int.Parse(root.GetAttribute("town"));
		profile._currentLevelIndex = int.Parse(root.GetAttribute("level"));
		profile._money = int.Parse(root.GetAttribute("money"));
		profile._lastAssistantID = int.Parse(root.GetAttribute("lastAssistant"));
		profile._lastAssistantPart = int.Parse(root.GetAttribute("lastPart"));
		profile._newAssistantPart = bool.Parse(root.GetAttribute("newPart"));
		foreach (XmlElement node in root.ChildNodes)
		{
			switch (node.Name)
			{
				case "Score":
					profile._scores[node.GetAttribute("key")] = int.Parse(node.GetAttribute("value"));
					break;
				case "Match3":
					profile._townMatch3Scores[int.Parse(node.GetAttribute("town"))] = int.Parse(node.GetAttribute("value"));
					break;
				case "Tutorial":
					profile._tutorials[int.Parse(node.GetAttribute("id"))] = int.Parse(node.GetAttribute("value"));
					break;
				case "Zombie":
					profile._seenZombies.Add(int.Parse(node.GetAttribute("id")));
					break;
				case "Spriters":
					string value = node.GetAttribute("value");
					profile._spriters[node.GetAttribute("key")] = new List<string>(value.Length > 0 ? value.Split(',') : new string[0]);
					break;
				case "Assistant":
					string[] parts = node.GetAttribute("parts").Split(',');
					int[] counts = new int[ASSISTANT_PARTS];
					for (int i = 0; i < ASSISTANT_PARTS; i++)
					{
						counts[i] = int.Parse(parts[i]);
					}
					profile._assistantParts[int.Parse(node.GetAttribute("id"))] = counts;
					break;
				case "Achievement":
					string values = node.GetAttribute("values");
					profile._achievements[node.GetAttribute("id")] = new List<string>(values.Length > 0 ? values.Split(',') : new string[0]).ConvertAll(int.Parse);
					break;
			}
		}
		return profile;
	}

	/// <summary>
	/// Deletes the profile's file with the upgrade and assistant files kept beside it, so a new
	/// profile of the same name starts afresh.
	/// </summary>
	public void DeleteFile()
	{
		foreach (string prefix in new string[] { "/profile_", "/upgrades_", "/assistants_" })
		{
			string path = Utils.GetSaveFolder() + prefix + _name + ".xml";
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}
}

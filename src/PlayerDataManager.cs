using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Keeps the player profiles and which one is active. The list and the active name are saved in
/// players.xml in the save folder, each profile in its own file. With no profile yet, a temporary
/// placeholder profile named after the "PLAYER_NAME" text stands in (_tempProfileAdded) until the
/// first real profile is created.
/// </summary>
public class PlayerDataManager
{
	public const string MAIN_FILE = "players.xml";

	public bool _tempProfileAdded;

	private List<PlayerProfile> _profiles = new List<PlayerProfile>();
	private PlayerProfile _activeProfile;

	private PlayerDataManager()
	{
		string path = Utils.GetSaveFolder() + "/" + MAIN_FILE;
		string activeName = null;
		if (File.Exists(path))
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			activeName = doc.DocumentElement.GetAttribute("active");
			foreach (XmlElement node in doc.DocumentElement.ChildNodes)
			{
				PlayerProfile profile = PlayerProfile.Load(node.GetAttribute("name"));
				if (profile != null)
				{
					_profiles.Add(profile);
				}
			}
		}
		if (_profiles.Count == 0)
		{
			AddTempProfile();
		}
		else
		{
			_activeProfile = _profiles[0];
			SetActiveProfile(activeName);
		}
	}

	private static PlayerDataManager SINGLE_INSTANCE = null;
	public static PlayerDataManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new PlayerDataManager();
		}
		return SINGLE_INSTANCE;
	}

	private void AddTempProfile()
	{
		PlayerProfile temp = new PlayerProfile(Language.Get("PLAYER_NAME"), true);
		_profiles.Add(temp);
		_activeProfile = temp;
		_tempProfileAdded = true;
	}

	public PlayerProfile GetActiveProfile()
	{
		return _activeProfile;
	}

	/// <summary>
	/// Creates and saves a new profile; setActive makes it the active one.
	/// </summary>
	public void AddPlayer(string name, bool setActive)
	{
		PlayerProfile profile = new PlayerProfile(name, false);
		_profiles.Add(profile);
		profile.Save(false);
		if (setActive)
		{
			_activeProfile = profile;
		}
		SaveList();
		Debug.Log("Added profile " + name);
	}

	public List<string> GetAllPlayers()
	{
		List<string> names = new List<string>();
		foreach (PlayerProfile profile in _profiles)
		{
			names.Add(profile._name);
		}
		return names;
	}

	public bool HasProfile(string name)
	{
		return FindProfile(name) != null;
	}

	/// <summary>
	/// Deletes the profile and its file. Returns true when it was removed and other profiles remain;
	/// false when there was no such profile or it was the last one, in which case the placeholder
	/// profile becomes active again.
	/// </summary>
	public bool RemoveProfile(string name)
	{
		PlayerProfile profile = FindProfile(name);
		if (profile == null)
		{
			return false;
		}
		_profiles.Remove(profile);
		profile.DeleteFile();
		bool othersLeft = _profiles.Count > 0;
		if (!othersLeft)
		{
			AddTempProfile();
		}
		else if (_activeProfile == profile)
		{
			_activeProfile = _profiles[0];
		}
		SaveList();
		Debug.Log("Removed profile " + name);
		return othersLeft;
	}

	public void SaveActivePlayer(bool setAsActive)
	{
		_activeProfile.Save(setAsActive);
	}

	/// <summary>
	/// An unknown name leaves the active profile as it is.
	/// </summary>
	public void SetActiveProfile(string name)
	{
		PlayerProfile profile = FindProfile(name);
		if (profile != null)
		{
			_activeProfile = profile;
			SaveList();
		}
	}

	/// <summary>
	/// Writes the list of real profiles and the active one; the placeholder is left out.
	/// </summary>
	public void SaveList()
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		XmlWriter writer = XmlWriter.Create(Utils.GetSaveFolder() + "/" + MAIN_FILE, settings);
		try
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("Players");
			WriterUtils.WriteAttribute(writer, "active", _activeProfile._name);
			foreach (PlayerProfile profile in _profiles)
			{
				if (_tempProfileAdded && profile._name == Language.Get("PLAYER_NAME"))
				{
					continue;
				}
				writer.WriteStartElement("Player");
				WriterUtils.WriteAttribute(writer, "name", profile._name);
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

	private PlayerProfile FindProfile(string name)
	{
		foreach (PlayerProfile profile in _profiles)
		{
			if (profile._name == name)
			{
				return profile;
			}
		}
		return null;
	}
}

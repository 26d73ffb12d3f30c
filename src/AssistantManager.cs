using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Keeps the assistants of the active profile: their levels and station assignments (saved per
/// profile), the parts captured in a level, the live Assistant objects, the sprite dragged out of
/// the assistant panel and the assistant tutorials.
/// </summary>
public class AssistantManager
{
	public Assistant _heldAssistant;
	public GMSprite _heldSprite;

	public bool _butlerButtonTutorial;
	public bool _butlerAvailableTutorial;
	public bool _butlerCompleteTutorial;

	private Dictionary<int, Assistant> _assistants = new Dictionary<int, Assistant>();
	private Dictionary<int, int> _levels = new Dictionary<int, int>();
	// assistant id -> { station id, station number }
	private Dictionary<int, int[]> _assignments = new Dictionary<int, int[]>();
	// { assistant id, part } found in the level being played
	private List<int[]> _capturedParts = new List<int[]>();
	private string _loadedProfile;

	private const int _COMPLETE_BUTLER_TUTORIAL = 17;
	private const int _BODY_PART_TUTORIAL = 20;
	private const int _BUTLER_BUTTON_TUTORIAL = 25;
	// Platforms stand to the right of their station, in screen pixels.
	private static readonly Vector2 _PLATFORM_OFFSET = new Vector2(75f, -10f);

	public AssistantManager()
	{
	}

	// SINGLE INSTANCE
	private static AssistantManager SINGLE_INSTANCE = null;
	public static AssistantManager GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new AssistantManager();
		}
		return SINGLE_INSTANCE;
	}

	#region Save data

	private string GetSavePath(string profileName)
	{
		return Utils.GetSaveFolder() + "/assistants_" + profileName + ".xml";
	}

	/// <summary>
	/// Reads the levels and assignments of the active profile, once per profile.
	/// </summary>
	public void Load()
	{
		string profileName = PlayerDataManager.GetInstance().GetActiveProfile()._name;
		if (_loadedProfile == profileName)
		{
			return;
		}
		_loadedProfile = profileName;
		_levels.Clear();
		_assignments.Clear();
		_capturedParts.Clear();

		string path = GetSavePath(profileName);
		if (!File.Exists(path))
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.Load(path);
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			int id = int.Parse(node.Attributes.GetNamedItem("id").Value);
			_levels[id] = int.Parse(node.Attributes.GetNamedItem("level").Value);
			int stationID = int.Parse(node.Attributes.GetNamedItem("station").Value);
			if (stationID >= 0)
			{
				_assignments[id] = new int[] { stationID, int.Parse(node.Attributes.GetNamedItem("number").Value) };
			}
		}
	}

	public void Save()
	{
		Load();
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		XmlWriter writer = XmlWriter.Create(GetSavePath(_loadedProfile), settings);
		try
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("Assistants");
			for (int id = 1; id <= GlobalVariables.MAX_ASSISTANTS; id++)
			{
				writer.WriteStartElement("Assistant");
				WriterUtils.WriteAttribute(writer, "id", id.ToString());
				WriterUtils.WriteAttribute(writer, "level", GetAssistantLevel(id).ToString());
				int[] station = _assignments.ContainsKey(id) ? _assignments[id] : new int[] { -1, -1 };
				WriterUtils.WriteAttribute(writer, "station", station[0].ToString());
				WriterUtils.WriteAttribute(writer, "number", station[1].ToString());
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

	public int GetAssistantLevel(int id)
	{
		Load();
		if (_levels.ContainsKey(id))
		{
			return _levels[id];
		}
		return 1;
	}

	public void SetAssistantLevel(int id, int level)
	{
		Load();
		_levels[id] = level;
	}

	/// <summary>
	/// The { station id, station number } the assistant works at, or null.
	/// </summary>
	public int[] GetAssignment(int id)
	{
		Load();
		if (_assignments.ContainsKey(id))
		{
			return _assignments[id];
		}
		return null;
	}

	/// <summary>
	/// Writes where every live assistant stands, to be read again in the next level. Runs as the
	/// upgrade phase ends, with the profile save, so the station levels bought are written too.
	/// </summary>
	public void SaveAssistantAssignments()
	{
		UpgradeManager.GetInstance().SaveStationLevels();
		Load();
		foreach (Assistant assistant in _assistants.Values)
		{
			if (assistant.IsAssignedToStation())
			{
				_assignments[assistant._data._ID] = new int[] { assistant._stationID, assistant._stationNumber };
			}
			else
			{
				_assignments.Remove(assistant._data._ID);
			}
		}
		Save();
	}

	/// <summary>
	/// Called when a zombie carrying a body part is served: a part the profile lacks is kept until
	/// the level is won and is saved only then.
	/// </summary>
	public void CapturePart(int id, int part)
	{
		if (HasPart(id, part))
		{
			return;
		}
		_capturedParts.Add(new int[] { id, part });
		NotificationManager.GetInstance().CreateAssistantUpdateNotification();
		NotificationManager.GetInstance().ShowAssistantUpdateNotification();
	}

	/// <summary>
	/// Whether a customer of the level's queue carries a part the profile lacks.
	/// </summary>
	public bool IsPartInLevel()
	{
		foreach (ZombieQueue queue in LevelManager.GetInstance()._selectedQueueData._zombieQueue)
		{
			if (queue._assistantID > 0 && !HasPart(queue._assistantID, queue._assistantPart))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The assistant of the part found last in this level, or -1.
	/// </summary>
	public int GetLastCapturedID()
	{
		return (_capturedParts.Count > 0) ? _capturedParts[_capturedParts.Count - 1][0] : -1;
	}

	/// <summary>
	/// Whether the part is in the profile or was found in this level.
	/// </summary>
	public bool HasPart(int id, int part)
	{
		foreach (int[] captured in _capturedParts)
		{
			if (captured[0] == id && captured[1] == part)
			{
				return true;
			}
		}
		return PlayerDataManager.GetInstance().GetActiveProfile().GetAssistantBodyPart(id, part) > 0;
	}

	/// <summary>
	/// Moves the parts found in the level into the profile.
	/// </summary>
	public void SaveCapturedAssistants()
	{
		foreach (int[] captured in _capturedParts)
		{
			PlayerDataManager.GetInstance().GetActiveProfile().SaveAssistantPart(captured[0], captured[1]);
		}
		_capturedParts.Clear();
	}

	#endregion

	#region Assistants in the level

	/// <summary>
	/// Creates an Assistant for every complete assistant of the profile and puts the assigned ones
	/// on their stations' platforms. What an earlier upgrade phase showed and parts found in an
	/// earlier level that was not won go first.
	/// </summary>
	public void LoadAssistants()
	{
		Load();
		DestroyUpgradeAssets();
		DestroyAssistants();
		_capturedParts.Clear();
		for (int id = 1; id <= GlobalVariables.MAX_ASSISTANTS; id++)
		{
			if (!GMDataManager.GetInstance()._assistantDatabase.ContainsKey(id))
			{
				continue;
			}
			if (!PlayerDataManager.GetInstance().GetActiveProfile().IsAssistantComplete(id))
			{
				continue;
			}
			Assistant assistant = new Assistant(GMDataManager.GetInstance()._assistantDatabase[id], GetAssistantLevel(id));
			_assistants.Add(id, assistant);

			int[] station = GetAssignment(id);
			if (station != null)
			{
				Station st = StationManager.GetInstance().GetStation(station[0], station[1]);
				AssistantPlatform platform = GetPlatform(st);
				if (st != null && platform != null)
				{
					AssignToStation(assistant, st, platform);
				}
			}
		}
	}

	public void DestroyAssistants()
	{
		foreach (Assistant assistant in _assistants.Values)
		{
			assistant.Destroy();
		}
		_assistants.Clear();
		_heldAssistant = null;
	}

	public Assistant GetAssistantById(int id)
	{
		if (_assistants.ContainsKey(id))
		{
			return _assistants[id];
		}
		return null;
	}

	public Assistant GetAssistantOnStation(int stationID, int stationNumber)
	{
		foreach (Assistant assistant in _assistants.Values)
		{
			if (assistant.IsAssignedToStation() && assistant._stationID == stationID && assistant._stationNumber == stationNumber)
			{
				return assistant;
			}
		}
		return null;
	}

	public Assistant GetHitAssistant(float x, float y)
	{
		foreach (Assistant assistant in _assistants.Values)
		{
			if (assistant.IsAssignedToStation() && assistant.HitTest(x, y))
			{
				return assistant;
			}
		}
		return null;
	}

	/// <summary>
	/// An assistant standing on a station whose next level the money pays for.
	/// </summary>
	public bool HasAssistantForUpgrade()
	{
		return GetAnAvailableAssistant() != null;
	}

	public Assistant GetAnAvailableAssistant()
	{
		int money = PlayerDataManager.GetInstance().GetActiveProfile()._money;
		foreach (Assistant assistant in _assistants.Values)
		{
			if (assistant.IsAssignedToStation() && assistant.IsUpgradeable() && UpgradeManager.GetInstance().GetAssistantData(assistant._data._ID)._cost <= money)
			{
				return assistant;
			}
		}
		return null;
	}

	/// <summary>
	/// The platform beside a station, a child of the station made on first use (and again after an
	/// upgrade rebuilt the station). Stretchers have none.
	/// </summary>
	public AssistantPlatform GetPlatform(Station st)
	{
		if (st == null || st.IsStretcher())
		{
			return null;
		}
		AssistantPlatform platform = st._gameObject.GetComponentInChildren<AssistantPlatform>();
		if (platform == null)
		{
			GameObject go = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/AssistantPlatform"));
			go.transform.parent = st._gameObject.transform;
			platform = go.GetComponent<AssistantPlatform>();
			platform.ID = st._ID;
			Vector2 pos = st.GetScreenPosition();
			platform.SetPosition(pos.x + _PLATFORM_OFFSET.x, pos.y + _PLATFORM_OFFSET.y);
			platform.Play = false;
			Assistant assistant = GetAssistantOnStation(st._ID, st._stationNumber);
			if (assistant != null)
			{
				assistant._platform = platform;
				platform.PositionAssistant(assistant);
			}
		}
		return platform;
	}

	public Station GetStationOfPlatform(AssistantPlatform platform)
	{
		foreach (Station st in StationManager.GetInstance()._stationList)
		{
			if (GetPlatform(st) == platform)
			{
				return st;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the assistant on the platform of the station; an assistant already standing there goes
	/// back to the panel.
	/// </summary>
	public void AssignToStation(Assistant assistant, Station st, AssistantPlatform platform)
	{
		Assistant previous = GetAssistantOnStation(st._ID, st._stationNumber);
		if (previous != null && previous != assistant)
		{
			previous.RemoveFromStation();
			_assignments.Remove(previous._data._ID);
		}
		assistant.AssignToStation(st._ID, st._stationNumber, platform);
		_assignments[assistant._data._ID] = new int[] { st._ID, st._stationNumber };
	}

	/// <summary>
	/// A zombie was put on a station: the assistant standing there works along; the station's task
	/// runs faster by the assistant's task rate.
	/// </summary>
	public void ZombieDroppedOnStation(Station st)
	{
		Assistant assistant = GetAssistantOnStation(st._ID, st._stationNumber);
		if (assistant == null)
		{
			return;
		}
		assistant.StartWork(st);
		if (_butlerAvailableTutorial)
		{
			_butlerAvailableTutorial = false;
			TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.ASSISTANT_USED);
		}
	}

	public void PrintStates()
	{
		for (int id = 1; id <= GlobalVariables.MAX_ASSISTANTS; id++)
		{
			Assistant assistant = GetAssistantById(id);
			int[] station = GetAssignment(id);
			Debug.Log("assistant " + id + " level " + GetAssistantLevel(id) + " live " + (assistant != null) + " station " + (station == null ? "none" : station[0] + "_" + station[1]));
		}
	}

	#endregion

	#region Upgrade phase

	/// <summary>
	/// Everything the upgrade phase shows of the assistants: the live assistants, the dragged
	/// sprite and the assistant panel.
	/// </summary>
	public void CreateUpgradeAssets()
	{
		LoadAssistants();
		if (_heldSprite == null)
		{
			_heldSprite = GMSprite.CreateSprite("SpriteCollections/UI/upgrade", "butler_whole");
			_heldSprite.SetZLayer(-GlobalVariables.UI_LAYER - 20f);
			_heldSprite.SetVisible(false);
		}
		if (UIManager.GetInstance().GetWindow(UI_Type.ASSISTANT_WINDOW) == null)
		{
			UIManager.GetInstance().AddWindow(new AssistantCollectionWindow());
		}
		foreach (Assistant assistant in _assistants.Values)
		{
			assistant.ShowArrow();
		}
		// The bar's assistant button opens the panel.
		UpgradeHud hud = (UpgradeHud)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HUD);
		if (hud != null)
		{
			hud._buttons["button_assistants"]._buttonPressedEvent = ShowCollectionWindow;
		}
	}

	/// <summary>
	/// Whether the upgrade phase's assets are up.
	/// </summary>
	public bool IsUpgradePhase()
	{
		return _heldSprite != null;
	}

	public void DestroyUpgradeAssets()
	{
		if (_heldSprite != null)
		{
			_heldSprite.DestroySprite();
			_heldSprite = null;
		}
		_heldAssistant = null;
		Window window = UIManager.GetInstance().GetWindow(UI_Type.ASSISTANT_WINDOW);
		if (window != null)
		{
			UIManager.GetInstance().RemoveWindow(window);
			window.Destroy();
		}
	}

	/// <summary>
	/// The assistant picked up from the panel leaves the station it stood on.
	/// </summary>
	public void SetHeldAssistant(int id)
	{
		_heldAssistant = GetAssistantById(id);
		if (_heldAssistant != null && _heldAssistant.IsAssignedToStation())
		{
			_heldAssistant.RemoveFromStation();
			_assignments.Remove(id);
		}
	}

	/// <summary>
	/// The dragged assistant was let go: over a platform it is assigned to that station.
	/// </summary>
	public void ReleaseAssistantFromUI(int id, float x, float y)
	{
		_heldSprite.SetVisible(false);
		StationManager.GetInstance().SetPlatformGlow(false);
		Assistant assistant = GetAssistantById(id);
		AssistantPlatform platform = StationManager.GetInstance().GetHitPlatform(x, y);
		if (assistant != null && platform != null)
		{
			Station st = GetStationOfPlatform(platform);
			if (st != null)
			{
				AssignToStation(assistant, st, platform);
				AppManager.GetInstance().PlaySFX("buy", false);
			}
		}
		_heldAssistant = null;
	}

	private AssistantCollectionWindow GetOpenCollectionWindow()
	{
		AssistantCollectionWindow window = (AssistantCollectionWindow)UIManager.GetInstance().GetWindow(UI_Type.ASSISTANT_WINDOW);
		if (window != null && window._state == WindowState.NORMAL)
		{
			return window;
		}
		return null;
	}

	public void ShowCollectionWindow()
	{
		Window window = UIManager.GetInstance().GetWindow(UI_Type.ASSISTANT_WINDOW);
		if (window != null && window._state == WindowState.HIDDEN)
		{
			window.Show();
		}
	}

	/// <summary>
	/// Mouse of the upgrade phase: the open assistant panel first, then the assistants standing on
	/// stations, which a press picks up to move them to another platform.
	/// </summary>
	public bool MouseDown(float x, float y)
	{
		AssistantCollectionWindow window = GetOpenCollectionWindow();
		if (window != null && window.MouseDown(x, y))
		{
			return true;
		}
		Assistant assistant = GetHitAssistant(x, y);
		if (assistant == null || _heldSprite == null)
		{
			return false;
		}
		SetHeldAssistant(assistant._data._ID);
		_heldSprite.SwitchSprite(_heldAssistant._level > 1 ? "butler_whole_upgrade" : "butler_whole");
		_heldSprite.SetVisible(true);
		_heldSprite.SetPosition(x, y);
		StationManager.GetInstance().SetPlatformGlow(true);
		return true;
	}

	public void MouseMove(float x, float y)
	{
		AssistantCollectionWindow window = GetOpenCollectionWindow();
		if (window != null)
		{
			window.MouseMove(x, y);
			if (window.IsHoldingAssistant())
			{
				return;
			}
		}
		if (_heldAssistant != null && _heldSprite != null)
		{
			_heldSprite.SetPosition(x, y);
		}
		UpgradeHoverWindow hover = (UpgradeHoverWindow)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HOVER);
		if (hover != null && _heldAssistant == null)
		{
			hover.SetupAssistant(GetHitAssistant(x, y));
		}
	}

	public bool MouseUp(float x, float y)
	{
		AssistantCollectionWindow window = GetOpenCollectionWindow();
		if (window != null && (window.IsHoldingAssistant() || _heldAssistant == null))
		{
			return window.MouseUp(x, y);
		}
		if (_heldAssistant == null || _heldSprite == null)
		{
			return false;
		}
		ReleaseAssistantFromUI(_heldAssistant._data._ID, x, y);
		return true;
	}

	#endregion

	#region Tutorials

	private bool HasCompleteAssistant()
	{
		return _assistants.Count > 0;
	}

	private bool HasAssignedAssistant()
	{
		foreach (Assistant assistant in _assistants.Values)
		{
			if (assistant.IsAssignedToStation())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Starts the tutorial of the given id when the level has it and the profile has not seen it.
	/// </summary>
	private bool StartTutorial(int id)
	{
		if (!TutorialManager.GetInstance()._hasTutorial)
		{
			return false;
		}
		return TutorialManager.GetInstance().TriggerGraveyardTutorial(id);
	}

	/// <summary>
	/// Upgrade phase: a complete assistant that was never put on a station points the tutorial at
	/// the assistant panel button.
	/// </summary>
	public void PrepareTutorialForButlerButton()
	{
		_butlerButtonTutorial = HasCompleteAssistant() && !HasAssignedAssistant() && StartTutorial(_BUTLER_BUTTON_TUTORIAL);
		if (_butlerButtonTutorial)
		{
			UpgradeHud hud = (UpgradeHud)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HUD);
			TutorialManager.GetInstance().SetTarget(hud._buttons["button_assistants"].GetGameObject());
		}
	}

	/// <summary>
	/// Upgrade phase: an assistant standing on a station whose upgrade the money pays for gets the
	/// tutorial pointed at it.
	/// </summary>
	public void PrepareTutorialForCompleteButler()
	{
		_butlerCompleteTutorial = HasAssistantForUpgrade() && StartTutorial(_COMPLETE_BUTLER_TUTORIAL);
	}

	public void SkipButlerCompleteTutorial()
	{
		if ((_butlerCompleteTutorial || _butlerButtonTutorial) && TutorialManager.GetInstance()._currentTutorial != null)
		{
			TutorialManager.GetInstance().SkipCurrentTutorial();
		}
		_butlerCompleteTutorial = false;
		_butlerButtonTutorial = false;
	}

	/// <summary>
	/// Level start: with an assistant on a station, the first zombie put there shows how it helps;
	/// with a part still missing, the body part tutorial tells where parts come from.
	/// </summary>
	public void PrepareTutorialForBodyPart()
	{
		_butlerAvailableTutorial = HasAssignedAssistant();
		if (!HasCompleteAssistant())
		{
			StartTutorial(_BODY_PART_TUTORIAL);
		}
	}

	#endregion
}

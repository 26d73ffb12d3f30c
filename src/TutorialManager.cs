/*
 * Loads tutorial definitions from an XML resource into an id-keyed database, picks the ones the
 * active profile has not finished for the current scene and level, and steps the player through
 * them page by page. PrepareTutorial or PrepareMapTutorials must run first: each resets state,
 * fills _availableTutorials and creates the window and, where needed, the arrow. Game code then
 * calls a Trigger method, which sets _currentTutorial, and ActivateTutorial shows page 1 while
 * pausing HUD time and zombie patience. The Update and Increment methods move _nodeIndex and
 * DisplayTutorial renders it. EndTutorial or a Skip method saves completion to the profile and
 * resumes play, all through one lazily created shared instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class TutorialManager : InputHandler
{
	/// <summary>
	/// Every tutorial definition read by Load, keyed by id; _availableTutorials holds references to
	/// the same TutorialData objects, so changes made through either, such as _completed or _x,
	/// show in both.
	/// </summary>
	public Dictionary<int, TutorialData> _tutorialDatabase;
	/// <summary>
	/// Subset chosen by the last Prepare call; it stays null until one runs, so
	/// HasFirstLevelTutorials and the Trigger methods need a Prepare call first.
	/// </summary>
	public Dictionary<int, TutorialData> _availableTutorials;
	public TutorialData _currentTutorial;
	/// <summary>
	/// 1-based page of _currentTutorial; Reset sets it to -1, each activation sets it to 1, and it
	/// runs one past _nodeCount when a tutorial ends.
	/// </summary>
	public int _nodeIndex;
	/// <summary>
	/// True only when the last Prepare call found at least one unfinished tutorial; most Trigger
	/// and Update methods return at once while it is false.
	/// </summary>
	public bool _hasTutorial;
	
	public TutorialWindow _tutorialWindow;
	public GraveTutorialWindow _graveTutorialWindow;
	
	public TutorialArrow _tutorialArrow;

	//used for graveyard tutorials
	public TutorialManager.EndTutorialEvent _endTutorialEvent;
	/// <summary>
	/// True for the funeral-home scene and false for the graveyard; it decides which of the two
	/// windows CreateTutorialWindow makes and DisplayTutorial fills.
	/// </summary>
	public bool _interior =true;
	
	public TutorialManager():base()
	{
		_hasTutorial = false;
		// The database is filled as soon as GetInstance first creates the manager.
		Load();
	}
	
	static TutorialManager SINGLE_INSTANCE=null;
	/// <summary>
	/// Creates the shared instance on the first call; no locking is done.
	/// </summary>
	public static TutorialManager GetInstance()
	{
		if(SINGLE_INSTANCE==null)
		{
			SINGLE_INSTANCE = new TutorialManager();
		}
		
		return SINGLE_INSTANCE;
	}
	
	#region Data Base Access

	/// <summary>
	/// Writes each database entry as a Tutorial element with the attribute names Load reads back;
	/// the writer is closed in the finally block even if writing throws.
	/// </summary>
	public void Save()
	{		
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		settings.Encoding = System.Text.Encoding.UTF8;
		
		
		string path = "Assets/Game/Resources/Data/tutorialData.xml";
		XmlWriter writer = XmlWriter.Create(path, settings);
		
		try 
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("TutorialData");
			
			foreach(int key in _tutorialDatabase.Keys)
			{
				TutorialData data = _tutorialDatabase[key];
				
				writer.WriteStartElement("Tutorial");
				WriterUtils.WriteAttribute(writer, "id", data._ID.ToString());
				
				WriterUtils.WriteAttribute(writer, "nodeCount", data._nodeCount.ToString());
				WriterUtils.WriteAttribute(writer, "control", data._tutorialcontrol.ToString());
				WriterUtils.WriteAttribute(writer, "trigger", data._tutorialtrigger.ToString());
				
				WriterUtils.WriteAttribute(writer, "zombieIdx", data._zombieIdx.ToString());
				WriterUtils.WriteAttribute(writer, "townID", data._townID.ToString());
				WriterUtils.WriteAttribute(writer, "levelIdx", data._levelIndex.ToString());
				
				WriterUtils.WriteAttribute(writer, "x", data._x.ToString());
				WriterUtils.WriteAttribute(writer, "y", data._y.ToString());
				
				WriterUtils.WriteAttribute(writer, "station", data._stationID.ToString());
				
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
	
	/// <summary>
	/// Replaces the database with the contents of the Data/tutorialData resource. When no main node
	/// is found it logs and returns, leaving the database empty. Each child of the first main node
	/// needs all ten attributes: a missing one makes GetNamedItem return null and the access
	/// throws, a non-integer value makes int.Parse throw, and a repeated id makes Dictionary.Add
	/// throw.
	/// </summary>
	public void Load()
	{
		if(_tutorialDatabase==null)
		{
			_tutorialDatabase = new Dictionary<int, TutorialData>();
		}
		
		_tutorialDatabase.Clear();
		
		XmlNodeList nodes = XMLReaderUtils.GetMainNodesUtf8Xml("Data/tutorialData", "TutorialData");
		
		if(nodes.Count == 0)
		{
			Debug.Log("Loading of file TutorialData was cancelled, no nodes seen.");
			return;
		}
		
		for(int c=0;c<nodes[0].ChildNodes.Count;c++)
		{
			TutorialData newData = new TutorialData();
			XmlNode node = nodes[0].ChildNodes[c];
			
			newData._ID = int.Parse(node.Attributes.GetNamedItem("id").Value);
			
			newData._nodeCount =int.Parse(node.Attributes.GetNamedItem("nodeCount").Value);
			newData._tutorialcontrol =int.Parse(node.Attributes.GetNamedItem("control").Value);
			newData._tutorialtrigger =int.Parse(node.Attributes.GetNamedItem("trigger").Value);
			
			newData._zombieIdx = int.Parse(node.Attributes.GetNamedItem("zombieIdx").Value);
			newData._townID = int.Parse(node.Attributes.GetNamedItem("townID").Value);
			newData._levelIndex = int.Parse(node.Attributes.GetNamedItem("levelIdx").Value);
			
			// Positions are multiplied by the global scale factors and truncated to int: x 101
			// with SCALE_X 1.5 gives 151.5, stored as 151.
			newData._x = (int)(int.Parse(node.Attributes.GetNamedItem("x").Value) * GlobalVariables.SCALE_X);
			newData._y = (int)(int.Parse(node.Attributes.GetNamedItem("y").Value) * GlobalVariables.SCALE_Y);
			
			newData._stationID = int.Parse(node.Attributes.GetNamedItem("station").Value);
			
			_tutorialDatabase.Add(newData._ID, newData);
		}
	}
	
	/// <summary>
	/// Picks one more than the largest key, or 1 when the database is empty or no key reaches 1:
	/// keys {3, 7} raise newID from 1 to 4 and then to 8, and {7, 3} give 8 as well, so enumeration
	/// order does not matter.
	/// </summary>
	public TutorialData AddNewData()
	{
		int newID = 1;
		foreach(int key in _tutorialDatabase.Keys)
		{
			if(newID <= key)
			{
				newID = key + 1;
			}
		}
		
		TutorialData newData = new TutorialData();
		newData._ID = newID;
		_tutorialDatabase.Add(newData._ID, newData);
		
		return newData;
	}
	
	/// <summary>
	/// An unknown id yields null rather than an exception; RemoveData below likewise ignores
	/// unknown ids.
	/// </summary>
	public TutorialData GetData(int id)
	{
		if(_tutorialDatabase.ContainsKey(id))
		{
			return _tutorialDatabase[id];
		}
		
		return null;
	}
	
	public void RemoveData(int id)
	{
		if(_tutorialDatabase.ContainsKey(id))
		{
			_tutorialDatabase.Remove(id);
		}
	}
	
	#endregion


	//{dbg
	#region ->Dbg & Skip

	public void Reset()
	{
		// Returns the manager to idle: no current or available tutorials, _interior true,
		// _nodeIndex -1, arrow destroyed, end callback dropped and the tutorial input layer
		// popped. Both Prepare methods call it first.
		Debug.Log("Tutorial manager Reset");
		
		_hasTutorial =false;
		_currentTutorial =null;
		_interior =true;
		_nodeIndex =-1;
		
		if(_availableTutorials!=null) _availableTutorials.Clear();
		
		if(_tutorialArrow!=null)
		{
			GameObject.Destroy(_tutorialArrow.gameObject);
			_tutorialArrow =null;
		}
		
		// Windows are destroyed rather than closed here; closing them resets references elsewhere.
		// They are also unregistered, so the next CreateTutorialWindow makes a new one instead of
		// taking the destroyed one back from UIManager.
		if(_tutorialWindow!=null) //do NOT close windows! It reset references and wrecks havoc with war messages. To close a tut-window User closeWindowHide()
		{
			GameObject.Destroy(_tutorialWindow._gameObject);
			UIManager.GetInstance().RemoveWindow(_tutorialWindow);
		}
		_tutorialWindow =null;
		
		if(_graveTutorialWindow!=null)
		{
			GameObject.Destroy(_graveTutorialWindow._gameObject);
			UIManager.GetInstance().RemoveWindow(_graveTutorialWindow);
		}
		_graveTutorialWindow =null;
		
		_endTutorialEvent =null;
		
		_currentTutorial = null;
		
		InputManager.GetInstance().PopLayer(eInputLayers.TUTORIALMANAGER);
	}

	#endregion<-Skip
	//}dbg
	public void PrepareTutorial()
	{
		// Reset has just set _interior to true, so it must be recomputed from the current scene
		// after it.
		Reset();
		_interior =(LevelManager.GetInstance()._currentScene == SceneType.FUNERARIA);
		
		int curTownID = LevelManager.GetInstance()._townID;
		int curLevelID = LevelManager.GetInstance()._levelIndex;
		
		if(_availableTutorials==null)
		{
			_availableTutorials = new Dictionary<int, TutorialData>();
		}
		
		_availableTutorials.Clear();
		
		foreach(int key in _tutorialDatabase.Keys)
		{
			TutorialData tutorialData = _tutorialDatabase[key];
			
			//if (townID,levelID)<=LevelManager(cur.townID,cur.levelID) then add tutorial
			bool add =tutorialData.IsMapTutorial();
			// A station-end tutorial is added once its station is owned, whatever its town and
			// level; any other tutorial is added when its (town, level) is not past the current
			// one. At town 2 level 1, (2, 0) and (1, 5) are added but (2, 3) and (3, 0) are not.
			// Map tutorials start with add true and stay added either way.
			if(tutorialData._tutorialtrigger == (int)TutorialTriggerDisplay.END_STATION)
			{
				if(StationManager.GetInstance().HasStation(tutorialData._stationID))
				{
					add =true;
				}
			}
			else if(tutorialData._townID <= curTownID)
			{
				if( (tutorialData._townID == curTownID && tutorialData._levelIndex <= curLevelID) ||
				    (tutorialData._townID < curTownID) )
				{
					add =true;
				}
			}
			
			if(add)
			{			
				// An added tutorial must also be unfinished in the profile; indoors only
				// non-graveyard tutorials pass and outdoors only graveyard ones do.
				bool complete = PlayerDataManager.GetInstance().GetActiveProfile().GetTutorial(key)==1;
				
				bool matchGrave = _interior && !tutorialData.IsGraveyardTutorial();
				if(!_interior)
				{
					matchGrave = tutorialData.IsGraveyardTutorial();
				}
				
				if(!complete && matchGrave)
				{
					_availableTutorials.Add(key, _tutorialDatabase[key]);
					_hasTutorial=true;
				}
			}
		}
		
		// Only the first level (town 1, level 0) pushes the tutorial input layer and shows the
		// arrow up front; elsewhere SetTarget creates the arrow on first use.
		if(_hasTutorial)
		{
			CreateTutorialWindow();
			
			if(curTownID == 1 && curLevelID == 0)
			{
				InputManager.GetInstance().PushLayer(eInputLayers.TUTORIALMANAGER, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
				
				CreateArrow();
			}
		}
	}
	
	public void PrepareMapTutorials()
	{
		// Reset leaves _interior true, so map tutorials use the indoor TutorialWindow; no town,
		// level or scene filter applies here, only IsMapTutorial and the profile's completion
		// flag.
		Reset();
		
		if(_availableTutorials==null)
		{
			_availableTutorials = new Dictionary<int, TutorialData>();
		}
		
		_availableTutorials.Clear();
		
		foreach(int key in _tutorialDatabase.Keys)
		{
			TutorialData tutorialData = _tutorialDatabase[key];
			
			bool add =tutorialData.IsMapTutorial();
			if(add)
			{
				bool complete = PlayerDataManager.GetInstance().GetActiveProfile().GetTutorial(key)==1;
				
				if(!complete)
				{
					_availableTutorials.Add(key, _tutorialDatabase[key]);
					_hasTutorial=true;
				}
			}
		}
		
		if(_hasTutorial)
		{
			CreateTutorialWindow();
			CreateArrow();
		}
	}
	
	public void CreateArrow()
	{		
		// Each call instantiates a new arrow and overwrites the reference; SetTarget and
		// SetTargetWithOffset call it only when the reference is null, and both Prepare methods
		// call it after Reset has destroyed the old one.
		GameObject go = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/TutorialArrow"));
		_tutorialArrow = go.GetComponent<TutorialArrow>();
	}
	
	public void CreateTutorialWindow()
	{
		// Only the window matching _interior is made. A window of that UI type already registered
		// with UIManager is reused; otherwise a new one is created and registered.
		if(_tutorialWindow == null && _interior) //plain graveyard-tutorial windows NOT fully supported. Yet.
		{
			_tutorialWindow = (TutorialWindow)UIManager.GetInstance().GetWindow(UI_Type.TUTORIAL_WINDOW);
			if(_tutorialWindow == null)
			{
				_tutorialWindow = new TutorialWindow();
				UIManager.GetInstance().AddWindow(_tutorialWindow);
			}
		}
		else if(_graveTutorialWindow == null && !_interior)
		{
			_graveTutorialWindow = (GraveTutorialWindow)UIManager.GetInstance().GetWindow(UI_Type.GRAVETUTORIAL_WINDOW);
			if(_graveTutorialWindow == null)
			{
				_graveTutorialWindow = new GraveTutorialWindow();
				UIManager.GetInstance().AddWindow(_graveTutorialWindow);
			}
		}
	}
	
	/// <summary>
	/// A tutorial counts as finished only when the profile stores exactly 1 for its id.
	/// </summary>
	public bool IsTutorialFinished(int id)
	{
		bool result = PlayerDataManager.GetInstance().GetActiveProfile().GetTutorial(id)==1;
		return result;
	}
	
	public bool HasFirstLevelTutorials()
	{
		// Checks the prepared set, not the profile, so it throws if no Prepare call has created
		// _availableTutorials.
		return _availableTutorials.ContainsKey(1) ||
			_availableTutorials.ContainsKey(2) ||
				_availableTutorials.ContainsKey(3) ||
				_availableTutorials.ContainsKey(18);
	}
	
	public int GetCurrentTutorialID()
	{
		if(_currentTutorial!=null)
		{
			return _currentTutorial._ID;
		}
		
		return -1;
	}
	
	//TRIGGERS
	public void TriggerTutorial(TutorialTriggerDisplay triggerType, int zombieIDX = -1)
	{
		// Only one tutorial runs at a time: a trigger arriving while one is shown is logged and
		// dropped, not queued.
		if(!_hasTutorial) return;
		
		if(_currentTutorial!=null)
		{
			Debug.Log("_currentTutorial not NULL "+_currentTutorial._ID);
			return;
		}
		
		// The first available tutorial whose trigger matches and whose extra check passes is
		// chosen, in dictionary enumeration order; a match that fails its check does not stop the
		// search.
		foreach(int key in _availableTutorials.Keys)
		{
			TutorialData cur =_availableTutorials[key];
			
			if(cur._tutorialtrigger == (int)triggerType)
			{
				bool passCheck = true;
				
				if(triggerType == TutorialTriggerDisplay.ZOMBIE_ENTRY)
				{
					passCheck = (cur._zombieIdx == zombieIDX);
				}
				else if(triggerType == TutorialTriggerDisplay.LEVEL_INTRO)
				{
					//town map intro
					if(cur._ID == 24)
					{
						passCheck = _interior;
					}
					//graveyard tutorials
					else if(cur._ID >= 14 && cur._ID <= 16)
					{
						passCheck = !_interior;
					}
				}
				
				// This check overrides any result from the checks above, whatever the trigger
				// type.
				if(cur._ID == 19) //freezer tutorial
				{
					passCheck = StationManager.GetInstance()._hasFreezer;
				}
				
				if(passCheck)
				{
					_currentTutorial = cur;
					_nodeIndex=1;
					break;
				}
			}
		}
		
		// A tutorial can be finished after Prepare ran, so completion is checked against the
		// profile again.
		if(_currentTutorial!=null && IsTutorialFinished(_currentTutorial._ID))
		{
			_currentTutorial =null;
		}
		
		if(_currentTutorial ==null)
			return;
		
		ActivateTutorial();
		
		// The messy-station tutorial holds the timers of the stations at work until it ends.
		if(triggerType == TutorialTriggerDisplay.STATION_MESSY)
		{
			SetWorkTimersPaused(true);
		}
	}
	
	/// <summary>
	/// Acts only on stations whose zombie is being processed in game; other stations keep their
	/// timers as they are.
	/// </summary>
	private void SetWorkTimersPaused(bool pause)
	{
		for(int i=0; i<StationManager.GetInstance()._stationList.Count; i++)
		{
			Station station = StationManager.GetInstance()._stationList[i];
			
			if(station._zombie !=null && station._zombie._state == ZombieStateType.INGAME_PROCESSING)
			{
				if(pause)
				{
					station.PauseTimer();
				}
				else
				{
					station.ResumeTimer();
				}
			}
		}
	}
	
	//returns whether or not the tutorial for the given level exists and is not complete
	public bool TriggerGraveyardTutorial(int id)
	{
		// Unlike the other triggers it checks neither _hasTutorial nor a running tutorial, so a
		// running one is replaced.
		if(!_availableTutorials.ContainsKey(id))
			return false;
		
		if(IsTutorialFinished(id))
			return false;
		
		_currentTutorial = _availableTutorials[id];
		_nodeIndex =1;
		
		ActivateTutorial();
		
		return true;
	}
	
	public bool TriggerMicrogameTutorial(int stationID)
	{
		if(!_hasTutorial)
		{
			return false;
		}
		
		if(_currentTutorial!=null)
		{
			return false;
		}
		
		// Matches the station-end tutorial for the given station; the profile is checked again
		// after the search, as in TriggerTutorial.
		foreach(int key in _availableTutorials.Keys)
		{
			TutorialData cur =_availableTutorials[key];
			
			if(cur._tutorialtrigger == (int)TutorialTriggerDisplay.END_STATION)
			{
				if(cur._stationID == stationID)
				{
					_currentTutorial = cur;
					_nodeIndex =1;
					break;
				}
			}
		}
		if(_currentTutorial!=null && PlayerDataManager.GetInstance().GetActiveProfile().GetTutorial(_currentTutorial._ID)==1)
		{
			_currentTutorial =null;
		}
		
		if(_currentTutorial ==null)
			return false;
		
		ActivateTutorial();
		return true;
	}
	public bool TriggerSidequestTutorial(int id)
	{
		if(!_hasTutorial)
		{
			return false;
		}
		
		if(_currentTutorial!=null)
		{
			return false;
		}
		if(!_availableTutorials.ContainsKey(id))
			return false;

		if(PlayerDataManager.GetInstance().GetActiveProfile().GetTutorial(id)==1)
		{
			return false;
		}

		TutorialData cur = _availableTutorials[id];
		// Only a flaming-graves tutorial starts here; any other trigger type returns false without
		// changing state. TutorialPause runs a second time after ActivateTutorial's own call.
		if(cur._tutorialtrigger == (int)TutorialTriggerDisplay.FLAMINGGRAVES)
		{
			_currentTutorial = cur;
			_nodeIndex =1;
			ActivateTutorial();
			TutorialPause();
			return true;
		}
		return false;
	}
	
	#region Event Handlers
	
	/// <summary>
	/// These handlers ignore the event and return false.
	/// </summary>
	public bool MouseDown(float x, float y)
	{
		return false;
	}
	
	public void MouseMove(float x, float y)
	{
		
	}
	
	public bool MouseUp(float x, float y)
	{	
		return false;
	}
	
	#endregion
	
	/// <summary>
	/// DisplayTutorial runs before SetTargetForTutorial because a continue or cancel page clears
	/// the arrow target; setting the target afterwards keeps the arrow of the first page.
	/// </summary>
	public void ActivateTutorial()
	{
		if(_currentTutorial == null)
			return;
		
		_nodeIndex = 1;
		DisplayTutorial();
		TutorialPause();
		
		SetTargetForTutorial();
	}
	
	public void SetTargetForTutorial()
	{
		if(_currentTutorial == null)
			return;
		
		// Each case prepares one specific tutorial id; ids not listed get no target.
		if(_currentTutorial._ID == 2) 
		{
			// Assumes zombie 0 exists; the arrow points at its station only once the zombie has
			// one.
			Zombie zombie = ZombieManager.GetInstance().GetZombie(0);
			if(zombie._station!=null)
			{
				SetTarget(zombie._station._gameObject);
			}
		}
		else if(_currentTutorial._ID == 4) 
		{
			Singleton.GetInstance()._mainCharacter._moveEntity._paused=true;
		}
		else if(_currentTutorial._ID == 17) 
		{
			if(!AssistantManager.GetInstance().HasAssistantForUpgrade())
			{
				// With no assistant ready for upgrade, _currentTutorial is cleared, so later node
				// and target calls return early.
				_currentTutorial =null;
				return;
			}
			
			Assistant assistant = AssistantManager.GetInstance().GetAnAvailableAssistant();
			SetTarget(assistant._gameObject);
		}
		else if(_currentTutorial._ID == 18) 
		{
			Station station = StationManager.GetInstance().GetStation(4, 0);
			SetTarget(station._gameObject);
		}
		else if(_currentTutorial._ID == 19) 
		{
			Station station = StationManager.GetInstance().GetStation(12, 0);
			
			//highlight is out of the normal zoom, need to move it
			if(station._gameObject.transform.position.x < 0)
			{
				// The window is moved to world x 0.5 and the screen x of that point is written
				// into the tutorial data, so Setup in DisplayTutorial keeps the window there on
				// later pages; the value stays on the shared TutorialData until Load runs again.
				if(_tutorialWindow != null)
				{
					Vector3 newPos = _tutorialWindow._gameObject.transform.position;
					newPos.x = 0.5f;
					_currentTutorial._x = (int)ScreenUtils.WorldToScreenX(newPos.x);
					_tutorialWindow._gameObject.transform.position = newPos;
				}
			}
			
			Debug.Log("Setting tutorial target - freezer");
			SetTarget(station._gameObject);
		}
	}
	
	public void IncrementNode()
	{
		if(_currentTutorial == null)
			return;
		
		// Going past _nodeCount ends the tutorial: with _nodeCount 3, the call at page 3 makes it
		// 4, hides the window, saves completion and runs DoTutorialFunctions at page 4, the
		// nodeCount+1 case tutorial 1 waits for. _currentTutorial is cleared last because
		// DoTutorialFunctions reads it.
		_nodeIndex +=1;
		if(_nodeIndex > _currentTutorial._nodeCount)
		{
			_tutorialWindow.Hide();
			EndTutorial();
			DoTutorialFunctions();
			
			_currentTutorial =null;
		}
		else
		{
			DisplayTutorial();
			DoTutorialFunctions();
		}
	}
	
	public void IncrementNodeGraveyard()
	{
		if(_currentTutorial == null)
			return;
		
		// Same flow for the graveyard window, which also gets the matching page image; completion
		// fires _endTutorialEvent through EndTutorialGraveyard.
		_nodeIndex +=1;
		if(_nodeIndex > _currentTutorial._nodeCount)
		{
			_graveTutorialWindow.Hide();
			EndTutorialGraveyard();
			DoTutorialFunctions();
			
			_currentTutorial =null;
		}
		else
		{
			DisplayTutorial();
			DoTutorialFunctions();
			if(_graveTutorialWindow!=null)
			{
				_graveTutorialWindow.SetPageImage(_nodeIndex);
			}
		}
	}
	
	public void DecrementNode()
	{
		if(_currentTutorial == null)
			return;
		
		// Never goes below the first page; at page 1 nothing is redisplayed.
		if(_nodeIndex <= 1)
		{
			_nodeIndex =1;
			return;
		}
		
		_nodeIndex -=1;
		DisplayTutorial();
		
		if(_graveTutorialWindow!=null)
		{
			_graveTutorialWindow.SetPageImage(_nodeIndex);
		}
	}
	
	/// <summary>
	/// Assumes a current tutorial and the window for the current side exist; it throws otherwise.
	/// </summary>
	public void DisplayTutorial()
	{
		// The text key is built from id and page, for example TUTORIAL2_NODE4 for tutorial 2 on
		// page 4; each marker tested below is four characters long.
		string message = Language.Get("TUTORIAL"+_currentTutorial._ID+"_NODE"+_nodeIndex);
		
		bool hasContinue = message.Contains("(cc)");
		bool hasCancel = message.Contains("(ce)");
		bool modeSpecific = message.Contains("(cm)");
		
		// A (cm) page loses its first four characters and, in RELAXED or LOCA mode, is replaced by
		// the _r or _l variant of the same key; the continue and cancel flags still come from the
		// base text.
		if(modeSpecific)
		{
			GameMode mode =PlayerDataManager.GetInstance().GetActiveProfile()._gameMode;
			
			message = message.Substring(4, message.Length - 4);
			if(mode == GameMode.RELAXED)
			{
				message = Language.Get("TUTORIAL"+_currentTutorial._ID+"_NODE"+_nodeIndex+"_r");
			}
			else if(mode == GameMode.LOCA)
			{
				message = Language.Get("TUTORIAL"+_currentTutorial._ID+"_NODE"+_nodeIndex+"_l");
			}
		}
		
		string tap = string.Empty;
		// Continue takes precedence over cancel when both markers are present.
		if(hasContinue)
		{
			tap = Language.Get("cc");
		}
		else if(hasCancel)
		{
			tap = Language.Get("ce");
		}
		
		if(_interior)
		{
			// Indoors, a continue or cancel page has its last four characters removed, advances
			// through IncrementNode when the window's continue event fires, and hides the arrow.
			if(hasContinue || hasCancel)
			{
				message = message.Substring(0, message.Length - 4);
				_tutorialWindow._onContinueEvent = new TutorialWindow.OnContinueEvent(IncrementNode);
				SetTarget(null);
			}
			
			if(_currentTutorial._ID == 4 && _nodeIndex == 1) // 4_1
			{
				message = InsertStationName(message);
			}
			
			_tutorialWindow.Setup(message, _currentTutorial._x, _currentTutorial._y, tap );
			_tutorialWindow.Show();
		}
		else
		{
			// The graveyard window also receives the total page count of the tutorial.
			_graveTutorialWindow.SetMaxNodes(_currentTutorial._nodeCount);
			_graveTutorialWindow.Setup(message, _currentTutorial._x, _currentTutorial._y, tap );
			_graveTutorialWindow.Show();
		}
		
		AppManager.GetInstance().PlaySFX("tutorial_turn", false);
	}
	
	//reviewComment: naming isn't accurate to what the function does (i.e. this function doesn't just insert station names but adds pause and
	//changes story mechanic).
	public string InsertStationName(string message)
	{
		// Collects non-stretcher stations with a zombie waiting for processing; the first two fill
		// (st1) and (st2) with their localized STATION names, and with fewer than two a warning is
		// logged and unmatched placeholders stay in the text. It also stops the main character and
		// raises its queue-tutorial flag, which EndTutorial and SkipSpecialTutorials undo for
		// tutorial 4.
		List<Station> missing = new List<Station>();
		
		for(int i=0;i<StationManager.GetInstance()._stationList.Count;i++)
		{
			Station s = StationManager.GetInstance()._stationList[i];
			if(s._type == StationType.STRETCHER)
				continue;
			
			if(s.HasZombieForProcessing())
			{
				missing.Add(s);
			}
		}
		
		if(missing.Count < 2)
		{
			Debug.LogWarning("Problem with Queueing tutorial");
		}
		if(missing.Count > 0)
		{
			message = message.Replace("(st1)", Language.Get("STATION"+missing[0]._ID));
		}
		if(missing.Count > 1)
		{
			message = message.Replace("(st2)", Language.Get("STATION"+missing[1]._ID));
		}
		
		Singleton.GetInstance()._mainCharacter._moveEntity._paused =true;
		Singleton.GetInstance()._mainCharacter._queueTutorial =true;
		
		return message;
	}
	
	/// <summary>
	/// Called by IncrementNode while _currentTutorial is still set. Station-end tutorials reopen
	/// zombie entrance, tutorial 18 resumes the station work timers and notifies ZombieManager, and
	/// tutorial 4 frees the main character.
	/// </summary>
	public void EndTutorial()
	{
		SetTarget(null);
		
		FinishTutorial(_currentTutorial._ID);
		if(_currentTutorial._tutorialtrigger == (int)TutorialTriggerDisplay.END_STATION)
		{
			ZombieManager.GetInstance()._allowZombieEntrance = true;
		}
		
		TutorialResume();
		
		if(_currentTutorial._ID == 18)
		{
			SetWorkTimersPaused(false);
			ZombieManager.GetInstance().FinishedMessyTutorial();
		}
		
		if(_currentTutorial._ID == 4) //queue tutorial
		{
			Singleton.GetInstance()._mainCharacter._moveEntity._paused =false;
			Singleton.GetInstance()._mainCharacter._queueTutorial =false;
		}
	}
	
	public void EndTutorialGraveyard()
	{
		FinishTutorial(_currentTutorial._ID);
		
		TutorialResume();
		
		//used for graveyard tutorials
		if(_endTutorialEvent != null)
		{
			// The callback is kept after firing; only Reset clears it.
			_endTutorialEvent();
		}
	}
	
	/// <summary>
	/// Marks tutorials 1 to 3 finished in the profile only; their _availableTutorials entries and
	/// _completed flags are left unchanged.
	/// </summary>
	public void FinishFirstTutorials()
	{
		for(int i=1; i<=3; i++)
		{
			PlayerDataManager.GetInstance().GetActiveProfile().SaveTutorial(i,1);
		}
	}
	
	/// <summary>
	/// Sets the shared TutorialData's _completed flag when the id is available and always saves
	/// completion to the active profile.
	/// </summary>
	public void FinishTutorial(int id)
	{
		if(_availableTutorials.ContainsKey(id))
		{
			_availableTutorials[id]._completed =1;	
		}
		
		PlayerDataManager.GetInstance().GetActiveProfile().SaveTutorial(id,1);
	}
	
	public void DoTutorialFunctions()
	{
		// Tutorial 1 reopens zombie entrance only on the call IncrementNode makes after its last
		// page, when _nodeIndex equals _nodeCount + 1.
		if(_currentTutorial._ID == 1 && _nodeIndex == _currentTutorial._nodeCount+1)
		{
			ZombieManager.GetInstance()._allowZombieEntrance = true;
		}
		else if(_currentTutorial._ID == 2) 
		{
			if(_nodeIndex == 4)
			{
				SetTarget(StationManager.GetInstance().GetStation(5, 0)._gameObject);
			}
			else if(_nodeIndex == 8)
			{
				SetTarget(StationManager.GetInstance().GetStation(2, 0)._gameObject);
			}
		}
		
		// Runs on every page change of tutorial 4, including the final one.
		if(_currentTutorial._ID == 4) //queue tutorial
		{
			ZombieManager.GetInstance()._tutorialZombieStations =false;
		}
		
		if(_currentTutorial._ID == 30) //map trigger
		{
			IncrementedWorldMapTutorial();
		}
	}
	
	public void IncrementedWorldMapTutorial()
	{
		// Page 2 switches to a side arrow offset left of the world map target; page 3 flips the
		// sprite and moves the offset to the right end point. It needs the arrow
		// PrepareMapTutorials creates.
		if(_nodeIndex == 2)
		{
			_tutorialArrow.SetSideArrow();
			
			GameObject target = WorldMapManager.GetInstance()._tutorialObject;
			_tutorialArrow.SetTargetWithOffset(target, new Vector2(-0.15f, 0f), Vector2.zero);
		}
		else if(_nodeIndex == 3)
		{
			_tutorialArrow._sprite.FlipX();
			
			GameObject target = WorldMapManager.GetInstance()._tutorialObject;
			_tutorialArrow.SetTargetWithOffset(target, Vector2.zero, new Vector2(0.15f, 0f));
			
		}
	}
	
	public void SkipTutorials()
	{
		if(_currentTutorial!=null)
		{
			_tutorialWindow.Hide();
		}
		
		HideArrow();
		
		ZombieManager.GetInstance()._allowZombieEntrance =true;
		
		// Tutorials 1 to 3, 18 and 21 are marked finished only if they are in the prepared set.
		foreach(int key in _availableTutorials.Keys)
		{
			TutorialData data = _availableTutorials[key];
			if((data._ID >=1 && data._ID <=3) || //first 3 tutorials
			    (data._ID ==18) || //special tutorial
			    (data._ID ==21)) //poison tutorial
			{
				FinishTutorial(data._ID);
			}
		}
		// The running tutorial, if any, is finished and its special state undone too.
		if(_currentTutorial!=null)
		{
			FinishTutorial(_currentTutorial._ID);
			
			SkipSpecialTutorials(_currentTutorial);
		}
		_currentTutorial =null;
		TutorialResume();
		
		InputManager.GetInstance().PopLayer(eInputLayers.TUTORIALMANAGER);
	}

	/// <summary>
	/// Same as SkipTutorials for the running tutorial alone, but TutorialResume is not called, so
	/// HUD time and zombie patience stay as they are.
	/// </summary>
	public void SkipCurrentTutorial()
	{
		if(_currentTutorial!=null)
		{
			_tutorialWindow.Hide();
		}
		
		HideArrow();
		
		ZombieManager.GetInstance()._allowZombieEntrance =true;
		
		if(_currentTutorial!=null)
		{
			FinishTutorial(_currentTutorial._ID);
			
			SkipSpecialTutorials(_currentTutorial);
		}
		_currentTutorial =null;
		
		InputManager.GetInstance().PopLayer(eInputLayers.TUTORIALMANAGER);
	}
	
	/// <summary>
	/// Same condition under which TutorialResume keeps HUD time paused.
	/// </summary>
	public bool IsTutorialLevel()
	{
		return LevelManager.GetInstance()._levelIndex == 0 && 
			LevelManager.GetInstance()._townID == 1 &&
				_hasTutorial;
	}
	
	/// <summary>
	/// Reads the profile directly, so it reports tutorials that were never prepared for this level;
	/// true if any of 1, 2, 3, 18 or 21 is unfinished.
	/// </summary>
	public bool HasFirstZombieTutorials()
	{
		bool result =false;
		result = result || !IsTutorialFinished(1);
		result = result || !IsTutorialFinished(2);
		result = result || !IsTutorialFinished(3);
		result = result || !IsTutorialFinished(18);
		result = result || !IsTutorialFinished(21);
		
		return result;
	}

	private bool IsTutorialPowerup(int id)
	{
		return (id >= 27) && (id <= 29);
	}

	//ZOMBIE TUTORIALS
	//UI functions controlled by dialogue turns
	//find specific id = zombie to start tut off of and check levelmanager data (lookup in list)
	//in update, activate tutotrial at right zombies, disable zombie pause, find stations, etc
	public bool UdpateZombieTutorial(TutorialZombieTriggers trigger)
	{
		if(!_hasTutorial)
		{
			return false;
		}
		
		if(_currentTutorial == null)
		{
			return false;
		}
		
		// Only tutorial 2 and tutorial 3 react; the result is true whenever either runs, even if
		// the trigger changes nothing.
		if(_currentTutorial._ID != 2 && _currentTutorial._ID != 3)
			return false;

		if(_currentTutorial._ID == 2) //zombie entrance tutorial
		{
			// Each step jumps to a fixed page rather than advancing by one; an unlisted trigger
			// leaves the page unchanged, but DisplayTutorial still runs.
			switch(trigger)
			{
			case TutorialZombieTriggers.TO_CHEMICALZ:
				Station station = StationManager.GetInstance().GetStation(4, 0);
				SetTarget(station._gameObject);
				_nodeIndex =2;
				break;
				
			case TutorialZombieTriggers.FINISHED_CHEMICALZ:
				SetTarget(null);
				_nodeIndex =3;
				break;
				
			case TutorialZombieTriggers.TO_BONEFIX:
				_nodeIndex =5;
				break;
				
			case TutorialZombieTriggers.FINISHED_BONEFIX:
				SetTarget(null);
				_nodeIndex =6;
				break;
				
			case TutorialZombieTriggers.TO_CASKET:
				_nodeIndex =8;
				break;
				
			case TutorialZombieTriggers.FINISHED_CASKET:
				SetTarget(null);
				_nodeIndex =9;
				break;
			}
		}
		else if(_currentTutorial._ID == 3) //pause tutorial
		{
			if(trigger == TutorialZombieTriggers.MOVED_TO_TRASH)
			{
				_nodeIndex++;
			}
		}
		DisplayTutorial();
		
		return true;
	}
	
	public void UpdateWhackTutorial(TutorialZombieTriggers trigger)
	{
		if(!_hasTutorial)
		{
			return;
		}
		
		if(_currentTutorial == null)
		{
			return;
		}
		
		if(_currentTutorial._ID != 3)
			return;
		
		if(trigger == TutorialZombieTriggers.ZOMBIE_WHACKED)
		{
			_nodeIndex =2;
			DisplayTutorial();
		}
		
		// The arrow is cleared on every call while tutorial 3 runs, whatever the trigger.
		SetTarget(null);
	}
	
	public void UpdateAssistantUpgradeTutorial()
	{
		if(_currentTutorial == null)
		{
			return;
		}
		
		// No _hasTutorial check here. When IncrementNode ends the tutorial, _currentTutorial is
		// already null and the following SetTarget returns without acting.
		if(_currentTutorial._ID != 26 ) //26_2
			return;
		
		IncrementNode();
		
		SetTarget(null);
	}
	
	public void UpdateCleaningTutorial()
	{
		if(!_hasTutorial)
		{
			return;
		}
		
		if(_currentTutorial == null)
		{
			return;
		}
		
		if(_currentTutorial._ID != 18 )  //special station tutorial 18_2
			return;
		
		// Jumps straight to page 2 rather than advancing.
		_nodeIndex =2;
		DisplayTutorial();
		
		SetTarget(null);
	}
	
	public void UpdateQueueTutorial()
	{
		if(!_hasTutorial)
		{
			return;
		}
		
		if(_currentTutorial == null)
		{
			return;
		}
		
		if(_currentTutorial._ID != 4 )  //queue tutorial
			return;
		
		_nodeIndex ++;
		DisplayTutorial();
	}
	
	/// <summary>
	/// Undoes state a tutorial left active, chosen by trigger type, then map status, then id 4,
	/// with only the first match applied; the butler tutorial flags are cleared for every tutorial
	/// passed in.
	/// </summary>
	private void SkipSpecialTutorials(TutorialData data)
	{
		SetTarget(null);
		
		if(data._tutorialtrigger == (int)TutorialTriggerDisplay.LEVEL_START_MYSTERYCRATE)
		{
			ZombieManager.GetInstance()._hasMysteryCrateTutorial = false;
		}
		else if(data._tutorialtrigger == (int)TutorialTriggerDisplay.STATION_MESSY)
		{
			for(int i=0; i<StationManager.GetInstance()._stationList.Count; i++)
			{
				Station station = StationManager.GetInstance()._stationList[i];
				
				if(station._zombie !=null && station._zombie._state == ZombieStateType.INGAME_PROCESSING)
				{
					station.ResumeTimer();
				}
			}
		}
		else if(data._tutorialtrigger == (int)TutorialTriggerDisplay.ASSISTANT_USED)
		{
			AssistantManager.GetInstance()._butlerAvailableTutorial =false;
		}
		else if(data.IsMapTutorial())
		{
			WorldMapManager.GetInstance()._withCompassTutorial =false;
			WorldMapManager.GetInstance()._withMapTutorial =false;
			WorldMapManager.GetInstance()._withAchievementTutorial =false;
		}
		else if(data._ID == 4) //queue tutorial
		{
			Singleton.GetInstance()._mainCharacter._moveEntity._paused =false;
			Singleton.GetInstance()._mainCharacter._queueTutorial =false;
		}
		
		AssistantManager.GetInstance()._butlerButtonTutorial =false;
		AssistantManager.GetInstance()._butlerAvailableTutorial =false;
	}
	
	public bool IsTutorialMicrogame(int tutorialID)
	{
		return tutorialID >= 6 && tutorialID <= 13;
	}
	
	/// <summary>
	/// Clears the tutorial flag on the zombies at fixed indices 0 and 2, assuming they exist.
	/// </summary>
	private void ZombieTutorialSkipped(int id)
	{
		if(id == 2) //zombie entrance tutorial
		{
			ZombieManager.GetInstance().GetZombie(0)._tutorial = false;
		}
		else if(id == 3) //pause tutorial
		{
			ZombieManager.GetInstance().GetZombie(2)._tutorial = false;
		}
		
	}
	
	/// <summary>
	/// Does nothing with no running tutorial; otherwise the arrow is created on first use. Passing
	/// null is how the other methods here clear the arrow target.
	/// </summary>
	public void SetTarget(GameObject obj)
	{
		if(_currentTutorial == null)
			return;
		
		if(_tutorialArrow == null)
		{
			CreateArrow();
		}
		
		_tutorialArrow.SetTarget(obj);
	}
	
	public void HideArrow()
	{
		if(_tutorialArrow == null)
			return;
		
		_tutorialArrow.SetTarget(null);
	}
	
	/// <summary>
	/// Unlike SetTarget this works with no running tutorial.
	/// </summary>
	public void SetTargetWithOffset(GameObject obj, Vector2 start, Vector2 end)
	{
		if(_tutorialArrow == null)
		{
			CreateArrow();
		}
		
		_tutorialArrow.SetTargetWithOffset(obj, start, end);
	}
	
	public void HideArrowWithTarget(GameObject obj)
	{
		if(_tutorialArrow == null)
			return;
		
		// Clears the arrow only when it is active and still points at obj, so a newer target set
		// elsewhere is kept.
		if(_tutorialArrow.gameObject.active && _tutorialArrow._target == obj)
		{
			_tutorialArrow.SetTarget(null);
		}
	}
	
	public void SetArrowLayer(float layer)
	{
		// Requires an existing arrow; none is created here.
		_tutorialArrow.SetLayer(layer);
	}
	
	public void TutorialPause()
	{
		// HUD time is paused only in the funeral-home scene, while every zombie's patience is
		// disabled wherever the list exists.
		Window window = UIManager.GetInstance().GetWindow(UI_Type.HUD);
		if(window != null && LevelManager.GetInstance()._currentScene == SceneType.FUNERARIA)
		{
			((MainHud)window)._pauseTime = true;
		}
		
		if(ZombieManager.GetInstance()._zombieList != null)
		{
			for(int i=0; i<ZombieManager.GetInstance()._zombieList.Count; i++)
			{
				Zombie zombie = ZombieManager.GetInstance()._zombieList[i];
				zombie.DisablePatience();
			}
		}
	}
	
	/// <summary>
	/// Signature of the graveyard end callback held in _endTutorialEvent.
	/// </summary>
	public delegate void EndTutorialEvent();
	
	public void TutorialResume()
	{				
		Window window = UIManager.GetInstance().GetWindow(UI_Type.HUD);
		if(window!=null && LevelManager.GetInstance()._currentScene == SceneType.FUNERARIA)
		{
			// On the first level time stays paused as long as tutorials remain prepared; elsewhere
			// it resumes. Patience is re-enabled for every zombie in both cases.
			if( LevelManager.GetInstance()._townID == 1 && 
			   	LevelManager.GetInstance()._levelIndex == 0 && 
			   	_hasTutorial)
			{
				((MainHud)window)._pauseTime = true;
			}
			else
			{
				((MainHud)window)._pauseTime = false;
			}
		}
		
		if(ZombieManager.GetInstance()._zombieList != null)
		{
			for(int i=0; i<ZombieManager.GetInstance()._zombieList.Count; i++)
			{
				Zombie zombie = ZombieManager.GetInstance()._zombieList[i];
				zombie.EnablePatience();
			}
		}
	}
}

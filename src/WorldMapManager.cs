using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root of the map scene: the turning globe with its towns, the map character travelling between
/// them, the focused town with its level icons, the compass of match-three towns and the town name
/// banner. A click on a playable town focuses it; a second click on a level plays it, or replays the
/// summary of a level already scored.
/// </summary>
public class WorldMapManager : MonoBehaviour, InputHandler
{
	/// <summary>
	/// The map tutorial moves on once the player turns the globe.
	/// </summary>
	private const int _MAP_TUTORIAL = 30;
	
	public bool _withMapTutorial;
	public bool _withCompassTutorial;
	public bool _withAchievementTutorial;
	/// <summary>
	/// What the map tutorial's arrow points at.
	/// </summary>
	public GameObject _tutorialObject;
	
	private InputManager _inputManager;
	private WorldMap _worldMap;
	private Dictionary<int, MapTown> _towns = new Dictionary<int, MapTown>();
	private MapFocusedTown _focusedTown;
	private MapBonnie _bonnie;
	private CompassWindow _compass;
	private TownName _townName;
	private Dictionary<string, Button> _buttons = new Dictionary<string, Button>();
	
	private GMSprite _selectedEffect;
	private GMSprite _hoverEffect;
	private GMSprite _hoverGraveyardEffect;
	
	/// <summary>
	/// The summary replayed from the map, while it is open.
	/// </summary>
	private Window _replaySummary;
	
	private int _currentTown;
	private int _travelTown = -1;
	private bool _compassOpen;
	
	private static WorldMapManager SINGLE_INSTANCE = null;
	public static WorldMapManager GetInstance()
	{
		return SINGLE_INSTANCE;
	}
	
	void Awake()
	{
		SINGLE_INSTANCE = this;
		
		GameObject mapRoot = new GameObject();
		mapRoot.name = "WorldMapRoot";
		GameObject globe = new GameObject();
		globe.name = "WorldMap";
		globe.transform.parent = mapRoot.transform;
		_worldMap = globe.AddComponent<WorldMap>();
		_worldMap.LoadAnimations();
		_tutorialObject = globe;
		
		SetupTowns();
		SetupFocusedTown();
		SetupButtons();
		SetupWindows();
		
		_inputManager = InputManager.GetInstance();
		// Clears any leftover layers of the scene before, then pushes its own.
		_inputManager.ClearLayer();
		_inputManager.PushLayer(eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		
		TutorialManager.GetInstance().PrepareMapTutorials();
		_withMapTutorial = TutorialManager.GetInstance()._hasTutorial;
		_withCompassTutorial = TutorialManager.GetInstance()._hasTutorial;
		_withAchievementTutorial = TutorialManager.GetInstance()._hasTutorial;
		
		AppManager.GetInstance().SetCustomCursor(CursorType.NORMAL);
		AppManager.GetInstance().PlayBGM("map", true);
	}
	
	void Start()
	{
		LevelManager levelManager = LevelManager.GetInstance();
		_currentTown = levelManager._townData._ID;
		_worldMap.SetTownAngle(_currentTown);
		PlaceBonnie(_currentTown);
		
		// Back from a level, the town it was played from is focused again.
		if(levelManager._levelWasPlayed && levelManager._prevTownFocused > 0)
		{
			FocusTown(levelManager._prevTownFocused);
		}
		
		if(_withMapTutorial)
		{
			TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.LEVEL_INTRO, -1);
		}
	}
	
	/// <summary>
	/// The towns prefab turns with the globe; its children "town1" to "town10" are the town icons.
	/// </summary>
	private void SetupTowns()
	{
		GameObject towns = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/towns"));
		_worldMap.AddChild(towns);
		
		for(int id = 1; id <= GlobalVariables.LAST_TOWN; ++id)
		{
			MapTown town = towns.transform.FindChild("town" + id).gameObject.AddComponent<MapTown>();
			town._id = id;
			town._active = true;
			town.SetLevelSprites();
			int clickedID = id;
			town._clickedTownEvent = delegate() { ClickedTown(clickedID); };
			_towns.Add(id, town);
		}
		
		GameObject bonnie = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/bonnie"));
		bonnie.transform.parent = towns.transform;
		_bonnie = bonnie.AddComponent<MapBonnie>();
		_bonnie._arriveOnTownEvent = ArrivedOnTown;
	}
	
	private void SetupFocusedTown()
	{
		GameObject focused = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/FocusedTown"));
		Vector3 pos = focused.transform.position;
		pos.z = -GlobalVariables.FOCUSEDTOWN_LAYER;
		focused.transform.position = pos;
		_focusedTown = focused.AddComponent<MapFocusedTown>();
		focused.SetActiveRecursively(false);
		
		GameObject effects = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/levelEffects"));
		_selectedEffect = effects.transform.FindChild("selected").gameObject.GetComponent<GMSprite>();
		_hoverEffect = effects.transform.FindChild("hover").gameObject.GetComponent<GMSprite>();
		_hoverGraveyardEffect = effects.transform.FindChild("hover_graveyard").gameObject.GetComponent<GMSprite>();
		_selectedEffect.SetVisible(false);
		HideHoverEffect();
	}
	
	private void SetupButtons()
	{
		GameObject buttons = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Map/mapButtons"));
		Button[] list = buttons.GetComponentsInChildren<Button>();
		for(int i = 0; i < list.Length; i++)
		{
			list[i].InitializeFromPrefab();
			list[i].SetToDefault();
			_buttons.Add(list[i].name, list[i]);
		}
		_buttons["button_compass"]._buttonPressedEvent = OpenCompass;
		_buttons["button_menu"]._buttonPressedEvent = LevelManager.GetInstance().GoToMainMenu;
		_buttons["button_achievements"]._buttonPressedEvent = LevelManager.GetInstance().GoToAchievementScene;
	}
	
	private void SetupWindows()
	{
		_compass = new CompassWindow();
		UIManager.GetInstance().AddWindow(_compass);
		
		_townName = new TownName();
		UIManager.GetInstance().AddWindow(_townName);
		
		UIManager.GetInstance().AddWindow(new Match3Summary());
		UIManager.GetInstance().AddWindow(new FunerariaSummary());
		UIManager.GetInstance().AddWindow(new GraveSummary());
	}
	
	void Update()
	{
		_inputManager.UpdateControls();
		
		FunerariaSummary summary = (FunerariaSummary)UIManager.GetInstance().GetWindow(UI_Type.FUNERARIA_SUMMARY);
		summary.Update();
		
		// Back on a replayed summary uncovers the map again.
		if(_replaySummary != null && _replaySummary._state == WindowState.HIDDEN)
		{
			_replaySummary = null;
			UIManager.GetInstance().HideBlackFade();
		}
	}
	
	// -- towns --
	
	/// <summary>
	/// The map character flies to a town other than the current one, and the town is focused when
	/// it lands.
	/// </summary>
	public void ClickedTown(int id)
	{
		if(_travelTown != -1)
		{
			return;
		}
		
		if(id == _currentTown)
		{
			FocusTown(id);
			return;
		}
		
		_travelTown = id;
		_bonnie.SetTargetTown(id);
		_bonnie.SetRoutes(_towns[_currentTown].transform.localPosition, _towns[id].transform.localPosition);
		_bonnie.StartTravel();
	}
	
	public void ArrivedOnTown()
	{
		_currentTown = _travelTown;
		_travelTown = -1;
		PlaceBonnie(_currentTown);
		FocusTown(_currentTown);
	}
	
	private void PlaceBonnie(int id)
	{
		_bonnie.SetRoutes(_towns[id].transform.localPosition, _towns[id].transform.localPosition);
	}
	
	public void FocusTown(int id)
	{
		_focusedTown.gameObject.SetActiveRecursively(true);
		_focusedTown.SetTownId(id);
		_focusedTown.GetPlayableLevelIndex();
		_focusedTown.SetStartY();
		_focusedTown.Show();
		
		foreach(MapTown town in _towns.Values)
		{
			town.SetSelected(town._id == id);
		}
		_townName.SetTown(id);
		
		LevelManager.GetInstance()._wasMapFocused = true;
		LevelManager.GetInstance()._prevTownFocused = id;
		PlayerDataManager.GetInstance().GetActiveProfile()._currentTownID = id;
	}
	
	public void UnfocusTown()
	{
		_focusedTown.Hide();
		_selectedEffect.SetVisible(false);
		HideHoverEffect();
		
		foreach(MapTown town in _towns.Values)
		{
			town.SetSelected(false);
		}
		_townName.SetTown(-1);
		
		LevelManager.GetInstance()._wasMapFocused = false;
	}
	
	private bool IsTownFocused()
	{
		return _focusedTown.GetState() == WindowState.NORMAL || _focusedTown.GetState() == WindowState.ENTERING;
	}
	
	/// <summary>
	/// Plays the selected level of the focused town. A level with a saved score first shows its
	/// summary, whose Play button starts it. Does nothing unless a focused town is on screen.
	/// </summary>
	public void GoToLevel()
	{
		if(_focusedTown == null || _focusedTown.GetState() != WindowState.NORMAL)
		{
			return;
		}
		
		LevelManager levelManager = LevelManager.GetInstance();
		int townID = _focusedTown._ID;
		int levelIndex = _focusedTown._selectedLevel - 1;
		levelManager.SetTown(townID);
		levelManager.SetLevel(_focusedTown._townData._levelList[levelIndex]);
		
		int score = PlayerDataManager.GetInstance().GetActiveProfile().GetScore(townID, levelIndex);
		if(score <= 0)
		{
			levelManager.PlayLevel();
			return;
		}
		
		UIManager.GetInstance().ShowBlackFade();
		if(levelManager._levelData._interior)
		{
			FunerariaSummary summary = (FunerariaSummary)UIManager.GetInstance().GetWindow(UI_Type.FUNERARIA_SUMMARY);
			summary.ShowInMap(score, townID, levelIndex);
			_replaySummary = summary;
		}
		else
		{
			GraveSummary summary = (GraveSummary)UIManager.GetInstance().GetWindow(UI_Type.GRAVE_SUMMARY);
			summary.ShowInMap(score);
			_replaySummary = summary;
		}
	}
	
	// -- effects on the focused town's level icons --
	
	public void ShowSelectedEffect(GameObject levelIcon)
	{
		PlaceEffect(_selectedEffect, levelIcon);
	}
	
	public void ShowHoverEffect(GameObject levelIcon, bool isGraveyard)
	{
		HideHoverEffect();
		PlaceEffect(isGraveyard ? _hoverGraveyardEffect : _hoverEffect, levelIcon);
	}
	
	public void HideHoverEffect()
	{
		_hoverEffect.SetVisible(false);
		_hoverGraveyardEffect.SetVisible(false);
	}
	
	private void PlaceEffect(GMSprite effect, GameObject levelIcon)
	{
		Vector3 pos = levelIcon.transform.position;
		// Just behind the icon.
		pos.z += 0.01f;
		effect.GetGameObject().transform.position = pos;
		effect.SetVisible(true);
	}
	
	// -- compass --
	
	public void OpenCompass()
	{
		if(IsTownFocused())
		{
			UnfocusTown();
		}
		
		// The compass lists the match-three towns up to the highest playable one.
		int maxTown = 1;
		foreach(MapTown town in _towns.Values)
		{
			if(town._isPlayable && town._id > maxTown)
			{
				maxTown = town._id;
			}
		}
		_compass.SetMaxPlayableTown(maxTown);
		
		_compassOpen = true;
		UIManager.GetInstance().ShowBlackFade();
		_compass.Show();
	}
	
	public void ClosedCompass()
	{
		_compassOpen = false;
		_withCompassTutorial = false;
	}
	
	// -- tutorials --
	
	/// <summary>
	/// Called while the map tutorial is on, each time the globe turns: the first turn moves the
	/// tutorial on.
	/// </summary>
	public void UpdateWorldTutorials()
	{
		TutorialData tutorial = TutorialManager.GetInstance()._currentTutorial;
		if(tutorial != null && tutorial._ID == _MAP_TUTORIAL)
		{
			_withMapTutorial = false;
			TutorialManager.GetInstance().IncrementNode();
		}
	}
	
	// -- input --
	
	public bool MouseDown(float x, float y)
	{
		if(_travelTown != -1 || _compassOpen)
		{
			return true;
		}
		
		foreach(Button button in _buttons.Values)
		{
			if(button.MouseDown(x, y))
			{
				return true;
			}
		}
		
		if(IsTownFocused())
		{
			// A press away from the focused town's icons puts the town away.
			if(!_focusedTown.MouseDown(x, y))
			{
				UnfocusTown();
			}
			return true;
		}
		
		foreach(MapTown town in _towns.Values)
		{
			town.MouseDown(x, y);
		}
		_worldMap.MouseDown(x, y);
		return true;
	}
	
	public bool MouseUp(float x, float y)
	{
		if(_travelTown != -1 || _compassOpen)
		{
			return true;
		}
		
		foreach(Button button in _buttons.Values)
		{
			if(button.MouseUp(x, y))
			{
				return true;
			}
		}
		
		if(IsTownFocused())
		{
			_focusedTown.MouseUp(x, y);
			return true;
		}
		
		_worldMap.MouseUp(x, y);
		foreach(MapTown town in _towns.Values)
		{
			if(town.MouseUp(x, y))
			{
				break;
			}
		}
		return true;
	}
	
	public void MouseMove(float x, float y)
	{
		if(_travelTown != -1 || _compassOpen)
		{
			return;
		}
		
		foreach(Button button in _buttons.Values)
		{
			button.MouseMove(x, y);
		}
		
		if(IsTownFocused())
		{
			_focusedTown.MouseMove(x, y);
			return;
		}
		
		_worldMap.MouseMove(x, y);
		
		// The banner names the playable town under the pointer.
		int hovered = -1;
		foreach(MapTown town in _towns.Values)
		{
			if(town.MouseMove(x, y))
			{
				hovered = town._id;
			}
		}
		_townName.SetTown(hovered);
	}
	
	void OnDisable()
	{
		_inputManager.ClearLayer();
		UIManager.GetInstance().Clear();
		SINGLE_INSTANCE = null;
	}
}

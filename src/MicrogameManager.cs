using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls microgames.
/// <para>Defines which microgames correspond to what station, so when a station is clicked, it will launch the proper microgame.</para>
/// </summary>
public class MicrogameManager {

	private static MicrogameManager _instance;

	// map a microgame to a station type
	private Dictionary<StationType, MicrogamesWindow> microGames;

	// -- microgame data
	// chemical z
	private Dictionary<int, ChemicalZData> chemZData;

	// fix bone
	private Dictionary<int, BoneFixData> boneFixData;

	// feeding
	private Dictionary<int, FeedingGameData> feedingData;

	// shower
	private Dictionary<int, CleaningGameData> cleaningData;

	// teeth brushing
	private Dictionary<int, ToothbrushGameData> toothbrushData;

	// photo tagging
	private Dictionary<int, PhotoGameData> photoData;

	// flower arrangment modern art
	private Dictionary<int, FlowerArrangementData> flowerData;

	// make-up
	private Dictionary<int, MakeupGameData> makeupData;

	// whackamole
	private GraveWhackHelper whackHelper;

	/// <summary>
	/// Every per-level cache starts empty and fills on demand. The whack helper is created once
	/// here and reused for every town.
	/// </summary>
	private MicrogameManager() {
		chemZData = new Dictionary<int, ChemicalZData>();
		boneFixData = new Dictionary<int, BoneFixData>();
		feedingData = new Dictionary<int, FeedingGameData>();
		cleaningData = new Dictionary<int, CleaningGameData>();
		toothbrushData = new Dictionary<int, ToothbrushGameData>();
		photoData = new Dictionary<int, PhotoGameData>();
		flowerData = new Dictionary<int, FlowerArrangementData>();
		makeupData = new Dictionary<int, MakeupGameData>();
		whackHelper = new GraveWhackHelper ();
	}

	/// <summary>
	/// The single instance is created on the first call.
	/// </summary>
	public static MicrogameManager GetInstance() {
		if (_instance == null) {
			_instance = new MicrogameManager();
		}
		return _instance;
	}

	/// <summary>
	/// Shows the microgame that corresponds to the station given.
	/// </summary>
	public void ShowMicrogame(Station station) {
		// Throws KeyNotFoundException for a station type with no registered window, such as
		// PICTURE, FLOWER or MAKEUP in demo and survey builds. It throws NullReferenceException if
		// LoadMicrogames has not run yet.
		UIManager.GetInstance().Show(microGames[station._type]._uiType);
		// The black fade is skipped only in LOCA mode. Every other mode gets it.
		if(PlayerDataManager.GetInstance().GetActiveProfile()._gameMode != GameMode.LOCA)
			UIManager.GetInstance().ShowBlackFade();
		// Setup runs after the window is shown and before it becomes the active window, so the
		// window is prepared by the time anything reads it as active.
		microGames[station._type].SetupMicrogame(station);
		Singleton.GetInstance()._activeMicrogamesWindow = microGames[station._type];
		// Copies the current global pause state, so a microgame opened while the game is paused
		// starts paused.
		microGames[station._type].SetPause(Singleton.GetInstance().CheckPause());
	}

	/// <summary>
	/// Loads the microgames.
	/// <para>call this once, during initialization.</para>
	/// </summary>
	public void LoadMicrogames() {
		// Clearing first lets a second call re-register without Add throwing on duplicate station
		// keys.
		if(microGames != null) {
			microGames.Clear();
		} else {
			microGames = new Dictionary<StationType, MicrogamesWindow>();
		}

		microGames.Add(StationType.CHEMICALZ, new ChemicalZ());
		microGames[StationType.CHEMICALZ].Initialize();
		UIManager.GetInstance().AddWindow(microGames[StationType.CHEMICALZ]);
		microGames.Add(StationType.BONEFIX, new FixBones());
		microGames[StationType.BONEFIX].Initialize();
		UIManager.GetInstance().AddWindow(microGames[StationType.BONEFIX]);
		microGames.Add(StationType.FEEDING, new FeedingGame());
		microGames[StationType.FEEDING].Initialize();
		UIManager.GetInstance().AddWindow(microGames[StationType.FEEDING]);
		microGames.Add(StationType.CLEANSING, new CleansingGame());
		microGames[StationType.CLEANSING].Initialize();
		UIManager.GetInstance().AddWindow(microGames[StationType.CLEANSING]);
		microGames.Add(StationType.TOOTHBRUSH, new ToothbrushGame());
		microGames[StationType.TOOTHBRUSH].Initialize();
		UIManager.GetInstance().AddWindow(microGames[StationType.TOOTHBRUSH]);
		// Demo and survey builds register only the first five station types. ShowMicrogame must
		// not be reached for the other three in those builds.
		if(!GlobalVariables.DEMO_BUILD && !GlobalVariables.SURVEY_BUILD) {
			microGames.Add(StationType.PICTURE, new PhotoGame());
			microGames[StationType.PICTURE].Initialize();
			UIManager.GetInstance().AddWindow(microGames[StationType.PICTURE]);
			microGames.Add(StationType.FLOWER, new FlowerArrangement());
			microGames[StationType.FLOWER].Initialize();
			UIManager.GetInstance().AddWindow(microGames[StationType.FLOWER]);
			microGames.Add(StationType.MAKEUP, new MakeupGame());
			microGames[StationType.MAKEUP].Initialize();
			UIManager.GetInstance().AddWindow(microGames[StationType.MAKEUP]);
		}
	}

	/// <summary>
	/// gets the chemical Z data.
	/// </summary>
	/// <returns>The chemical Z data.</returns>
	/// <param name="levelID">Level I.</param>
	public ChemicalZData GetChemicalZData(int levelID) {
		// Level 0 is read as level 1, so both IDs share one cached entry. The other data getters
		// follow the same rule.
		if(levelID == 0)
			levelID = 1;
		// Data for a level is loaded only on its first request and reused after that. The entry is
		// added before Load runs, so an exception from Load still leaves that instance cached.
		if(!chemZData.ContainsKey(levelID)) {
			chemZData.Add(levelID, new ChemicalZData());
			chemZData[levelID].Load(levelID);
		}
		return chemZData[levelID];
	}

	/// <summary>
	/// gets the bone fix data.
	/// </summary>
	/// <returns>The bone fix data.</returns>
	/// <param name="levelID">Level I.</param>
	public BoneFixData GetBoneFixData(int levelID) {
		if(levelID == 0)
			levelID = 1;
		Debug.Log ("GetBoneFixData " + levelID);
		if(!boneFixData.ContainsKey(levelID)) {
			boneFixData.Add(levelID, new BoneFixData());
			boneFixData[levelID].Load(levelID);
		}
		return boneFixData[levelID];
	}

	/// <summary>
	/// gets the feeding game data.
	/// </summary>
	/// <returns>The feeding game data.</returns>
	/// <param name="levelID">Level I.</param>
	public FeedingGameData GetFeedingGameData(int levelID) {
		if(levelID == 0)
			levelID = 1;
		Debug.Log ("GetFeedingGameData " + levelID);
		if(!feedingData.ContainsKey(levelID)) {
			feedingData.Add(levelID, new FeedingGameData());
			feedingData[levelID].Load(levelID);
		}
		return feedingData[levelID];
	}

	/// <summary>
	/// gets the cleaning game data.
	/// </summary>
	/// <returns>The cleaning game data.</returns>
	/// <param name="levelID">Level I.</param>
	public CleaningGameData GetCleaningGameData(int levelID) {
		if(levelID == 0)
			levelID = 1;
		Debug.Log ("GetCleaningGameData " + levelID);
		if(!cleaningData.ContainsKey(levelID)) {
			cleaningData.Add(levelID, new CleaningGameData());
			cleaningData[levelID].Load(levelID);
		}
		return cleaningData[levelID];
	}

	/// <summary>
	/// gets the toothbrush data.
	/// </summary>
	/// <returns>The toothbrush data.</returns>
	/// <param name="levelID">Level I.</param>
	public ToothbrushGameData GetToothbrushData(int levelID) {
		if(levelID == 0)
			levelID = 1;
		Debug.Log ("GetToothbrushData " + levelID);
		if(!toothbrushData.ContainsKey(levelID)) {
			toothbrushData.Add(levelID, new ToothbrushGameData());
			toothbrushData[levelID].Load(levelID);
		}
		return toothbrushData[levelID];
	}

	/// <summary>
	/// gets the photo data.
	/// </summary>
	/// <returns>The photo data.</returns>
	/// <param name="levelID">Level I.</param>
	public PhotoGameData GetPhotoData(int levelID) {
		if(levelID == 0)
			levelID = 1;
		Debug.Log ("GetPhotoData " + levelID);
		if(!photoData.ContainsKey(levelID)) {
			photoData.Add(levelID, new PhotoGameData());
			photoData[levelID].Load(levelID);
		}
		return photoData[levelID];
	}

	/// <summary>
	/// gets the flower data.
	/// </summary>
	/// <returns>The flower data.</returns>
	/// <param name="levelID">Level I.</param>
	public FlowerArrangementData GetFlowerData(int levelID) {
		if(levelID == 0)
			levelID = 1;
		Debug.Log ("GetFlowerData " + levelID);
		if(!flowerData.ContainsKey(levelID)) {
			flowerData.Add(levelID, new FlowerArrangementData());
			flowerData[levelID].Load(levelID);
		}
		return flowerData[levelID];
	}

	/// <summary>
	/// gets the makeup data.
	/// </summary>
	/// <returns>The makeup data.</returns>
	/// <param name="levelID">Level I.</param>
	public MakeupGameData GetMakeupData(int levelID) {
		if(levelID == 0)
			levelID = 1;
		Debug.Log ("GetMakeupData " + levelID);
		if(!makeupData.ContainsKey(levelID)) {
			makeupData.Add(levelID, new MakeupGameData());
			makeupData[levelID].Load(levelID);
		}
		return makeupData[levelID];
	}

	/// <summary>
	/// This reinitializes the same helper instance for the given town. Callers holding a reference
	/// from GetWhackHelper see the new state.
	/// </summary>
	public void LoadWhackHelper(int townID) {
		whackHelper.Initialize(townID);
	}

	public GraveWhackHelper GetWhackHelper() {
		return whackHelper;
	}

}

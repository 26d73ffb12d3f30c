/*
 * Holds the current town, level, score and scene state across scene loads as a lazily created
 * singleton, and performs every scene change. Construction syncs town and level from the active
 * player profile and maps each SceneType to a Unity scene name. PlayLevel picks the scene from the
 * level data and may divert through a cut scene first. LevelEnded decides success, saves through
 * SaveAtEnd, calls Reset and returns to the map or a cut scene. GoToScene(SceneType) maintains
 * _currentScene and _previousScene, which AddScore and SaveAtEnd read to pick the score display
 * and the save path.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager
{
	public TownData _townData;
	public LevelData _levelData;
	
	public LevelQueueData _selectedQueueData;
	
	public MainCharacterData _mainCharData;
	
	public int _totalScore;
	public int _prevScore;
	
	public bool _levelWasPlayed;
	public bool _wasMapFocused;
	public int _prevTownFocused;
	
	public bool _prevLevelSuccess;
	
	public string _applicationToLoad;
	public SceneType _previousScene;
	public SceneType _currentScene;
	
	/// <summary>
	/// Maps each SceneType to the scene name passed to Application.LoadLevel; a type missing here
	/// throws on lookup.
	/// </summary>
	private Dictionary<SceneType, string> _scenes;
	
	public int _townID;
	public int _levelIndex; // position in the town to get the level data;
	
	public bool _allowUpgradeScene;

	// TEMP VARIABLE TO DETERMINE IF WE HAVE A FLIPPED TOWN
	public bool _flippedTown = false;
	
	public CutSceneData _cutsceneData = null;
	
	public LevelManager()
	{
		// Runs before _scenes is built, which works because SyncPlayerData only sets town, level
		// and flag fields and loads no scene.
		SyncPlayerData();
		_scenes = new Dictionary<SceneType, string>();
		_scenes.Add(SceneType.MAINMENU,"MainMenuScene");
		_scenes.Add(SceneType.MAP, "MapScene");
		_scenes.Add(SceneType.FUNERARIA, "InteriorScene");
		_scenes.Add(SceneType.MATCH3, "MatchThreeScene");
		_scenes.Add(SceneType.WHACK_ZOMBIE, "WhackScene");
		_scenes.Add(SceneType.WHACK_ZOMBIE_PATTERN, "WhackPatternScene");
		_scenes.Add(SceneType.STONE_DEFENSE, "StoneDefenseScene");
		_scenes.Add(SceneType.PUZZLE, "PuzzleScene");
		_scenes.Add(SceneType.CUTSCENE, "CutScene");
		_scenes.Add(SceneType.RAIL_DEFENSE, "RailDefenseScene");
		_scenes.Add(SceneType.HELP, "HelpScene");
		_scenes.Add(SceneType.ACHIEVEMENT, "AchievementsScene");

		
		_currentScene = SceneType.MAINMENU;
		_previousScene = SceneType.MAINMENU;
		
		_allowUpgradeScene = true;
	}
	
	// SINGLE INSTANCE
	private static LevelManager SINGLE_INSTANCE = null;
    public static LevelManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new LevelManager();      
        }
        return SINGLE_INSTANCE;
    }
	
	public void SyncPlayerData()
	{
		SetTown(PlayerDataManager.GetInstance().GetActiveProfile()._currentTownID);
		_levelIndex = PlayerDataManager.GetInstance().GetActiveProfile()._currentLevelIndex;
		
		// A saved index past the end is clamped and written back: with 5 levels and a saved index
		// of 7, index 4 is used and saved. A town with no levels falls back to level id 1.
		if(_townData._levelList.Length > 0)
		{
			if(_levelIndex >= _townData._levelList.Length)
			{
				_levelIndex = _townData._levelList.Length-1;
				Debug.Log("current level " + _levelIndex);
				PlayerDataManager.GetInstance().GetActiveProfile()._currentLevelIndex = _levelIndex;
			}
			
			SetLevel(_townData._levelList[_levelIndex]);
		}
		else
		{
			SetLevel(1);
		}
		
		_levelWasPlayed = false;
		_prevLevelSuccess = false;
		_allowUpgradeScene = true;
		_prevTownFocused = -1;
	}
	
	public void SetLevel(int id)
	{
		_levelData = LevelDataManager.GetInstance().GetLevelData(id);
		_prevLevelSuccess = false;
	}
	
	public void SetTown(int id)
	{
		 _townData = LevelDataManager.GetInstance().GetTownData(id);
		
		// Even town ids count as flipped: town 2 is flipped and town 3 is not.
		_flippedTown = id % 2 == 0;
	}
	
	/// <summary>
	/// Rederives _townID and _levelIndex from the loaded town and level; a level not in the town's
	/// list gives index 0.
	/// </summary>
	public void SnycVariables()
	{
		_townID = _townData._ID;
		_levelIndex = 0;
		for(int i=0;i<_townData._levelList.Length;i++)
		{
			if(_townData._levelList[i] == _levelData._ID)
			{
				_levelIndex = i;
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Zeroes both scores, so it belongs at the start of a level rather than during play.
	/// </summary>
	public void LoadCurrentLevelData()
	{
		LoadCurrentLevelData( _levelData._ID );
		_totalScore = 0;
		_prevScore = 0;
		SnycVariables();
	}
	
	public void LoadCurrentLevelData(int id)
	{
		Debug.Log("LoadCurrentLevelData " + id);
		_levelData = LevelDataManager.GetInstance().GetLevelData(id);
		
		LevelWaypointData.GetInstance().Load(_levelData._waypointID);
		
		// The queue object is reused across loads; Reset nulls it, so the next load creates a new
		// one.
		if(_selectedQueueData == null)
		{
			_selectedQueueData = new LevelQueueData();
		}
		Debug.Log("load queuedata " + _levelData._queueDataID);
		_selectedQueueData.Load(_levelData._queueDataID);
	}

	public void AddScore( int addingScore, bool updateUI = true)
	{
		// For example, a total of 300 plus 50 leaves _prevScore at 300 and _totalScore at 350.
		_prevScore = _totalScore;
		_totalScore += addingScore;
		
		
		if(updateUI)
		{
			// Interior levels use the general score display. Outdoor levels use the stone display
			// in stone defense and the whack display in every other scene.
			if(_levelData._interior == false)
			{
				if(_currentScene == SceneType.STONE_DEFENSE)
				{
					UIManager.GetInstance().UpdateStoneScoreDisplay();
				}
				else
				{
					UIManager.GetInstance().UpdateWhackScoreDisplay();
				}
			}
			else
			{
				UIManager.GetInstance().UpdateScoreDisplay();
			}
		}
	}
	
	
	public void LevelEnded(bool finished = true)
	{
		// Success is tested only for interior levels with queue data, where the score must reach
		// the goal. Saving also requires finished, except outdoors. For example, an interior level
		// with goal 1000, score 1200 and finished false gives result true but saveResult false.
		bool result = true;
		
		if(_selectedQueueData != null && _levelData._interior == true)
		{
			result = _totalScore >= _selectedQueueData._goalScore;
		}
		
		bool saveResult = result && (finished || !_levelData._interior);
		
		// Saving must come before Reset, which zeroes the score that SaveAtEnd stores.
		if(saveResult == true)
			SaveAtEnd();
		
		//left the level, reset variables
		Reset();
		
		//set variables
		_levelWasPlayed = true;
		_prevLevelSuccess = saveResult;
		
		// End-of-level cut scenes are the ones not marked to play at start. GotoCutscene stores
		// its next scene only for start cut scenes, so the MAP argument is not recorded on this
		// path.
		if(saveResult == true && _cutsceneData != null && _cutsceneData._playAtStart == false)
		{
			GotoCutscene(SceneType.MAP);
		}
		else
		{
			// Survey and demo builds end with the survey cut scene when a match-3 game reached
			// from a cut scene finishes.
			if (_currentScene == SceneType.MATCH3 &&
				_previousScene == SceneType.CUTSCENE &&
				(GlobalVariables.SURVEY_BUILD || GlobalVariables.DEMO_BUILD))
				GotoSurveyEnd();
			else
				GoToScene(SceneType.MAP);
		}
	}
	
	public void SaveAtEnd()
	{
		int levelIndex = 0;
		// Finds the level's position in its town's list; it stays 0 if the level is not found.
		for (int i = 0; i < _townData._levelList.Length; i++)
        {
            if (_levelData._ID == _townData._levelList[i])
			{
                levelIndex = i;
				break;
            }
		}
        
        if (_currentScene == SceneType.MATCH3)
        {
            PlayerDataManager.GetInstance().GetActiveProfile().SaveMatch3Score(_townData._ID, _totalScore);
        }
        else
        {
            AssistantManager.GetInstance().SaveCapturedAssistants();
            
            // Zombie spriters are stored only when a FUNERARIA level beats the saved score. The
            // tutorial achievement fires under that same condition for town 1, level index 0.
            if(_totalScore > PlayerDataManager.GetInstance().GetActiveProfile().GetScore(_townData._ID, levelIndex) && GetInstance()._currentScene == SceneType.FUNERARIA)
            {
                PlayerDataManager.GetInstance().GetActiveProfile().SetZombieSpriters(ZombieManager.GetInstance().GetSpriters());
                
                if (_townData._ID == 1 && levelIndex == 0) // Si vamos a graduarnos, mandamos un achievement ;)
                {
                	AchievementManager.GetInstance().Trigger(AchievementTriggerType.LEVEL_TUTORIAL_END);
                }
            }

			// SaveScore receives the score even when it does not beat the stored one.
			PlayerDataManager.GetInstance().GetActiveProfile().SaveScore(_townData._ID, levelIndex, _totalScore);
        }
	}
	
	public void LevelEndToMainMenu()
	{
		//left the level, reset variables
		Reset();
		
		//set variables
		_levelWasPlayed = false;
		
		GoToScene(SceneType.MAINMENU);
	}
	
	/// <summary>
	/// Counts as a played but unsuccessful level and saves nothing.
	/// </summary>
	public void LevelPausedToMap()
	{
		//left the level, reset variables
		Reset();
		
		//set variables
		_levelWasPlayed = true;
		_prevLevelSuccess = false;
		
		GoToScene(SceneType.MAP);
	}
	
	public bool IsTutorialLevel()
	{
		return _townID == 1 && _levelIndex == 0;
	}
	
	public void GoToMatch3(int townID = -1)
	{
		if(townID != -1)
		{
			SetTown(townID);
			_townID = townID;
		}
		
		// The match-3 game uses index 6 and plays as the town's last level, its mini-game, which is
		// non-interior and makes AddScore update the whack score display.
		_levelIndex = 6;
		_levelData = LevelDataManager.GetInstance().GetLevelData(_townData._levelList[_townData._levelList.Length - 1]);
		_levelData._interior = false;
		
		SceneType sceneType = SceneType.MATCH3;
		
		GoToScene(sceneType);
	}
	
	public void PlayLevel(bool allowCutscene = true)
	{
				
		SceneType sceneType = SceneType.FUNERARIA;
		_allowUpgradeScene = true;
		
		// Resyncs the town id and level index first, because the scene choice and the tutorial
		// test below read them.
		SnycVariables();
		
		if(_levelData._interior == false)
		{
			sceneType = GetScene( _levelData._graveyardType );
		}
		else if(_townID == 1 && _levelIndex == 0)
		{
			// Town 1, level index 0 is the same test as IsTutorialLevel; that level does not allow
			// the upgrade scene.
			_allowUpgradeScene = false;
		}
		
		// The condition below reads _cutsceneData again after this clear, so it depends on
		// CheckIfLevelHasCutScene assigning it whenever it returns true.
		_cutsceneData = null;
		
		// DETERMINE IF WE HAVE A NEW CUT SCENE
		bool hasPlayCutsceneAtStart = false;
		
		PlayerDataManager.GetInstance().GetActiveProfile().UpdateHighestTown(_townID, _levelIndex);
		hasPlayCutsceneAtStart = CutSceneManager.GetInstance().CheckIfLevelHasCutScene();
		
		// GO TO CUT SCENE FIRST
		if(hasPlayCutsceneAtStart && _cutsceneData._playAtStart == true && allowCutscene)
		{
			GotoCutscene(sceneType);
		}
		else
		{
			GoToScene(sceneType);
		}
	}
	
	/// <summary>
	/// Graveyard types not listed here fall through to MATCH3.
	/// </summary>
	private SceneType GetScene(GraveyardType type)
	{
		if(type == GraveyardType.WHACK_ZOMBIE)
		{
			return SceneType.WHACK_ZOMBIE;	
		}
		else if(type == GraveyardType.WHACK_ZOMBIE_PATTERN)
		{
			return SceneType.WHACK_ZOMBIE_PATTERN;	
		}
		else if(type == GraveyardType.STONE_DEFENSE)
		{
			return SceneType.STONE_DEFENSE;	
		}
		else if(type == GraveyardType.TRAIN_DEFENSE)
		{
			return SceneType.RAIL_DEFENSE;	
		}
		else if(type == GraveyardType.PUZZLE)
		{
			return SceneType.PUZZLE;
		}
		
		return SceneType.MATCH3;	
		
		
	}
	
	public void GotoCutscene(SceneType nextScene = SceneType.MAP)
	{
		// Callers must set _cutsceneData first; it is consumed and cleared here.
		Assertion.AssertNotNull( _cutsceneData, "_cutsceneData");
		
		CutSceneManager.GetInstance().SetCutScene(_cutsceneData._name);
		
		if(_cutsceneData._playAtStart)
		{
			CutSceneManager.GetInstance()._nextScene = _scenes[nextScene];
			CutSceneManager.GetInstance()._nextSceneType = nextScene;
		}
		
		_cutsceneData = null;
		
		GoToScene(SceneType.CUTSCENE);
	}
	
	public void GotoSurveyEnd()
	{
		_cutsceneData = null;
		
		CutSceneManager.GetInstance().SetCutScene("SurveyEnd");
		
		GoToScene(SceneType.CUTSCENE);
	}
	
	public void GotoCredits()
	{
		_cutsceneData = null;
		
		CutSceneManager.GetInstance().SetCutScene("Credits");
		CutSceneManager.GetInstance()._nextScene = _scenes[SceneType.MAINMENU];
		CutSceneManager.GetInstance()._nextSceneType = SceneType.MAINMENU;
		
		GoToScene(SceneType.CUTSCENE);
	}
	
	public void GoToHelp()
	{
		Debug.Log("GoToHelp()");
		GoToScene(SceneType.HELP);
	}
	
	public void GoToAchievementScene()
	{
		// Just in case ;)
		GetInstance()._levelWasPlayed = false;
		GoToScene(SceneType.ACHIEVEMENT);
	}
	
	public void GoToMainMenu()
	{
		_levelWasPlayed = false;
		GoToScene(SceneType.MAINMENU);
	}
	
	public void GoToMap()
	{
		_levelWasPlayed = false;
		GoToScene(SceneType.MAP);
	}
	
	public void GoToScene(string scene)
	{
		Application.LoadLevel(scene);
	}
	
	public void GoToScene(SceneType sceneType)
	{
		// Reloading the current scene leaves _previousScene unchanged, so it keeps pointing at the
		// scene visited before.
		if(_currentScene != sceneType)
		{
			_previousScene = _currentScene;
			_currentScene = sceneType;
		}
		
		GoToScene(_scenes[sceneType]);
	}
	
	/// <summary>
	/// Clears per-run state only; town, level and scene fields are kept.
	/// </summary>
	public void Reset()
	{
		_selectedQueueData = null;
		_mainCharData = null;
	
		_totalScore = 0;
		_prevScore = 0;
	}
	

}

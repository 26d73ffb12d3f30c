/*
 * Keeps one shared registry of UI windows keyed by UI_Type, plus a lazily created black fader, and
 * routes showing, hiding, level summaries and flow changes through them. Windows enter the
 * registry through AddWindow. HideThenShow hides one window and records the next type on that
 * window's GMTween, and Show redirects the HUD to a summary window that is pending there.
 * ShowLevelSummary initializes the summary window first, then asks the scene's HUD to show the
 * summary, fires achievement triggers and plays a win or fail sound. Reset, which GoToMap,
 * GoToMainMenu and RestartLevel each call first, destroys every registered window and the fader,
 * so windows must be added again afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIManager
{

	BlackFader _fader = null;

	/// <summary>
	/// Holds at most one window per type, so a later registration for the same type replaces the
	/// earlier one.
	/// </summary>
	Dictionary<UI_Type, Window> _UIDatabase = new Dictionary<UI_Type, Window>();
	
	/// <summary>
	/// Reset sets this back to true.
	/// </summary>
	public bool _allowPause = true;

	public UIManager ()
	{
	}

	private static UIManager SINGLE_INSTANCE = null;
	
	/// <summary>
	/// Creates the shared instance on the first call and returns that same instance on every later
	/// call.
	/// </summary>
	public static UIManager GetInstance ()
	{
		if (SINGLE_INSTANCE == null) {
			SINGLE_INSTANCE = new UIManager ();
		}
		return SINGLE_INSTANCE;
	}

	// ---------------------------------------------------------------------------------
	// Add remove a space UIScreen to the UIDatabase
	// ---------------------------------------------------------------------------------
	public void AddWindow (Window uiWindow)
	{
		// Assigning through the indexer avoids the exception Add throws on a duplicate key; the
		// replaced window is not destroyed.
		if (_UIDatabase.ContainsKey (uiWindow._uiType)) {
			_UIDatabase [uiWindow._uiType] = uiWindow;
		} else {
			_UIDatabase.Add (uiWindow._uiType, uiWindow);
		}
	}

	public void RemoveWindow (Window uiWindow)
	{
		// Removing an unregistered type does nothing.
		_UIDatabase.Remove (uiWindow._uiType);
	}

	// ---------------------------------------------------------------------------------
	// Clear the entire UIDatabase
	// ---------------------------------------------------------------------------------
	public void Clear ()
	{
		// The keys are copied first because removing entries while enumerating the dictionary's
		// Keys would throw.
		List<UI_Type> keys = new List<UI_Type> (_UIDatabase.Keys);
		foreach (UI_Type key in keys) {
			Window window = _UIDatabase [key];
			_UIDatabase.Remove (key);
			window.Destroy ();
			window = null;
		}
	}


	// ---------------------------------------------------------------------------------
	// Hide one window, show another. Doesn't destroy the hidden window.
	// ---------------------------------------------------------------------------------
	public bool HideThenShow (UI_Type windowTypeHide, UI_Type windowTypeShow)
	{
		// Both windows must be registered, otherwise false is returned and nothing changes.
		if (!_UIDatabase.ContainsKey (windowTypeHide) || !_UIDatabase.ContainsKey (windowTypeShow)) {
			return false;
		}
		// While the window being hidden has a summary queued as its next type, a request to show
		// the pause menu is refused, so the queued summary is not overwritten by PAUSE_MENU.
		if (_UIDatabase [windowTypeHide]._gameObject.GetComponent<GMTween> ().nextUiType == UI_Type.FUNERARIA_SUMMARY ||
		    _UIDatabase [windowTypeHide]._gameObject.GetComponent<GMTween> ().nextUiType == UI_Type.GRAVE_SUMMARY) {

			if (windowTypeShow == UI_Type.PAUSE_MENU) {
				return false;
			}
		}
		_UIDatabase [windowTypeHide].Hide ();
		// Nothing is shown here; the requested type is only stored as nextUiType on the hidden
		// window's GMTween.
		_UIDatabase [windowTypeHide]._gameObject.GetComponent<GMTween> ().nextUiType = windowTypeShow;

		return true;
	}

	// ---------------------------------------------------------------------------------
	// show window imediatily. if transition is selected, will happed after transition
	// ---------------------------------------------------------------------------------
	public void Show (UI_Type windowTypeShow)
	{
		if (!_UIDatabase.ContainsKey (windowTypeShow)) {
			return;
		}
		// For example, if the HUD's GMTween has GRAVE_SUMMARY as nextUiType, Show(HUD) shows the
		// grave summary window instead of the HUD.
		if (windowTypeShow == UI_Type.HUD) {
			if (_UIDatabase [windowTypeShow]._gameObject.GetComponent<GMTween> ().nextUiType == UI_Type.FUNERARIA_SUMMARY ||
			    _UIDatabase [windowTypeShow]._gameObject.GetComponent<GMTween> ().nextUiType == UI_Type.GRAVE_SUMMARY) {
				_UIDatabase[_UIDatabase [windowTypeShow]._gameObject.GetComponent<GMTween> ().nextUiType].Show ();
				return;
			}
		}
		_UIDatabase [windowTypeShow].Show ();
	}

	public Window GetWindow (UI_Type windowType)
	{
		// Returns null for unregistered types, which the update methods below check for.
		if (!_UIDatabase.ContainsKey (windowType)) {
			return null;
		}
		return _UIDatabase [windowType];
	}


	public void UpdateScoreDisplay() {
		// Only null is handled; the explicit cast throws if the HUD window is a different Window
		// subclass.
		MainHud mainHUD = (MainHud)(GetWindow (UI_Type.HUD));
		if (mainHUD != null) {
			mainHUD.UpdateScore();
		}
	}

	public void UpdateWhackScoreDisplay() {
		// Same HUD key as UpdateScoreDisplay, cast to WhackHud instead.
		WhackHud whackHUD = (WhackHud)(GetWindow (UI_Type.HUD));
		if (whackHUD != null) {
			whackHUD.UpdateScore();
		}
	}

	public void UpdateWhackPatternDisplay() {

		// Uses the separate WHACK_PATTERN window rather than the HUD.
		WhackPatternHud whackPHUD = (WhackPatternHud)(GetWindow (UI_Type.WHACK_PATTERN));
		if (whackPHUD != null) {
			whackPHUD.UpdateZombieList();
		}
	}
	
	public void UpdateStoneScoreDisplay() {
		StoneHud stoneHud = (StoneHud)(GetWindow (UI_Type.HUD));
		if (stoneHud != null) {
			stoneHud.UpdateScore();
		}
	}

	public void ShowLevelSummary() {

		// Only used when the level index is 5.
		float consolation_score = GMDataManager.GetInstance().GetGraveyardConstant("consolation_score");
		bool beatConsolationScore = false;

		// For example, at index 5 with a total of 120 and a consolation score of 100, the flag is
		// true; at other indices it stays false unless the final else branch sets it.
		if (LevelManager.GetInstance()._levelIndex == 5) {
			beatConsolationScore = LevelManager.GetInstance()._totalScore > consolation_score;
		}

		// Runs before any HUD ShowSummary call, so the summary window is initialized first.
		PrepareSummary ();
		
		
		// launched whack a zombie
		if (LevelManager.GetInstance()._currentScene == SceneType.WHACK_ZOMBIE || LevelManager.GetInstance()._currentScene == SceneType.WHACK_ZOMBIE_PATTERN
		    || LevelManager.GetInstance()._currentScene == SceneType.PUZZLE  || LevelManager.GetInstance()._currentScene == SceneType.RAIL_DEFENSE) {
			
			// All four graveyard mini-game scenes share the WhackHud type for their HUD.
			WhackHud whackHud = (WhackHud)(GetWindow (UI_Type.HUD));
			if (whackHud != null) {
				whackHud.ShowSummary ();
			}
			
			// In this branch the expert and perfect triggers fire without the score checks used in
			// the final else branch.
			AchievementManager.GetInstance ().CustomTrigger (AchievementTriggerType.ALL_GRAVEYARDGAMES_PLAYED, LevelManager.GetInstance ()._townID);			
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_TOWNS_FINISHED, LevelManager.GetInstance()._townID);
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_VEHICLE_TOWNS_FINISHED, LevelManager.GetInstance()._townID);
			if (PlayerDataManager.GetInstance().GetActiveProfile()._gameMode == GameMode.LOCA) {			
				AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_TOWNS_FINISHED_LOCAMODE, LevelManager.GetInstance()._townID);
			}
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_LEVELS_EXPERT, LevelManager.GetInstance()._levelData._queueDataID);
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_LEVELS_PERFECT, LevelManager.GetInstance()._levelData._queueDataID);
			
		} else if(LevelManager.GetInstance()._currentScene == SceneType.STONE_DEFENSE) {
			StoneHud stoneHud = (StoneHud)(GetWindow (UI_Type.HUD));
			if (stoneHud != null) {
				
				stoneHud.ShowSummary();
			}
			
			// Same trigger set as the mini-game branch above.
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_GRAVEYARDGAMES_PLAYED, LevelManager.GetInstance()._townID);			
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_TOWNS_FINISHED, LevelManager.GetInstance()._townID);
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_VEHICLE_TOWNS_FINISHED, LevelManager.GetInstance()._townID);
			if (PlayerDataManager.GetInstance().GetActiveProfile()._gameMode == GameMode.LOCA) {			
				AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_TOWNS_FINISHED_LOCAMODE, LevelManager.GetInstance()._townID);
			}
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_LEVELS_EXPERT, LevelManager.GetInstance()._levelData._queueDataID);
			AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_LEVELS_PERFECT, LevelManager.GetInstance()._levelData._queueDataID);
		} else {
			MainHud mainHud = (MainHud)(GetWindow (UI_Type.HUD));
			if (mainHud != null) {
				mainHud.ShowSummary ();

			}
			// Replaces any result from the level-5 check; for example, with a goal of 500 and a
			// total of 500 the win sound plays.
			beatConsolationScore = (LevelManager.GetInstance()._totalScore >= LevelManager.GetInstance()._levelData._goalScore);
			
			// Expert and perfect are checked independently, so one summary can fire both.
			if (LevelManager.GetInstance()._totalScore >= LevelManager.GetInstance()._levelData._expertScore) {
				AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_LEVELS_EXPERT, LevelManager.GetInstance()._levelData._queueDataID);
			}
			if (LevelManager.GetInstance()._totalScore >= LevelManager.GetInstance()._levelData._perfectScore) {
				AchievementManager.GetInstance().CustomTrigger(AchievementTriggerType.ALL_LEVELS_PERFECT, LevelManager.GetInstance()._levelData._queueDataID);
			}
		}
		
		// The sound depends only on the flag, which the mini-game and stone branches never change.
		if(beatConsolationScore) {
			AppManager.GetInstance().PlaySFX("level_win", false);
		}
		else {
			AppManager.GetInstance().PlaySFX("level_fail", false);
		}
	}
	
	public void PrepareSummary() {
		// Interior levels use the funeraria summary, in its failed form when the side quest causes
		// the level to fail; all other levels use the grave summary.
		if (LevelManager.GetInstance()._levelData._interior) {
			FunerariaSummary funeSummary = (FunerariaSummary)(GetWindow (UI_Type.FUNERARIA_SUMMARY));
			if (funeSummary != null) {
				if (SideQuestManager.GetInstance().CauseLevelFail()) {
					funeSummary.InitializeForFailedSideQuest();
				}
				else {
					funeSummary.InitializeSummary();
				}
			}
			
		} else {
			GraveSummary graveSummary = (GraveSummary)(GetWindow (UI_Type.GRAVE_SUMMARY));
			if (graveSummary != null) {
				graveSummary.InitializeSummary();
			}
		}
	}

	// ---------------------------------------------------------------------------------
	// Flow Changes
	// ---------------------------------------------------------------------------------

	public void GoToMap ()
	{
		// Windows and the fader are destroyed before control passes to LevelManager.
		Reset ();
		LevelManager.GetInstance().LevelPausedToMap();
	}
	
	public void GoToMainMenu ()
	{
		Reset ();
		LevelManager.GetInstance().LevelEndToMainMenu();
	}
	
	public void RestartLevel ()
	{
		Reset ();
		LevelManager.GetInstance().PlayLevel(false);
	}


	// ---------------------------------------------------------------------------------
	// Black fade
	// ---------------------------------------------------------------------------------
	public void CreateFader ()
	{
		// Loads the fader prefab by path and instantiates a new GameObject from it.
		GameObject faderGO = (GameObject)(GameObject.Instantiate (PrefabManager.GetInstance ().GetPrefab ("GMPrefabs/GameElements/BlackFader")));
		_fader = faderGO.GetComponent<BlackFader> ();
		Assertion.AssertNotNull (_fader, "black fader");
		_fader.SetAlpha(0.0f);
		// Default speed; ShowBlackFade restores the speed through ResetSpeed, while
		// ShowBlackFadeWithDuration overwrites it.
		_fader._fadeSpeed = 0.33f;
		// The layer is negated before being passed to SetZLayer.
		_fader.SetZLayer(-GlobalVariables.BLACK_LAYER); // above camera , below everything else
	}

	public void ShowBlackFade ()
	{
		// Any fade call creates the fader if it is missing, for example after Reset.
		if (_fader == null) {
			CreateFader();
		}
		// The fade gets darker on the map (0.98) than in other scenes (0.85).
		if (LevelManager.GetInstance ()._currentScene == SceneType.MAP) {
			_fader._maxAlpha = 0.98f;
		} else {
			_fader._maxAlpha = 0.85f;
		}
		_fader.ResetSpeed();
		_fader.Show ();
	}
	
	public void HideBlackFade ()
	{	
		if (_fader == null) {
			CreateFader();
		}
		_fader.Hide ();
	}

	/// <summary>
	/// Unlike the other fade methods, this never creates the fader.
	/// </summary>
	public bool HasBlackFade ()
	{
		if(_fader == null) {
			return false;
		}

		return (_fader._state != BlackFadeState.HIDDEN);
	}

	public void ShowBlackFadeWithDuration(float delay)
	{
		if (_fader == null) {
			CreateFader();
		}
		if (LevelManager.GetInstance ()._currentScene == SceneType.MAP) {
			_fader._maxAlpha = 0.98f;
		} else {
			_fader._maxAlpha = 0.85f;
		}
		// The value passed as delay becomes the fade speed and stays in effect until a later
		// ResetSpeed call.
		_fader._fadeSpeed = delay;
		_fader.Show ();
	}

	// Reset fader to above 2D layers if they have changed
	public void SetBlackLayer(float layer) {
		if (_fader == null) {
			CreateFader();
		}
		// Negated in the same way as in CreateFader.
		_fader.SetZLayer(-layer); // above camera , below everything else
	}
	
	// ------------------------------------------------------
	// Full reset of UI
	// ------------------------------------------------------
	public void Reset ()
	{
		// reset pausing
		_allowPause = true;

		// destroy all existing screens
		foreach (UI_Type windowType in _UIDatabase.Keys) {
			// The entries are only read during this loop; the dictionary is emptied after the loop
			// finishes.
			_UIDatabase [windowType].Destroy ();
		}
		_UIDatabase.Clear ();
		if (_fader != null) {
			// Clearing the reference as well makes the next fade call build a new fader.
			GameObject.Destroy(_fader.gameObject);
		}
		_fader = null;
	}
}

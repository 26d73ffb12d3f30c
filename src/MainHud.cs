/*
 * Drives the in-level HUD: a clock arrow that sweeps as level time runs out, a score meter with
 * goal and expert bulbs, a low-time blinker, a closed sign and an optional side quest panel.
 * SyncWithLevelData loads thresholds and level time from the selected queue data. Update then
 * advances the clock on each unpaused frame through SetTime, while UpdateScore animates the meter
 * through SetMeter; when scaling ends, FinshedScaling lights bulbs and plays threshold sounds.
 * Relaxed mode hides the arrow and never closes the shop. The pause button or Escape swaps the HUD
 * for the pause menu.
 */
using UnityEngine;

public class MainHud : Window {
	
	public delegate void EndTimeEvent();
	/// <summary>
	/// Fired once when time first runs out in a non-relaxed game, then cleared, so it must be set
	/// again to fire after AddTime reopens the shop.
	/// </summary>
	public EndTimeEvent _endTimeEvent;
	
	private const float _TIME_BLINK_SPEED = 0.6f;
	/// <summary>
	/// Multiplier on the blink cycle at the second low-time threshold: 0.6 s becomes about 0.198 s.
	/// </summary>
	private const float _TIME_BLINK_INCREASE = 0.33f;
	
	private float _timer; // in seconds
	/// <summary>
	/// Elapsed level time in seconds; it counts up, and the clock ratio is _currentTime / _timer.
	/// </summary>
	private float _currentTime;
	private int _goal = 100;
	private int _expert = 200;
	private int _perfect = 300;
	private GameMode _gameMode = GameMode.NORMAL;
	
	private int _currentScore;
	private int _prevScore;
	
	private GMSprite _arrow;		
	private GMSprite _meter;
	private GMSprite _goalBulb;		
	private GMSprite _expertBulb;
	private GMSprite _relaxedIcon;
	private GMSprite _closedIcon;
	
	// used for positioning meter pieces
	private float _prevRatio;
	/// <summary>
	/// Clock ratios that start the blinker and then speed it up. SyncWithLevelData replaces them
	/// with game constants divided by 100, so 75 gives 0.75.
	/// </summary>
	private float _lowTimeRatio = 0.75f;
	private float _lowTimeRatio2 = 0.9f;
	
	// threshold check
	private bool _belowGoal = true;
	/// <summary>
	/// Each threshold's bulb, sound and notification happen only once, when its flag flips to
	/// false.
	/// </summary>
	private bool _belowExpert = true;
	private bool _belowPerfect = true;
	
	private SpriterAnimatedSprite _sidequestWindow;
	/// <summary>
	/// Replayed by Show so the side quest doors keep their last state across hide and show.
	/// </summary>
	private string _prevSidequestAnimation = "open_doors";
	
	private Blinker _lowTimeBlinker;
	
	private ScalingBar _meterFill;
	private bool _timeEnded = false;
	
	public bool _gameEnded = false;
	
	// Side Quest Info
	private GMSprite _sqIcon;
	private GMText _sqText;
	private GameObject _sqObject;
	
	public MainHud () {
		SetupWindow("MainHud");
		
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromBelow(0.3f);
		tween._time = 0.3f;
		tween._windowShowEvent = Shown;
		tween._windowHideEvent = Hidden;
		
		_state = WindowState.HIDDEN;
		
		_uiType = UI_Type.HUD;
		
		_belowGoal = true;
		_belowExpert = true;
		_belowPerfect = true;
		_gameEnded = false;
		
		AssignButtonFunctions();
		// Elements are assigned before level data is synced, so the first SetTime and SetMeter
		// calls run with the default thresholds.
		AssignElements();
		
		SyncWithLevelData();
	}
	
	private void AssignElements () {
		_arrow = GetSprite("arrow");
		Assertion.AssertNotNull(_arrow, "hud arrow");
		
		SetTime(0);
		
		_meter = GetSprite("meterfill");
		
		_meterFill = _meter.GetGameObject().AddComponent<ScalingBar>();
		
		_goalBulb = GetSprite("bulbgoal");
		_expertBulb = GetSprite("bulbexpert");
		
		_relaxedIcon = GetSprite("relaxed");
		Assertion.AssertNotNull(_relaxedIcon, "relaxed icon");
		
		_closedIcon = GetSprite("closed");
		_closedIcon.SetVisible(false);
		
		GMTween tween = _gameObject.GetComponent<GMTween>();
		// Whichever of the arrow or the relaxed icon is unused is hidden and also registered with
		// the tween's KeepHidden.
		if (PlayerDataManager.GetInstance().GetActiveProfile()._gameMode == GameMode.RELAXED) {
			_arrow.SetVisible(false);
			
			tween.KeepHidden(_arrow);
		} else {
			_relaxedIcon.SetVisible(false);
			
			tween.KeepHidden(_relaxedIcon);
		}
		
		SetMeter();
		
		// The blinker starts stopped and hidden, with hard on/off blinks every 0.6 s; SetTime
		// starts it when time runs low.
		_lowTimeBlinker = GetSprite("timerlow").GetGameObject().AddComponent<Blinker>();
		_lowTimeBlinker.StopBlinker();
		_lowTimeBlinker.HideSprites();
		_lowTimeBlinker._minAlpha = 0f;
		_lowTimeBlinker._useFade = false;
		_lowTimeBlinker.SetCycle(_TIME_BLINK_SPEED);
		_lowTimeBlinker._cycleBreak = 0;
	}
	
	private void SyncWithLevelData () {
		// Without selected queue data, the defaults 100, 200 and 300 stay and the timer is not
		// set.
		if (LevelManager.GetInstance()._selectedQueueData == null) {
			return;
		}
		
		_goal = LevelManager.GetInstance()._selectedQueueData._goalScore;
		_expert = LevelManager.GetInstance()._selectedQueueData._expertScore;
		_perfect = LevelManager.GetInstance()._selectedQueueData._perfectScore;
		_currentTime = 0;
		_timer = LevelManager.GetInstance()._selectedQueueData._levelTime;
		_currentScore = 0;
		_prevScore = 0;
		_timeEnded = false;
		_prevRatio = 0.0f;
		
		_lowTimeRatio = GMDataManager.GetInstance().GetGameConstant("start_red_timer")/100f;
		_lowTimeRatio2 = GMDataManager.GetInstance().GetGameConstant("start_red_timer2")/100f;

		_gameMode = PlayerDataManager.GetInstance().GetActiveProfile()._gameMode;
			
		// Formatted with "$#,0", so 12500 shows as "$12,500".
		_texts["text_goalvalue"].SetText(_goal.ToString("$#,0"));
		_texts["text_expertvalue"].SetText(_expert.ToString("$#,0"));
		
		PositionMeterElements();
	}
	
	private void PositionMeterElements () {
		Transform startNode = _gameObject.transform.FindChild("start");
		Transform endNode = _gameObject.transform.FindChild("end");
		
		// Goal and expert bulbs sit at 50% and 75% of the start-to-end span, matching the meter
		// ratios GetRatio gives at those scores. For example, start 0 and end 4 put them at 2 and
		// 3.
		float bulbGoalX = startNode.localPosition.x + (endNode.localPosition.x-startNode.localPosition.x) * 0.5f;
		float bulbExpertX = startNode.localPosition.x + (endNode.localPosition.x-startNode.localPosition.x) * 0.75f;
		
		// position bulbs
		Vector3 vec = _goalBulb.gameObject.transform.localPosition;
		vec.x = bulbGoalX;
		_goalBulb.gameObject.transform.localPosition = vec;
		
		vec = _expertBulb.gameObject.transform.localPosition;
		vec.x = bulbExpertX;
		_expertBulb.gameObject.transform.localPosition = vec;
		
		// position other items in conjuction with bulbs
		GMSprite coinsGoal = GetSprite("coinsgoal");
		vec = coinsGoal.gameObject.transform.localPosition;
		vec.x = bulbGoalX;
		coinsGoal.gameObject.transform.localPosition = vec;
		
		GMSprite coinsExpert = GetSprite("coinsexpert");
		vec = coinsExpert.gameObject.transform.localPosition;
		vec.x = bulbExpertX;
		coinsExpert.gameObject.transform.localPosition = vec;
		
		vec = _texts["text_goalvalue"].gameObject.transform.localPosition;
		// Value labels sit 0.125 to the right of their bulbs.
		vec.x = bulbGoalX + 0.125f;
		_texts["text_goalvalue"].gameObject.transform.localPosition = vec;
		
		vec = _texts["text_expertvalue"].gameObject.transform.localPosition;
		vec.x = bulbExpertX + 0.125f;
		_texts["text_expertvalue"].gameObject.transform.localPosition = vec;
	}
	
	public override void Show () {
		base.Show();
		
		UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER);
		// The black fade stays up while the game is globally paused.
		if (!Singleton.GetInstance().CheckPause()) {
			UIManager.GetInstance().HideBlackFade();
		}
		
		// The closed sign shows only in a non-relaxed game whose time has ended.
		if (_gameMode != GameMode.RELAXED) {
			_closedIcon.SetVisible(_timeEnded);
		} else {
			_closedIcon.SetVisible(false);
		}
		
		if (_sidequestWindow != null) {
			_sidequestWindow.ForcePlay(_prevSidequestAnimation);
		}
	}
	
	public override bool MouseUp (float x, float y) {
		bool hit = false;
			
		// With short-circuiting ||, after one button reports a hit the rest are not asked; the
		// result tells the input layer whether the HUD took the click.
		foreach(string k in _buttons.Keys) {
			hit = hit || _buttons[k].MouseUp(x, y);
		}
		
		return hit;
	}
	
	public void Update () {
		// this one bypasses pausetime (?)
		if (Input.GetKeyUp(KeyCode.Escape)) {
			// AllowPause sees the same Escape release this frame and blocks the menu while the
			// summary is entering or showing.
			ShowPauseMenu();
		}
		
		if (_pauseTime) {
			return;
		}
		
		if (_sidequestWindow != null) {
			_sidequestWindow.Update();
		}
		
		_currentTime += Time.deltaTime;
		
		SetTime(_currentTime/_timer);
		
		// Time runs out only once per opening: _timeEnded stays set until AddTime clears it.
		if (_gameMode != GameMode.RELAXED &&  _currentTime >= _timer && !_timeEnded) {
			if (_endTimeEvent != null) {
				_endTimeEvent();
				_endTimeEvent = null;
			}
			
			AppManager.GetInstance().PlaySFX("closedshop");
			
			_closedIcon.SetVisible(true);
			
			// Leaves the low-time sprite fully visible instead of blinking.
			_lowTimeBlinker.StopBlinkerWithAlpha(1f);
			_timeEnded = true;
		}
	}
	
	public bool IsOpen () {
		return !_timeEnded;
	}
	
	private  bool AllowPause () {
		bool allowPause = true;
		
		// The summary check applies only to an Escape press; the pause button skips it, while an
		// ended game blocks both.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			FunerariaSummary summary = (FunerariaSummary)UIManager.GetInstance().GetWindow(UI_Type.FUNERARIA_SUMMARY);
			if (summary != null) {
				if (summary._state == WindowState.ENTERING || summary._state == WindowState.NORMAL) {
					allowPause = false;
				}
			}
		} 
	
		return allowPause && !_gameEnded;
	}
	
	public void Shown () {
		
		// HUD input is registered only once the show tween finishes, and it only takes events that
		// hit the HUD.
		InputManager.GetInstance().PushLayer(eInputLayers.INGAME_HUD, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		
		RefreshButtonHitboxes(); // refresh these because player pref height could have changed
	}
	
	public void Hidden () {
		_state = WindowState.HIDDEN; // make sure since it's used for checking summary show state
	}
	
	public void AddTime (float seconds) {
		// Adding time lowers elapsed time, floored at 0, and reopens the shop. Because a lower
		// ratio is stored, crossing a low-time threshold again restarts its blinker and sound.
		_currentTime -= seconds;
		
		if (_currentTime < 0) {
			_currentTime = 0f;
		}
		
		SetTime(_currentTime/_timer);
		
		_timeEnded = false;
		
		_closedIcon.SetVisible(false);
	}
	
	private void SetTime (float ratio) {
		
		if (_gameMode != GameMode.RELAXED) {		
			// Maps ratio 0..1 to 0..-180 degrees, clamped at -180, so ratio 0.5 gives -90.
			float rot = ratio * -180;
			if (rot < -180) {
				rot = -180;
			}
			
			_arrow.SetRotation(rot);
			
			// A threshold fires only on the call where the ratio crosses it from below. Because of
			// the else-if, a jump past both in one call, say 0.7 to 0.95, only starts the blinker
			// without speeding it up.
			if (_prevRatio < _lowTimeRatio && ratio >= _lowTimeRatio) {
				_lowTimeBlinker.StartBlinker(0);
				AppManager.GetInstance().PlaySFX("timer_warn");
			} else if (_prevRatio < _lowTimeRatio2 && ratio >= _lowTimeRatio2) {
				_lowTimeBlinker.SetCycle(_TIME_BLINK_SPEED * _TIME_BLINK_INCREASE);
				AppManager.GetInstance().PlaySFX("timer_warn");
			}
		}
		
		// Stored in every game mode, so crossings are judged from the last ratio seen.
		_prevRatio = ratio;
	}
	
	private void SetMeter () {
		float ratio = GetRatio(_currentScore);
		// Scores past perfect are capped at a full meter.
		if (ratio > 1) {
			ratio = 1;
		}
		
		float prevRatio = GetRatio(_prevScore);
		// Once the previous score has already filled the meter there is nothing to animate, and
		// FinshedScaling is not triggered either.
		if (prevRatio >= 1) {
			return;
		}
		
		// Animates from the previous ratio to the new one over 0.25 s, after which FinshedScaling
		// checks the thresholds.
		_meterFill.StartScale(prevRatio, ratio, 0.25f);
		_meterFill._endScalingEvent = FinshedScaling;
	}
	
	private float GetRatio (int score) {
		
		float ratio = 0;
		
		// Piecewise scale: up to goal fills 0..0.5, goal to expert fills 0.5..0.75, and expert to
		// perfect fills 0.75..1 and beyond. With 100/200/300, score 150 gives 0.5 + 50/100 × 0.25
		// = 0.625, and 350 gives 1.125.
		if (score <= _goal) {
			ratio = ((float)score/(float)_goal) * 0.5f;
		} else if (score <= _expert) {
			ratio = 0.5f + ((float)(score-_goal)/(float)(_expert-_goal)) * 0.25f;
		} else {
			ratio = 0.75f + ((float)(score-_expert)/(float)(_perfect-_expert)) * 0.25f;
		}
		
		return ratio;
	}
	
	public void UpdateScore () {
		
		_prevScore = LevelManager.GetInstance()._prevScore;
		_currentScore = LevelManager.GetInstance()._totalScore;
		
		string scoreText = _currentScore.ToString("$#,0");
		
		_texts["text_scorevalue"].SetText(scoreText);
		
		SetMeter();
	}
	
	public void FinshedScaling () {
		// Checks run perfect, expert, then goal, so a single jump past all three plays each sound
		// in that order; perfect has no bulb.
		if (_belowPerfect && _currentScore >= _perfect) {
			AppManager.GetInstance().PlaySFX("reach_perfect");
			
			_belowPerfect = false;
		}
		
		if (_belowExpert && _currentScore >= _expert) {
			
			// change bulb for goal
			int bulbFrameExpert = _expertBulb.collection.GetSpriteIdByName("bulb_on");
			// Switches to the "bulb_on" sprite within the bulb's own collection.
			_expertBulb.SwitchCollectionAndSprite(_expertBulb.collection, bulbFrameExpert);
			
			_belowExpert = false;
			AppManager.GetInstance().PlaySFX("reach_expert");
			NotificationManager.GetInstance().ShowExpertNotification();
		}
		
		if (_belowGoal && _currentScore >= _goal) {
			
			// change bulb for goal
			int bulbFrameGoal = _goalBulb.collection.GetSpriteIdByName("bulb_on");
			_goalBulb.SwitchCollectionAndSprite(_goalBulb.collection, bulbFrameGoal);
			
			_belowGoal = false;
			AppManager.GetInstance().PlaySFX("reach_goal");
			NotificationManager.GetInstance().ShowGoalNotification();
		}
	}
	
	#region buttons
	public override void AssignButtonFunctions () {
		_buttons["button_pause"]._buttonPressedEvent = ShowPauseMenu;
	}
	
	public void ShowPauseMenu () {
		if (!AllowPause()) {
			return;
		}
		
		// HideThenShow reports whether the swap started. Only then is HUD input dropped, the game
		// paused and the black fade raised to the upper layer.
		bool showing = UIManager.GetInstance().HideThenShow(UI_Type.HUD, UI_Type.PAUSE_MENU);
		
		if (showing) {
			InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
			Singleton.GetInstance().GlobalPause();
			UIManager.GetInstance().ShowBlackFade();
			UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER2);
		}
	}
	
	public void ShowSummary () {
		bool showing = false;
		// HIDDEN is set by the constructor and by the Hidden tween callback.
		if (_state == WindowState.HIDDEN) {
			FunerariaSummary summary = (FunerariaSummary)UIManager.GetInstance().GetWindow(UI_Type.FUNERARIA_SUMMARY);
			
			// Fix: If it's never been shown before, UIManager will throw errors if we call HideThenShow() from the HUD.
			// This is only called once to initialize the window properly.
			summary.Show();
			showing = true;
		}
		else {
			// Normal behavior
			showing = UIManager.GetInstance().HideThenShow(UI_Type.HUD, UI_Type.FUNERARIA_SUMMARY);
		}
		
		if (showing) {
			InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
		}
	}
	#endregion
	#region Sidequest
	public GameObject GetSideQuestIcon() {
		if (_sqIcon != null) {
			return _sqIcon.GetGameObject();
		}
		
		return null;
	}
	
	public void SetupSideQuest(SideQuestData data) {
		
		// Side quests without an icon leave the HUD unchanged.
		if (!data.HasData("icon")) {
			return;
		}
		
		// The side quest prefab is created once and parented to the HUD; later calls only refresh
		// its icon and text.
		if (_sqObject == null) {
			_sqObject = (GameObject) GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/UI/SideQuestHud"));
			_sqObject.transform.parent = _gameObject.transform;
			
			// fix position
			_sqObject.transform.localPosition = new Vector3(0,0,-0.2f);
		}
		
		Transform iconNode = _sqObject.transform.FindChild("icon");
		Transform textNode = _sqObject.transform.FindChild("text");
		
		_sqIcon = iconNode.gameObject.GetComponent<GMSprite>();
		_sqText = textNode.gameObject.GetComponent<GMText>();
		
		string iconName = data.GetData("icon");
		
		_sqIcon.SwitchSprite(iconName);
		
		// Progress starts at zero, for example "0 / 5" for five objects.
		SetSideQuestText("0 / " + data.GetDataInt("object_count"));
		
		PrepareSidequestWindow();
	}
	
	// Methods below relate to the animating of the Side Quest HUD button.

	public void SetCloseWindow(float timeDelay) {
		if (_sidequestWindow == null) {
			return;
		}
		
		ScheduledEvent sq = _sidequestWindow._gameObject.GetComponent<ScheduledEvent>();
		
		// Reuses an existing ScheduledEvent on the doors, so repeated calls overwrite one
		// component's time and event instead of adding more.
		if (sq == null) {
			sq = _sidequestWindow._gameObject.AddComponent<ScheduledEvent>();
		}
		
		sq._time = timeDelay;
		sq._event = CloseSidequestWindow;
		sq.StartTimer();
	}

	public void CloseSidequestWindow () {
		if (_sidequestWindow == null) {
			return;
		}
		
		_sidequestWindow.ForcePlay("closing_doors");
		// Records the resting closed state rather than the closing animation, so a later Show
		// jumps straight to closed doors.
		_prevSidequestAnimation = "closed_doors";
	}
	
	public void PrepareSidequestWindow () {
		// Only one doors animation is built per HUD.
		if (_sidequestWindow != null) {
			return;
		}
		
		Transform sideQuestBGNode = _gameObject.transform.FindChild("sidequestbg");
		Assertion.AssertNotNull(sideQuestBGNode, "sidequestbg xform");
		
		_sidequestWindow = new SpriterAnimatedSprite("sidequest_window");
		
		_sidequestWindow._gameObject.transform.parent = _gameObject.transform;
		
		Vector3 effectPos = sideQuestBGNode.localPosition;
		effectPos.y -= 0.1f;
		// Placed 0.1 below the side quest background and 0.5 lower in z.
		effectPos.z -= 0.5f;
		_sidequestWindow._gameObject.transform.localPosition = effectPos;
		
		_sidequestWindow.ForcePlay("open_doors");
		_prevSidequestAnimation = "open_doors";
		
		// Advances the animation once right away; after this, Update advances it on each unpaused
		// frame.
		_sidequestWindow.Update();
	}
	
	public void SetSideQuestText(string text) {
		if (_sqText != null) {
			_sqText.SetText(text);
		}
	}
	#endregion
	
	public override void Destroy() {
		_sidequestWindow = null;
		_gameEnded = false;
		
		// fix for memory bug
		_arrow = null;
		_meter = null;
		_goalBulb = null;
		_expertBulb = null;
		_meterFill = null;
		
		GameObject.Destroy(_gameObject);
	}
}

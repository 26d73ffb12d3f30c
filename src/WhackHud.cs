/*
 * Runs the HUD for a timed whack level. An arrow sweeps from 0 to -180 degrees over the level
 * time, a cash score is shown, and slots fill as zombies escape. Update advances the clock while
 * not paused. It starts the morning fade and the rooster sound once each, as the elapsed time
 * crosses each threshold, and raises _endTimeEvent once time is up. The constructor assigns
 * elements before syncing level data. ShowWhackPatternHud turns the same window into a score-only
 * layout and stops later escaped-count updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WhackHud : Window
{
	public delegate void EndTimeEvent();

	private float _timer;

	private float _currentTime;

	private int _currentScore;

	/// <summary>
	/// This default is replaced in AssignElements by the whack_escapelimit constant.
	/// </summary>
	private int _escapeLimit = 3;

	private int _escapedZombies;

	private GMSprite _arrow;

	private List<GMSprite> _zombieIcons;

	/// <summary>
	/// The defaults of 60 stay only when no queue data is selected.
	/// </summary>
	private float _triggerMorningTime = 60f;

	private float _triggerRoosterTime = 60f;

	public EndTimeEvent _endTimeEvent;

	private bool _showEscaped = true;

	private GMSprite scorePanel;

	private GMText scoreCaption;

	private GMSprite escapedPanel;

	private GMText escapedCaption;

	public WhackHud()
	{
		SetupWindow("WhackHud");
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromBelow(0.3f);
		tween._time = 0.3f;
		tween._windowShowEvent = Shown;
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.HUD;
		_showEscaped = true;
		AssignButtonFunctions();
		AssignElements();
		SyncWithLevelData();
	}

	private void AssignElements()
	{
		_arrow = GetSprite("arrow");
		Assertion.AssertNotNull(_arrow, "hud arrow");
		// Resets the arrow to the start. This needs _arrow, which is asserted just above.
		SetTime(0f);
		_zombieIcons = new List<GMSprite>();
		_escapeLimit = GMDataManager.GetInstance().GetGraveyardConstant("whack_escapelimit");
		for (int i = 1; i <= 5; i++)
		{
			if (_sprites.ContainsKey("zombie" + i))
			{
				GMSprite slot = _sprites["zombie" + i];
				Transform icon = slot.gameObject.transform.FindChild("icon" + i);
				_zombieIcons.Add(icon.gameObject.GetComponent<GMSprite>());
			}
		}
		if (_sprites.ContainsKey("meterbg"))
		{
			escapedPanel = _sprites["meterbg"];
		}
		if (_texts.ContainsKey("text_zombies"))
		{
			escapedCaption = _texts["text_zombies"];
		}
		if (_sprites.ContainsKey("scorebg"))
		{
			scorePanel = _sprites["scorebg"];
		}
		if (_texts.ContainsKey("text_scorevalue"))
		{
			scoreCaption = _texts["text_scorevalue"];
		}
		// With a limit of 3, each slot moves to the next slot's original position, and slot 5 goes
		// to slot 1's position. This branch needs all five zombie sprites.
		if (_escapeLimit == 3)
		{
			List<Vector3> positions = new List<Vector3>();
			for (int j = 1; j <= 5; j++)
			{
				positions.Add(_sprites["zombie" + j].GetGameObject().transform.localPosition);
			}
			for (int k = 1; k <= 5; k++)
			{
				if (k < 5)
				{
					_sprites["zombie" + k].GetGameObject().transform.localPosition = positions[k];
				}
				else
				{
					_sprites["zombie" + k].GetGameObject().transform.localPosition = positions[0];
				}
			}
		}
		// Shows the slots up to the limit, with no icons lit.
		SetEscapedZombies(0);
	}

	private void SyncWithLevelData()
	{
		if (LevelManager.GetInstance()._selectedQueueData != null)
		{
			_currentTime = 0f;
			_timer = LevelManager.GetInstance()._selectedQueueData._levelTime;
			// The thresholds are stored as elapsed seconds. A 120-second level with
			// time_till_morning 30 fades at 90 elapsed.
			_triggerMorningTime = _timer - GMDataManager.GetInstance().GetGraveyardConstant("time_till_morning");
			_triggerRoosterTime = _timer - GMDataManager.GetInstance().GetGraveyardConstant("time_to_crow");
			_currentScore = 0;
			_texts["text_scoretitle"].SetText(Language.Get("CASH"));
			_texts["text_zombies"].SetText(Language.Get("ZOMBIES_ESCAPED"));
		}
	}

	public override void AssignButtonFunctions()
	{
		_buttons["button_pause"]._buttonPressedEvent = ShowPauseMenu;
	}

	public void ShowPauseMenu()
	{
		// Acts only if the swap to the pause menu succeeds. The input layer is popped so the HUD
		// gets no input while paused.
		if (UIManager.GetInstance().HideThenShow(UI_Type.HUD, UI_Type.PAUSE_MENU))
		{
			InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
			Singleton.GetInstance().GlobalPause();
			UIManager.GetInstance().ShowBlackFade();
			UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER2);
		}
	}

	public void ShowSummary()
	{
		if (UIManager.GetInstance().HideThenShow(UI_Type.HUD, UI_Type.GRAVE_SUMMARY))
		{
			InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
		}
	}

	public void Shown()
	{
		InputManager.GetInstance().PushLayer(eInputLayers.INGAME_HUD, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		RefreshButtonHitboxes();
		// Sets the black layer back to BLACK_LAYER, which the pause menu changed to BLACK_LAYER2.
		UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER);
		UIManager.GetInstance().HideBlackFade();
	}

	public override void Show()
	{
		base.Show();
		// Applies the stored escaped count again after the base show.
		SetEscapedZombies(_escapedZombies);
	}

	public void ShowWhackPatternHud()
	{
		base.Show();
		SetEscapedZombies(0);
		escapedCaption.SetVisible(false);
		escapedCaption.SetText(string.Empty);
		// Each panel is moved by half its width change. If the position is the sprite centre, this
		// keeps the left edge of the score panel and the right edge of the escaped panel. For
		// example, a width going from 100 to 160 moves the score panel by +30.
		scorePanel.UpdateHitBox();
		float widthBefore = scorePanel.GetSize().x;
		scorePanel.SwitchSprite("meter2_back");
		float widthAfter = scorePanel.GetSize().x;
		Vector2 absolutePosition = scorePanel.GetAbsolutePosition();
		Vector2 scorePosition = new Vector2(absolutePosition.x + (widthAfter - widthBefore) / 2f, absolutePosition.y);
		scorePanel.SetPosition(scorePosition);
		scoreCaption.SetPosition(scorePosition.x, scoreCaption.GetPosition().y);
		escapedPanel.UpdateHitBox();
		widthBefore = escapedPanel.GetSize().x;
		escapedPanel.SwitchSprite("sidequest_closed");
		widthAfter = escapedPanel.GetSize().x;
		absolutePosition = escapedPanel.GetAbsolutePosition();
		escapedPanel.SetPosition(absolutePosition.x + (widthBefore - widthAfter) / 2f, absolutePosition.y);
		GMTween tween = _gameObject.GetComponent<GMTween>();
		for (int i = 0; i < _zombieIcons.Count; i++)
		{
			string key = "zombie" + (i + 1).ToString();
			_sprites[key].SetVisible(false);
			_zombieIcons[i].SetVisible(false);
			tween.KeepHidden(_sprites[key]);
			tween.KeepHidden(_zombieIcons[i]);
		}
		// From now on SetEscapedZombies does nothing, including the call in Show.
		_showEscaped = false;
	}

	public void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			ShowPauseMenu();
		}
		if (!_pauseTime)
		{
			float previousTime = _currentTime;
			_currentTime += Time.deltaTime;
			// Thirty seconds of a 60-second level gives a ratio of 0.5, so the arrow turns to -90
			// degrees.
			SetTime(_currentTime / _timer);
			// Comparing the previous time with the new one fires each trigger once, in the frame
			// it is crossed, even when a frame's delta is large.
			if (previousTime < _triggerMorningTime && _currentTime >= _triggerMorningTime)
			{
				InteriorBackground.GetInstance().StartMorningFade();
			}
			if (previousTime < _triggerRoosterTime && _currentTime >= _triggerRoosterTime)
			{
				AppManager.GetInstance().PlaySFX("rooster", false);
			}
			// This is raised on every unpaused frame after time is up, not only once.
			if (_currentTime >= _timer && _endTimeEvent != null)
			{
				_endTimeEvent();
			}
		}
	}

	public float GetTimeLeft()
	{
		float timeLeft = _timer - _currentTime;
		// Clamps to zero, since the clock keeps running past the level time.
		if (timeLeft < 0f)
		{
			timeLeft = 0f;
		}
		return timeLeft;
	}

	private void SetTime(float ratio)
	{
		// The clamp applies only beyond -180, for ratios above 1.
		float rotation = ratio * -180f;
		if (rotation < -180f)
		{
			rotation = -180f;
		}
		_arrow.SetRotation(rotation);
	}

	public void UpdateScore()
	{
		_currentScore = LevelManager.GetInstance()._totalScore;
		_texts["text_scorevalue"].SetText(_currentScore.ToString("$#,0"));
	}

	public void SetEscapedZombies(int escaped)
	{
		// The count is not stored while _showEscaped is false. With a limit of 3 and 2 escaped,
		// slots 1–3 show and icons 1–2 are lit.
		if (_showEscaped)
		{
			_escapedZombies = escaped;
			for (int i = 0; i < _zombieIcons.Count; i++)
			{
				string key = "zombie" + (i + 1).ToString();
				_sprites[key].SetVisible(i < _escapeLimit);
				_zombieIcons[i].SetVisible(i < _escapedZombies && i < _escapeLimit);
			}
		}
	}

	public override void Destroy()
	{
		_arrow = null;
		UnityEngine.Object.Destroy(_gameObject);
	}
}

/*
 * Shared base for microgame windows, owning the show and hide tween, the timer, the instruction
 * text, the feedback state and the end-of-round flow. A subclass calls InitializeBase once,
 * SetupBase each round, and ShownBase when shown. ShownBase pushes a microgame input layer and
 * checks for a tutorial. MicrogameWon or MicrogameLost sets _endFlag and the feedback state, then
 * starts the timer's end animation. When that finishes, EndGame hides the window, resumes play,
 * reports the result to the station's zombie and pops the input layer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class MicrogamesWindow : Window 
{
	public abstract void Initialize();
	public abstract void SetupMicrogame_Test(int testLevel);
	public abstract void SetupMicrogame(Station station);
	public abstract void Shown();
	
	/// <summary>
	/// True only while this round started a tutorial and the tutorial manager still has one
	/// running.
	/// </summary>
	public bool HasTutorial										{ get { return _hasTutorial && TutorialManager.GetInstance()._currentTutorial != null; } }
	public MicrogameFeedbackState feedbackState 				{ get { return _feedbackState;}}
	
	//Constants
	private	const float	X_BORDER_MAX	= 0.9f;
	private	const float	Y_BORDER_MAX	= 0.6f;
	private	const float	Z_OFFSET		= -4.0f;
	
	protected const float GMTWEEN_OFFSET		= 1.76f;
	
	//Mode Variables
	protected bool				_hasTutorial;		//flag to let us know if the nodes are or not active.
	protected bool				_testMode;
	protected bool 				_paused;
	
	//Stats
	protected Station			_station;
	protected MicrogameTimer 	_timer;

	private GMText			_gameInstructionText;
	
	//Microgame Tween for the same effect in every microgame
	protected GMTween		_tween;
	
	protected GMSprite		_commonBG;
	protected bool 			_zombieCursorPaused;
	protected CursorType	_currentCursor = CursorType.NORMAL;
	
	/// <summary>
	/// Set on a win or a loss, which stops face input and the timer; SetupBase clears it for the
	/// next round.
	/// </summary>
	public bool 			_endFlag;
	
	private MicrogameFeedbackState _feedbackState;
	
	public MicrogamesWindow()
	{
		_texts = new Dictionary<string, GMText>();
		_paused = false;
		
		_feedbackState = MicrogameFeedbackState.NEUTRAL;
	}
	
	protected void InitializeBase()
	{
		_tween = _gameObject.GetComponent<GMTween>();
		_tween.Hide();
		_state = WindowState.HIDDEN;
		
		_hasTutorial = false;
		
		//Get the background
		foreach(GMSprite spr in _gameObject.GetComponentsInChildren<GMSprite>(true))
		{
			if(spr.name.Contains("common_bg"))
			{
				_commonBG = spr;
				break;
			}
		}
		
		_gameObject.SetActiveRecursively(false);
	}
	
	protected void SetupBase(string instructionText)
	{
		if(!_testMode)
		{
			// The tween starts from the station's position, placed on the microgame layer in z and
			// clamped by CheckWindowPosition. Test mode has no station, so the tween keeps its
			// existing start.
			Vector3 windowStartPosition = _station._gameObject.transform.localPosition;
			windowStartPosition.z = GlobalVariables.MICROGAME_LAYER * -1;
			windowStartPosition.x = CheckWindowPosition(windowStartPosition.x, X_BORDER_MAX);
			windowStartPosition.y = CheckWindowPosition(windowStartPosition.y, Y_BORDER_MAX);
			_tween._startPosition = windowStartPosition;
		}
		_endFlag = false;
		_tween.SetupFromAbove(GMTWEEN_OFFSET);
		
		_tween._windowShowEvent = Shown;
		_tween._windowHideEvent = Hidden;
	
		// The hide list is cleared before SetupTimer, which refills it through the timer's Setup.
		_tween.ClearHideList();
		SetupTimer();
		
		SetInstructions(Language.Get(instructionText));
	}
	
	private float CheckWindowPosition(float current, float max)
	{
		// Example: with max 0.9, an x of 1.2 becomes 0.9, -1.5 becomes -0.9, and 0.3 stays 0.3.
		if(current > max)
		{
			return max;
		}
		if(current < (max * -1.0f))
		{
			return (max * -1.0f);
		}
		return current;
	}
	
	protected void ShownBase()
	{
		// In LOCA mode the layer takes only input that hits it. In other modes it takes all input
		// and pauses the game if it is not already paused.
		if (PlayerDataManager.GetInstance().GetActiveProfile()._gameMode == GameMode.LOCA)
		{	
			InputManager.GetInstance().PushLayer(eInputLayers.MICROGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		}
		else
		{
			InputManager.GetInstance().PushLayer(eInputLayers.MICROGAME, this, LayerControl.PROCESS_THIS_LAYER_ONLY);
			if (!Singleton.GetInstance().CheckPause()) 		
				Singleton.GetInstance().MicrogamePause();
		}
		CheckForTutorial();
		
		_commonBG.UpdateHitBox();
	
		// Records whether the cursor is already over the background when the window is shown, so
		// the window's cursor applies from the start.
		_zombieCursorPaused = _commonBG.HitTest(Input.mousePosition.x,Input.mousePosition.y);
	
		if (_zombieCursorPaused)
		{
			UpdateCustomCursor();
		}
	}
	
	private void Hidden()
	{
		ResetFeedbackState();
		ZombieManager.GetInstance()._pauseCustomCursor = false;
	}
	
	public void ResetFeedbackState()
	{
		_feedbackState = MicrogameFeedbackState.NEUTRAL;
		_timer.UpdateFeedbackImage();
	}
	
	public void SetFeedbackState(MicrogameFeedbackState state)
	{
		// HAPPY is final: once it is set, later requests, a loss included, cannot replace it until
		// ResetFeedbackState. The image is redrawn only when the state changes.
		if(_feedbackState == MicrogameFeedbackState.HAPPY)
		{
			return;
		}
		
		if(_feedbackState != state)
		{
			_feedbackState = state;
			
			_timer.UpdateFeedbackImage();
		}
	}
	
	public void PlayDefaultUltraLoca()
	{
		if (_feedbackState == MicrogameFeedbackState.HAPPY)
		{
			string soundName = "microgames/ultraloca";
			// With no station, as in test mode, the default sound plays.
			if(_station != null)
			{
				if(_station._zombie.IsFemale())
				{
					soundName = "microgames/mg_ultraloca_woman";
				}
			}
			AppManager.GetInstance().PlaySFX(soundName, false);
		}
	}
	
	public void KeepHidden(GameObject obj)
	{
		_tween.KeepHidden(obj);
	}
	
	public void KeepHidden(GMSprite spr)
	{
		_tween.KeepHidden(spr);
	}
	
	public void KeepHidden(GMSpriteObject sprObj)
	{
		_tween.KeepHidden(sprObj);
	}
	
	public void MicrogameWon()
	{
		// _endFlag is set first so that input and the timer stop before the end animation plays.
		_endFlag = true;
		
		//Play win animation and the end the game soon after.
		SetFeedbackState(MicrogameFeedbackState.HAPPY);
		SetInstructions(Language.Get("MICROGAME_PERFECT"));
		_timer.PlayEndAnimation();
	}
	
	public void MicrogameLost()
	{
		_endFlag = true;
		_timer._started = false;
		
		SetFeedbackState(MicrogameFeedbackState.ANGRY);
	
		_timer.PlayEndAnimation();
	}
	
	public void EndGame()
	{
		Hide();
		Singleton.GetInstance().MicrogameResume();
		if(!_testMode)
		{
			// Reports success only when the final feedback state is HAPPY.
			_station._zombie.StopMicrogame(_feedbackState == MicrogameFeedbackState.HAPPY);
		}
		// CheckTutorialEnd also pauses the timer.
		CheckTutorialEnd();
		InputManager.GetInstance().PopLayer(eInputLayers.MICROGAME);
		SetCustomCursor(CursorType.NORMAL);
	}
	
	public void SetCustomCursor(CursorType type)
	{
		if (_currentCursor == type)
		{
			return;
		}
		
		_currentCursor = type;
		
		AppManager.GetInstance().SetCustomCursor(type);
	}
	
	private void UpdateCustomCursor()
	{	
		// While the mouse is over the window, the zombie manager's custom cursor is paused and the
		// window's cursor is applied.
		ZombieManager.GetInstance()._pauseCustomCursor = _zombieCursorPaused;
		
		if (_zombieCursorPaused)
		{
			AppManager.GetInstance().SetCustomCursor(_currentCursor);
		}
	}
	
	public void SetPause( bool pause )
	{
		_paused = pause;
	}
	
	/////////////////////////
	//MODE FUNCTIONS START///
	/////////////////////////
	
	///Timing related functions.
	protected void SetupTimer()
	{
		// The first setup finds the timer and registers the instruction text under
		// "text_instructions". Later setups only restart the timer, so Dictionary.Add never sees
		// that key twice.
		if (_timer == null)
		{
			//We need to initialize the timer.
			_timer = _gameObject.GetComponentInChildren<MicrogameTimer>();
			_timer.Initialize(this);

			//Now we need to set up the game instructions.
			foreach (GMText txt in _timer.GetComponentsInChildren<GMText>())
			{
				if (txt.name == "instructions_text")
				{
					_gameInstructionText = txt;
				}
			}
			_texts.Add("text_instructions",_gameInstructionText);
		}
		else
		{
			_timer.Restart();
		}
		
		_timer.Setup();
		
		// Relaxed mode hides the bar and its background; StartTimer separately declines to count.
		if (PlayerDataManager.GetInstance().GetActiveProfile()._gameMode == GameMode.RELAXED)
		{
			_timer.HideTimer();
		}
	}
	
	public void SetInstructions(string text)
	{
		_gameInstructionText.SetText(text);
	}
	
	///Tutorial related functions
	public void CheckForTutorial()
	{
		if (_testMode)
		{
			_hasTutorial = false;
		}
		else if(!_hasTutorial)
		{
			// The tutorial manager is asked only while no tutorial is active, keyed by the
			// station's ID.
			_hasTutorial = TutorialManager.GetInstance().TriggerMicrogameTutorial(_station._ID);
		}
	}
	
	public void CheckTutorialEnd()
	{
		if (_hasTutorial)
		{
			TutorialManager.GetInstance().IncrementNode();
			_hasTutorial = false;
		}
		
		_timer.SetPause(true);
	}
	
	
	/////////////////////////
	////MODE FUNCTIONS END///
	/////////////////////////
	
	public override bool MouseUp(float x, float y)
	{
		// Returns whether the point hits the background, so the caller can tell whether the event
		// landed on this window.
		return _commonBG.HitTest( x, y);
	}
	
	public override void MouseMove(float x, float y)
	{
		// The flag flips only when the mouse crosses the background's edge, so UpdateCustomCursor
		// runs on transitions rather than on every move.
		if (_zombieCursorPaused != _commonBG.HitTest( x, y))
		{
			_zombieCursorPaused = !_zombieCursorPaused;
			UpdateCustomCursor();
		}
	}
	
	public override bool MouseDown(float x, float y)
	{
		return _commonBG.HitTest( x, y);
	}
}

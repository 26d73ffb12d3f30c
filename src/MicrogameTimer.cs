/*
 * Counts down a microgame's time limit and drives the feedback face through the window. Initialize
 * finds the bar, the face and the end animations, Restart resets them for later rounds, and
 * StartTimer begins counting. Update shrinks the bar, steps its colour from high to mid to low,
 * and calls the window's MicrogameLost when time runs out. PlayEndAnimation picks the win or lose
 * animation from the window's feedback state. The end of that animation, or the lack of one, calls
 * EndGame.
 */
using UnityEngine;

public class MicrogameTimer : MonoBehaviour 
{
	//Constants
	private const float TIMER_HIGH_RATIO = 0.5f;
	/// <summary>
	/// Fractions of time remaining: below half the bar turns mid, and below a quarter it turns low
	/// and the face turns angry.
	/// </summary>
	private const float TIMER_LOW_RATIO = 0.25f;
	
	/// <summary>
	/// Moves only forward within a round, from HIGH to MID to LOW; Restart sets it back to HIGH.
	/// </summary>
	private MicrogameTimerScale _currentScale;
	
	private MicrogamesWindow 		_window;
	//Feedback Visual
	private GMSprite				_timerBar;
	private GMSprite				_feedbackFace;
	private GMSprite				_timerBG;
	private GMAnimation				_angryFaceAnimation;
	private GMAnimation				_happyFaceSunRayAnimation;
	private GMAnimation				_winAnimation;
	private GMAnimation				_loseAnimation;
	
	//Timer data
	private float 						_totalTime;
	private float 						_counter;
	/// <summary>
	/// Public so that MicrogameLost can stop counting.
	/// </summary>
	public bool							_started;
	private bool						_paused;	
	
	private void Awake()
	{
		Singleton.GetInstance()._microgameTimers.Add(this);
	}
	
	private void Update()
	{
		// Counting halts during a tutorial, during a pause, and once the round has ended.
		if(_started && !_window.HasTutorial && !_paused && !_window._endFlag)
		{
			_counter += Time.deltaTime;
			
			// Example: with _totalTime 10 and _counter 6, percentage is 0.4, so a HIGH bar
			// switches to mid. At _counter 8 it is 0.2 and the bar switches to low. Each frame
			// moves at most one step.
			float percentage = (_totalTime - _counter) / _totalTime;
			
			switch(_currentScale)
			{
				case MicrogameTimerScale.HIGH:
				{
					if (percentage < TIMER_HIGH_RATIO)
					{
						_currentScale = MicrogameTimerScale.MID;
						_timerBar.SetSpriteDetails("SpriteCollections/microgame","timer_mid");
					}
				}
				break;
				case MicrogameTimerScale.MID:
				{
					if (percentage < TIMER_LOW_RATIO)
					{
						_currentScale = MicrogameTimerScale.LOW;
						_timerBar.SetSpriteDetails("SpriteCollections/microgame","timer_low");
						
						_window.SetFeedbackState(MicrogameFeedbackState.ANGRY);
					}
				}
				break;
			}
			
			// Scaling x by the remaining fraction shrinks the bar from full width toward zero.
			_timerBar.SetScale(percentage, 1.0f, 1.0f);
			
			// MicrogameLost sets _endFlag, which also fails the outer check, so this call happens
			// once per round.
			if (_counter >= _totalTime && 
				!_window._endFlag)
			{
				_window.MicrogameLost();
			}
		}
	}
	
	public void Initialize(MicrogamesWindow mgWindow)
	{
		_totalTime = 0.0f;
		_counter = 0.0f;
		
		_window = mgWindow;
		
		foreach (GMSprite spr in GetComponentsInChildren<GMSprite>(true))
		{
			if (spr.name == "feedback")
			{
				_feedbackFace = spr;
				// In relaxed mode, the face's parent is centred horizontally, since the timer
				// neither counts nor shows in that mode.
				if(PlayerDataManager.GetInstance().GetActiveProfile()._gameMode == GameMode.RELAXED)
				{
					Vector3 pos = _feedbackFace.transform.parent.localPosition;
					pos.x = 0.0f;
					_feedbackFace.transform.parent.localPosition = pos;
				}
			}
			else if (spr.name == "timer_progress")
			{
				_timerBar = spr;
			}
			else if (spr.name == "timer_bg")
			{
				_timerBG = spr;
			}
		}
		
		foreach (GMAnimation anim in GetComponentsInChildren<GMAnimation>(true))
		{
			anim.Initialize();
			if(anim.name == "feedback")
			{
				_angryFaceAnimation = anim;
			}
			else if (anim.name == "sun_ray")
			{
				_happyFaceSunRayAnimation = anim;
				_happyFaceSunRayAnimation.SetVisible(false);
			}
			else if (anim.name == "omz")
			{
				_loseAnimation = anim;
				// Both end animations report back through OnEndAnimationEnded, which ends the game
				// through the window.
				_loseAnimation._OnAnimationEnded = OnEndAnimationEnded;
				_loseAnimation.SetVisible(false);
			}
			else if (anim.name == "ultra_loca")
			{
				_winAnimation = anim;
				_winAnimation._OnAnimationEnded = OnEndAnimationEnded;
				_winAnimation.SetVisible(false);
			}
		}
	}
	
	public void Setup()
	{
		// Runs on every setup, because SetupBase clears the window's hidden list just before
		// SetupTimer calls this.
		_window.KeepHidden(_happyFaceSunRayAnimation.gameObject);
		_window.KeepHidden(_loseAnimation.gameObject);
		_window.KeepHidden(_winAnimation.gameObject);
	}
	
	public void Restart()
	{
		// Resets the bar to full and HIGH so a new round starts from the top. The count waits for
		// StartTimer.
		_started = false;
		_counter = 0.0f;
		
		_currentScale = MicrogameTimerScale.HIGH;
		
		//Update timer
		_timerBar.SetSpriteDetails("SpriteCollections/microgame","timer_high");
		_timerBar.SetScale(1.0f);
		
		//Update feedback
		_window.ResetFeedbackState();
		UpdateFeedbackImage();
		
		SetPause(false);
		
		_window.KeepHidden(_timerBar);
	}
	
	public void HideTimer()
	{
		_timerBG.SetVisible(false);
		_timerBar.SetVisible(false);
	}
	
	public void StartTimer(float time)
	{
		// In relaxed mode this does nothing, so _started stays false and Update never counts down
		// or reports a loss.
		if (PlayerDataManager.GetInstance().GetActiveProfile()._gameMode != GameMode.RELAXED)
		{
			_started = true;
			_totalTime = time;
			_counter = 0.0f;
			
			_timerBar.SetVisible(true);
		}
	}
	
	public void SetPause(bool pause)
	{
		_paused = pause;
	}
	
	public void UpdateFeedbackImage()
	{
		// Picks the face sprite for the feedback state and keeps the angry and sun-ray animations
		// in step with it.
		switch(_window.feedbackState)
		{
			case MicrogameFeedbackState.NEUTRAL:
			{
				_feedbackFace.SetSpriteDetails("SpriteCollections/microgame","feedback1");
				_angryFaceAnimation.Stop();
				_happyFaceSunRayAnimation.Stop();
				_happyFaceSunRayAnimation.SetVisible(false);
			}
			break;
			
			case MicrogameFeedbackState.HAPPY:
			{
				_feedbackFace.SetSpriteDetails("SpriteCollections/microgame","feedback2");
				_angryFaceAnimation.Stop();
				_happyFaceSunRayAnimation.SetVisible(true);
				_happyFaceSunRayAnimation.Play();
			}
			break;
			
			case MicrogameFeedbackState.ANGRY:
			{
				_feedbackFace.SetSpriteDetails("SpriteCollections/microgame","feedback3");
				_angryFaceAnimation.Play();
				_happyFaceSunRayAnimation.Stop();
				_happyFaceSunRayAnimation.SetVisible(false);
			}
			break;
		}
	}
	
	public void OnEndAnimationEnded()
	{
		_window.EndGame();
	}
	
	public void PlayEndAnimation()
	{
		// NEUTRAL has no end animation, so the game ends at once.
		switch(_window.feedbackState)
		{
			case MicrogameFeedbackState.HAPPY:
			{
				_winAnimation.SetVisible(true);
				_winAnimation.Play();
			}
			break;
			
			case MicrogameFeedbackState.ANGRY:	
			{
				AppManager.GetInstance().PlaySFX("microgames/omz",false);
				_loseAnimation.SetVisible(true);
				_loseAnimation.Play();
			}
			break;

			default:
			{
				OnEndAnimationEnded();
			}
			break;
		}
	}
}

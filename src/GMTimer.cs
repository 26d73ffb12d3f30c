/*
 * Shows elapsed time as eight part sprites that appear one after another, each covering a
 * duration/8 slice, while the owner calls UpdateTimer with a frame delta. Awake finds the part and
 * background children and sets up a ControlledCycler from game constants. With a speed boost, the
 * cycler pulses the timer's scale and colour. While it pulses, HitTest reports taps on the
 * background sprite, and the caller can then use ApplySpeedBoost to make time run faster by a
 * constant factor. When time runs out, the timer stops, raises _timeFinishedEvent and optionally
 * hides itself. SetupSpeedBoost must run before StartWithTime, StopSpeedBoost or a cycler peak,
 * since these use _timerSpeedBoost without a null check.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Timer shown for each time
/// the player is on a microgame (ie playTime = 40 seconds)
/// </summary>

public class GMTimer : MonoBehaviour 
{
	
	public List<GMSprite>  _timerSprites = null;
	public GMSprite	      _mainSprite = null;
	
	private ControlledCycler 			_cycler = null;
	private SpriterAnimatedSprite 		_timerSpeedBoost = null;
	
	public float _timeDuration;
	private float _currentTime = 2f;
	private float _divisionTime = 0.25f;
	
	// To allow additional features to the timer
	private bool _play = false;
	private bool _allowAlpha = false;
	private bool _hideWhenFinished = true;
	private int _lastAdjusted = 0;
	private bool _tutorialPause = false;
	private bool _withSpeedBoost = false;
	
	private float _pauseDelay = 0.0f;
	private float _speedEffect = 0.5f;
	private float _speedMultiplier = 1f;
	
	public TimeEndEvent _timeFinishedEvent = null;
	
	public delegate void TimeEndEvent();
		
	void Awake()
	{
		// With debug or not it will try to find the game objects
		
		//Actually managed in inspector rather than in code
		if(_timerSprites == null)
		{
			_timerSprites = new List<GMSprite>();
		}
		
		// With fewer than eight parts assigned, the list is rebuilt from children named part1 to
		// part8; children without a GMSprite are skipped.
		if(_timerSprites.Count < 8)
		{
			_timerSprites.Clear();
			for(int i = 1; i <= 8; ++i)
			{
				Transform partTR = gameObject.transform.FindChild("part"+i);
				GMSprite partObj = partTR.gameObject.GetComponent<GMSprite>();
				if(partObj != null)
				{
					_timerSprites.Add(partObj);
				}
			}
		}
		
		// Hit detection on the main sprite
		_mainSprite = gameObject.transform.FindChild("bg").gameObject.GetComponent<GMSprite>();
		_mainSprite.SetHitBox();
		
		for(int i = 0; i < _timerSprites.Count; ++i)
		{
			_timerSprites[i].SetVisible(false);
		}
		
		_play = false;
		_currentTime = 0f;
		// A 40 s duration set in the inspector gives 5 s per part.
		_divisionTime = _timeDuration/8f;
		
		_lastAdjusted = 0;
		_tutorialPause = false;
		
		_withSpeedBoost = false;
		_cycler = gameObject.AddComponent<ControlledCycler>();
		
		// The blink count caps the cycler and is restored from the same constant whenever a
		// tutorial pause ends.
		int maxBlinks = GMDataManager.GetInstance().GetGameConstant("speedboost_blinks");
		_cycler.SetMaxCycles(maxBlinks);
		
		float boostValue = GMDataManager.GetInstance().GetGameConstant("speedboost_speedperblink") / 1000f; //per second
		_cycler.SetValues(1f, 0.5f, 1f, (0.4f*boostValue));
		_cycler.SetSpeed(boostValue*0.6f);
		_cycler._OnPeak = OnSpeedBoostPeak;
		
		// The bonus constant is a percentage; 50 gives 0.5, and ApplySpeedBoost turns that into a
		// 1.5 multiplier.
		_speedEffect = GMDataManager.GetInstance().GetGameConstant("speedboost_bonus")/100f;
	}
	
	public void SetupSpeedBoost()
	{
		_timerSpeedBoost = new SpriterAnimatedSprite("speedboost");
		_timerSpeedBoost._gameObject.transform.parent = this.transform;
		_timerSpeedBoost._gameObject.transform.localPosition = Vector3.zero;
	}
	
	public void StartTime()
	{
		_play = true;
		SetVisible(true);
		
		for(int i = 0; i < _timerSprites.Count; ++i)
		{
			_timerSprites[i].SetVisible(false);
		}
		
		_mainSprite.SetHitBox();
		
		///Re-force a 0 to avoid glitch where this is called after the 
		//timer has been used in a previous microgame
		_currentTime = 0;
	}
	
	public void SetTime(float time)
	{
		_timeDuration = time;
		_divisionTime = _timeDuration/8f;
		_currentTime = 0;
	}
	
	public void StartWithTime(float time)
	{
		// Scale, colour and multiplier are reset because a previous boost pulse may have left them
		// changed.
		SetScale(1f);
		SetTime(time);
		StartTime();
		
		SetColor(GlobalVariables.YELLOW_TIMER);
		_speedMultiplier = 1f;
		
		_timerSpeedBoost.SetVisible(false);
	}
	
	public void OnSpeedBoostPeak()
	{
		_timerSpeedBoost.ForcePlay("ripples", false);
	}
	
	public void StartWithSpeedBoost(float time)
	{
		// The flag is set before StartWithTime, which leaves it untouched, so HitTest and the
		// pulse effect see the boost as pending.
		_withSpeedBoost = true;
		StartWithTime(time);
		_speedMultiplier = 1f;
		
		_cycler.StartCycle();
		
		_timerSpeedBoost.SetVisible(true);
		_timerSpeedBoost.Play("ripples", false);
	}
	
	public void ApplySpeedBoost()
	{
		if(_withSpeedBoost)
		{
			SetAlpha(1f);
			SetScale(1f);
			SetColor(GlobalVariables.GREEN_TIMER);
			// With a multiplier of 1.5, a 40 s timer runs out after about 26.7 s of real time.
			_speedMultiplier = 1f + _speedEffect;
			
			AppManager.GetInstance().PlaySFX("speed_up", false);
			AchievementManager.GetInstance().Trigger(AchievementTriggerType.STA_SPEED_BOOST);
		}
	}
	
	public bool IsPlaying()
	{
		return _play;
	}
	
	public void StopSpeedBoost()
	{
		if(_withSpeedBoost)
		{
			// A boost still pending when this is called gets applied as if tapped, and the pulse
			// stops.
			ApplySpeedBoost();
		
			_cycler.Stop();
		}
		SetTutorialPause(false);
		
		_timerSpeedBoost.Play("rays", false);
	}
	
	public void SetTutorialPause(bool val)
	{
		_tutorialPause = val;
		if(_tutorialPause)
		{
			// Time is placed just past the first slice so part 0 shows: for 40 s and 8 parts this
			// is 5.01.
			_currentTime = _timeDuration/_timerSprites.Count + .01f;
			_timerSprites[0].SetVisible(true);
			// The cycle limit is raised to 1000 for the pause and restored from the constant when
			// the pause ends.
			_cycler.SetMaxCycles(1000);
		}
		else
		{
			int maxBlinks = GMDataManager.GetInstance().GetGameConstant("speedboost_blinks");
			_cycler.SetMaxCycles(maxBlinks);
		}
	}
	
	public void AllowAlpha(bool val)
	{
		_allowAlpha = val;
	}
	
	public void HideWhenFinished(bool val)
	{
		_hideWhenFinished = val;
	}
	
	public void SetPauseDelay(float delay)
	{
		_pauseDelay = delay;
	}
	
	public void FastForward(float delta)
	{
		_currentTime += delta;
	}
	
	public void UpdateTimer(float delta) 
	{
		// For animated backgrounds
		if (_timerSpeedBoost != null)
		{
			// The boost animation is updated even when the timer isn't playing.
			_timerSpeedBoost.Update();
		}
		
		if(!_play)
		{
			return;
		}
		
		// A pause delay counts down before any time passes, and the part of the delta that
		// overshoots it is dropped.
		if(_pauseDelay > 0f)
		{
			_pauseDelay -= delta;
			return;
		}
		
		if(!_tutorialPause)
		{
			_currentTime += (delta*_speedMultiplier);		
		}
		
		// index counts the slices fully elapsed and alphaVal is the fraction through the current
		// slice. With 5 s slices at 12 s, index is 2 and alphaVal 0.4, so parts 0 to 2 show and
		// part 2 fades in at 0.4.
		int index = (int)(_currentTime/_divisionTime);
		float alphaVal = (_currentTime - (index*_divisionTime))/(_divisionTime);
		
		for(int i = 0; i < _timerSprites.Count; ++i)
		{
			_timerSprites[i].SetVisible(i <= index);
			if(i == index && _allowAlpha)
			{
				_timerSprites[i].SetAlpha(alphaVal);
			}
		}
		
		// When the index moves on, the previously fading part is set to full alpha.
		if(_lastAdjusted < index && _allowAlpha)
		{
			_timerSprites[_lastAdjusted].SetAlpha(1f);
		}
		
		_lastAdjusted = index;
		
		UpdateSpeedBoostEffect(delta);
		
		// Time must pass strictly beyond the duration. The event runs before the hide, and the
		// pending boost is cleared.
		if(_currentTime > _timeDuration)
		{
			_play = false;
			
			if(_timeFinishedEvent != null)
			{
				_timeFinishedEvent();
			}
			if(_hideWhenFinished)
			{
				SetVisible(false);
			}
			_withSpeedBoost = false;
		}
	}
	
	private void UpdateSpeedBoostEffect(float delta)
	{
		if(!_withSpeedBoost)
		{
			return;
		}
		if(!_cycler.IsPlaying())
		{
			return;
		}
		
		_cycler.ControlledUpdate();
		float val = _cycler.GetValue();
		
		SetScale(val);
		Color col = GlobalVariables.GREEN_TIMER;
		// The cycler value drives the red channel around the green colour: 1 gives a red of 0.12 +
		// 0.72 = 0.84, and 0.5 leaves it at 0.12.
		col.r += 2f*(val-.5f)*GlobalVariables.GREEN_YELLOW_DIFF;
		SetColor(col);
	}
	
	public void PlayRayAnimation()
	{
		this._timerSpeedBoost.SetVisible(true);
		this._timerSpeedBoost.Play("rays", false);
	}
	
	public void SetColor(Color col)
	{
		for(int i = 0; i < _timerSprites.Count; ++i)
		{
			if(_timerSprites[i] != null)
			{
				_timerSprites[i].SetColor(col);
			}
		}
	}
	
	public void SetAlpha(float alpha)
	{
		// Visibility of each part is recomputed from the current time along with the alpha.
		int index = (int)(_currentTime/_divisionTime);
		
		for(int i = 0; i < _timerSprites.Count; ++i)
		{
			_timerSprites[i].SetVisible(i <= index);
			if(_timerSprites[i] != null)
			{
				_timerSprites[i].SetAlpha(alpha);
			}
		}
		
		_mainSprite.SetAlpha(alpha);
	}
	
	public void SetScale(float scale)
	{
		Vector3 scaleVal = new Vector3(scale, scale, 1f);
		gameObject.transform.localScale = scaleVal;
	}
	
	public void SetVisible(bool val)
	{
		this.gameObject.SetActiveRecursively(val);
	}
	
	public void StopTimer()
	{
		_cycler.Stop();
		_play = false;
		
		SetVisible(false);
	}
	
	public bool HitTest(float x, float y)
	{
		if(!gameObject.active)
		{
			return false;
		}
		// Taps count only while a boost is pending and the cycler is pulsing.
		if(!_withSpeedBoost)
		{
			return false;
		}
		//To avoid early responses
		if(!_cycler.IsPlaying())
		{
			return false;
		}
		
		return _mainSprite.HitTest(x,  y);
	}
}

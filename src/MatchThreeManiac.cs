/*
 * Controls the maniac character's animations, its x position and its chance of dodging
 * projectiles. Animations work as they do for the heroes, except that hit and dodge return to idle
 * when they end and the caller supplies the intro's end handler. Level data gives dodge chances
 * for each dodge state and projectile type. A successful dodge can raise or lower the chances, and
 * UpdateDodgeRecovery then returns them to normal, either all at once or linearly over the
 * recovery time. UpdateManiacPosition places the maniac between its attack and far positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchThreeManiac : MonoBehaviour
{
	public GMAnimation _entranceAnimation;
	public GMAnimation _postIntroAnimation;
	public GMAnimation _idleAnimation;
	public GMAnimation _loseAnimation;
	public GMAnimation _winAnimation;
	public GMAnimation _hitAnimation;
	public GMAnimation _dodgeAnimation;
	public GameObject[] _miniZombies;

	private MatchThreeCharacterState _currentState;
	private Dictionary<MatchThreeCharacterState, GMAnimation> _animations;

	//Dodge stuff
	private bool _useDodgeStates;
	private bool _recoverDodgeState;
	private bool _gradualDodgeRecovery;
	/// <summary>
	/// The chances are compared against Random.value, so they are fractions from 0 to 1.
	/// </summary>
	private Dictionary<MatchThreeManiacState, Dictionary<MatchThreeProjectileType, float>> _dodgeChances;
	/// <summary>
	/// The recovery time set on each switch away from NORMAL. Gradual recovery divides by it.
	/// </summary>
	private float _maxDodgeRecoveryTime;

	private MatchThreeManiacState _currentDodgeState;
	private float _currentHeavyDodge;
	private float _currentLightDodge;
	private float _dodgeRecoveryTime;
	private float _dodgeHRecoveryRate;
	private float _dodgeLRecoveryRate;

	//Position stuff
	private float _distanceToHeroes;
	private float _farPosition;
	private float _attackPosition;

	#region Initialization

	public void Initialize(float farPos, float attackPos, MatchThreeData levelData)
	{
		_animations = new Dictionary<MatchThreeCharacterState, GMAnimation>();
		InitializeAnimation(MatchThreeCharacterState.INTRO, _entranceAnimation);
		InitializeAnimation(MatchThreeCharacterState.POST_INTRO, _postIntroAnimation);
		InitializeAnimation(MatchThreeCharacterState.IDLE, _idleAnimation);
		InitializeAnimation(MatchThreeCharacterState.LOSE, _loseAnimation);
		InitializeAnimation(MatchThreeCharacterState.WIN, _winAnimation);
		InitializeAnimation(MatchThreeCharacterState.HIT, _hitAnimation);
		InitializeAnimation(MatchThreeCharacterState.DODGE, _dodgeAnimation);

		_currentState = MatchThreeCharacterState.LOADING;

		// The intro has no end handler here. StartEntrance installs the caller's handler instead.
		_animations[MatchThreeCharacterState.POST_INTRO]._OnAnimationEnded = StartIdle;
		_animations[MatchThreeCharacterState.HIT]._OnAnimationEnded = StartIdle;
		_animations[MatchThreeCharacterState.DODGE]._OnAnimationEnded = StartIdle;

		_farPosition = farPos;
		_attackPosition = attackPos;

		InitializeDodgeChances(levelData);
		_useDodgeStates = levelData.maniacUseDodgeStates;
		_recoverDodgeState = levelData.maniacRecoverDodgeState;
		_gradualDodgeRecovery = levelData.maniacGradualDodgeRecovery;
		_maxDodgeRecoveryTime = levelData.maniacStateRecoveryTime;

		SetDodgeState(MatchThreeManiacState.NORMAL);
	}

	private void InitializeAnimation(MatchThreeCharacterState state, GMAnimation anim)
	{
		anim.Initialize();
		anim.SetVisible(false);
		_animations.Add(state, anim);
	}

	private void InitializeDodgeChances(MatchThreeData levelData)
	{
		_dodgeChances = new Dictionary<MatchThreeManiacState, Dictionary<MatchThreeProjectileType, float>>();
		_dodgeChances.Add(MatchThreeManiacState.NORMAL, new Dictionary<MatchThreeProjectileType, float>());
		_dodgeChances.Add(MatchThreeManiacState.HIGH, new Dictionary<MatchThreeProjectileType, float>());
		_dodgeChances.Add(MatchThreeManiacState.LOW, new Dictionary<MatchThreeProjectileType, float>());

		_dodgeChances[MatchThreeManiacState.NORMAL].Add(MatchThreeProjectileType.HEAVY, levelData.maniacNormalHeavyDodge);
		_dodgeChances[MatchThreeManiacState.NORMAL].Add(MatchThreeProjectileType.LIGHT, levelData.maniacNormalLightDodge);
		_dodgeChances[MatchThreeManiacState.HIGH].Add(MatchThreeProjectileType.HEAVY, levelData.maniacHighHeavyDodge);
		_dodgeChances[MatchThreeManiacState.HIGH].Add(MatchThreeProjectileType.LIGHT, levelData.maniacHighLightDodge);
		_dodgeChances[MatchThreeManiacState.LOW].Add(MatchThreeProjectileType.HEAVY, levelData.maniacLowHeavyDodge);
		_dodgeChances[MatchThreeManiacState.LOW].Add(MatchThreeProjectileType.LIGHT, levelData.maniacLowLightDodge);
	}

	#endregion

	#region Animation Management

	private void SetState(MatchThreeCharacterState newState)
	{
		if (_currentState == newState)
			return;

		if (_animations.ContainsKey(_currentState))
			_animations[_currentState].SetVisible(false);
		_animations[newState].SetVisible(true);
		_animations[newState].Play();
		_currentState = newState;
	}

	public void StartEntrance(GMAnimation.GMAnimationEvent OnEntranceEnd)
	{
		SetState(MatchThreeCharacterState.INTRO);
		// The handler is assigned after the intro starts, which works as long as the intro does
		// not end during Play.
		_animations[MatchThreeCharacterState.INTRO]._OnAnimationEnded = OnEntranceEnd;
	}

	public void StartPostIntro()
	{
		SetState(MatchThreeCharacterState.POST_INTRO);
	}

	public void StartIdle()
	{
		SetState(MatchThreeCharacterState.IDLE);
	}

	public void PlayLoseAnimation()
	{
		SetState(MatchThreeCharacterState.LOSE);
	}

	public void PlayWinAnimation()
	{
		SetState(MatchThreeCharacterState.WIN);
	}

	public void PlayDodge()
	{
		SetState(MatchThreeCharacterState.DODGE);
	}

	public void PlayHit()
	{
		SetState(MatchThreeCharacterState.HIT);
	}

	public void SetPause(bool pause)
	{
		if (!_animations.ContainsKey(_currentState))
			return;
		if (pause)
			_animations[_currentState].Pause();
		else
			_animations[_currentState].Resume();
	}
	#endregion

	#region Status Management
	private void SetDodgeState(MatchThreeManiacState newState)
	{
		_currentDodgeState = newState;
		// Every switch copies the full chances of the new state, so any partial recovery made so
		// far is discarded.
		_currentHeavyDodge = _dodgeChances[_currentDodgeState][MatchThreeProjectileType.HEAVY];
		_currentLightDodge = _dodgeChances[_currentDodgeState][MatchThreeProjectileType.LIGHT];
		if (_currentDodgeState != MatchThreeManiacState.NORMAL && _recoverDodgeState)
		{
			_dodgeRecoveryTime = _maxDodgeRecoveryTime;
			if (_gradualDodgeRecovery)
			{
				// The rate makes the chance reach its normal value exactly when the timer runs
				// out. For example, a HIGH heavy chance of 0.6, a normal one of 0.2 and a time of
				// 4 give 0.1 per second, so 0.4 remains after 2 s.
				_dodgeHRecoveryRate = (_currentHeavyDodge - _dodgeChances[MatchThreeManiacState.NORMAL][MatchThreeProjectileType.HEAVY])/ _dodgeRecoveryTime;
				_dodgeLRecoveryRate = (_currentLightDodge - _dodgeChances[MatchThreeManiacState.NORMAL][MatchThreeProjectileType.LIGHT])/ _dodgeRecoveryTime;
			}
		}
	}

	public void UpdateManiacPosition(float distanceRatio)
	{
		Vector3 pos = transform.localPosition;
		// A ratio of 0 places the maniac at the attack position and 1 at the far position. For
		// example, attack 2, far 10 and ratio 0.5 give 2 - (2-10)*0.5 = 6. The ratio is not
		// clamped.
		pos.x = _attackPosition - (_attackPosition - _farPosition) * distanceRatio;
		transform.localPosition = pos;
	}

	public void UpdateDodgeRecovery(float delta)
	{
		// The timer is only set on a switch away from NORMAL, so in NORMAL it stays at 0 and this
		// returns at once.
		if (!_recoverDodgeState || _dodgeRecoveryTime <= 0)
			return;

		_dodgeRecoveryTime -= delta;

		if (_dodgeRecoveryTime <= 0)
		{
			// The final switch to NORMAL restores the exact normal chances, which clears any
			// rounding left by the gradual steps.
			_dodgeRecoveryTime = 0;
			SetDodgeState(MatchThreeManiacState.NORMAL);
		}
		else if (_gradualDodgeRecovery)
		{
			_currentHeavyDodge -= _dodgeHRecoveryRate * delta;
			_currentLightDodge -= _dodgeLRecoveryRate * delta;
		}
	}
	#endregion
	
	#region Hit and Miss
	public bool HitTest(Vector2 projectilePos)
	{
		// Compares world x positions, so a projectile counts as a hit once it is at or left of the
		// maniac's origin.
		return (projectilePos.x <= transform.position.x);
	}

	public bool DodgeTest(MatchThreeProjectileType projectileType)
	{
		bool dodge = false;
		float rand = Random.value;

		if (projectileType == MatchThreeProjectileType.HEAVY)
		{
			if (rand < _currentHeavyDodge)
			{
				dodge = true;
				if (_useDodgeStates)
					SetDodgeState(MatchThreeManiacState.HIGH);
			}
		}
		else	
		{
			if (rand < _currentLightDodge)
			{
				dodge = true;
				if (_useDodgeStates)
					SetDodgeState(MatchThreeManiacState.LOW);
			}
		}
		return dodge;
	}
	#endregion
}

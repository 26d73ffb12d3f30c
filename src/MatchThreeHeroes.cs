/*
 * Shows the hero character through one GMAnimation per state, with only the current state's
 * animation visible. Initialize chains the intro to the post-intro and then to idle through end
 * callbacks. Reaching idle deactivates every mini-zombie object. SetHit shows a separate hit
 * sprite, and Update hides it again once its "hit" clip has stopped.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchThreeHeroes : MonoBehaviour
{
	public GMAnimation _entranceAnimation;
	public GMAnimation _postIntroAnimation;
	public GMAnimation _idleAnimation;
	public GMAnimation _loseAnimation;
	public GMAnimation _winAnimation;
	public GMSprite _hitSprite;
	public GameObject[] _miniZombies;

	private MatchThreeCharacterState _currentState;
	private Dictionary<MatchThreeCharacterState, GMAnimation> _animations;
	private bool _hitSpritePlaying;

	public void Initialize()
	{
		_animations = new Dictionary<MatchThreeCharacterState, GMAnimation>();
		InitializeAnimation(MatchThreeCharacterState.INTRO, _entranceAnimation);
		InitializeAnimation(MatchThreeCharacterState.POST_INTRO, _postIntroAnimation);
		InitializeAnimation(MatchThreeCharacterState.IDLE, _idleAnimation);
		InitializeAnimation(MatchThreeCharacterState.LOSE, _loseAnimation);
		InitializeAnimation(MatchThreeCharacterState.WIN, _winAnimation);

		// LOADING has no animation entry, so the first state change has nothing to hide.
		_currentState = MatchThreeCharacterState.LOADING;

		_animations[MatchThreeCharacterState.INTRO]._OnAnimationEnded = StartPostIntro;
		_animations[MatchThreeCharacterState.POST_INTRO]._OnAnimationEnded = StartIdle;

		_hitSprite.SetVisible(false);
	}

	private void InitializeAnimation(MatchThreeCharacterState state, GMAnimation anim)
	{
		anim.Initialize();
		anim.SetVisible(false);
		// Dictionary.Add throws on a duplicate key, so each state can be registered only once per
		// dictionary.
		_animations.Add(state, anim);
	}

	private void SetState(MatchThreeCharacterState newState)
	{
		// A repeated request for the current state is ignored, so it does not restart that state's
		// animation.
		if (_currentState == newState)
			return;

		if (_animations.ContainsKey(_currentState))
			_animations[_currentState].SetVisible(false);
		_animations[newState].SetVisible(true);
		_animations[newState].Play();
		_currentState = newState;
	}

	public void StartEntrance()
	{
		SetState(MatchThreeCharacterState.INTRO);
	}

	public void StartPostIntro()
	{
		SetState(MatchThreeCharacterState.POST_INTRO);
	}

	public void StartIdle()
	{
		SetState(MatchThreeCharacterState.IDLE);
		foreach (GameObject miniZombie in _miniZombies)
			miniZombie.SetActiveRecursively(false);
	}

	public void PlayLoseAnimation()
	{
		SetState(MatchThreeCharacterState.LOSE);
	}

	public void PlayWinAnimation()
	{
		SetState(MatchThreeCharacterState.WIN);
	}

	public void SetHit()
	{
		// A missing hit sprite is skipped here. Initialize, however, calls SetVisible on it
		// directly.
		if (_hitSprite != null)
		{
			_hitSprite.SetVisible(true);
			_hitSprite.animation.Play("hit");
			_hitSpritePlaying = true;
		}
	}

	void Update()
	{
		// Polled every frame, because the hit clip has no end callback. The sprite is hidden on
		// the first frame after the clip stops.
		if (_hitSpritePlaying && !_hitSprite.animation.isPlaying)
		{
			_hitSprite.SetVisible(false);
			_hitSpritePlaying = false;
		}
	}

	public void SetPause(bool pause)
	{
		// During LOADING there is no animation for the current state, so there is nothing to pause.
		if (!_animations.ContainsKey(_currentState))
			return;
		if (pause)
			_animations[_currentState].Pause();
		else
			_animations[_currentState].Resume();
	}
}

/*
 * Drives one mini zombie that moves between a maniac-side sprite and a hero-side sprite, using
 * each side's child Animation named "idle". SetState shows the right side and starts the matching
 * clip. Update runs a one-shot countdown that Reset starts and that calls _OnTimerEnded, then
 * polls the running clips. When the fall or knockback clip ends, its sprite is hidden. When the
 * rush clip ends, the zombie is handed over to the hero side.
 */
using UnityEngine;

public class MatchThreeZombie
{
	public delegate void MatchThreeZombieEvent(MatchThreeZombie zombie);
	public enum State
	{
		HIDDEN,
		DEFENDING,
		ATTACKING
	}

	private State _currentState;
	public MatchThreeZombieEvent _OnTimerEnded;
	private float _currentTime;
	private bool _running;

	private bool _fallAnimationPlaying;
	private bool _knockbackAnimationPlaying;
	private bool _rushAnimationPlaying;

	private GameObject _maniacSprite;
	private GameObject _heroSprite;
	private Animation _heroAnimation;
	private Animation _maniacAnimation;

	public MatchThreeZombie(GameObject maniacSprite, GameObject heroSprite)
	{
		_maniacSprite = maniacSprite;
		_heroSprite = heroSprite;

		// Passing true searches inactive children too, and the first Animation whose object is
		// named "idle" is used.
		foreach (Animation animation in _heroSprite.GetComponentsInChildren<Animation>(true))
		{
			if (animation.name == "idle")
			{
				_heroAnimation = animation;
				break;
			}
		}

		foreach (Animation animation in _maniacSprite.GetComponentsInChildren<Animation>(true))
		{
			if (animation.name == "idle")
			{
				_maniacAnimation = animation;
				break;
			}
		}

		Assertion.AssertNotNull(_heroAnimation, "Hero Animation");
		Assertion.AssertNotNull(_maniacAnimation, "Maniac Animation");

		// _currentState still holds its default value, HIDDEN, so this call takes the default
		// branch and hides both sprites.
		SetState(State.HIDDEN);
	}

	public State CurrentState
	{
		get{return _currentState;}
	}

	public void SetState(State state)
	{
		State previousState = _currentState;
		_currentState = state;

		if (_currentState == State.HIDDEN)
		{
			// A hidden zombie waits for the spawn timer its owner starts; its attack timer stops.
			_running = false;
			UpdatedHiddenState(previousState);
		}
		else if (_currentState == State.DEFENDING)
		{
			_maniacSprite.SetActiveRecursively(true);
			_heroSprite.SetActiveRecursively(false);
			_maniacAnimation.Play("mini_zombie_idle");
		}
		else if (_currentState == State.ATTACKING)
		{
			_rushAnimationPlaying = true;
			// Only the clip starts here. The switch to the hero side happens in CheckAnimations
			// once the rush clip has stopped.
			_maniacAnimation.Play("mini_zombie_rush");
		}
	}

	private void UpdatedHiddenState(State previousState)
	{
		switch (previousState)
		{
			// A zombie that was attacking sits on the hero side, so it falls there and the hero
			// sprite is hidden when the fall ends.
			case State.ATTACKING:
				_maniacSprite.SetActiveRecursively(false);
				_rushAnimationPlaying = false;
				_fallAnimationPlaying = true;
				_heroAnimation.Play("mini_zombie_fall");
				break;

			// A zombie that was defending is knocked back on the maniac side, and that sprite is
			// hidden once the clip stops.
			case State.DEFENDING:
				_heroSprite.SetActiveRecursively(false);
				_knockbackAnimationPlaying = true;
				_maniacAnimation.Play("mini_zombie_knockback");
				break;

			default:
				_heroSprite.SetActiveRecursively(false);
				_maniacSprite.SetActiveRecursively(false);
				break;
		}
	}

	public void Update(float delta)
	{
		if (_running)
		{
			_currentTime -= delta;
			if (_currentTime <= 0)
			{
				// The timer fires only once and is clamped at 0. Reset must be called to start it
				// again.
				_running = false;
				_currentTime = 0;
	
				if (_OnTimerEnded != null)
						_OnTimerEnded(this);
			}
		}
		
		CheckAnimations();
	}

	private void CheckAnimations()
	{
		// Each flag is cleared when its clip stops, so each cleanup runs only once per clip.
		if (_fallAnimationPlaying && !_heroAnimation.isPlaying)
		{
			_fallAnimationPlaying = false;
			_heroSprite.SetActiveRecursively(false);
		}

		if (_knockbackAnimationPlaying && !_maniacAnimation.isPlaying)
		{
			_knockbackAnimationPlaying = false;
			_maniacSprite.SetActiveRecursively(false);
		}

		if (_rushAnimationPlaying && !_maniacAnimation.isPlaying)
		{
			_rushAnimationPlaying = false;
			_maniacSprite.SetActiveRecursively(false);
			_heroSprite.SetActiveRecursively(true);
			_heroAnimation.Play("mini_zombie_idle");
			_heroAnimation.gameObject.transform.localEulerAngles = Vector3.zero; //Apparently "Hero" object is bound to miniZombies... hence the rotation
		}
	}

	public void Reset(float time)
	{
		// The time is counted down in the same units as the delta passed to Update.
		_currentTime = time;
		_running = true;
	}
}

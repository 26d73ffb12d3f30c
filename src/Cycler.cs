using UnityEngine;

/// <summary>
/// Swings a value between a low and a high point, one full swing per cycle time, resting for a
/// pause at the high point; the owner reads the value each frame (glows, bobbing, blinking).
/// </summary>
public class Cycler : MonoBehaviour
{
	protected float _value;
	protected float _min;
	protected float _max = 1f;
	protected float _pause;
	protected float _cycleTime = 1f;
	protected float _phase;
	protected float _pauseTimer;
	protected bool _playing;

	/// <summary>
	/// start: the value the cycle starts from; min/max: the swing; pause: seconds held at max.
	/// </summary>
	public void SetValues(float start, float min, float max, float pause)
	{
		_min = min;
		_max = max;
		_pause = pause;
		_value = Mathf.Clamp(start, min, max);
		// Start the swing at the point of the cosine wave that gives the start value.
		float ratio = (max - min) > 0f ? (max - _value) / (max - min) : 0f;
		_phase = (float)System.Math.Acos(1f - 2f * ratio) / (2f * Mathf.PI);
		_pauseTimer = 0f;
	}

	public void SetSpeed(float cycleTime)
	{
		_cycleTime = cycleTime;
	}

	public void StartCycle()
	{
		_playing = true;
	}

	public void Stop()
	{
		_playing = false;
	}

	public bool IsPlaying()
	{
		return _playing;
	}

	public float GetValue()
	{
		return _value;
	}

	void Update()
	{
		Advance(Time.deltaTime);
	}

	/// <summary>
	/// Moves the cycle on by dt seconds. Returns true when the high point was reached in this step.
	/// </summary>
	protected bool Advance(float dt)
	{
		if (!_playing || _cycleTime <= 0f)
		{
			return false;
		}
		if (_pauseTimer > 0f)
		{
			_pauseTimer -= dt;
			return false;
		}
		_phase += dt / _cycleTime;
		bool peak = false;
		if (_phase >= 1f)
		{
			_phase -= 1f;
			_pauseTimer = _pause;
			peak = true;
		}
		// Cosine from max down to min at half a cycle and back up to max.
		float wave = 0.5f + 0.5f * (float)System.Math.Cos(2f * Mathf.PI * _phase);
		_value = peak ? _max : _min + (_max - _min) * wave;
		return peak;
	}
}

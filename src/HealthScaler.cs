using UnityEngine;

/// <summary>
/// Scales one fill image of a health bar along x between empty (0) and full (1); the scale time is
/// the seconds a whole bar takes to fill or empty.
/// </summary>
public class HealthScaler : MonoBehaviour
{
	public delegate void HealthFilledEvent();
	public delegate void HealthEmptyEvent();

	public HealthFilledEvent _healthFilledEvent;
	public HealthEmptyEvent _healthEmptyEvent;

	private float _scaleTime = 1f;
	private float _currentTime = 1f;
	private float _target = 1f;
	private bool _scaling;

	public void SetScaleSpeed(float scaleTime)
	{
		_scaleTime = scaleTime;
	}

	public void StartScalingUp()
	{
		StartScaling(1f);
	}

	/// <summary>
	/// Fills the bar from its current scale in the given seconds, for the timed recharge.
	/// </summary>
	public void StartScalingUpWithTime(float time)
	{
		_currentTime = time;
		_target = 1f;
		_scaling = true;
	}

	public void StartScalingDown()
	{
		StartScaling(0f);
	}

	private void StartScaling(float target)
	{
		_currentTime = _scaleTime;
		_target = target;
		_scaling = true;
	}

	void Update()
	{
		if (!_scaling)
		{
			return;
		}

		Vector3 scale = transform.localScale;
		float step = Time.deltaTime / _currentTime;
		scale.x = Mathf.MoveTowards(scale.x, _target, step);
		transform.localScale = scale;

		if (scale.x == _target)
		{
			_scaling = false;

			if (_target > 0f && _healthFilledEvent != null)
			{
				_healthFilledEvent();
			}
			else if (_target == 0f && _healthEmptyEvent != null)
			{
				_healthEmptyEvent();
			}
		}
	}

	/// <summary>
	/// Back to a full, shown bar with no scaling under way.
	/// </summary>
	public void Reset()
	{
		_scaling = false;
		_target = 1f;
		transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.z);
		gameObject.active = true;
	}

	public void ResetHidden()
	{
		Reset();
		gameObject.active = false;
	}
}

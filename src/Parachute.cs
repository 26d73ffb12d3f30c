using UnityEngine;

/// <summary>
/// The parachute a zombie comes down on in the stone defense. It sways toward a target rotation,
/// takes stone hits off its life and, once destroyed, stops holding the zombie up.
/// </summary>
public class Parachute : MonoBehaviour
{
	private const float _SWAY_SPEED = 30f;

	public ParachuteState _state;
	public int _life = 1;

	private float _targetRotation;
	private float _rotation;
	private bool _paused;

	public void SetState(ParachuteState state)
	{
		_state = state;
	}

	public void SetTargetRotation(float angle)
	{
		_targetRotation = angle;
	}

	public void SetPause(bool pause)
	{
		_paused = pause;
	}

	/// <summary>
	/// Takes one stone off the life; the last one destroys the parachute. Returns true then.
	/// </summary>
	public bool Hit()
	{
		if (_state != ParachuteState.FLYING)
		{
			return false;
		}

		_life--;
		if (_life <= 0)
		{
			_life = 0;
			SetState(ParachuteState.DESTROYED);
			SetTargetRotation(0);
			return true;
		}

		return false;
	}

	void Update()
	{
		if (_paused)
		{
			return;
		}

		_rotation = Mathf.MoveTowards(_rotation, _targetRotation, _SWAY_SPEED * Time.deltaTime);
		transform.localRotation = Quaternion.AngleAxis(_rotation, new Vector3(0, 0, 1));
	}
}

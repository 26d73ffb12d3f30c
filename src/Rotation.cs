using UnityEngine;

/// <summary>
/// Spins its object about z (for light rays behind a window) while started.
/// </summary>
public class Rotation : MonoBehaviour
{
	private const float DEFAULT_SPEED = 30f;

	public float _speed = DEFAULT_SPEED;
	private bool _rotating;

	public void ResetSpeed()
	{
		_speed = DEFAULT_SPEED;
	}

	public void StartRotation()
	{
		_rotating = true;
	}

	public void Stop()
	{
		_rotating = false;
	}

	void Update()
	{
		if (_rotating)
		{
			transform.Rotate(Vector3.forward, _speed * Time.deltaTime);
		}
	}
}

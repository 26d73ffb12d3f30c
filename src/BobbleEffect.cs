using UnityEngine;

/// <summary>
/// Bobs its object up and down around where it stood, _offset world units each way; _speed is the
/// phase added each frame.
/// </summary>
public class BobbleEffect : MonoBehaviour
{
	public float _speed = 0.01f;
	public float _offset = 0.01f;
	
	private Vector3 _startPosition;
	private float _phase;
	private bool _moving;
	
	/// <summary>
	/// Starts from a random phase, so objects side by side do not bob in step.
	/// </summary>
	public void StartRandomMovement()
	{
		_startPosition = transform.localPosition;
		_phase = Random.value * Mathf.PI * 2f;
		_moving = true;
	}
	
	void Update()
	{
		if(!_moving)
		{
			return;
		}
		
		_phase += _speed;
		Vector3 pos = _startPosition;
		pos.y += Mathf.Sin(_phase) * _offset;
		transform.localPosition = pos;
	}
}

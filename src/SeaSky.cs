using UnityEngine;

/// <summary>
/// Sways the sky behind a seaside interior from side to side; a higher _damper gives a smaller,
/// slower swing.
/// </summary>
public class SeaSky : MonoBehaviour
{
	private const float _SWING = 0.1f;
	
	public float _damper = 1f;
	
	private Vector3 _startPosition;
	private float _timer;
	private bool _moving;
	
	public void StartMovement()
	{
		_startPosition = transform.localPosition;
		_timer = 0f;
		_moving = true;
	}
	
	void Update()
	{
		if(!_moving)
		{
			return;
		}
		
		_timer += Time.deltaTime / _damper;
		Vector3 pos = _startPosition;
		pos.x += Mathf.Sin(_timer) * _SWING / _damper;
		transform.localPosition = pos;
	}
}

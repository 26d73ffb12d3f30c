using UnityEngine;

/// <summary>
/// Grows its object towards _maxScale after ScaleUp and shrinks it back to 1 after ScaleDown, over
/// _time seconds.
/// </summary>
public class Scaling : MonoBehaviour
{
	public float _maxScale = 1.1f;
	public float _time = 0.15f;

	private float _target = 1f;
	private float _current = 1f;

	public void ScaleUp()
	{
		_target = _maxScale;
	}

	public void ScaleDown()
	{
		_target = 1f;
	}

	void Update()
	{
		if (_current == _target)
		{
			return;
		}
		float step = (_maxScale - 1f) * Time.deltaTime / _time;
		_current = Mathf.MoveTowards(_current, _target, Mathf.Abs(step));
		transform.localScale = new Vector3(_current, _current, 1f);
	}
}

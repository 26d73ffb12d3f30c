using UnityEngine;

/// <summary>
/// Fill of a meter: scales its object along x from one ratio to another over a time, then raises
/// _endScalingEvent.
/// </summary>
public class ScalingBar : MonoBehaviour
{
	public delegate void EndScalingEvent();
	public EndScalingEvent _endScalingEvent;
	
	private float _from;
	private float _to;
	private float _time;
	private float _timer;
	private bool _scaling;
	
	public void StartScale(float from, float to, float time)
	{
		_from = from;
		_to = to;
		_time = time;
		_timer = 0f;
		_scaling = true;
		SetRatio(from);
	}
	
	void Update()
	{
		if(!_scaling)
		{
			return;
		}
		
		_timer += Time.deltaTime;
		float ratio = (_time > 0f) ? Mathf.Clamp01(_timer / _time) : 1f;
		SetRatio(_from + (_to - _from) * ratio);
		
		if(ratio >= 1f)
		{
			_scaling = false;
			if(_endScalingEvent != null)
			{
				_endScalingEvent();
			}
		}
	}
	
	private void SetRatio(float ratio)
	{
		Vector3 scale = transform.localScale;
		scale.x = ratio;
		transform.localScale = scale;
	}
}

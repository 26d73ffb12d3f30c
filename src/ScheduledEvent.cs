using UnityEngine;

/// <summary>
/// Calls _event once, _time seconds after StartTimer. Raising _time while it runs makes it later.
/// </summary>
public class ScheduledEvent : MonoBehaviour
{
	public delegate void EndTimeEvent();
	public EndTimeEvent _event;
	public float _time;
	
	private float _timer;
	private bool _active;
	
	public void StartTimer()
	{
		_timer = 0f;
		_active = true;
	}
	
	public void Stop()
	{
		_active = false;
	}
	
	public bool IsActive()
	{
		return _active;
	}
	
	void Update()
	{
		if(!_active)
		{
			return;
		}
		
		_timer += Time.deltaTime;
		if(_timer >= _time)
		{
			// Cleared before the call, so the event may start the timer again.
			_active = false;
			if(_event != null)
			{
				_event();
			}
		}
	}
}

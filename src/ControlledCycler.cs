using UnityEngine;

/// <summary>
/// A Cycler that its owner advances through ControlledUpdate instead of every frame, calling
/// _OnPeak at each high point and stopping after the set number of cycles (0 means no limit).
/// </summary>
public class ControlledCycler : Cycler
{
	public delegate void PeakEvent();
	public PeakEvent _OnPeak;
	
	private int _maxCycles;
	private int _cycles;
	
	public void SetMaxCycles(int maxCycles)
	{
		_maxCycles = maxCycles;
	}
	
	public new void StartCycle()
	{
		_cycles = 0;
		base.StartCycle();
	}
	
	void Update()
	{
		// Moved only by ControlledUpdate.
	}
	
	public void ControlledUpdate()
	{
		if(!Advance(Time.deltaTime))
		{
			return;
		}
		
		_cycles++;
		if(_OnPeak != null)
		{
			_OnPeak();
		}
		if(_maxCycles > 0 && _cycles >= _maxCycles)
		{
			Stop();
		}
	}
}

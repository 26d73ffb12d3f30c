using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the per-scene shared objects (main character, active microgame window, microgame timers)
/// and the global pause state. Pauses are counted, so each GlobalPause needs its own GlobalResume.
/// </summary>
public class Singleton
{
	public MainCharacter _mainCharacter;
	public PrefabManager _prefabManager;
	public MicrogamesWindow _activeMicrogamesWindow;
	public List<MicrogameTimer> _microgameTimers = new List<MicrogameTimer>();

	private int _pauseCount;
	private bool _microgamePaused;

	private Singleton()
	{
		_prefabManager = PrefabManager.GetInstance();
	}

	private static Singleton SINGLE_INSTANCE = null;
	public static Singleton GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new Singleton();
		}
		return SINGLE_INSTANCE;
	}

	public static bool IsInitialized()
	{
		return SINGLE_INSTANCE != null;
	}

	/// <summary>
	/// Drops everything that belongs to the scene being left and clears every pause.
	/// </summary>
	public void SinglesReset()
	{
		_mainCharacter = null;
		_activeMicrogamesWindow = null;
		_microgameTimers.Clear();
		_pauseCount = 0;
		_microgamePaused = false;
		// The next scene pushes its own input layers.
		InputManager.GetInstance().ClearLayer();
	}

	/// <summary>
	/// Pauses the game together with the open microgame and its timers.
	/// </summary>
	public void GlobalPause()
	{
		_pauseCount++;
		SetMicrogamesPaused(true);
	}

	public void GlobalResume()
	{
		if (_pauseCount > 0)
		{
			_pauseCount--;
		}
		// The microgame only runs again once the last global pause is released.
		if (_pauseCount == 0)
		{
			SetMicrogamesPaused(false);
		}
	}

	/// <summary>
	/// Pauses the game behind an open microgame; the microgame itself keeps running.
	/// </summary>
	public void MicrogamePause()
	{
		_microgamePaused = true;
	}

	/// <summary>
	/// Ends the pause of a closed microgame and takes away the black fade it opened with.
	/// </summary>
	public void MicrogameResume()
	{
		_microgamePaused = false;
		UIManager.GetInstance().HideBlackFade();
	}

	public bool CheckPause()
	{
		return _pauseCount > 0 || _microgamePaused;
	}

	private void SetMicrogamesPaused(bool pause)
	{
		if (_activeMicrogamesWindow != null)
		{
			_activeMicrogamesWindow.SetPause(pause);
		}
		foreach (MicrogameTimer timer in _microgameTimers)
		{
			if (timer != null)
			{
				timer.SetPause(pause);
			}
		}
	}
}

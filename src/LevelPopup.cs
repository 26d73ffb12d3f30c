/// <summary>
/// Tracks the level's "lights out" popup; while it is up, losing window focus does not open the
/// pause menu.
/// </summary>
public class LevelPopup
{
	private bool _lightsOutActive;

	private static LevelPopup SINGLE_INSTANCE = null;
	public static LevelPopup GetInstance()
	{
		if (SINGLE_INSTANCE == null)
		{
			SINGLE_INSTANCE = new LevelPopup();
		}
		return SINGLE_INSTANCE;
	}

	public bool IsLightsOutActive()
	{
		return _lightsOutActive;
	}
}

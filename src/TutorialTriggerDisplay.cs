/// <summary>
/// Moments that can open a tutorial; the value is stored as an int in the "trigger" attribute of
/// the tutorial data.
/// </summary>
public enum TutorialTriggerDisplay
{
	LEVEL_START,
	LEVEL_INTRO,
	ZOMBIE_ENTRY,
	ZOMBIES_ON_STATIONS,
	STATION_MESSY,
	UPGRADE_START,
	END_STATION,
	ASSISTANT_USED,
	LEVEL_START_MYSTERYCRATE,
	FLAMINGGRAVES,
	PILL_UNLOCKED,
	CHAMOMILE_UNLOCKED,
	WEIGHT_UNLOCKED
}

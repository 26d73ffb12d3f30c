/// <summary>
/// What the shared ConfirmationWindow is asking about; it decides where Cancel returns to.
/// </summary>
public enum ConfirmType
{
	NONE,
	DELETE_PROFILE,
	MAINMENU_EXIT,
	PAUSE_MAINMENU,
	PAUSE_MAP,
	MAP_ABORT_MATCH3,
	RETRY_LEVEL
}

/// <summary>
/// Input layers; InputManager walks them in this declaration order, so the topmost (modal) layers
/// come first and the scene itself (MAINGAME) last.
/// </summary>
public enum eInputLayers
{
	PROMPT_LAYER,
	CONFIRMATION_LAYER,
	CREATE_PROFILE_LAYER,
	PROFILE_LAYER,
	OPTIONS_LAYER,
	PAUSE_MENU_LAYER,
	NEW_ZOMBIES_LAYER,
	SUMMARY,
	TUTORIAL,
	TUTORIALMANAGER,
	MICROGAME,
	COMPASS_LAYER,
	INGAME_HUD,
	GRAVEYARDGAME,
	MAINGAME
}

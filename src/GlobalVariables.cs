/*
 * Holds shared game settings as static fields and constants. Const values are fixed at compile
 * time, while the static fields are ordinary mutable values that any code can change at runtime.
 * They cover build switches, debug options, timer colours, interaction ranges, depth layers and
 * screen dimensions.
 */
using UnityEngine;

/// <summary>
/// Contains global variables
/// </summary>
public class GlobalVariables 
{
	// Limit of assistants in the game
	public static int MAX_ASSISTANTS = 4;
	
	/// <summary>
	/// Build switches; the town limits give the number of towns allowed for each build type.
	/// </summary>
	public static bool SURVEY_BUILD = false;
	public static bool DEMO_BUILD = false;
	public static int SURVEY_TOWN_LIMIT = 3; //<-- limit to 3
	public static int FULL_TOWN_LIMIT = 10; //<-- limit to 10
	
	public static string AppDataLocation = "/Velrivex Games/Grave Mania 2";
	
	// To activate cheat commands in the console
	public static bool ALLOW_CHEATS = false;
	/// <summary>
	/// With INSTANT_TASK set, INSTANT_TASKTIME holds a short task time in seconds.
	/// </summary>
	public static bool INSTANT_TASK = false;
	public static float INSTANT_TASKTIME = 0.05f;
	
	public static bool LOAD_LANGUAGE_EXTERNALLY = false;
	public static bool DISPLAY_LANGUAGE_ID 		= false;
	/// <summary>
	/// As a const, this is compiled into every user and can't be changed at runtime.
	/// </summary>
	public const string CHEAT_NAME = "cheatos";
	
	/// <summary>
	/// GMTimer starts in yellow and turns green once a boost is applied. During the pulse it adds
	/// up to GREEN_YELLOW_DIFF to the green colour's red channel.
	/// </summary>
	public static Color YELLOW_TIMER 	= new Color(0.9f, 1f, 0f, 1f);
	public static Color GREEN_TIMER		= new Color(0.12f, 1f, 0f, 1f);
	public static float GREEN_YELLOW_DIFF = 0.72f;
	public static Color PURPLE_TIMER	= new Color(0.9f, 0.1f, 1f, 1f);
	
	// Permanent profile
	public static string DEFAULT_PROFILE = "New_Player";
	public static string BLANK_PROFILE = "_";
	public static int MAX_PROFILE_CHARACTERS = 10;
	
	//Const values //in pixels
	public static float BONNIE_WHACK_RANGE = 60f;
	public static float BONNIE_WHACK_RANGE_WORLD = 0.12f; //0.15 is sufficient
	public const int BONNIE_MAX_LEVEL = 3;
	public const float BONNIE_RECHARGE_DELAY = 10f;
	
	public static float CLICK_RANGE = 10f;
	public static float ZOMBIE_BITE_ZOMBIE_RANGE = 75f;
	
	/// <summary>
	/// The screen height; the constant is read, as SCREENHEIGHT below is still 0 here.
	/// </summary>
	public static float FLOORY = SCREENHEIGHT_FULL; //top point of z plane
	public static float FLOORY_WORLD = 1f; //top point of z plane
	public static float FLOORZ = 0f;
	public static float Z_MULTIPLIER = 0.01f;
	
	// Z arrangement
	public static float DEBUG_LAYER 	= 500f;
	public static float BLACK_LAYER 	= 49.5f;
	public static float BLACK_LAYER2 	= 80f;
	public static float FOCUSEDTOWN_LAYER = 60f;
	public static float UI_LAYER 		= 100f;
	public static float BUBBLE_LAYER	= 30f;
	public static float MICROGAME_LAYER = 50f;
	public static float EFFECTS_LAYER	= 10f;
	/// <summary>
	/// A negative offset moves text in the opposite direction of the layer values above.
	/// </summary>
	public static float TEXT_LAYER_OFFSET = -16f;
	
	public static int LAST_TOWN = 10;
	public const int MATCH3_TOWN_START = 3;
	public const int MATCH3_TOWN_END = 9;
	
	public static float PATIENCE_SPEED = 0.08f;
	
	public static Vector3 PLACEHOLDER_SCALE = new Vector3(0.85f, 0.85f, 1f);
	public static Vector3 PLACEHOLDER_ZOMBIE_SCALE = new Vector3(1.1f, 1.1f, 1f);
	
	/// <summary>
	/// Full and small resolutions are fixed references, while SCREENWIDTH, SCREENHEIGHT and the
	/// scale factors are mutable and start at the full size with a scale of 1.
	/// </summary>
	public const float SCREENWIDTH_FULL = 1024;
	public const float SCREENHEIGHT_FULL = 768;
	
	public const float SCREENWIDTH_SMALL = 800;
	public const float SCREENHEIGHT_SMALL = 600;
	
	public static float SCREENWIDTH = 1024;
	public static float SCREENHEIGHT = 768;
	public static float SCALE_X = 1f;
	public static float SCALE_Y = 1f;
	
	/// <summary>
	/// The screen height in world units is a const and isn't tied to the mutable pixel height.
	/// </summary>
	public const float SCREENHEIGHT_WORLD = 2f;
	
	public const float HOOK_SPEED_DOWN = 750;
	public const float HOOK_SPEED = 500;
	
	public const float BG_WORLD_SPEED = 1f;
	
	public static bool ALLOW_TWEENING = false;
	public static float STATION_FOCUS_SCALE = 1.1f;
	public static float BUTTON_SCALE_TIME = 0.2f;
	public static float ZOMBIE_CHASE_REFRESH = 0.5f;
	public static int TASK_QUEUE_MAX = 10;
	
	public static float WHACK_MIN_PATIENCE_RATE = 8f;
	public static float WHACK_MAX_PATIENCE_RATE = 15f;
	
	public static int WRONG_ZOMBIE_PLACEMENT = 3;
}

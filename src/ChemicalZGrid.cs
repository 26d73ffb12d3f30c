/*
 * Runs the pipe-puzzle grid for one grid size. Initialize runs once: it gathers every child pipe,
 * links pipes that share a channel ID through one connection object, lists the grid positions for
 * this size, and finds the entry and exit sprites by name. Setup or Setup_Test then loads level
 * data. If the level's grid type is not this grid's type, the whole grid is hidden and false is
 * returned. Otherwise the pipes are reset and only the matching entry and exit sprites are shown.
 * Mouse input goes to the pipes until the window's end flag is set, and a pipe reaching the end
 * wins the microgame through OnPipeEnd.
 */
using UnityEngine;
using System.Collections.Generic;

#region Chemical Z Microgame Specific

public class ChemicalZGrid : MonoBehaviour
{
	const float ROTATION_SPEED = 1000f;

	const string CHEMZ_COLLECTION_PATH 	= "SpriteCollections/microgames/chemical_z";
	const string PIPE_PREFIX 			= "pipe_";
	const string PIPE_ENTRY_SUFFIX 		= "entry_";
	const string PIPE_EXIT_SUFFIX 		= "exit_";
	const string PIPE_TOP_SUFFIX  		= "top";
	const string PIPE_MID_SUFFIX  		= "mid";
	const string PIPE_BOT_SUFFIX  		= "bot";

	/// <summary>
	/// Grid size this component stands for. Setup_ChemZGrid compares the level's gridType with it,
	/// so each grid variant in the prefab only becomes active for levels of its own size.
	/// </summary>
	public ChemZGridType _type;

	private MicrogamesWindow _mainWindow;
	private List<ChemicalPipeObject> _pipes;
	/// <summary>
	/// Keyed by channel ID. The first pipe that declares an ID creates the entry, and the next pipe
	/// with the same ID is attached as its secondary side.
	/// </summary>
	private Dictionary<int, ChemicalPipeConnection> _connections;
	/// <summary>
	/// Grid positions in row order: four corners for a non-LARGE grid, all nine positions for
	/// LARGE.
	/// </summary>
	private List<ChemZGridPos> _pipesUsed;
	/// <summary>
	/// Entry and exit sprites keyed by row. They are filled by name matching in
	/// InitializeEntryAndExitPipes.
	/// </summary>
	private Dictionary<ChemZPipePos, GMSprite> _entryPipes;
	private Dictionary<ChemZPipePos, GMSprite> _exitPipes;

	private ChemicalZData _chemZData;
	private Zombie _zombie;

	#region Initialization functions
	public void SetMainWindow (MicrogamesWindow mainWindow)
	{
		_mainWindow = mainWindow;
	}

	public float GetGameTime ()
	{
		return _chemZData.gameTime;
	}

	/// <summary>
	/// Without the null guard a second call would register every pipe and connection again. With
	/// it, the second call only logs a warning.
	/// </summary>
	public void Initialize ()
	{
		if (_pipes != null || _connections != null) {
			Debug.LogWarning ("Warning! Initialize was called twice for ChemicalZGrid. Skipping...");
			return;
		}

		_pipes = new List<ChemicalPipeObject> ();
		_connections = new Dictionary<int, ChemicalPipeConnection> ();

		// Passing true includes inactive children, so pipes under disabled objects are registered
		// too.
		ChemicalPipeObject[] cpObjs = gameObject.GetComponentsInChildren<ChemicalPipeObject> (true);
		foreach (ChemicalPipeObject cpObj in cpObjs) {
			_pipes.Add (cpObj);
			cpObj.Initialize (_type);
			// Each pipe offers up to four channels. InitializePipeConnection ignores any channel
			// whose ID is -1.
			InitializePipeConnection (cpObj, cpObj.TOP_CHANNEL_ID, ChemicalPipeChannel.TOP);
			InitializePipeConnection (cpObj, cpObj.LEFT_CHANNEL_ID, ChemicalPipeChannel.LEFT);
			InitializePipeConnection (cpObj, cpObj.BOTTOM_CHANNEL_ID, ChemicalPipeChannel.BOTTOM);
			InitializePipeConnection (cpObj, cpObj.RIGHT_CHANNEL_ID, ChemicalPipeChannel.RIGHT);
			// Assigning the delegate replaces any earlier handler instead of adding to it.
			cpObj._OnPipeEnd = new ChemicalPipeObject.ChemZEvent (OnPipeEnd);
		}

		InitializePipesToUse ();
		InitializeEntryAndExitPipes ();
	}

	/// <summary>
	/// Example: pipe A has TOP_CHANNEL_ID 5 and pipe B has BOTTOM_CHANNEL_ID 5. A creates
	/// connection 5 and is told it sits on its TOP side. B becomes the secondary end and is told it
	/// sits on its BOTTOM side. Both pipes then hold the same connection object.
	/// </summary>
	private void InitializePipeConnection (ChemicalPipeObject cpObj, int channelID, ChemicalPipeChannel channel)
	{
		if (channelID == -1) {
			return;
		}

		if (_connections.ContainsKey (channelID)) {
			_connections[channelID].SetSecondaryConnection (cpObj);
			cpObj.InitializeConnection (_connections[channelID], channel);
		} else {
			_connections.Add (channelID, new ChemicalPipeConnection (cpObj, channelID));
			cpObj.InitializeConnection (_connections[channelID], channel);
		}
	}

	private void InitializePipesToUse ()
	{
		if (_pipesUsed != null) {
			Debug.LogWarning ("Warning! InitializePipesToUse was called twice for ChemicalZGrid. Skipping...");
			return;
		}

		_pipesUsed = new List<ChemZGridPos> ();
		_pipesUsed.Add (ChemZGridPos.TOP_LEFT);
		if (_type == ChemZGridType.LARGE) {
			_pipesUsed.Add (ChemZGridPos.TOP_CENTER);
		}
		_pipesUsed.Add (ChemZGridPos.TOP_RIGHT);

		if (_type == ChemZGridType.LARGE) {
			_pipesUsed.Add (ChemZGridPos.MID_LEFT);
			_pipesUsed.Add (ChemZGridPos.MID_CENTER);
			_pipesUsed.Add (ChemZGridPos.MID_RIGHT);
		}

		_pipesUsed.Add (ChemZGridPos.BOT_LEFT);
		if (_type == ChemZGridType.LARGE) {
			_pipesUsed.Add (ChemZGridPos.BOT_CENTER);
		}
		_pipesUsed.Add (ChemZGridPos.BOT_RIGHT);
	}

	private void InitializeEntryAndExitPipes ()
	{
		if (_entryPipes != null || _exitPipes != null) {
			Debug.LogWarning ("Warning! InitializeEntryAndExitPipes was called twice for ChemicalZGrid. Skipping...");
			return;
		}

		_entryPipes = new Dictionary<ChemZPipePos, GMSprite> ();
		_exitPipes = new Dictionary<ChemZPipePos, GMSprite> ();

		// Sprite names are built from the constants, for example "pipe_" + "entry_" + "top".
		// Dictionary.Add throws if two sprites carry the same name.
		GMSprite[] pipeSprites = GetComponentsInChildren<GMSprite> (true);
		foreach (GMSprite pipeSprite in pipeSprites) {
			if (pipeSprite.name == PIPE_PREFIX + PIPE_ENTRY_SUFFIX + PIPE_TOP_SUFFIX) {
				_entryPipes.Add (ChemZPipePos.TOP, pipeSprite);				
			} else if (pipeSprite.name == PIPE_PREFIX + PIPE_ENTRY_SUFFIX + PIPE_MID_SUFFIX) {
				_entryPipes.Add (ChemZPipePos.MID, pipeSprite);
			} else if (pipeSprite.name == PIPE_PREFIX + PIPE_ENTRY_SUFFIX + PIPE_BOT_SUFFIX) {
				_entryPipes.Add (ChemZPipePos.BOT, pipeSprite);
			} else if (pipeSprite.name == PIPE_PREFIX + PIPE_EXIT_SUFFIX + PIPE_TOP_SUFFIX) {
				_exitPipes.Add (ChemZPipePos.TOP, pipeSprite);
			} else if (pipeSprite.name == PIPE_PREFIX + PIPE_EXIT_SUFFIX + PIPE_MID_SUFFIX) {
				_exitPipes.Add (ChemZPipePos.MID, pipeSprite);
			} else if (pipeSprite.name == PIPE_PREFIX + PIPE_EXIT_SUFFIX + PIPE_BOT_SUFFIX) {
				_exitPipes.Add (ChemZPipePos.BOT, pipeSprite);
			}
		}
	}
	#endregion

	#region Setup functions

	/// <summary>
	/// Both setup paths look up ChemicalZData, by level number here and by the zombie's current
	/// activity variable in Setup. Both return whether this grid is the one in use.
	/// </summary>
	public bool Setup_Test (int level)
	{
		_chemZData = MicrogameManager.GetInstance ().GetChemicalZData (level);

		return Setup_ChemZGrid ();
	}

	public bool Setup (Zombie zombie)
	{
		_chemZData = MicrogameManager.GetInstance ().GetChemicalZData (zombie.GetCurrentActivity ()._activityVariable);

		return Setup_ChemZGrid ();
	}

	private bool Setup_ChemZGrid ()
	{
		// The grid is deactivated and registered with the window's KeepHidden list, and false
		// tells the caller that another grid variant handles this level.
		if (_chemZData.gridType != _type) {
			gameObject.SetActiveRecursively (false);
			_mainWindow.KeepHidden (gameObject);

			return false;
		}

		gameObject.SetActiveRecursively (true);

		SetupPipes ();
		SetupEntryAndExitPipes ();

		return true;
	}

	/// <summary>
	/// Each pipe is reset before Setup so that rotation or flow from a previous round does not
	/// carry over. Pipes whose Setup returns false are kept hidden.
	/// </summary>
	private void SetupPipes ()
	{
		foreach (ChemicalPipeObject cpObj in _pipes) {
			cpObj.Reset ();
			if (!cpObj.Setup (_chemZData)) {
				_mainWindow.KeepHidden (cpObj);
			}
		}
	}

	/// <summary>
	/// Only the entry and the exit whose row matches the level data stay visible. The others are
	/// hidden and registered with KeepHidden.
	/// </summary>
	private void SetupEntryAndExitPipes ()
	{
		foreach (ChemZPipePos key in _entryPipes.Keys) {
			if (_chemZData.entryPipePos == key) {
				_entryPipes[key].SetVisible (true);
			} else {
				_entryPipes[key].SetVisible (false);
				_mainWindow.KeepHidden (_entryPipes[key]);
			}
		}

		foreach (ChemZPipePos key in _exitPipes.Keys) {
			if (_chemZData.exitPipePos == key) {
				_exitPipes[key].SetVisible (true);
			} else {
				_exitPipes[key].SetVisible (false);
				_mainWindow.KeepHidden (_exitPipes[key]);
			}
		}
	}
	#endregion

	#region Event functions

	/// <summary>
	/// The _endFlag check means that only the first pipe end to arrive counts. Later calls trigger
	/// neither a second win nor a second achievement.
	/// </summary>
	public void OnPipeEnd ()
	{
		if (!_mainWindow._endFlag) {
			_mainWindow.MicrogameWon ();
			_mainWindow.PlayDefaultUltraLoca ();
			AchievementManager.GetInstance ().Trigger (AchievementTriggerType.MIC_CHEMZ);
		}
	}

	public void RefreshHitBoxes () 
	{
		foreach (ChemicalPipeObject cpObj in _pipes) {
			cpObj.UpdateHitBox ();
		}
	}

	/// <summary>
	/// Every pipe receives the move, with no early exit.
	/// </summary>
	public void MouseMove (float x, float y)
	{
		if (_mainWindow._endFlag) {
			return;
		}

		foreach (ChemicalPipeObject cpObj in _pipes) {
			cpObj.MouseMove (x, y, false);
		}
	}

	/// <summary>
	/// Pipes are asked in list order, and the first one that reports it handled the press stops the
	/// loop.
	/// </summary>
	public bool MouseDown (float x, float y)
	{
		if (_mainWindow._endFlag) {
			return false;
		}

		foreach (ChemicalPipeObject cpObj in _pipes) {
			if (cpObj.MouseDown (x, y)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The release is handled the same way as the press: the first pipe that reports it handled it
	/// wins.
	/// </summary>
	public bool MouseUp (float x, float y)
	{
		if (_mainWindow._endFlag) {
			return false;
		}

		foreach (ChemicalPipeObject cpObj in _pipes) {
			if (cpObj.MouseUp (x, y)) {
				return true;
			}
		}

		return false;
	}
	#endregion
}
#endregion

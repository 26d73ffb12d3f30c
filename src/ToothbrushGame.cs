using UnityEngine;

/// <summary>
/// Window hosting the ToothbrushStage; stains and arrows are set when shown, not at setup.
/// </summary>
public class ToothbrushGame : MicrogamesWindow
{

	private ToothbrushStage _toothbrushStage;
	
	private const string INSTRUCTION_TEXT = "MICROGAME_TOOTHBRUSH";
	
	public ToothbrushGame()
	{
		// Prefab
		_gameObject = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Microgame/Toothbrush"));
		_gameObject.name = "Toothbrush";
		
		_uiType = UI_Type.MG_TOOTHBRUSH;
	}
	
	// Initial variables/ stage setup only done once
	public override void Initialize()
	{
		// Unlike PhotoGame, the base is initialized first and the hierarchy is turned on only so
		// the stage can find and initialize inactive children; it is turned off again afterwards.
		InitializeBase();
		
		// Make sure all the child objects are set to active/visible
		_gameObject.SetActiveRecursively(true);
		_toothbrushStage = _gameObject.GetComponentInChildren<ToothbrushStage>();
		_toothbrushStage.SetMainWindow(this);
		_toothbrushStage.Initialize();
		
		_gameObject.SetActiveRecursively(false);
	}

	// Set up the microgame
	public override void SetupMicrogame_Test(int testLevel)
	{
		_testMode = true;
		// Make sure all the child objects are set to active/visible
		_gameObject.SetActiveRecursively(true);
		SetupBase(INSTRUCTION_TEXT);
		_toothbrushStage.Setup_Test(testLevel);
	}
	
	// Set up the microgame
	public override void SetupMicrogame(Station station)
	{
		_station = station;
		SetupBase(INSTRUCTION_TEXT);
		_toothbrushStage.Setup(station._zombie);
	}
	
	public override void Shown()
	{
		ShownBase();
		float windowLength = _toothbrushStage.GetGameTime();
		_timer.StartTimer(windowLength);
		// Both the stains and the arrow are set after the timer starts.
		_toothbrushStage.SetStains();
		_toothbrushStage.SetDragArrow();
		
		//The cursor to use will now be a drag one.
		SetCustomCursor(CursorType.DRAG);
	}
	
	// Assign button functions
	public override void AssignButtonFunctions()
	{
		
	}
	
	// Assign sprite functions
	public void AssignSpriteFunctions()
	{
		
	}
	
	// Click has been released, this is done globally, no
	// requirement for a button collider
	public override bool MouseUp(float x, float y)
	{
		if (!_paused)
		{
			// The stage's return value is ignored; the base handler always runs, even while
			// paused.
			_toothbrushStage.MouseUp(x, y);
		}
		return base.MouseUp(x, y);
	}
	
	// Mouse is being dragged across the screen
	public override void MouseMove(float x, float y)
	{
		if(_paused){return;}
		_toothbrushStage.MouseMove(x, y);
		base.MouseMove(x, y);
	}
	
	// Click is registered from the global parent events
	public override bool MouseDown(float x, float y)
	{
		if (!_paused)
			_toothbrushStage.MouseDown(x, y);
		return base.MouseDown(x, y);
	}
	
	// Delete me!
	public override void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}

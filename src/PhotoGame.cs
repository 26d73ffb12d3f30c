using UnityEngine;

/// <summary>
/// Window hosting the PhotoBooth; the round length comes from the booth's photo data.
/// </summary>
public class PhotoGame : MicrogamesWindow
{
	private const string INSTRUCTION_TEXT = "MICROGAME_PHOTO";
	
	// Variables for the actual booth
	PhotoBooth _photoBooth;
	
	public PhotoGame()
	{
		// Prefab
		_gameObject = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Microgame/PhotoGame"));
		_gameObject.name = "PhotoGame";
		
		_uiType = UI_Type.MG_PHOTO;
	}
	
	// Initial variables/ stage setup only done once
	public override void Initialize()
	{
		// Booth setup must come before InitializeBase, whose effects are not shown here.
		_photoBooth = _gameObject.GetComponentInChildren<PhotoBooth>();
		_photoBooth.Initialize(this);
		InitializeBase();
	}
	
	// Set up the microgame
	public override void SetupMicrogame_Test(int testLevel)
	{
		_testMode = true;
		// Make sure all the child objects are set to active/visible
		_gameObject.SetActiveRecursively(true);
		SetupBase(INSTRUCTION_TEXT);
		_photoBooth.Setup_Test(testLevel);
	}
	
	// Set up the microgame
	public override void SetupMicrogame(Station station)
	{
		_station = station;
		SetupBase(INSTRUCTION_TEXT);
		_photoBooth.Setup(_station._zombie);
	}

	//Start the game from here
	public override void Shown()
	{
		ShownBase();
		_photoBooth.Shown();
		float windowLength = _photoBooth.GameTime;
		// The timer starts only after the booth begins play, so its length matches the level's
		// gameTime.
		_timer.StartTimer(windowLength);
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
		// The booth's result is ignored; base.MouseUp always runs, even while paused.
		if (!_paused)
		{
			_photoBooth.MouseUp(x, y);
		}
		return base.MouseUp(x, y);
	}
	
	// Mouse is being dragged across the screen
	public override void MouseMove(float x, float y)
	{
		if(_paused){return;}
		_photoBooth.MouseMove(x, y);
		base.MouseMove(x, y);
	}
	
	// Click is registered from the global parent events
	public override bool MouseDown(float x, float y)
	{
		if (!_paused)
			_photoBooth.MouseDown(x, y);
		return base.MouseDown(x, y);
	}
	
	// Delete me!
	public override void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}

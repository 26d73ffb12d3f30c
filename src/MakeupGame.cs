/*
 * Wraps the makeup face in a microgame window. The constructor instantiates the prefab, and
 * Initialize links the face to this window. Setup passes either a test level or the station's
 * zombie to the face, and Shown starts the timer with that round's game time. Mouse events reach
 * the face only while the window is unpaused, then go to the base window's background hit test.
 */
using UnityEngine;

public class MakeupGame : MicrogamesWindow 
{
	private const string INSTRUCTION_TEXT = "MICROGAME_MAKEUP";
	
	private MakeupFace	_makeupFace;
	
	public MakeupGame()
	{
		_gameObject = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Microgame/MakeupGame"));
		_gameObject.name = "MakeupGame";
		_uiType = UI_Type.MG_MAKEUP;
	}
	
	public override void Initialize()
	{
		_makeupFace = _gameObject.GetComponentInChildren<MakeupFace>();
		_makeupFace.SetMainWindow(this);
		// The face caches its children before InitializeBase deactivates the whole game object.
		_makeupFace.Initialize();
		
		InitializeBase();
	}
	
	
	public override void SetupMicrogame_Test(int testLevel)
	{
		_testMode = true;
		
		// The test path reactivates the hierarchy that InitializeBase deactivated.
		_gameObject.SetActiveRecursively(true);
		
		SetupBase(INSTRUCTION_TEXT);	
		
		_makeupFace.Setup_Test(testLevel);
	}
	
	public override void SetupMicrogame(Station station)
	{
		_station = station;
		
		SetupBase(INSTRUCTION_TEXT);	

		_makeupFace.Setup(_station._zombie);
	}

	public override void AssignButtonFunctions()
	{	
	}
	
	public override void Destroy()
	{
	}
	
	public override void Shown()
	{	
		ShownBase();
		
		_makeupFace.Shown();
		
		// The time limit comes from the round data that Setup or Setup_Test loaded into the face.
		float timerTime = _makeupFace.GetGameTime();
		_timer.StartTimer(timerTime);
	}
		
	public override bool MouseDown(float x, float y)
	{
		if (!_paused)
		{
			_makeupFace.MouseDown(x,y);
		}
		
		// The base hit test decides the return value even while the game is paused.
		return base.MouseDown(x,y);
	}
	
	public override void MouseMove(float x, float y)
	{	
		if(_paused)
		{
			return;
		}
		
		_makeupFace.MouseMove(x,y);
		
		base.MouseMove(x,y);
	}
	
	public override bool MouseUp(float x, float y)
	{
		if (!_paused)
		{
			_makeupFace.MouseUp(x,y);
		}
		
		return base.MouseUp(x,y);
	}
}

/*
 * Window for the feeding microgame. The constructor instantiates the prefab, and Initialize hooks
 * up FeedingGamePlate and finds an optional "cover" sprite. Setup passes the test level or the
 * station's zombie to the plate. Shown starts the timer from the plate's game time and hides the
 * cover. Mouse input is forwarded to the plate unless the game is paused.
 */
using UnityEngine;

#region Feeding Microgame Class

public class FeedingGame : MicrogamesWindow
{
	const string INSTRUCTION_TEXT = "MICROGAME_FOOD";
	
	private FeedingGamePlate _feedingPlate;
	private GMSprite _cover;

	public FeedingGame ()
	{
		_gameObject = (GameObject) Object.Instantiate (PrefabManager.GetInstance().GetPrefab ("GMPrefabs/Microgame/FeedingGame"));
		_gameObject.name = "FeedingGame";
		_uiType = UI_Type.MG_FEEDING;
	}
	
	public override void Initialize ()
	{
		_feedingPlate = _gameObject.GetComponentInChildren<FeedingGamePlate> ();
		_feedingPlate.SetMainWindow (this);
		_feedingPlate.Initialize ();

		// Only the first child named "cover" is used. If there is none, _cover stays null and
		// Shown skips hiding it.
		foreach (GMSpriteObject child in _gameObject.GetComponentsInChildren<GMSpriteObject> (true)) {
			if (child.name == "cover") {
				_cover = child.GetComponentInChildren<GMSprite> ();
				break;
			}
		}

		InitializeBase ();
	}

	#region Setup functions
	public override void SetupMicrogame_Test (int testLevel)
	{
		_testMode = true;

		_gameObject.SetActiveRecursively (true);
		SetupBase (INSTRUCTION_TEXT);
		
		_feedingPlate.Setup_Test (testLevel);
	}

	public override void SetupMicrogame (Station station)
	{
		_station = station;
		SetupBase (INSTRUCTION_TEXT);
		
		_feedingPlate.Setup (_station._zombie);
	}
	#endregion

	#region Destroy and Hide and Show
	public override void AssignButtonFunctions () {}

	public override void Destroy ()
	{
	}

	public override void Shown ()
	{
		ShownBase ();

		_feedingPlate.Show ();
	
		float gameTime = _feedingPlate.GetGameTime ();
		// With a tutorial the plate's time limit is multiplied by ten.
		if (_hasTutorial) {
			gameTime *= 10f;
		}
		
		_timer.StartTimer (gameTime);

		if (_cover != null) {
			_cover.SetVisible (false);
		}
	}
	#endregion

	#region MouseButtons
	/// <summary>
	/// The plate's return value is ignored, and the base handler alone decides the result.
	/// </summary>
	public override bool MouseDown (float x, float y)
	{
		if (!_paused) {
			_feedingPlate.MouseDown (x, y);
		}

		return base.MouseDown (x, y);
	}
	
	public override void MouseMove (float x, float y)
	{
		// A paused move skips both the plate and the base handler.
		if (_paused) {
			return;
		}

		_feedingPlate.MouseMove (x, y);
			
		base.MouseMove (x, y);
	}
	
	public override bool MouseUp (float x, float y)
	{
		if (!_paused) {
			_feedingPlate.MouseUp (x, y);
		}

		return base.MouseUp (x, y);
	}
	#endregion
}
#endregion

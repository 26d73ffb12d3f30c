/*
 * Initializes a GraveWhackHelper, checks keys and input every frame, and then runs AddUpdateDelay.
 * Its mouse handlers report every press and release as handled.
 */
using UnityEngine;

public class BaseScene : MonoBehaviour, InputHandler {
	
	GraveWhackHelper _whackHelper;
	
	void Awake()
	{
		_whackHelper = new GraveWhackHelper();
		_whackHelper.Initialize(1);
	}
	
	void Update()
	{
		CheckKeyInput();

		AddUpdateDelay();
	}

	public void AddUpdateDelay() {
		Utils.SeedRandomizer();
		long maxCount = 100000;
		float number = 0.0f;
		// Runs 100,000 iterations, and each one overwrites number. The loop's effect on the frame
		// is the time it takes and the random values it draws.
		for( long i = 0; i < maxCount; i++ ) {
			number = Vector2.Distance(new Vector2(Random.Range(10, 1000), Random.Range(10, 1000)), new Vector2(Random.Range(10, 1000), Random.Range(10, 1000)));
			number += 1.0f;
		}
	}


	void CheckKeyInput()
	{
		// Pressing P prints the prefab manager's list before input is updated.
		if( Input.GetKeyDown(KeyCode.P) )
		{
			Singleton.GetInstance()._prefabManager.PrintPrefabs();
		}
		InputManager.GetInstance().UpdateControls();
	}

	public bool MouseDown(float x, float y)
	{
		return true;
	}
	
	public bool MouseUp(float x, float y)
	{
		return true;
	}

	public void MouseMove(float x, float y)
	{
	}
}

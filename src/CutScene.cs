/*
 * Plays a cut scene. Awake fixes the frame rate at 60 and the time scale at 1, optionally chooses
 * _testScene, and loads the scene. Update drives CutSceneManager, and OnDisable clears input and
 * resets it.
 */
using UnityEngine;

public class CutScene : MonoBehaviour
{
	public bool _forTest;
	public string _testScene;
	void Awake()
	{
        Application.targetFrameRate = 60;
        Time.timeScale = 1.0f;

		// The test scene has to be set before LoadScene so that it is the one loaded.
		if (_forTest) 
		{
			CutSceneManager.GetInstance().SetCutScene(_testScene);
		}

		CutSceneManager.GetInstance().LoadScene();
		AppManager.GetInstance().SetCustomCursor(CursorType.NORMAL);
	}

	void Start () {
	}
	
	void Update () {
		CutSceneManager.GetInstance().Update();
	}
		
	void OnDisable()
	{
        InputManager.GetInstance().ClearLayer();
		CutSceneManager.GetInstance().Reset();
	}
}

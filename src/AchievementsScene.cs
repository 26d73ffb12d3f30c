/*
 * Runs the achievements screen as a small state machine with loading, normal and focused states,
 * held in _stateDatabase and chosen by _state. Awake builds all three states but starts only the
 * loading state, and registers the scene as a main-game input handler. Update and every mouse
 * callback forward to whichever state is current. The loading state's end callback removes the
 * load screen and moves to normal. The postcard manager's callbacks move between focused and
 * normal. OnDisable destroys every state and resets the shared singletons.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsScene : MonoBehaviour, InputHandler
{
	public AchievementsSceneState _state;

	public Dictionary<AchievementsSceneState, AchievementsUpdateState> _stateDatabase;

	InputManager _inputManager;
	Loading _loadScreen;


	void Awake()
	{
		Singleton.GetInstance().SinglesReset();
		_loadScreen = new Loading(1);
		_loadScreen.SetFrame(1);
		_loadScreen.SetText("NULL");


		_state = AchievementsSceneState.LOADING;
		_stateDatabase = new Dictionary<AchievementsSceneState, AchievementsUpdateState>();

		AchievementsLoadState loadState = new AchievementsLoadState();
		loadState._endLoadEvent = EndLoading;
		loadState._loadScreen = _loadScreen;

		// The first state is started directly rather than through SetState. Normal and focused are
		// only started when SetState switches to them.
		loadState.Start();
		_stateDatabase.Add(AchievementsSceneState.LOADING, loadState);

		AchievementsNormalState normalState = new AchievementsNormalState();
		_stateDatabase.Add(AchievementsSceneState.NORMAL, normalState);

        AchievementsFocusedState focusedState = new AchievementsFocusedState();
		_stateDatabase.Add(AchievementsSceneState.FOCUSED, focusedState);

        _inputManager = InputManager.GetInstance();
        _inputManager.PushLayer(eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);

        PostcardsManager.GetInstance()._OnPostcardFocused = GoToFocused;
        PostcardsManager.GetInstance()._OnRemoveFocus = MainBackButtonPressed;

        AppManager.GetInstance().SetCustomCursor(CursorType.NORMAL);

        AppManager.GetInstance().PlayBGM("mainmenu", true);
	}

	void Update()
	{
		// The current state updates before input is polled, so a state change made by input takes
		// effect in the next frame's update.
		_stateDatabase[_state].Update();
		_inputManager.UpdateControls();
	}

	public bool MouseDown(float x, float y)
	{
		return _stateDatabase[_state].MouseDown(x, y);
	}

	public bool MouseUp(float x, float y)
	{
		return _stateDatabase[_state].MouseUp(x, y);
	}

	public void MouseMove(float x, float y)
	{
		_stateDatabase[_state].MouseMove(x, y);
	}


	public void SetState(AchievementsSceneState newState)
	{
		_state = newState;
		// Start runs on every entry, including re-entering the state that is already current.
		_stateDatabase[_state].Start();
	}


	public void EndLoading()
	{
		AchievementsLoadState loadState = (AchievementsLoadState)_stateDatabase[AchievementsSceneState.LOADING];
		// Detaching the callback and the screen from the load state keeps it from reaching the
		// Loading object after Destroy below.
		loadState._endLoadEvent = null;
		loadState._loadScreen = null;
		_loadScreen.Destroy();

        GoToNormal();
	}

    public void MainBackButtonPressed()
    {
        // From focused, back returns to normal; from normal, back leaves for the map scene. While
        // loading, back does nothing.
        if (_state == AchievementsSceneState.FOCUSED)
        {
            GoToNormal();
        }
        else if (_state == AchievementsSceneState.NORMAL)
        {
            LevelManager.GetInstance().GoToScene(SceneType.MAP);
        }

    }

    public void GoToNormal()
    {
        // The check reads _state before SetState overwrites it, so the fade is hidden only when
        // leaving focused.
        if (_state == AchievementsSceneState.FOCUSED)
        {
            UIManager.GetInstance().HideBlackFade();
        }
        SetState(AchievementsSceneState.NORMAL);
    }

    public void GoToFocused(Postcard postcard)
    {
        SetState(AchievementsSceneState.FOCUSED);
        UIManager.GetInstance().ShowBlackFade();
        PostcardsManager.GetInstance().SetFocusedPostcard(postcard.Data);
    }


    public void OnDisable()
	{
        _inputManager.ClearLayer();
		if (LevelManager.GetInstance()._currentScene != SceneType.LOADING)
		{
			AppManager.GetInstance().StopAllSounds();
		}

		// States are destroyed while iterating and the dictionary is cleared after the loop,
		// because removing keys inside a foreach over Keys would throw.
		foreach(AchievementsSceneState key in _stateDatabase.Keys)
		{
			_stateDatabase[key].Destroy();
		}
		_stateDatabase.Clear();
        PostcardsManager.GetInstance().Destroy();
        UIManager.GetInstance().Reset();
        Singleton.GetInstance().SinglesReset();
    }
}

/*
 * Options screen for music and effects volume, full screen and custom cursor, used both from the
 * main menu and inside a level. Each Show resyncs the controls from AppManager, snapshots the
 * cursor and full screen values, and sets FullScreenLock. OK commits the temporary volume, while
 * Cancel restores the snapshot and clears the temporary volume. Both release the lock. Mouse
 * events fan out to the buttons, the two sliders and the two toggle rows. In a level, closing
 * returns to the pause menu; from the main menu it hides the window and drops the black fade.
 */
using UnityEngine;

public class OptionsWindow : Window
{
    public bool _ingame;
    public Slider _BGMslider;
    public Slider _SFXslider;
    public ToggleButton _fullscreenToggle;
    public ToggleButton _customCursorToggle;

    private GMSprite _fullscreenPanel;
    private GMSprite _customCursorPanel;

    private bool _previousCustomCursorValue;
    private bool _previousFullScreenValue;
	
	public OptionsWindow()
	{
		// Builds from its prefab directly rather than through SetupWindow. _ingame is true
		// whenever the current scene is not the main menu at construction time, and this class
		// sets it nowhere else.
		_gameObject = (GameObject)Object.Instantiate( PrefabManager.GetInstance().GetPrefab("GMPrefabs/UI/OptionsWindow") );
		_gameObject.name = "OptionsWindow";
        _ingame = LevelManager.GetInstance()._currentScene != SceneType.MAINMENU;
		
		Button[] newButtons = _gameObject.GetComponentsInChildren<Button>();   
		GMSprite[] newSprites = _gameObject.GetComponentsInChildren<GMSprite>();   
		GMText[] newText = _gameObject.GetComponentsInChildren<GMText>();    
		
        SetupButtons(newButtons);
        SetupSprites(newSprites);
        SetupText(newText);
		
        GMTween tween = _gameObject.GetComponent<GMTween>();
        tween.SetupFromAbove(1.86f);
		tween._windowShowEvent = Shown;
		
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.OPTIONS_MENU;
		AssignButtonFunctions();
		
		_gameObject.SetActiveRecursively( false ); 
	}
	
	public override bool MouseDown(float x, float y)
	{
		bool consumed = false;
		if( _buttons == null )
			return consumed;
		foreach( string key in _buttons.Keys )
		{
			// Because || short-circuits, once one button consumes the press the remaining buttons
			// are not called.
			consumed = consumed || _buttons[key].MouseDown(x, y);
		}

        // Both sliders always receive the press, whatever the buttons did, and never affect the
        // return value.
        _BGMslider.MouseDown(x, y);
        _SFXslider.MouseDown(x, y);

		return consumed;
	}
	
    public override bool MouseUp(float x, float y)
    {
        bool consumed = false;
        foreach (string key in _buttons.Keys)
        {
            consumed = consumed || _buttons[key].MouseUp(x, y);
        }

        _BGMslider.MouseUp(x, y);
        _SFXslider.MouseUp(x, y);

        // A click anywhere on a row's panel flips that row's toggle, not only a click on the
        // toggle sprite.
        if (_fullscreenPanel.HitTest(x, y))
        {
            _fullscreenToggle.Toggle();
        }

        if (_customCursorPanel.HitTest(x, y))
        {
            _customCursorToggle.Toggle();
        }

        return consumed;
    }

    public override void MouseMove(float x, float y)
    {
        if (_buttons == null)
            return;
        foreach (string key in _buttons.Keys)
        {
            _buttons[key].MouseMove(x, y);
        }

        _BGMslider.MouseMove(x, y);
        _SFXslider.MouseMove(x, y);
    }



    public override void AssignButtonFunctions()
    {
        _buttons["button_ok"]._buttonPressedEvent = ClickedOK;
        _buttons["button_cancel"]._buttonPressedEvent = ClickedCancel;
        _buttons["button_credits"]._buttonPressedEvent = ClickedCredits;
        // The sliders and toggles are created here, so the mouse handlers, Show and
        // SyncButtonSettings rely on the constructor having called AssignButtonFunctions.
        _BGMslider = new Slider(VolumeType.BGM);
        _SFXslider = new Slider(VolumeType.SFX);

        _BGMslider.SetSprites(_sprites["sprite_bgm_bar"], _sprites["sprite_bgm_ear"], 0.05f);
        _SFXslider.SetSprites(_sprites["sprite_sfx_bar"], _sprites["sprite_sfx_ear"], 0.05f);

        _fullscreenToggle = new ToggleButton(_sprites["sprite_toggle_fullscreen"]);
        _fullscreenToggle._toggleEvent = ToggleFullscreen;

        _customCursorToggle = new ToggleButton(_sprites["sprite_toggle_cursor"]);
        _customCursorToggle._toggleEvent = ToggleCustomCursor;

        _fullscreenPanel = _sprites["sprite_panel_fullscreen"];
        _customCursorPanel = _sprites["sprite_panel_cursor"];

        // Options are loaded and any pending temporary volume is dropped before the controls first
        // read AppManager's values.
        AppManager.GetInstance().LoadOptionsData();
        AppManager.GetInstance().ClearTempVolume();
        SyncButtonSettings();
    }

    public void ClickedOK()
    {
        if (_ingame)
        {
            // In a level, OK returns to the pause menu, and the options layer is popped only when
            // HideThenShow returns true.
            bool result = UIManager.GetInstance().HideThenShow(UI_Type.OPTIONS_MENU, UI_Type.PAUSE_MENU);
            if (result)
            {
                InputManager.GetInstance().PopLayer(eInputLayers.OPTIONS_LAYER);
            }

        }
        else
        {
            Hide();
            InputManager.GetInstance().PopLayer(eInputLayers.OPTIONS_LAYER);
			UIManager.GetInstance().HideBlackFade();

        }
        // Releases the lock set in Show and makes the slider volumes permanent; Cancel discards
        // them instead.
        AppManager.GetInstance().FullScreenLock = false;
        AppManager.GetInstance().CommitTempVolume();
        Debug.Log("Setting screen to " + (AppManager.GetInstance().FullScreen ? "full screen" : "windowed") );
    }

    public void ClickedCancel()
    {
        if (_ingame)
        {
            bool result = UIManager.GetInstance().HideThenShow(UI_Type.OPTIONS_MENU, UI_Type.PAUSE_MENU);
            if (result)
            {
                InputManager.GetInstance().PopLayer(eInputLayers.OPTIONS_LAYER);
            }
        }
        else
        {
            Hide();
            InputManager.GetInstance().PopLayer(eInputLayers.OPTIONS_LAYER);
			UIManager.GetInstance().HideBlackFade();

        }
        // Restores the values SyncButtonSettings captured at the last Show, which undoes any
        // toggles made since then.
        AppManager.GetInstance().UseCustomCursor = _previousCustomCursorValue;
        AppManager.GetInstance().FullScreen = _previousFullScreenValue;
        AppManager.GetInstance().ClearTempVolume();
        AppManager.GetInstance().FullScreenLock = false;
    }

    public void ClickedCredits()
    {
        // Credits are reachable only from the main menu; SyncButtonSettings also hides this button
        // in a level.
        if (_ingame)
        {
            return;
        }

        // Clears every input layer instead of popping one. It also stores the screen's actual
        // current mode and keeps the slider volumes.
        InputManager.GetInstance().ClearLayer();
        LevelManager.GetInstance().GotoCredits();
        AppManager.GetInstance().FullScreenLock = false;
        AppManager.GetInstance().FullScreen = Screen.fullScreen;
        AppManager.GetInstance().CommitTempVolume();
    }

    public void ToggleFullscreen()
    {
        // Asks AppManager to switch mode. If it refuses, the toggle is flipped back so it still
        // shows the real state.
        if (AppManager.GetInstance().ToggleResolutionChange_FromOptions(_fullscreenToggle.GetValue()))
        {
            Debug.Log("Setting singleton value to " + (AppManager.GetInstance().FullScreen ? "full screen" : "windowed"));
            UpdatedHitboxes();
        }
        else
        {
            //can't toggle fullscreen so revert it
            _fullscreenToggle.SetValue(!_fullscreenToggle.GetValue());
            
        }
            
    }

    public void ToggleCustomCursor()
    {
        AppManager.GetInstance().UseCustomCursor = _customCursorToggle.GetValue();
        Debug.Log("Setting singleton value to " + (AppManager.GetInstance().UseCustomCursor ? "custom cursor" : "default cursor"));
    }

	
    void Update()
    {

    }

    /// <summary>
    /// Resyncs before the tween runs, so each opening starts from current AppManager values and
    /// takes a fresh snapshot for Cancel. FullScreenLock stays set until OK, Cancel or Credits.
    /// </summary>
    public override void Show()
    {
        _gameObject.GetComponent<GMTween>().Show();
        _state = WindowState.ENTERING;
        SyncButtonSettings();
        AppManager.GetInstance().FullScreenLock = true;
    }

    public void SyncButtonSettings()
    {
        _BGMslider.SetValue(AppManager.GetInstance().BGMVolume);
        _SFXslider.SetValue(AppManager.GetInstance().SFXVolume);


        _fullscreenToggle.SetValue(AppManager.GetInstance().FullScreen);
        _customCursorToggle.SetValue(AppManager.GetInstance().UseCustomCursor);

        _buttons["button_credits"].SetVisible(!_ingame);

        _previousCustomCursorValue = AppManager.GetInstance().UseCustomCursor;
        _previousFullScreenValue = AppManager.GetInstance().FullScreen;
    }

    public void Shown()
    {        
        // The layer is exclusive, so only this window gets input while it is up.
        InputManager.GetInstance().PushLayer(eInputLayers.OPTIONS_LAYER, this, LayerControl.PROCESS_THIS_LAYER_ONLY);
        UpdatedHitboxes();
    }

    /// <summary>
    /// Recomputes the hit area of every interactive sprite. It is called from Shown and after a
    /// successful full screen switch.
    /// </summary>
    void UpdatedHitboxes()
    {
        RefreshButtonHitboxes();
        _BGMslider._knob.UpdateHitBox();
        _SFXslider._knob.UpdateHitBox();
        _fullscreenToggle._sprite.UpdateHitBox();
        _customCursorToggle._sprite.UpdateHitBox();
        _fullscreenPanel.UpdateHitBox();
        _customCursorPanel.UpdateHitBox();
    }
	
	public override void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}

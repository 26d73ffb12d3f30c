/*
 * In-level pause menu with menu, resume, options, map and retry buttons. Resume switches back to
 * the HUD and options switches to the options window. Menu, map and retry hand off to the shared
 * confirmation window with a matching callback and texts. Each handler records in _resumeOnHide
 * whether to unpause, and the tween's hide callback Hidden reads that flag. Only resume unpauses,
 * and it removes the black fade only when CheckPause then reports false. The show callback pushes
 * an exclusive pause input layer.
 */
using UnityEngine;

public class PauseWindow : Window 
{    
    bool _resumeOnHide;
    /// <summary>
    /// Chooses the retry callback; it is set only from the constructor argument.
    /// </summary>
    bool _isMatchThree;

    public PauseWindow( bool isMatchThree = false )
    {
        _isMatchThree = isMatchThree;
        _gameObject = (GameObject)Object.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/UI/PauseWindow"));
        _gameObject.name = "PauseWindow";

        Button[] newButtons = _gameObject.GetComponentsInChildren<Button>();
        GMSprite[] newSprites = _gameObject.GetComponentsInChildren<GMSprite>();
        GMText[] newText = _gameObject.GetComponentsInChildren<GMText>();

        SetupButtons(newButtons);
        SetupSprites(newSprites);
        SetupText(newText);

        GMTween tween = _gameObject.GetComponent<GMTween>();
        tween.SetupFromAbove(1.76f);
        tween._windowShowEvent = Shown;
        tween._windowHideEvent = Hidden;

        _state = WindowState.HIDDEN;
        _uiType = UI_Type.PAUSE_MENU;
        AssignButtonFunctions();

        _gameObject.SetActiveRecursively(false);
    }

    public override bool MouseUp(float x, float y)
    {
        bool consumed = false;
        foreach (string key in _buttons.Keys)
        {
            // Short-circuiting stops calling the remaining buttons once one consumes the release.
            consumed = consumed || _buttons[key].MouseUp(x, y);
        }

        return consumed;
    }

    
    public override void AssignButtonFunctions()
    {
        _buttons["button_menu"]._buttonPressedEvent = ClickedMenu;
        _buttons["button_resume"]._buttonPressedEvent = ClickedResume;
        _buttons["button_options"]._buttonPressedEvent = ClickedOptions;
        _buttons["button_map"]._buttonPressedEvent = ClickedMap;
        _buttons["button_retry"]._buttonPressedEvent = ClickedRetry;
    }

    public virtual void ClickedMenu()
    {
        ConfirmationWindow conf = (ConfirmationWindow)UIManager.GetInstance().GetWindow(UI_Type.CONFIRMATION);
        conf._confirmedEvent = UIManager.GetInstance().GoToMainMenu;
        conf._confirmType = ConfirmType.PAUSE_MAINMENU;
        conf.SetTexts("CONFIRM_EXIT", "GAMELEAVE_PROMPT");
        UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.CONFIRMATION);
        // Confirming goes to the main menu through UIManager, and clearing the flag keeps Hidden
        // from unpausing the game meanwhile.
        _resumeOnHide = false;
    }

    public virtual void ClickedResume()
    {
        // Pops the pause layer only when HideThenShow returns true. The flag set below makes
        // Hidden resume the game.
        bool result = UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.HUD);
        if (result)
        {
            InputManager.GetInstance().PopLayer(eInputLayers.PAUSE_MENU_LAYER);
        }
        _resumeOnHide = true;
    }

    public virtual void ClickedOptions()
    {
        bool result = UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.OPTIONS_MENU);
        if (result)
        {
            InputManager.GetInstance().PopLayer(eInputLayers.PAUSE_MENU_LAYER);
        }
        _resumeOnHide = false;
    }

    public virtual void ClickedMap()
    {
        ConfirmationWindow conf = (ConfirmationWindow)UIManager.GetInstance().GetWindow(UI_Type.CONFIRMATION);
        conf._confirmedEvent = UIManager.GetInstance().GoToMap;
        conf._confirmType = ConfirmType.PAUSE_MAP;
        conf.SetTexts("CONFIRM_EXIT", "GAMELEAVE_PROMPT");
        UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.CONFIRMATION);
        _resumeOnHide = false;
    }

    public virtual void ClickedRetry()
    {
        ConfirmationWindow conf = (ConfirmationWindow)UIManager.GetInstance().GetWindow(UI_Type.CONFIRMATION);
        // A match-three retry goes through its manager's Replay; any other level restarts through
        // UIManager.RestartLevel.
        if (_isMatchThree)
        {
            conf._confirmedEvent = MatchThreeManager.GetInstance().Replay;
        }
        else
        {
            conf._confirmedEvent = UIManager.GetInstance().RestartLevel;
        }
        conf._confirmType = ConfirmType.RETRY_LEVEL;
        conf.SetTexts("CONFIRM_RETRY", "RETRY_PROMPT");
        UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.CONFIRMATION);
        _resumeOnHide = false;
    }

    public void Shown()
    {
        // Pushed only once the tween reports the window shown; the layer is exclusive, so lower
        // layers get no input.
        InputManager.GetInstance().PushLayer(eInputLayers.PAUSE_MENU_LAYER, this, LayerControl.PROCESS_THIS_LAYER_ONLY);
        RefreshButtonHitboxes();
    }

    public void Hidden()
    {
        if (_resumeOnHide)
        {
            Singleton.GetInstance().GlobalResume();
            // The black fade stays up if CheckPause still reports true after this resume.
            if( !Singleton.GetInstance().CheckPause() )
                UIManager.GetInstance().HideBlackFade();
        }

    }

    public override void Destroy()
    {
        Object.Destroy(_gameObject);
    }

}

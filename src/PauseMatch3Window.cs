/*
 * Pause menu variant for the match-three game. Every button handler is overridden, so neither the
 * base versions nor the false passed to the base constructor affect clicks. Menu, map and retry
 * each go through the confirmation window. Resume hides the window and resumes the game directly
 * instead of relying on the base's hide callback.
 */
using UnityEngine;

public class PauseMatch3Window : PauseWindow 
{    
    /// <summary>
    /// Invoked after a confirmed retry. It may be null, in which case retry only resumes the game.
    /// </summary>
    public Match3Summary.Match3ReplayEvent _OnReplay;

    public PauseMatch3Window() : base( false )
    {
    }

    public override void ClickedMenu()
    {
        ConfirmationWindow conf = (ConfirmationWindow)UIManager.GetInstance().GetWindow(UI_Type.CONFIRMATION);
        conf._confirmedEvent = OnMainMenu;
        conf._confirmType = ConfirmType.PAUSE_MAINMENU;
        conf.SetTexts("CONFIRM_EXIT", "GAMELEAVE_PROMPT");
        UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.CONFIRMATION);
    }

    public override void ClickedResume()
    {
        // Unlike the base, this hides the window and calls GlobalResume here instead of waiting
        // for the hide callback.
        Hide();
        UIManager.GetInstance().HideBlackFade();
        InputManager.GetInstance().PopLayer(eInputLayers.PAUSE_MENU_LAYER);
        Singleton.GetInstance().GlobalResume();
    }

    public override void ClickedOptions()
    {
        // The pause layer is popped only when the switch to options succeeds.
        bool result = UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.OPTIONS_MENU);
        if ( result )
        {
            InputManager.GetInstance().PopLayer(eInputLayers.PAUSE_MENU_LAYER);
        }

    }

    public override void ClickedMap()
    {
        ConfirmationWindow conf = (ConfirmationWindow)UIManager.GetInstance().GetWindow(UI_Type.CONFIRMATION);
        conf._confirmedEvent = OnMap;
        conf._confirmType = ConfirmType.PAUSE_MAP;
        conf.SetTexts("CONFIRM_EXIT", "GAMELEAVE_PROMPT");
        UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.CONFIRMATION);
    }

    public override void ClickedRetry()
    {
        ConfirmationWindow conf = (ConfirmationWindow)UIManager.GetInstance().GetWindow(UI_Type.CONFIRMATION);
        conf._confirmedEvent = RestartLevel;
        conf._confirmType = ConfirmType.RETRY_LEVEL;
        conf.SetTexts("CONFIRM_RETRY", "RETRY_PROMPT");
        UIManager.GetInstance().HideThenShow(UI_Type.PAUSE_MENU, UI_Type.CONFIRMATION);
    }

    public void RestartLevel()
    {
        // Resuming first removes the pause layer and unpauses the game before the replay callback
        // runs.
        ClickedResume();
        if (_OnReplay != null)
        {
            _OnReplay();
        }
    }

    public void OnMap()
    {
        // Both exits pop the GRAVEYARDGAME input layer before ending the level.
        InputManager.GetInstance().PopLayer(eInputLayers.GRAVEYARDGAME);
        LevelManager.GetInstance().LevelEnded( true ); 
    }

    public void OnMainMenu()
    {
        InputManager.GetInstance().PopLayer(eInputLayers.GRAVEYARDGAME);
        LevelManager.GetInstance().LevelEndToMainMenu();    
    }
}

/*
 * Chooses a screen layout category once at startup by comparing the monitor resolution and window
 * size with the global width and height values, then sets the game's working resolution and scale
 * factors from that category. Each frame, Update compares the stored fullscreen preference in
 * AppManager with the real screen state. When they differ and the lock is clear, it either saves
 * the new state or shows an unsupported prompt and restores the stored state. Fullscreen changes
 * from the options menu go through ToggleResolutionChange_FromOptions instead. Losing focus
 * outside match-3 scenes opens the pause menu.
 */
using System;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    /// <summary>
    /// Set only by UpdateScreenConditions, which runs once in Awake, so every later check uses the
    /// category found at startup.
    /// </summary>
    private ScreenResolutionCondition _screenCondition;
    /// <summary>
    /// While true, Update ignores any difference between the stored fullscreen preference and the
    /// actual screen state.
    /// </summary>
    private bool _fullScreenUpdateLock;
    private Browser _browser;

    public bool FullScreenLock
    {
        get
        {
            return _fullScreenUpdateLock;
        }
        set
        {
            _fullScreenUpdateLock = value;
        }
    }

    private void Awake()
    {
        name = "ScreenManager";
        UnityEngine.Object.DontDestroyOnLoad(this);
        // The category must exist before UpdateScreenResolution runs, because its switch reads
        // _screenCondition.
        UpdateScreenConditions();
        // Passes the current real fullscreen state, so startup keeps whichever window mode the
        // player launched in.
        UpdateScreenResolution(Screen.fullScreen);
        _browser = new Browser();
    }

    private void Update()
    {
        // A mismatch means the screen mode changed outside the options menu, for example by a
        // keyboard toggle, and AppManager has not caught up yet.
        if (AppManager.GetInstance().FullScreen != Screen.fullScreen && !_fullScreenUpdateLock)
        {
            // The argument is not used; the answer depends only on the layout not being
            // SMALL_LAYOUT.
            if (AllowResolution_AltEnterToggle(Screen.fullScreen))
            {
                // Accepted: the stored preference is synced from the new screen state and then
                // written to the options save.
                AppManager.GetInstance().SyncFullScreenData();
                AppManager.GetInstance().SaveOptionsData();
            }
            else
            {
                // Rejected: the prompt is shown and the screen is set back to the stored
                // preference.
                DisplayNotSupportedPrompt(Screen.fullScreen);
                Screen.fullScreen = AppManager.GetInstance().FullScreen;
            }
        }
        // With cheats allowed, each release of F1 flips the language-ID display flag.
        if (GlobalVariables.ALLOW_CHEATS && Input.GetKeyUp(KeyCode.F1))
        {
            GlobalVariables.DISPLAY_LANGUAGE_ID = !GlobalVariables.DISPLAY_LANGUAGE_ID;
        }
    }

    /// <summary>
    /// FREE_LAYOUT needs a monitor strictly larger than the current working size on both axes and a
    /// window at least the full size. EXACT_LAYOUT needs one monitor dimension equal to the working
    /// size with the other at least as large, and a window strictly larger than the small size.
    /// Anything else is SMALL_LAYOUT. For example, if the working size were 1024x768, a 1024x900
    /// monitor matches on width, so it is EXACT_LAYOUT when the window exceeds the small size.
    /// </summary>
    private void UpdateScreenConditions()
    {
        Debug.Log("Screen dpi is " + Screen.dpi);
        // currentResolution is the monitor mode, while Screen.width and Screen.height are the
        // current window size; both are tested.
        Resolution currentResolution = Screen.currentResolution;
        if (currentResolution.height > GlobalVariables.SCREENHEIGHT && currentResolution.width > GlobalVariables.SCREENWIDTH && Screen.width >= GlobalVariables.SCREENWIDTH_FULL && Screen.height >= GlobalVariables.SCREENHEIGHT_FULL)
        {
            _screenCondition = ScreenResolutionCondition.FREE_LAYOUT;
        }
        else if (((currentResolution.height == GlobalVariables.SCREENHEIGHT && currentResolution.width >= GlobalVariables.SCREENWIDTH) || (currentResolution.width == GlobalVariables.SCREENWIDTH && currentResolution.height >= GlobalVariables.SCREENHEIGHT)) && Screen.width > GlobalVariables.SCREENWIDTH_SMALL && Screen.height > GlobalVariables.SCREENHEIGHT_SMALL)
        {
            _screenCondition = ScreenResolutionCondition.EXACT_LAYOUT;
        }
        else
        {
            _screenCondition = ScreenResolutionCondition.SMALL_LAYOUT;
        }
    }

    /// <summary>
    /// FREE_LAYOUT targets the full size, and both other layouts target the small size. Values are
    /// written and SetResolution is called only when the current width differs from the target. A
    /// repeat call with the same layout therefore changes nothing, including the window mode passed
    /// in.
    /// </summary>
    public void UpdateScreenResolution(bool fullscreen)
    {
        bool resolutionChanged = false;
        switch (_screenCondition)
        {
            case ScreenResolutionCondition.FREE_LAYOUT:
                // Only the width is compared; the height is assumed to move together with it.
                if (GlobalVariables.SCREENWIDTH != GlobalVariables.SCREENWIDTH_FULL)
                {
                    GlobalVariables.SCREENWIDTH = GlobalVariables.SCREENWIDTH_FULL;
                    GlobalVariables.SCREENHEIGHT = GlobalVariables.SCREENHEIGHT_FULL;
                    resolutionChanged = true;
                }
                break;
            case ScreenResolutionCondition.EXACT_LAYOUT:
            case ScreenResolutionCondition.SMALL_LAYOUT:
                if (GlobalVariables.SCREENWIDTH != GlobalVariables.SCREENWIDTH_SMALL)
                {
                    GlobalVariables.SCREENWIDTH = GlobalVariables.SCREENWIDTH_SMALL;
                    GlobalVariables.SCREENHEIGHT = GlobalVariables.SCREENHEIGHT_SMALL;
                    resolutionChanged = true;
                }
                break;
        }
        if (resolutionChanged)
        {
            Debug.Log("Setting screen for " + _screenCondition.ToString() + " " + ((!fullscreen) ? " windowed" : "fullscreen"));
            // ScreenUtils copies are refreshed only when the size actually changed.
            ScreenUtils.SCREEN_WIDTH = (int)GlobalVariables.SCREENWIDTH;
            ScreenUtils.SCREEN_HEIGHT = (int)GlobalVariables.SCREENHEIGHT;
            ScreenUtils.HALF_WIDTH = (int)GlobalVariables.SCREENWIDTH / 2;
            ScreenUtils.HALF_HEIGHT = (int)GlobalVariables.SCREENHEIGHT / 2;
            // One world unit equals half the screen height in pixels, so the screen height always
            // spans two world units.
            ScreenUtils.NUM_PIXELS_PER_WORLD_UNIT = (int)GlobalVariables.SCREENHEIGHT / 2;
            // Scale is the ratio to the full size. It is 1 in FREE_LAYOUT; if the small width were
            // 800 and the full width 1600, SCALE_X would be 0.5.
            GlobalVariables.SCALE_X = GlobalVariables.SCREENWIDTH / GlobalVariables.SCREENWIDTH_FULL;
            GlobalVariables.SCALE_Y = GlobalVariables.SCREENHEIGHT / GlobalVariables.SCREENHEIGHT_FULL;
            Screen.SetResolution((int)GlobalVariables.SCREENWIDTH, (int)GlobalVariables.SCREENHEIGHT, fullscreen);
        }
    }

    /// <summary>
    /// Returns whether the options change was accepted. SMALL_LAYOUT always refuses and shows the
    /// prompt. EXACT_LAYOUT accepts only on the main menu, where it stores the preference,
    /// reapplies the resolution and reloads tutorials. FREE_LAYOUT only stores the preference; this
    /// method does not touch the real screen mode in that case.
    /// </summary>
    public bool ToggleResolutionChange_FromOptions(bool fullscreen)
    {
        if (_screenCondition == ScreenResolutionCondition.SMALL_LAYOUT)
        {
            DisplayNotSupportedPrompt(fullscreen);
            return false;
        }
        if (_screenCondition == ScreenResolutionCondition.EXACT_LAYOUT)
        {
            if (LevelManager.GetInstance()._currentScene == SceneType.MAINMENU)
            {
                AppManager.GetInstance().FullScreen = fullscreen;
                UpdateScreenResolution(fullscreen);
                TutorialManager.GetInstance().Load();
                return true;
            }
            DisplayNotSupportedPrompt(fullscreen);
            return false;
        }
        else
        {
            AppManager.GetInstance().FullScreen = fullscreen;
        }
        return true;
    }

    public bool AllowResolution_AltEnterToggle(bool fullscreen)
    {
        return _screenCondition != ScreenResolutionCondition.SMALL_LAYOUT;
    }

    /// <summary>
    /// Gives the same answer as AllowResolution_AltEnterToggle, without taking a fullscreen
    /// argument.
    /// </summary>
    public bool AllowResolution()
    {
        return _screenCondition != ScreenResolutionCondition.SMALL_LAYOUT;
    }

    /// <summary>
    /// Does nothing in the editor, before Singleton is initialized, or during cutscenes. Otherwise
    /// it reuses the registered prompt window, or creates and registers one, and picks the message
    /// key from the requested mode.
    /// </summary>
    public void DisplayNotSupportedPrompt(bool fullscreen)
    {
        if (!Application.isEditor && Singleton.IsInitialized() && LevelManager.GetInstance()._currentScene != SceneType.CUTSCENE)
        {
            PromptWindow promptWindow = (PromptWindow)UIManager.GetInstance().GetWindow(UI_Type.PROMPT);
            if (promptWindow == null)
            {
                promptWindow = new PromptWindow();
                UIManager.GetInstance().AddWindow(promptWindow);
            }
            promptWindow.SetTexts("WINDOW_UNSUPPORTED_TITLE", (!fullscreen) ? "WINDOW_UNSUPPORTED_WINDOWED" : "WINDOW_UNSUPPORTED_FULLSCREEN");
            UIManager.GetInstance().Show(UI_Type.PROMPT);
            UIManager.GetInstance().ShowBlackFade();
        }
    }

    /// <summary>
    /// Uses the same guard and window reuse as DisplayNotSupportedPrompt, but always shows the
    /// main-menu-only message.
    /// </summary>
    public void DisplayAltEnterNotSupportedPrompt()
    {
        if (!Application.isEditor && Singleton.IsInitialized() && LevelManager.GetInstance()._currentScene != SceneType.CUTSCENE)
        {
            PromptWindow promptWindow = (PromptWindow)UIManager.GetInstance().GetWindow(UI_Type.PROMPT);
            if (promptWindow == null)
            {
                promptWindow = new PromptWindow();
                UIManager.GetInstance().AddWindow(promptWindow);
            }
            promptWindow.SetTexts("WINDOW_UNSUPPORTED_TITLE", "MAINMENU_ONLY_PROMPT");
            UIManager.GetInstance().Show(UI_Type.PROMPT);
            UIManager.GetInstance().ShowBlackFade();
        }
    }

    private void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");
        // Only survey builds outside the editor open the page named "endsurvey" through the
        // Browser created in Awake.
        if (!Application.isEditor && GlobalVariables.SURVEY_BUILD)
        {
            _browser.OpenNamedURL("endsurvey");
        }
    }

    public void Quit()
    {
        Debug.Log("QUIT");
        Application.Quit();
    }

    /// <summary>
    /// Only focus loss matters, and it is ignored in MATCH3 scenes. Pausing is also skipped when
    /// the UI disallows it, when the lights-out popup is active, or when the game is already paused
    /// with the pause menu entering or visible.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (!focus && LevelManager.GetInstance()._currentScene != SceneType.MATCH3)
        {
            if (!UIManager.GetInstance()._allowPause)
            {
                return;
            }
            if (LevelPopup.GetInstance().IsLightsOutActive())
            {
                return;
            }
            Window window = UIManager.GetInstance().GetWindow(UI_Type.PAUSE_MENU);
            // Prevents reopening a pause menu that is already coming up or showing.
            if (window != null && Singleton.GetInstance().CheckPause() && (window._state == WindowState.ENTERING || window._state == WindowState.NORMAL))
            {
                return;
            }
            // The input, pause and fade steps run only if the HUD-to-pause-menu swap succeeds, so
            // a failed swap leaves the game running.
            if (UIManager.GetInstance().HideThenShow(UI_Type.HUD, UI_Type.PAUSE_MENU))
            {
                InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
                Singleton.GetInstance().GlobalPause();
                UIManager.GetInstance().ShowBlackFade();
                UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER2);
            }
        }
    }
}

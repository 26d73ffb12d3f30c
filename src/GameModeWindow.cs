/*
 * Lets the player pick one of three game modes, relaxed, normal or loca, with three toggles that
 * behave as a one-of-three choice and an animated zombie for the chosen mode. Show pushes the
 * CONFIRMATION_LAYER input layer and shows the zombie for the current _selected; OK writes
 * _selected to the active profile and saves it, while Cancel only closes. Once the tween has
 * hidden the window, Hidden calls the caller's _confirmedEvent unless the player cancelled and
 * then clears it, so each opening needs it set again. Update must run every frame to advance the
 * three animations.
 */
using UnityEngine;
using System;

public class GameModeWindow : Window
{
    public delegate void ConfirmedEvent();
    /// <summary>
    /// One-shot callback set by the caller before showing; Hidden clears it after use or after a
    /// cancel.
    /// </summary>
    public ConfirmedEvent _confirmedEvent;

    private ToggleButton _relaxedToggle;
    private ToggleButton _normalToggle;
    private ToggleButton _locaToggle;

    private GMSprite _relaxedPanel;
    private GMSprite _normalPanel;
    private GMSprite _locaPanel;

    private GMSprite _zombieRelaxed;
    private GMSprite _zombieNormal;
    private GMSprite _zombieLoca;

    private SpriterAnimatedSprite _zzz;
    private SpriterAnimatedSprite _leftSmoke;
    private SpriterAnimatedSprite _rightSmoke;

    /// <summary>
    /// Starts as RELAXED and is changed only by the toggle handlers, so it keeps the last choice
    /// between openings, including after a Cancel.
    /// </summary>
    private GameMode _selected;
    private bool _isCanceled;


    public GameModeWindow()
    {
        // _buttons and _sprites are used right after this call, in AssignButtonFunctions, so
        // SetupWindow must have filled them.
        SetupWindow("GameModeWindow");
        _selected = GameMode.RELAXED;

        GMTween gmTween = _gameObject.GetComponent<GMTween>();
        gmTween.SetupFromAbove(1.76f);
        gmTween._windowShowEvent = new GMTween.WindowShowEvent(Shown);
        gmTween._windowHideEvent = new GMTween.WindowHideEvent(Hidden);

        _state = WindowState.HIDDEN;
        _uiType = UI_Type.GAMEMODE_WINDOW;

        GMText[] texts = _gameObject.GetComponentsInChildren<GMText>();
        SetupText(texts);
        _texts["header_title"].SetText(Language.Get("GAMEMODE_WIN_TITLE"));

        _texts["relaxed_title"].SetText(Language.Get("MODE_RELAXED"));
        _texts["normal_title"].SetText(Language.Get("MODE_NORMAL"));
        _texts["loca_title"].SetText(Language.Get("MODE_LOCA"));

        // Descriptions are wrapped at a width of 250 rather than set as a single line.
        _texts["relaxed_description"].WrapText(Language.Get("RELAXED_DESCRIPTION"), 250);
        _texts["normal_description"].WrapText(Language.Get("NORMAL_DESCRIPTION"), 250);
        _texts["loca_description"].WrapText(Language.Get("LOCA_DESCRIPTION"), 250);

        AssignButtonFunctions();

        _zombieRelaxed = _sprites["zombie_relaxed"];
        _zombieNormal = _sprites["zombie_normal"];
        _zombieLoca = _sprites["zombie_loca"];

        // The sleep animation hangs on the relaxed zombie's first child and the two smoke
        // animations on the loca zombie's first and second children, so the prefab must have those
        // children.
        _zzz = LoadAnimation(_zombieRelaxed.transform.GetChild(0), "zs");
        _leftSmoke = LoadAnimation(_zombieLoca.transform.GetChild(0), "smoke");
        _rightSmoke = LoadAnimation(_zombieLoca.transform.GetChild(1), "smoke");

        _gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Builds one animation, starts it with the given name and attaches it to source, resetting
    /// local position and scale so it sits exactly on that child.
    /// </summary>
    private SpriterAnimatedSprite LoadAnimation(Transform source, string name)
    {
        SpriterAnimatedSprite anim = new SpriterAnimatedSprite("playmode");
        anim.Play(name, true);
        anim._gameObject.transform.parent = source;
        anim._gameObject.transform.localPosition = Vector3.zero;
        anim._gameObject.transform.localScale = Vector3.one;
        return anim;
    }

    public void Update()
    {
        _zzz.Update();
        _leftSmoke.Update();
        _rightSmoke.Update();
    }

    public override bool MouseDown(float x, float y)
    {
        bool clickHandleded = false;

        // Returns false when no buttons have been set up yet.
        if (_buttons == null)
        {
            return false;
        }

        foreach (string key in _buttons.Keys)
        {
            clickHandleded = (clickHandleded || _buttons[key].MouseDown(x, y));
        }

        return clickHandleded;
    }

    public override bool MouseUp(float x, float y)
    {
        bool clickHandleded = false;
        foreach (string key in _buttons.Keys)
        {
            clickHandleded = (clickHandleded || _buttons[key].MouseUp(x, y));
        }

        // Panels are tested on every release, even when a button already took the click, and their
        // hits do not change the returned value.
        if (_relaxedPanel.HitTest(x, y))
        {
            _relaxedToggle.Toggle();
        }
        if (_normalPanel.HitTest(x, y))
        {
            _normalToggle.Toggle();
        }
        if (_locaPanel.HitTest(x, y))
        {
            _locaToggle.Toggle();
        }

        return clickHandleded;
    }

    public override void AssignButtonFunctions()
    {
        _buttons["button_ok"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedOK);
        _buttons["button_cancel"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedCancel);

        _relaxedToggle = new ToggleButton(_sprites["sprite_toggle_relaxed"]);
        _normalToggle = new ToggleButton(_sprites["sprite_toggle_normal"]);
        _locaToggle = new ToggleButton(_sprites["sprite_toggle_loca"]);

        // Relaxed starts selected, to match the RELAXED default of _selected.
        _relaxedToggle.SetValue(true);

        // Each toggle's handler below sets all three toggle values, so exactly one mode stays
        // selected whichever toggle fired.
        _relaxedToggle._toggleEvent = new ToggleButton.ToggleEvent(RelaxedTogge);
        _normalToggle._toggleEvent = new ToggleButton.ToggleEvent(NormalToggle);
        _locaToggle._toggleEvent = new ToggleButton.ToggleEvent(LocaToggle);

        _relaxedPanel = _sprites["panel_relaxed"];
        _normalPanel = _sprites["panel_normal"];
        _locaPanel = _sprites["panel_loca"];
    }

    /// <summary>
    /// Hide starts the tween first, so Hidden runs only after the profile has been written below
    /// and _isCanceled is false.
    /// </summary>
    public void ClickedOK()
    {
        Hide();
        InputManager.GetInstance().PopLayer(eInputLayers.CONFIRMATION_LAYER);
        // Button states are reset so neither button stays pressed the next time the window opens.
        _buttons["button_ok"].SetState(ButtonState.NORMAL);
        _buttons["button_cancel"].SetState(ButtonState.NORMAL);

        PlayerDataManager.GetInstance().GetActiveProfile()._gameMode = _selected;
        // The mode is saved immediately instead of waiting for another save.
        PlayerDataManager.GetInstance().GetActiveProfile().Save(true);
        _isCanceled = false;
    }

    public void ClickedCancel()
    {
        Hide();
        InputManager.GetInstance().PopLayer(eInputLayers.CONFIRMATION_LAYER);
        _buttons["button_ok"].SetState(ButtonState.NORMAL);
        _buttons["button_cancel"].SetState(ButtonState.NORMAL);
        // Makes Hidden skip _confirmedEvent.
        _isCanceled = true;
    }

    /// <summary>
    /// Selects relaxed: only its zombie and the sleep animation show, and the smoke animations are
    /// hidden.
    /// </summary>
    public void RelaxedTogge()
    {
        _relaxedToggle.SetValue(true);
        _normalToggle.SetValue(false);
        _locaToggle.SetValue(false);

        _selected = GameMode.RELAXED;

        _zombieRelaxed.SetVisible(true);
        _zombieNormal.SetVisible(false);
        _zombieLoca.SetVisible(false);

        // The sleep animation is turned back on through its GameObject, while the other animations
        // are hidden with SetVisible.
        _zzz._gameObject.active = true;
        _leftSmoke.SetVisible(false);
        _rightSmoke.SetVisible(false);
    }

    public void NormalToggle()
    {
        _relaxedToggle.SetValue(false);
        _normalToggle.SetValue(true);
        _locaToggle.SetValue(false);

        _selected = GameMode.NORMAL;

        _zombieRelaxed.SetVisible(false);
        _zombieNormal.SetVisible(true);
        _zombieLoca.SetVisible(false);

        _zzz.SetVisible(false);
        _leftSmoke.SetVisible(false);
        _rightSmoke.SetVisible(false);
    }

    public void LocaToggle()
    {
        _relaxedToggle.SetValue(false);
        _normalToggle.SetValue(false);
        _locaToggle.SetValue(true);

        _selected = GameMode.LOCA;

        _zombieRelaxed.SetVisible(false);
        _zombieNormal.SetVisible(false);
        _zombieLoca.SetVisible(true);
        _zzz.SetVisible(false);
        _leftSmoke._gameObject.active = true;
        _rightSmoke._gameObject.active = true;
    }

    /// <summary>
    /// Every zombie and animation is hidden first, so only the set for the current _selected ends
    /// up visible.
    /// </summary>
    public override void Show()
    {
        _gameObject.GetComponent<GMTween>().Show();
        _state = WindowState.ENTERING;
        InputManager.GetInstance().PushLayer(eInputLayers.CONFIRMATION_LAYER, this, LayerControl.PROCESS_THIS_LAYER_ONLY);

        _zombieRelaxed.SetVisible(false);
        _zombieNormal.SetVisible(false);
        _zombieLoca.SetVisible(false);
        _zzz.SetVisible(false);
        _leftSmoke.SetVisible(false);
        _rightSmoke.SetVisible(false);

        switch (_selected)
        {
            case GameMode.RELAXED:
                _zombieRelaxed.SetVisible(true);
                _zzz.SetVisible(true);
                break;
            case GameMode.NORMAL:
                _zombieNormal.SetVisible(true);
                break;
            case GameMode.LOCA:
                _zombieLoca.SetVisible(true);
                _leftSmoke.SetVisible(true);
                _rightSmoke.SetVisible(true);
                break;
        }
    }

    /// <summary>
    /// Also removes the black fade behind the window.
    /// </summary>
    public void Hide()
    {
        base.Hide();
        UIManager.GetInstance().HideBlackFade();
    }

    public void Shown()
    {
        foreach (string key in _buttons.Keys)
        {
            _buttons[key].SetState(ButtonState.NORMAL);
        }

        // Done once the tween has finished, so the button, toggle and panel hitboxes match their
        // final positions.
        RefreshButtonHitboxes();
        _relaxedToggle._sprite.UpdateHitBox();
        _normalToggle._sprite.UpdateHitBox();
        _locaToggle._sprite.UpdateHitBox();
        _relaxedPanel.UpdateHitBox();
        _normalPanel.UpdateHitBox();
        _locaPanel.UpdateHitBox();
    }

    public void Hidden()
    {
        // Fires only for OK, since ClickedCancel sets _isCanceled; clearing the callback
        // afterwards stops a later opening from firing it again.
        if (_confirmedEvent != null && !_isCanceled)
        {
            _confirmedEvent.Invoke();
        }
        _confirmedEvent = null;
    }

    public override void Destroy()
    {
        UnityEngine.Object.Destroy(_gameObject);
    }
}

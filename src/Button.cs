using UnityEngine;

/// <summary>
/// Sprite button with normal, hover, click and disabled states, optional toggle behaviour and a
/// hover scale animation.
/// </summary>
public class Button : GMSprite
{
    public ButtonData _data;

    public string _name;
    public string _ID;
    public delegate void ButtonPressEvent();
    public ButtonPressEvent _buttonPressedEvent;
    public ButtonState _state;
    public tk2dTextMesh _text;

    private bool _downHit;

    // button animation
    private bool _animateUp;
    private bool _animateDown;
    private float _timer;

    private Color _originalColor;

    private bool _initialized;

    // extra
    private bool _toggle;
    private bool _toggleValue;


    public float _textScale = 1.0f;

    /// <summary>
    /// Lazily fetches data by _ID on first read; setting data also copies its ID.
    /// </summary>
    public ButtonData Data
    {
        get
        {
            if (_data != null)
            {
                return _data;
            }
            else
            {
                if (_ID != null)
                {
                    _data = ButtonDataManager.GetInstance().GetButtonData(_ID);
                    return _data;
                }
                else
                {
                    return null;
                }
            }
        }
        set
        {
            _data = value;
            if (_data != null)
            {
                _ID = _data._ID;
            }
        }
    }

    public void InitializeVariables()
    {
        _downHit = false;

        // button animation
        _animateUp = false;
        _animateDown = false;
        _timer = 0.0f;
    }

    /// <summary>
    /// Runs once; later calls return at once.
    /// </summary>
    public void Initialize()
    {
        if (_initialized)
        {
            return;
        }

        _initialized = true;

        InitializeVariables();

        SetSpriteDetails("SpriteCollections/buttons", 0);

        _text = this.gameObject.transform.GetComponentInChildren<tk2dTextMesh>();
        // don't check for existence, may not be any text in the button, in which case, it's fine
        LocalizeText();

        if (_text != null)
        {
            // Remembers the text's starting scale so hover scaling multiplies it instead of
            // compounding.
            _textScale = _text.transform.localScale.x;
        }
    }

    /// <summary>
    /// Tries to localize the preset text on make the button.
    /// First it checks if there is any text defined, if there is, it assumes it is text ID and tries to get the localized version. It applies it to the sprite if the localized version exists. If not, it leaves it as is.
    /// </summary>
    public void LocalizeText()
    {
        if (_text != null)
        {
            if (_text.text.Length > 0)
            {
                _text.text = Language.Get(_text.text);
                _text.Commit();
            }
        }
    }

    // use an ID key to find the text to load into the button
    public void SetTextWithId(string textID)
    {
        // Only replaces text when the button already had some, so empty text buttons stay empty.
        if (_text != null && _text.text.Length > 0)
        {
            _text.text = Language.Get(textID);
            _text.Commit();
        }
    }

    // directly set the text to the newtext
    public void SetText(string newtext)
    {
        if (_text != null)
        {
            _text.text = newtext;
            _text.Commit();
        }
    }

    /// <summary>
    /// Set the button properties through a window item. Used when creating buttons in a loop, but data is stored separately.
    /// </summary>
    /// <param name="buttonID">Button ID.</param>
    /// <param name="buttonName">Button name.</param>
    /// <param name="screenPos">Screen position.</param>
    /// <param name="worldZ">Z position level.</param>
    public void SetButtonData(string buttonID, string buttonName, Vector2 screenPos, float worldZ)
    {
        if (!_initialized)
        {
            Initialize();
        }

        _ID = buttonID;
        _data = ButtonDataManager.GetInstance().GetButtonData(_ID);
        Assertion.AssertNotNull(_data, buttonID + " data");

        this.gameObject.name = buttonName;
        _name = buttonName;

        if (_text != null)
        {
            _text.text = buttonName;
            _text.Commit();
        }

        SetPosition(screenPos.x, screenPos.y, worldZ);

        _state = ButtonState.NORMAL;
        // Shows the normal sprite directly since _state is set without calling SetState.
        SetDetailsQuick(collection, _data._normalSpriteId);
    }

    /// <summary>
    /// Sets the button data based on the button ID. Assuming the sprite loaded in the game scene is already the desired color state.
    /// </summary>
    /// <param name="buttonID">Button ID.</param>
    public void SetButtonData(string buttonID)
    {
        if (!_initialized)
        {
            Initialize();
        }

        _ID = buttonID;
        _data = ButtonDataManager.GetInstance().GetButtonData(_ID);
        Assertion.AssertNotNull(_data, buttonID + " data");

        SetDetailsQuick(collection, _data._normalSpriteId);
    }

    /// <summary>
    /// Initializes as a hoh button and retrieves button data.
    /// </summary>
    public void InitializeFromPrefab()
    {
        _initialized = true;

        InitializeVariables();

        // get the name of the button
        _name = this.gameObject.name;
        _text = this.gameObject.transform.GetComponentInChildren<tk2dTextMesh>();
        // As in Initialize, a button may have no text mesh child.
        if (_text != null)
        {
            _textScale = _text.transform.localScale.x;
        }
        // LOCALIZED TEXT
        LocalizeText();

        // if _data was already set from the HohWindow, don't bother, else, set _data
        if (Data == null)
        {
            if (_ID != null)
            {
                Data = ButtonDataManager.GetInstance().GetButtonData(_ID);
            }

            // Falls back to default data when the ID is missing or unknown, so _data is set before
            // the hover scale is read.
            if (Data == null)
            {
                Data = ButtonDataManager.GetInstance().GetDefaultButtonData();
            }
        }

        SetHitBox();
    }


    public void SetParent(GameObject parent)
    {
        this.gameObject.transform.parent = parent.transform;
    }

    public void SetButtonAsToggle(bool togglesetting)
    {
        _toggle = togglesetting;
        _toggleValue = false;
    }

    public void SetToggleValue(bool toggleValue)
    {
        _toggleValue = toggleValue;

        if (_toggleValue)
        {
            SetState(ButtonState.CLICK);
        }
        else
        {
            SetState(ButtonState.NORMAL);
        }
    }

    public void ReturnToNormalToggleState()
    {
        if (_toggleValue)
        {
            SetState(ButtonState.CLICK);
        }
        else
        {
            SetState(ButtonState.NORMAL);
        }
    }

    public bool GetToggleValue()
    {
        return _toggleValue;
    }

    // Update is called once per frame
    void Update()
    {
        // Scale rises from 1 to 1 + _hoverScale as _timer runs down, e.g. hover scale 0.1 at half
        // time gives 1.05.
        if (_animateUp)
        {
            _timer -= Time.deltaTime;
            if (_timer < 0)
            {
                _timer = 0;
                _animateUp = false;
            }

            float pvalue = 1 - (_timer / GlobalVariables.BUTTON_SCALE_TIME);
            float currentscale = 1 + (pvalue * _data._hoverScale);
            SetScale(currentscale);
            // ADD SCALE TO TEXT TOO
            SetTextScale(currentscale);
        }
        if (_animateDown)
        {
            _timer -= Time.deltaTime;
            if (_timer < 0)
            {
                _timer = 0;
                _animateDown = false;
            }

            // Mirrors scaling up: goes from 1 + _hoverScale back to 1.
            float pvalue = _timer / GlobalVariables.BUTTON_SCALE_TIME;
            float currentscale = 1 + (pvalue * _data._hoverScale);
            SetScale(currentscale);
            // ADD SCALE TO TEXT TOO
            SetTextScale(currentscale);
        }
    }

    // set the scale of the button text, if there is one
    public void SetTextScale(float scale)
    {
        if (_text != null)
        {
            float currentscalex = _textScale * scale;
            float currentscaley = currentscalex;
            // A negative x scale mirrors the text; y stays positive so it is not turned upside
            // down.
            if (currentscalex < 0)
            {
                currentscaley = Mathf.Abs(currentscalex);
            }
            _text.transform.localScale = new Vector3(currentscalex, currentscaley, 1);
        }
    }

    public void SetState(ButtonState state)
    {
        // don't do anything if it's the same state
        if (_state == state) return;

        ButtonState laststate = _state;

        // if the DISABLED STATE HAS CHANGED, RESET THE COLOR
        // this must be called first
        if (laststate == ButtonState.DISABLED)
        {
            SetColor(_originalColor);
        }

        switch (state)
        {
            case ButtonState.NORMAL:
            default:
                SwitchCollectionAndSprite(collection, _data._normalSpriteId);
                // if it was already in HOVER or CLICK state, need to scale down for NORMAL
                if (laststate == ButtonState.HOVER || laststate == ButtonState.CLICK)
                {
                    StartScaleDown();
                }
                break;
            case ButtonState.HOVER:
                SwitchCollectionAndSprite(collection, _data._hoverSpriteId);
                // Scales up only from NORMAL, so moving between HOVER and CLICK keeps the enlarged
                // size.
                if (laststate == ButtonState.NORMAL)
                {
                    StartScaleUp();
                }
                break;
            case ButtonState.CLICK:
                SwitchCollectionAndSprite(collection, _data._clickSpriteID);
                if (laststate == ButtonState.NORMAL)
                {
                    StartScaleUp();
                }
                break;
            case ButtonState.DISABLED:
                // Saves the colour so leaving DISABLED can restore it.
                _originalColor = this.color;
                SetColor(new Color(.1f, .1f, .1f, 1f));
                break;
        }


        _state = state;
    }

    public void SetToDefault()
    {
        _state = ButtonState.NORMAL;
        SwitchCollectionAndSprite(collection, _data._normalSpriteId); 
    }

    /// <summary>
    /// Animation to scale the button up on hover.
    /// </summary>
    public void StartScaleUp()
    {
        AppManager.GetInstance().PlaySFX("button_hover", false);

        // The hover sound plays even when there is no scale animation.
        if (_data._hoverScale == 0.0f) return;

        _animateDown = false;
        _animateUp = true;
        _timer = GlobalVariables.BUTTON_SCALE_TIME;

        // Starting from 1 keeps the animation from jumping if a scale-down was still running.
        SetScale(1.0f);
    }

    /// <summary>
    /// Animation to scale the button down on mouse move away.
    /// </summary>
    public void StartScaleDown()
    {
        if (_data._hoverScale == 0.0f) return;

        _animateDown = true;
        _animateUp = false;
        _timer = GlobalVariables.BUTTON_SCALE_TIME;

        SetScale(1.0f + _data._hoverScale);
    }

    public ButtonState GetState()
    {
        return _state;
    }

    public bool MouseDown(float x, float y)
    {
        if (!this.gameObject.active) return false;
        if (IsDisabled()) return false;

        _downHit = HitTest(x, y);
        if (_downHit)
        {
            if (_toggle)
            {
                SetToggleValue(true);
            }
            else
            {
                // Records the press; the pressed event fires only on release over the button.
                SetState(ButtonState.CLICK);
            }
        }
        return _downHit;
    }

    public bool MouseDownCollider(float x, float y)
    {
        if (!this.gameObject.active) return false;
        if (IsDisabled()) return false;

        _downHit = ColliderHitTest(x, y);
        if (_downHit)
        {
            if (_toggle)
            {
                SetToggleValue(true);
            }
            else
            {
                SetState(ButtonState.CLICK);
            }
        }
        return _downHit;
    }

    public bool MouseMove(float x, float y)
    {
        if (!this.gameObject.active) return false;
        if (IsDisabled()) return false;

        bool hit = HitTest(x, y);
        if (_toggle)
        {
            if (!hit)
            {
                ReturnToNormalToggleState();
            }
            else
            {
                SetState(ButtonState.HOVER);
            }
        }
        else
        {
            // A non-toggle button returns to NORMAL when the pointer leaves and goes to CLICK on
            // re-entry while still held.
            if (_state != ButtonState.NORMAL && !hit)
            {
                SetState(ButtonState.NORMAL);
            }
            else if (_state == ButtonState.NORMAL && hit)
            {
                if (_downHit)
                {
                    SetState(ButtonState.CLICK);
                }
                else
                {
                    SetState(ButtonState.HOVER);
                }
            }
        }

        return hit;
    }

    public bool MouseMoveCollider(float x, float y)
    {
        if (!this.gameObject.active) return false;
        if (IsDisabled()) return false;

        bool hit = ColliderHitTest(x, y);
        if (_toggle)
        {
            if (!hit)
            {
                ReturnToNormalToggleState();
            }
            else
            {
                SetState(ButtonState.HOVER);
            }
        }
        else
        {
            if (_state != ButtonState.NORMAL && !hit)
            {
                SetState(ButtonState.NORMAL);
            }
            else if (_state == ButtonState.NORMAL && hit)
            {
                if (_downHit)
                {
                    SetState(ButtonState.CLICK);
                }
                else
                {
                    SetState(ButtonState.HOVER);
                }
            }
        }

        return hit;
    }

    public bool MouseUp(float x, float y)
    {
        if (!this.gameObject.active) return false;
        if (IsDisabled()) return false;

        bool hit = false;
        if (_toggle)
        {
            ReturnToNormalToggleState();
        }
        else
        {
            // The visual state resets before the hit check, whether or not the release counts as a
            // press.
            SetState(ButtonState.NORMAL);
        }

        // A press counts only when both down and up hit the button.
        if (_downHit)
        {
            if (HitTest(x, y))
            {
                hit = true;
                if (_buttonPressedEvent != null)
                {
                    _buttonPressedEvent();
                }
                AppManager.GetInstance().PlaySFX("button_click", false);
            }
        }

        _downHit = false;
        return hit;
    }

    public bool MouseUpCollider(float x, float y)
    {
        if (!this.gameObject.active) return false;
        if (IsDisabled()) return false;

        bool hit = false;
        if (_toggle)
        {
            ReturnToNormalToggleState();
        }
        else
        {
            SetState(ButtonState.NORMAL);
        }

        if (_downHit)
        {
            if (ColliderHitTest(x, y))
            {
                hit = true;
                if (_buttonPressedEvent != null)
                {
                    _buttonPressedEvent();
                }
                AppManager.GetInstance().PlaySFX("button_click", false);
            }
        }

        _downHit = false;
        return hit;
    }

    /// <summary>
    /// Hit test that ignores the disabled state.
    /// </summary>
    public bool DisabledHitTest(float x, float y)
    {
        return HitTest(x, y);
    }

    public void SetDisabled(bool disable = true)
    {
        if (disable)
        {
            SetState(ButtonState.DISABLED);
        }
        else
        {
            SetState(ButtonState.NORMAL);
        }
    }

    public void SetVisible(bool visibility)
    {
        this.gameObject.SetActiveRecursively(visibility);
    }

    public bool IsDisabled()
    {
        return _state == ButtonState.DISABLED;
    }
}

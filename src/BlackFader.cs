/*
 * Fades a child sprite named "sprite" between transparent and _maxAlpha over _fadeSpeed seconds,
 * using a timer that Update advances each frame. Show and Hide only pick a direction and a
 * starting timer. Update sets the alpha and moves the state to SHOWN or HIDDEN, firing the
 * matching delegate once when the fade completes.
 */
using UnityEngine;

public class BlackFader : MonoBehaviour
{
    private const float _FADETIME = 0.33f;
    /// <summary>
    /// Seconds into the fade, from 0 (transparent) to _fadeSpeed (at _maxAlpha); both directions
    /// share it, so a reversal continues from the current opacity.
    /// </summary>
    private float _timer;

    public BlackFadeState _state;
    private GMSprite _sprite;

    public delegate void OnBlackHideEvent();
    public delegate void OnBlackShowEvent();

    public OnBlackHideEvent _onBlackHideEvent;
    public OnBlackShowEvent _onBlackShowEvent;

    public float _fadeSpeed = _FADETIME;
    public float _maxAlpha = 1.0f;

	// Use this for initialization
    void Awake()
    {

        _fadeSpeed = _FADETIME;
        _timer = 0.0f;
        _state = BlackFadeState.HIDDEN;

        // find sprite
        Transform pic_tr = this.gameObject.transform.FindChild("sprite");
        _sprite = pic_tr.gameObject.GetComponent<GMSprite>();
        Assertion.AssertNotNull(_sprite, "black fader sprite");
	}
    /// <summary>
    /// Restores the default duration after a caller has changed the public _fadeSpeed.
    /// </summary>
    public void ResetSpeed()
    {
        _fadeSpeed = _FADETIME;
    }

    public void SetAlpha(float a)
    {
        _sprite.SetAlpha(a);
    }

    // set the z position of the animator
    public void SetZLayer(float z)
    {
        Vector3 newpos = this.gameObject.transform.localPosition;
        newpos.z = z;
        this.gameObject.transform.localPosition = newpos;
    }

    public void Show()
    {
        // Repeated Show calls are ignored, so a running fade-in is not restarted.
        if (_state == BlackFadeState.FADING_IN || _state == BlackFadeState.SHOWN) return;
        if (_state == BlackFadeState.HIDDEN)
        {
            _timer = 0;
            _sprite.SetAlpha(0);
        }
        else
        {
            // Mid fade-out, keep the current timer so the fade-in starts from the present alpha;
            // clamping keeps it in range if _fadeSpeed changed.
            _timer = Mathf.Clamp(_timer, 0, _fadeSpeed);
        }
        _state = BlackFadeState.FADING_IN;
    }

    public void Hide()
    {
        if (_state == BlackFadeState.FADING_OUT || _state == BlackFadeState.HIDDEN) return;
        if (_state == BlackFadeState.SHOWN)
        {
            // From fully shown, start the countdown at the top so alpha falls from _maxAlpha to 0.
            _timer = _fadeSpeed;
            _sprite.SetAlpha(_maxAlpha);
        }
        else
        {
            _timer = Mathf.Clamp(_timer, 0, _fadeSpeed);
        }
        _state = BlackFadeState.FADING_OUT;
    }

	// Update is called once per frame
    void Update()
    {
        if (_state == BlackFadeState.FADING_OUT)
        {
            _timer -= Time.deltaTime;
            if (_timer <= 0)
            {
                _timer = 0.0f;

                // The state changes before the delegate runs, so a handler that calls Show sees
                // HIDDEN and starts a fresh fade.
                _state = BlackFadeState.HIDDEN;
                if (_onBlackHideEvent != null) _onBlackHideEvent();
            }
            // Alpha is proportional to the timer: with _fadeSpeed 0.33 and _timer 0.165, alpha is
            // half of _maxAlpha.
            _sprite.SetAlpha((_maxAlpha * (_timer)) / _fadeSpeed);
        }
        else if (_state == BlackFadeState.FADING_IN)
        {
            _timer += Time.deltaTime;
            if (_timer >= _fadeSpeed)
            {
                _timer = _fadeSpeed;

                _state = BlackFadeState.SHOWN;
                if (_onBlackShowEvent != null) _onBlackShowEvent();
            }
            _sprite.SetAlpha((_maxAlpha * (_timer)) / _fadeSpeed);
        }
    }
}

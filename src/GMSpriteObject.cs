/*
 * Adds pointer input and simple animations to the GMSprite on the same object. A caller forwards
 * pointer events through MouseMove, MouseDown and MouseUp. A press counts only when the latest
 * MouseMove found the pointer inside the hit box. Update drives a small state machine: ROTATING
 * and TRANSLATING step toward a target each frame and then return to IDLE through _onIdle,
 * SELECTED is a drag in progress, and hover and click input is handled only in IDLE. Each hover
 * setter replaces _onHoverIn and _onHoverOut, so one hover behaviour is active at a time.
 */
using UnityEngine;

[RequireComponent(typeof(GMSprite))]
public class GMSpriteObject : MonoBehaviour
{
    public GMSprite _sprite;
    public SpriteEvent _onPress;
    public SpriteEvent _onClick;
    public SpriteEvent _onIdle;
    public SpriteEvent _onHoverIn;
    public SpriteEvent _onHoverOut;
    public SpriteEvent _onSelect;
    public SpriteEvent _onDeselect;
    protected bool _pressed;
    protected bool _pressCalled;
    protected bool _mouseIn;
    private bool _draggable;
    /// <summary>
    /// Offset from the grab point to the sprite's position, kept for the whole drag.
    /// </summary>
    private Vector2 dragPosition;
    private SpriteDetails hoverSprite;
    /// <summary>
    /// Sprite details read in Awake and restored when the hover sprite is left.
    /// </summary>
    private SpriteDetails normalSprite;
    protected SpriteObjectState _state;

    public float rotationSpeed = 270.0f;
    public float translationSpeed = 36f;
    private float _targetAngle;
    private float _sourceAngle;
    protected Vector2 _targetPosition;
    protected Vector2 _sourcePosition;
    /// <summary>
    /// Progress of the running animation from 0 to 1; Rotate and Translate reset it.
    /// </summary>
    protected float _interp;
    private bool rotateClockwise;
    protected float pressTime;
    private Color _hoverColor;
    private bool _hasHoverEffect;
    private float _hoverScale = 1.0f;

    public delegate void SpriteEvent(GMSpriteObject obj);

    public void Awake()
    { 
        _sprite = GetComponent<GMSprite>();
        // Builds the hit box as soon as the component wakes, so hit tests work before any other
        // call.
        _sprite.SetHitBox();
        normalSprite = _sprite.GetSpriteDetails();
        State = SpriteObjectState.IDLE;
        _hasHoverEffect = false;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Long press: while the press is held, time adds up, and after 0.5 s _onPress fires once;
        // MouseUp clears the flag and the timer for the next press.
        if (_pressed && !_pressCalled)
        {
            pressTime += Time.deltaTime;
            if (_onPress != null && pressTime > .5f)
            {
                _onPress(this);
                _pressCalled = true;
            }
        }

        switch (_state)
        {
            case SpriteObjectState.ROTATING:
                // Rotation lasts delta / rotationSpeed. At 270 deg/s, a 90 degree turn takes 1/3
                // s. Each frame turns by its own share of that time.
                // Clockwise, the turn is the way down from the source to the target, through 0 if needed.
                float deltaAngle = rotateClockwise ? Mathf.Repeat(_sourceAngle - _targetAngle, 360.0f) : _targetAngle - _sourceAngle;
                float deltaTime = deltaAngle / rotationSpeed;
                float deltaInterp = Time.deltaTime / deltaTime;
                Vector3 rotationUnit = rotateClockwise ? Vector3.back : Vector3.forward;
                _interp += deltaInterp;
                if (_interp < 1.0f)
                {
                    gameObject.transform.Rotate(rotationUnit, deltaAngle * deltaInterp);
                }
                else
                {
                    // On the last frame the sprite rotates by whatever remains, reaching the
                    // target exactly before the hit box is refreshed.
                    gameObject.transform.Rotate(Vector3.forward, _targetAngle - CurrentAngle);
                    _sprite.UpdateHitBox();
                    State = SpriteObjectState.IDLE;
                    if (_onIdle != null)
                    {
                        _onIdle(this);
                    }
                }

                break;
            case SpriteObjectState.TRANSLATING:
                // Duration is distance over speed: 72 pixels at 36 px/s take 2 s. A zero distance
                // makes the step infinite, so the move ends on the first frame.
                Vector2 deltaPos = _targetPosition - _sourcePosition;
                float tdeltaTime = deltaPos.magnitude / translationSpeed;
                _interp += Time.deltaTime / tdeltaTime;
                if (_interp < 1.0f)
                {
                    _sprite.SetPosition(
                        _sourcePosition.x + (deltaPos.x * _interp),
                        _sourcePosition.y + (deltaPos.y * _interp));
                }
                else
                {
                    _sprite.SetPosition(_targetPosition);
                    _sprite.UpdateHitBox();
                    _state = SpriteObjectState.IDLE;
                    if (_onIdle != null)
                    {
                        _onIdle(this);
                    }
                }
                break;
			// Selection has no per-frame work; dragging moves the sprite in MouseMove.
			case SpriteObjectState.SELECTED:
				break;
        }
    }

    public bool IsPressed
    {
        get { return _pressed; }
    }

    public bool IsMouseIn
    {
        get { return _mouseIn; }
    }

    public bool IsDraggable
    {
        get { return _draggable; }
    }

    public bool Draggable
    {
        set { _draggable = value; }
    }

    public float CurrentAngle
    {
        get { return gameObject.transform.rotation.eulerAngles.z; }
    }

    public Vector2 CurrentPosition
    {
        get { return _sprite.GetPosition(); }
    }

    public Vector2 CurrentPositionAbsolute
    {
        get { return _sprite.GetAbsolutePosition(); }
    }

    public void SetHoverEffect(Color highlight, bool useHover = true)
    {
        _hasHoverEffect = useHover;
        if (_hasHoverEffect)
        {
            _hoverColor = highlight;
            // Replaces any hover sprite or hover scale callbacks with the colour highlight.
            _onHoverIn = SetHighlight;
            _onHoverOut = RemoveHighlight;
        }
        else
        {
            RemoveHoverEffect();
        }
    }

    public void SetHighlight(GMSpriteObject obj)
    {
        _sprite.SetColor(_hoverColor);
    }

    public void RemoveHighlight(GMSpriteObject obj)
    {
        // Sets a white tint; GMSprite.SetColor keeps the current alpha.
        _sprite.SetColor(new Color(1, 1, 1, 1));
    }


    public void RemoveHoverEffect()
    {
        _hasHoverEffect = false;
        _hoverColor = new Color(1, 1, 1, 1);
        _onHoverIn = null;
        _onHoverOut = null;
    }

    public bool MouseDown(float x, float y)
    {
        if (gameObject.active == false || _state != SpriteObjectState.IDLE)
        {
            return false;
        }
        // Uses _mouseIn from the last MouseMove rather than testing x and y here.
        _pressed = _mouseIn;
		if (_pressed && _draggable)
		{
			// Drag start: the absolute position is kept for GetOriginalPosition, and the offset
			// keeps the grab point under the pointer. A sprite at (100, 100) pressed at (90, 95)
			// gets offset (10, 5), so a move to (200, 200) places it at (210, 205).
			_sourcePosition = GetAbsolutePosition();
			dragPosition = GetAbsolutePosition() - new Vector2(x, y);
			SetSelected(true);
		}
        return _pressed;
    }

    public void MouseMove(float x, float y, bool useCollider = false)
    {
        if (gameObject.active == false)
        {
            return;
        }
        // Hover is checked only while IDLE, and the callbacks fire only when the inside state
        // changes, not on every move.
        if (_state == SpriteObjectState.IDLE)
        {
            bool oldMouseIn = _mouseIn;
            if (useCollider)
            {
                // The collider test uses the current mouse position rather than x and y.
                _mouseIn = _sprite.ColliderHitTest(x, y);
            }
            else
            {
                _mouseIn = _sprite.HitTest(x, y);
            }
            if (_mouseIn && !oldMouseIn)
            {
                if (_onHoverIn != null)
                {
                    _onHoverIn(this);
                }
            }
            if (!_mouseIn && oldMouseIn)
            {
                if (_onHoverOut != null)
                {
                    _onHoverOut(this);
                }
            }
        }
		else if (_state == SpriteObjectState.SELECTED && _draggable)
		{
			// SetPosition(Vector2) rebuilds the hit box from the bounds on every move, replacing
			// any custom box.
			SetPosition(new Vector2(x, y) + dragPosition);
		}
    }

    public bool MouseUp(float x, float y)
    {
        if (gameObject.active == false)
        {
            return false;
        }
		// Ending a drag deselects the sprite and reports the release as handled, but never fires
		// _onClick.
		if (_state == SpriteObjectState.SELECTED && _draggable)
		{
			_pressed = false;
			_pressCalled = false;
			pressTime = 0.0f;
			SetSelected(false);
			return true;
		}
		if (_state == SpriteObjectState.IDLE)
        {
            bool actionPerformed = false;
            
            // A click needs the press and the last known pointer position both inside the hit box.
            if (_pressed && _mouseIn)
            {
                actionPerformed = true;
                if (_onClick != null)
                {
                    _onClick(this);
                }
            }

            _pressed = false;
            _pressCalled = false;
            pressTime = 0.0f;
            return actionPerformed;
        }
        // While rotating or translating, the release is ignored and _pressed stays as it was.
        return false;
    }

    public void Rotate(float targetAngle)
    {
        State = SpriteObjectState.ROTATING;
        // A negative angle means a clockwise turn to the absolute angle |targetAngle|; a positive
        // angle turns counter-clockwise by that amount. At 90 degrees, Rotate(-30) turns clockwise
        // to 30, and Rotate(45) turns to 135.
        rotateClockwise = targetAngle < 0.0f;
        _sourceAngle = CurrentAngle;
        if (rotateClockwise)
        {
            _targetAngle = Mathf.Abs(targetAngle);
        }
        else
        {
            _targetAngle = CurrentAngle + (targetAngle);
        }
        _interp = 0.0f;
    }

    public void Translate(Vector2 targetPosition)
    {
        State = SpriteObjectState.TRANSLATING;
        // The source comes from the local position, while each animation step places the sprite
        // absolutely, so the two agree only when the parent adds no offset; TranslateFromAbsolute
        // starts from the absolute position instead.
        _sourcePosition = CurrentPosition;
        _targetPosition = targetPosition;
        _interp = 0;
    }

    public void TranslateFromAbsolute(Vector2 targetPosition)
    {
        State = SpriteObjectState.TRANSLATING;
        _sourcePosition = CurrentPositionAbsolute;
        _targetPosition = targetPosition;
        _interp = 0;
    }

    public void OnHoverChangeSprite(GMSpriteObject obj = null)
    {
        // Acts only once SetHoverSprite has given both a collection and a name.
        if (hoverSprite._collection != null && hoverSprite._name != null)
        {
            if (_mouseIn)
            {
                // SetSpriteDetails reloads the sprite and rebuilds the hit box from its bounds.
                SetSpriteDetails(hoverSprite._collection, hoverSprite._name);
            }
            else
            {
                SetSpriteDetails(normalSprite._collection, normalSprite._name);
            }
        }
    }

    public void OnHoverScale(GMSpriteObject obj = null)
    {
        if (_mouseIn)
        {
            // GMSprite.SetScale resizes the hit box too, so the hover-out test runs against the
            // enlarged box.
            _sprite.SetScale(_hoverScale);
        }
        else
        {
            _sprite.SetScale(1.0f);
        }
    }

    public void SetSpriteDetails(string collectionname, string image)
    {
        _sprite.SetSpriteDetails(collectionname, image);
    }

    public void SetHoverSprite(string collectioname, string image)
    {
        hoverSprite = default(SpriteDetails);
        hoverSprite._collection = collectioname;
        hoverSprite._name = image;
        _onHoverIn = OnHoverChangeSprite;
        _onHoverOut = OnHoverChangeSprite;
    }

    public void SetHoverScale(float scale)
    {
        _hoverScale = scale;
        _onHoverIn = OnHoverScale;
        _onHoverOut = OnHoverScale;
    }

    public void SetPosition(float pixelX, float pixelY)
    {
        // Unlike the Vector2 overload, this moves only the box centre; the box size and the custom
        // flag are kept.
        _sprite.SetPosition(pixelX, pixelY);
    }

    public void SetPosition(Vector2 position)
    {
        _sprite.SetPosition(position.x, position.y);
        _sprite.SetHitBox();
    }

    public Vector2 GetPosition()
    {
        return _sprite.GetPosition();
    }

    public Vector2 GetAbsolutePosition()
    {
        return _sprite.GetAbsolutePosition();
    }

    public Vector2 GetOriginalPosition()
    {
        return _sourcePosition;
    }

    public void SetEnabled(bool value)
    {
        gameObject.active = value;
    }

	public void SetSelected(bool value)
	{
		// Only a change of selection fires _onSelect or _onDeselect; repeated calls do nothing.
		if (value && State != SpriteObjectState.SELECTED)
		{
			State = SpriteObjectState.SELECTED;
			if (_onSelect != null)
			{
				_onSelect(this);
			}
		}
		else if (!value && State == SpriteObjectState.SELECTED)
		{
			State = SpriteObjectState.IDLE;
			if (_onDeselect != null)
			{
				_onDeselect(this);
			}
		}
	}
    public bool HitTest(GMSpriteObject other)
    {
        // Overlap test of the two hit boxes, each built on first use if missing.
        return _sprite.GetHitBox().collide(other._sprite.GetHitBox());
    }
    public bool HitTest(GMSprite other)
    {
        return _sprite.GetHitBox().collide(other.GetHitBox());
    }
    public GmBox GetHitBox()
    {
        return _sprite.GetHitBox();
    }
    public void SetHitBox(Vector2 center, Vector2 size)
    {
        _sprite.SetHitBox(center, size);
    }
    public SpriteObjectState State
    {
        get { return _state; }
        set { _state = value; }
    }
    public void SetColor(Color sprcolor)
    {
        if (_sprite != null)
		{
			_sprite.SetColor(sprcolor);
		}
    }

    public void UpdateHitBox()
    {
        _sprite.UpdateHitBox();
    }
    public static GMSpriteObject CreateSprite(string collection, string image, Transform parent = null, int zPosition = 0)
    {
        // The object is created at z = zPosition and named after the image before the sprite is
        // loaded; a parent, if given, is attached afterwards.
        GameObject obj = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GMSpriteObject"), new Vector3(0, 0, zPosition), Quaternion.identity);
        obj.name = image;
        obj.GetComponent<GMSprite>().SetSpriteDetails(collection, image);
        if (parent != null)
        {
            obj.transform.parent = parent;
        }
        return obj.GetComponent<GMSpriteObject>();
    }

    void OnDrawGizmos()
    {
        // Editor aid: outlines the hit box bounds.
        if (_sprite != null)
        {
            Bounds b = _sprite.GetWorldBounds();
            Gizmos.DrawWireCube(b.center, b.size);
        }
    }
}

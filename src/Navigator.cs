/*
 * A dial whose pointer child rotates about Z between -64 and 64 degrees. It is moved by dragging
 * its button or by pressing anywhere on the bg sprite. The angle maps to a 0–1 ratio, 0 at 64° and
 * 1 at -64°. WorldMap reads the ratio with GetAngleRatio and writes it back with SetAngleFromMap,
 * which keeps the dial and the map rotation in step. MouseUp ends the drag and reports whether one
 * was in progress.
 */
using UnityEngine;

public class Navigator : MonoBehaviour
{
    private const float _MAX_ANGLE = 64f;
    private const float _MIN_ANGLE = -64f;
    
    private Button _button;
    private GMSprite _bg;
    private GameObject _pointer;
    private bool _drag;
    private bool _inNavigator;

    /// <summary>
    /// _origPos is the pointer pivot in screen space. _basePos lies 10 screen units to its right,
    /// which gives the horizontal reference side used by UpdateAngle.
    /// </summary>
    private Vector2 _origPos;
    private Vector2 _basePos;
    private float _angle;
    private Vector3 _angleAxis = new Vector3(0.0f, 0.0f, 1.0f);

    private void Awake()
    {
        Transform pointerTransform = this.gameObject.transform.FindChild("pointer");
        Assertion.AssertNotNull(pointerTransform, "navigator pointer");
        _pointer = pointerTransform.gameObject;

        _origPos = ScreenUtils.WorldToScreen(_pointer.transform.position);
        _basePos = _origPos;
        _basePos.x += 10f;
        
        _button = _pointer.GetComponentInChildren<Button>();
        _button.InitializeFromPrefab();
        _button.SetText(string.Empty);

        Transform bgTransform = this.gameObject.transform.FindChild("bg");
        Assertion.AssertNotNull(pointerTransform, "navigator bg");
        _bg = bgTransform.gameObject.GetComponent<GMSprite>();
        _bg.SetHitBox();

        // Starts at the top limit, which is ratio 0.
        SetAngle(_MAX_ANGLE);
        _drag = false;

    }
    
    private void Start()
    {
    }
    
    private void Update()
    {
    }
    
    public bool MouseDown(float x, float y)
    {
        // A press on the button takes priority. A press elsewhere on bg first jumps the pointer
        // toward the press, then starts a drag.
        _drag = _button.MouseDown(x, y);

        _inNavigator = _bg.HitTest(x, y);
        if(!_drag && _inNavigator)
        {
            UpdateAngle(x, y);
            _drag = true;
        }

        return _drag;
    }
    
    public void MouseMove(float x, float y)
    {
        _button.MouseMove(x, y);

        if(_drag)
        {
            UpdateAngle(x, y);
        }
    }
    
    public bool MouseUp(float x, float y)
    {
        _button.MouseUp(x, y);

        if(_drag)
        {
            UpdateAngle(x, y);
        }

        bool ret = _drag;
        _drag = false;
        _inNavigator = false;
        return ret;
    }

    private void UpdateAngle(float x, float y)
    {
        Vector2 point = new Vector2(x, y);
        float sideC = 10.0f;
        float sideA = Vector2.Distance(point, _basePos);
        float sideB = Vector2.Distance(_origPos, point);
        // Law of cosines on the triangle origPos, basePos and the point, with sideC the known
        // 10-unit base. It gives the angle at origPos from the horizontal reference, from 0 to
        // 180. For a point straight above origPos, sideA² = sideB² + 100, so the cosine is 0, the
        // angle is 90, and after the shift it becomes 0.
        float angle = Mathf.Acos((sideC*sideC + sideB*sideB - sideA*sideA) / (2f*sideB*sideC)) * 180f / Mathf.PI;
        angle -= 90f;

        SetAngle(angle);
    }

    private void SetAngle(float angle)
    {
        _angle = Mathf.Clamp(angle, _MIN_ANGLE, _MAX_ANGLE);
        _pointer.transform.localRotation = Quaternion.AngleAxis(_angle, _angleAxis);
        // Puts the button back to zero world rotation so it stays upright while the pointer turns,
        // then refreshes its hit box.
        _button.transform.rotation = Quaternion.AngleAxis(0, _angleAxis);
        _button.UpdateHitBox();
    }

    public void SetAngleFromMap(float angleRatio)
    {
        // 128 is the full span from 64 to -64. For example, ratio 0.25 gives 64 - 32 = 32°.
        float value = angleRatio * 128f;
        SetAngle(_MAX_ANGLE - value);
    }

    public float GetAngleRatio()
    {
        // Inverse of SetAngleFromMap: 32° gives (64 - 32) / 128 = 0.25.
        return (_MAX_ANGLE - _angle) / 128f;
    }

    public bool IsDragged()
    {
        return _drag;
    }
    
    public bool InNavigator()
    {
        return _inNavigator;
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carries its GameObject along a path of screen points at a fixed speed, one point after the
/// other, and tells its owner when the last point is reached.
/// </summary>
public class MoveEntity : MonoBehaviour
{
    public delegate void ArrivedEvent();

    /// <summary>
    /// Screen position in pixels; the transform follows it.
    /// </summary>
    public Vector2 _position;
    public List<Vector2> _path = new List<Vector2>();
    /// <summary>
    /// Pixels per second.
    /// </summary>
    public float _speed = 200f;
    public bool _paused;
    /// <summary>
    /// Set while the owner still has to come in through the door; clicks on the floor wait for it.
    /// </summary>
    public bool _checkDoor = true;
    /// <summary>
    /// When set, z follows the screen y so lower characters draw in front.
    /// </summary>
    public bool _withLayerAdjust = true;
    public ArrivedEvent _arrivedEvent;

    public void SetPosition(float x, float y)
    {
        _path.Clear();
        _position = new Vector2(x, y);
        UpdateTransform();
    }

    public void GoToPoint(float x, float y)
    {
        _path.Clear();
        _path.Add(new Vector2(x, y));
    }

    public void Stop()
    {
        _path.Clear();
    }

    public bool IsMoving()
    {
        return _path.Count > 0;
    }

    public void SetZLayer(float z)
    {
        Vector3 pos = transform.localPosition;
        pos.z = z;
        transform.localPosition = pos;
    }

    // Starts from where the object stands.
    void Start()
    {
        _position = ScreenUtils.WorldToScreen(transform.position);
    }

    void Update()
    {
        // A paused game holds everyone where they stand.
        if(_paused || _path.Count == 0 || Singleton.GetInstance().CheckPause())
        {
            return;
        }

        float step = _speed * Time.deltaTime;
        Vector2 toTarget = _path[0] - _position;

        if(toTarget.magnitude <= step)
        {
            _position = _path[0];
            _path.RemoveAt(0);
            UpdateTransform();

            // The event fires once, on the frame the last point is reached.
            if(_path.Count == 0 && _arrivedEvent != null)
            {
                _arrivedEvent();
            }
            return;
        }

        _position += toTarget.normalized * step;
        UpdateTransform();
    }

    public void UpdateTransform()
    {
        transform.position = ScreenUtils.ScreenToWorld(_position.x, _position.y, transform.position.z);

        if(_withLayerAdjust)
        {
            ScreenUtils.AdjustLayering(gameObject);
        }
    }
}

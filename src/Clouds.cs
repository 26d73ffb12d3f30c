/*
 * Swings a cloud along an arc by rotating it about its local z axis from _startAngle to _endAngle
 * at a slow random speed. At the end of the arc it snaps back to the start and picks a new speed.
 */
using System;

using UnityEngine;

public class Clouds : MonoBehaviour
{
    private const float _MIN_SPEED = 0.3f;
    
    public float _timer;
    public float _speed = 1f;
    public float _startAngle = -33f;
    public float _endAngle = 20;

    private float _ratio;

    private Vector3 _rotationAxis = new Vector3( 0f, 0f, 1f );

    public float _travelTime = 10;

    private void Awake()
    {
        RestartCloud();
        // Starts each cloud partway along its arc so that clouds do not move in step.
        _timer = UnityEngine.Random.value * _travelTime;
    }

    // Use this for initialization
    void Start()
    {
    }

    void RestartCloud()
    {
        // Speed falls between 0.3 and 0.6 degrees per second. At 0.5 the 53-degree arc takes 106
        // seconds.
        _speed = ( UnityEngine.Random.value * _MIN_SPEED ) + _MIN_SPEED;
        _travelTime = ( _endAngle - _startAngle ) / _speed;
        _timer = 0f;
        _ratio = 0f;
    }

	// Update is called once per frame
	void Update ()
    {
        _timer += Time.deltaTime;
        _ratio = _timer / _travelTime;

        if( _ratio >= 1 )
        {
            RestartCloud();
        }

        float angle = ( _endAngle - _startAngle ) * _ratio + _startAngle;
        gameObject.transform.localRotation = Quaternion.AngleAxis( angle, _rotationAxis );
	}
}

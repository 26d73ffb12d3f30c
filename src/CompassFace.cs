/*
 * Rocks a compass face about its z axis around 40 degrees. Each swing heads for a random target on
 * the side opposite the last one, at a starting speed that decays every frame. A new swing begins
 * once the target is passed or the speed drops to 1 degree per second or less.
 */
using System;

using UnityEngine;

public class CompassFace : MonoBehaviour
{
    private const float _MID_ANGLE = 40f;
    private const float _DELTA_ANGLE = 60f;
    private const float _DECCELERATION = 0.998f;

    private float _currentAngle;
    private float _targetAngle;
    private Vector3 _axis = new Vector3( 0f, 0f, 1f );
    private float _speed;
    private float _direction = 1f;

	void Awake()
	{
        _currentAngle = gameObject.transform.localRotation.eulerAngles.z;
	}

    // Use this for initialization
    void Start()
    {
        _currentAngle = gameObject.transform.localRotation.eulerAngles.z;
    }

    // Update is called once per frame
    void Update()
    {
        if( _speed > 1f )
        {
            float dist = _direction * _speed * Time.deltaTime;
            _currentAngle += dist;
            gameObject.transform.localRotation = Quaternion.AngleAxis( _currentAngle, _axis );

            // Decay is applied per frame, not per second. Starting from 30, about 1700 frames
            // bring the speed below 1.
            _speed *= _DECCELERATION;

            if( _direction > 0f )
            {
                if( _currentAngle >= _targetAngle )
                {
                    SetTargetAngle();
                }
            }
            else
            {
                if( _currentAngle <= _targetAngle )
                {
                    SetTargetAngle();
                }
            }
        }
        else
        {
            // On the first frame the speed is still 0, so this picks the first target with
            // direction -1.
            SetTargetAngle();
        }
    }

    private void SetTargetAngle()
    {
        _direction *= -1;
        // The target lies 36 to 60 degrees from 40 on the new side, so between -20 and 4, or
        // between 76 and 100. The speed is 30 to 50 degrees per second.
        _targetAngle = _MID_ANGLE + ( _direction * ( ( UnityEngine.Random.value * 0.4f ) + 0.6f ) * _DELTA_ANGLE );
        _speed = 30 + ( ( UnityEngine.Random.value * 20 ) );
    }
}

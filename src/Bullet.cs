/*
 * Moves a thrown projectile in a straight line from a start point toward a target SCREENHEIGHT
 * away, at a speed read from the graveyard constants. Its owner drives it by calling UpdateBullet;
 * Update is empty. SetTarget arms a hidden bullet, optionally after a delay. The bullet hides
 * itself when it reaches the ±1.33 by ±1 world bounds or finishes its travel time. SetExplosion
 * switches to a one-second particle state before hiding.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    /// <summary>
    /// World-space bounds used by CheckIfOutside; touching any edge counts as outside.
    /// </summary>
    private const float _MINX = -1.33f;
    private const float _MAXX = 1.33f;
    private const float _MINY = -1f;
    private const float _MAXY = 1f;

    public GMSprite _sprite;
    public GMParticles _particles;

    public float _speed;
    public BulletState _state;
    /// <summary>
    /// Last lerped position in screen coordinates, returned by GetPosition.
    /// </summary>
    public Vector2 _currentPos;
    private Vector2 _target;
    private Vector2 _start;
    private float _time;
    private float _travelTime;
    private float _goalDistance;
    /// <summary>
    /// Seconds left before a hidden bullet appears; zero or less means none is pending.
    /// </summary>
    private float _delay;

    private bool _paused;

    // Use this for initialization
    void Awake()
    {
        _sprite = this.gameObject.GetComponentInChildren<GMSprite>();

        _particles = new GMParticles("stonehit");
        _particles._gameObject.transform.parent = this.gameObject.transform;
        _particles._gameObject.transform.localPosition = new Vector3(0, 0, -1);
        _particles.Stop();

        _speed = GMDataManager.GetInstance().GetGraveyardConstant("stonedef_bulletspeed");
        _state = BulletState.HIDDEN;

        _delay = 0;
        _paused = false;
    }

    void Update()
    {

    }

    public void UpdateBullet()
    {
        // Inactive or paused bullets keep their timers frozen.
        if (!this.gameObject.active) return;
        if (_paused) return;

        if (_state == BulletState.HIDDEN)
        {
            if (_delay > 0)
            {
                _delay -= Time.deltaTime;
                if (_delay <= 0)
                {
                    ShowAndStartBullet();
                }
            }
        }
        else if (_state == BulletState.THROWN)
        {
            _time += Time.deltaTime;

            float percent = _time / _travelTime;
            // Capping at 1 stops the bullet at the target; CheckIfOutside then hides it once _time
            // reaches _travelTime.
            if (percent > 1) percent = 1;
            _currentPos = Vector2.Lerp(_start, _target, percent);
            Vector3 worldpos = ScreenUtils.ScreenToWorld(_currentPos); // put back in world coordinates
            worldpos.z = -15; // above the gates
            this.gameObject.transform.localPosition = worldpos;

            // check if the bullet is outside the screen
            CheckIfOutside(worldpos);
        }
        else if (_state == BulletState.EXPLODING)
        {
            // While exploding, _time counts down from the 1 second set in SetExplosion.
            _time -= Time.deltaTime;
            if (_time < 0)
            {
                SetHidden();
            }
        }
    }

    private void CheckIfOutside(Vector3 worldpos)
    {
        if (worldpos.x <= _MINX || worldpos.x >= _MAXX || worldpos.y <= _MINY || worldpos.y >= _MAXY)
        {
            SetHidden();
        }
        else if(_time >= _travelTime){
            SetHidden();
        }
    }

    public void SetPaused(bool pause)
    {
        _paused = pause;
    }

    public void SetHidden()
    {
        _state = BulletState.HIDDEN;
        _sprite.SetVisible(false);
    }

    public void SetExplosion()
    {
        AppManager.GetInstance().PlaySFX("slingshot_hit", false);

        _state = BulletState.EXPLODING;
        _sprite.SetVisible(false);
        _particles.Play();
        _time = 1f;
    }

    public void SetTarget(Vector2 start, float angle, float delay = 0)
    {
        // A bullet that is thrown or exploding ignores new targets.
        if (_state == BulletState.HIDDEN)
        {
            _start = start;
            _target = ExtendTargetToBorder(angle);
            // Travel time is distance over speed: a target 2 units away at speed 4 takes 0.5
            // seconds.
            _travelTime = Vector2.Distance(_start, _target) / _speed;
            _time = 0;

            _delay = delay;
            if (_delay <= 0)
            {
                ShowAndStartBullet();
            }
        }
    }
    
    public void ShowAndStartBullet()
    {
        _state = BulletState.THROWN;
        _sprite.SetVisible(true);
    }

    public Vector2 ExtendTargetToBorder(float angle)
    {
        _goalDistance = GlobalVariables.SCREENHEIGHT;

        // Angles of zero or less are reversed because cos and sin are negated: -π/2 points the
        // same way as +π/2, and 0 points toward -x.
        float normal = angle > 0 ? 1 : -1;

        float newx = _start.x + (_goalDistance * Mathf.Cos(angle) * normal);
        float newy = _start.y + (_goalDistance * Mathf.Sin(angle) * normal);
        
        return new Vector2(newx, newy);
    }

    public Vector2 GetPosition()
    {
        return _currentPos;
    }

    public bool IsThrown()
    {
        return _state == BulletState.THROWN;
    }

    // release the particle and sprite references
    public void Destroy()
    {
        _particles = null;
        _sprite = null;
    }
}

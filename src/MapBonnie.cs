/*
 * Moves a map marker in a straight line between two points at a fixed speed, bobbing its sprite
 * and playing a looping effect animation on the way. On arrival it hides the marker and raises
 * _arriveOnTownEvent. Callers set the endpoints with SetRoutes, may choose the effect with
 * SetTargetTown, and begin the trip with StartTravel. The object stays inactive between trips.
 */
using UnityEngine;

public class MapBonnie : MonoBehaviour
{
    private const float _SPEED = 0.2f;
	private const float _BOBBLE_CYCLETIME = 0.85f;

    private Vector3 _end;
    private Vector3 _start;

    private float _travelTime = 1f;

	private Cycler _cycler;
    private bool _play;
    private GMSprite _sprite;
    
    private float _timer;
    private float _ratio;
	private string animName = "dot_ripple";

	public delegate void ArrivedEvent();
	public ArrivedEvent _arriveOnTownEvent;
	SpriterAnimatedSprite _spriterAnimation;

	private void Awake()
	{
        _sprite = gameObject.transform.GetComponentInChildren<GMSprite>();

        _cycler = _sprite.GetGameObject().AddComponent<Cycler>();
        _cycler.SetSpeed(_BOBBLE_CYCLETIME);
        _cycler.SetValues(0.01f, 0, 0.03f, 0);

		_spriterAnimation = new SpriterAnimatedSprite("map_vfx");
		_spriterAnimation._gameObject.transform.parent = gameObject.transform;
		_spriterAnimation._gameObject.transform.localPosition = new Vector3(-0.05f, -0.075f, 0);

		_spriterAnimation.Play(animName, true);

        _play = false;
        SetVisible(false);
	}

    // Update is called once per frame
    void Update()
    {
        if (!_play)
            return;

		_spriterAnimation.Update();

		// bobble bonnie in the air!
		float dy = _cycler.GetValue();
		Vector3 spriteLocalPosition = _sprite.GetGameObject().transform.localPosition;
		// The cycler value replaces the sprite's local y outright, so the bobbing is measured from
		// its parent and is not added to any earlier offset.
		spriteLocalPosition.y = dy;
		_sprite.GetGameObject().transform.localPosition = spriteLocalPosition;
        
		// travel to destination!
        _timer += Time.deltaTime;
        _ratio = _timer / _travelTime;

        // Clamping after Stop makes the last lerp land exactly on the end point. A zero-length
        // route gives a travel time of zero, so with a positive frame time the ratio is infinite
        // and the trip ends on its first frame.
        if (_ratio >= 1f)
        {
            Stop();
            _ratio = 1f;
        }

        Vector3 pos = Vector3.Lerp(_start, _end, _ratio);
        gameObject.transform.localPosition = pos;
    }

	// called to start the travel
    public void SetRoutes(Vector3 startPosition, Vector3 targetPosition)
    {
        _start = startPosition;
        _end = targetPosition;
		// Both endpoints are pinned to z -3, whatever depth the caller passes.
		_start.z = -3f;
		_end.z = -3f;
		gameObject.transform.localPosition = _start;
    }

    public void StartTravel()
    {
        float distance = Vector3.Distance(_start, _end);
        // At 0.2 units per second, a route one unit long takes 5 seconds.
        _travelTime = distance / _SPEED;
        
        _timer = 0f;
        _ratio = 0f;

		_cycler.StartCycle();
		_spriterAnimation.ForcePlay(animName, true);

        _play = true;
        SetVisible(true);
    }

    public void Stop()
    {
        _play = false;
        SetVisible(false);
		_cycler.Stop();

		if( _arriveOnTownEvent != null )
		{
			_arriveOnTownEvent();
		}
    }

    public void SetTargetTown(int townID)
    {
		// The chosen name takes effect only at the next StartTravel, which force-plays it.
		if( townID == 2 || townID == 3 )
		{
			animName = "dot_ripple";
		}
		else
		{
			animName = "dot_smoke";
		}
	}

	public void SetVisible(bool visible)
	{
		if( visible == true )
		{
			gameObject.SetActiveRecursively(true);
		}
		else
		{
			gameObject.SetActiveRecursively(false);
		}
	}
}

/*
 * Scrolls background sprites leftward in step with the distance the track has moved, and recycles
 * each one once it has left the screen. Each object converts its starting x into track units. It
 * moves left until it is 20% of a screen width past the left edge, then stays hidden for a random
 * extra distance. After that it reappears 20% of a screen width past the right edge.
 * MatchThreeBackgrounds gathers the child objects, initializes them all with the same track
 * distance, and then forwards each distance update to every one of them.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(GMSprite))]
public class MatchThreeBackgroundObject : GMSpriteObject
{
	const float SCREEN_OFFSET = 0.2f;

	public float _tweenSpeed;
	public int _randomResetDistanceLowerRange;
	public int _randomResetDistanceUpperRange;

	bool _active;

	float _totalTravelDistance;
	float _xPosMultiplier;
	float _originalYPosition;
	float _distanceLeftToLeftMost;
	float _distanceLeftToRespawn;
	float _travelEndPoint;
	float _respawnPoint;

	public void Initialize(float screenTrackDistance)
	{
		// Converts one screen width of track into travel units. For example, screenTrackDistance
		// 100 with _tweenSpeed 2 gives 50 units, so _xPosMultiplier maps 25 units to half of
		// SCREEN_WIDTH.
		_totalTravelDistance = screenTrackDistance / _tweenSpeed;
		_xPosMultiplier = ScreenUtils.SCREEN_WIDTH / _totalTravelDistance;
		_originalYPosition = GetPosition().y;
		_active = true;

		_distanceLeftToRespawn = 0f;
		// Converts the sprite's placed x into travel units, so the first update keeps it where it
		// was laid out instead of snapping it to a track position.
		_distanceLeftToLeftMost = GetPosition().x / ScreenUtils.SCREEN_WIDTH * _totalTravelDistance;
		// With 50 travel units per screen, the end point is -10 units and the respawn point is 60
		// units, which are 0.2 of a screen width beyond each edge.
		_travelEndPoint = -1f * _totalTravelDistance * SCREEN_OFFSET;
		_respawnPoint = _totalTravelDistance + _totalTravelDistance * SCREEN_OFFSET;
	}

	public void UpdatePosition(float distanceTravelled)
	{
		if (_active)
		{
			_distanceLeftToLeftMost -= distanceTravelled;
			SetPosition(_distanceLeftToLeftMost*_xPosMultiplier, _originalYPosition);
			
			if (_distanceLeftToLeftMost <= _travelEndPoint)
			{
				_active = false;
				// The int overload of Random.Range leaves out the upper bound, so the hidden gap
				// is at least the lower value and at most one less than the upper value.
				_distanceLeftToRespawn = (Random.Range(_randomResetDistanceLowerRange, _randomResetDistanceUpperRange));
			}
		}
		else
		{
			_distanceLeftToRespawn -= distanceTravelled;
			if (_distanceLeftToRespawn <= 0f)
			{
				_active = true;
				_distanceLeftToLeftMost = _respawnPoint;
				SetPosition(_distanceLeftToLeftMost*_xPosMultiplier, _originalYPosition);
			}
		}
	}
}

public class MatchThreeBackgrounds : MonoBehaviour
{
	public MatchThreeTrackType _track;

	List<MatchThreeBackgroundObject> _bgList;
	
	public void Initialize(float screenTrackDistance)
	{
		// The list is created only here, so UpdatePositions must not run before Initialize.
		_bgList = new List<MatchThreeBackgroundObject>();

		foreach (MatchThreeBackgroundObject obj in gameObject.GetComponentsInChildren<MatchThreeBackgroundObject>())
		{
			obj.Initialize(screenTrackDistance);
			_bgList.Add(obj);
		}
	}

	public void UpdatePositions(float distanceTravelled)
	{
		foreach (MatchThreeBackgroundObject bg in _bgList)
		{
			bg.UpdatePosition(distanceTravelled);
		}
	}
}

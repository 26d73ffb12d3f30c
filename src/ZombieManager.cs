/*
 * Keeps the list of zombies for one level and drives them through every game mode: it builds them
 * from the selected level's zombie queue, lets them into the level one at a time in queue order,
 * and turns mouse input into picking up, dragging, dropping or attacking a zombie. A dragged
 * zombie lives in _heldZombie from mouse down to mouse up, while a zombie that can't be carried is
 * parked in _mouseDownZombie so the release turns into an attack by the main character. Separate
 * update, mouse and release methods serve the tutorial, whack, stone defense and rail defense
 * modes, and the power-up methods freeze or add patience through a shared timer. The manager is
 * reached through GetInstance, and Reset tears down its scene objects and list, so Initialize or
 * LoadZombies must run again before the next level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton that owns the root "Zombie Manager" GameObject, which parents every
/// zombie, the anvil and the power-up timer object.
/// </summary>
public class ZombieManager
{
    // Constructor

   	private static ZombieManager SINGLE_INSTANCE = null;
	
    //This should return your object. If your object is null, it should be created
	public static ZombieManager GetInstance ()
	{
		// The first call builds the instance, and its constructor runs Initialize, so LevelManager
		// level data and GMDataManager must already be ready at that point.
		if (SINGLE_INSTANCE == null) 
         {
			SINGLE_INSTANCE = new ZombieManager();
			}
		return SINGLE_INSTANCE;
	}

    /// <summary>
    /// Public, so a second manager can be built beside the singleton; each one runs Initialize and
    /// creates its own root GameObject.
    /// </summary>
    public ZombieManager()
    {
        Initialize();
    }

    //--------------------------------------------------------------------
    // Delegates
    //--------------------------------------------------------------------

    // Class Events
    public delegate void FinishedEvent();
    /// <summary>
    /// Raised by MouseUp and TutorialMouseUp after a held zombie is dropped, whether or not a
    /// station accepted it.
    /// </summary>
    public delegate void ReleasedZombieEvent();

    //--------------------------------------------------------------------
    // Member Variables
    //--------------------------------------------------------------------

    public List<Zombie> _zombieList;
    /// <summary>
    /// Root object of the manager's scene hierarchy; Reset destroys it, and with it every child
    /// parented here.
    /// </summary>
    public GameObject _gameObject;

    /// <summary>
    /// Gates zombie entry only in UpdateForTutorial; the regular Update ignores it and uses
    /// _timeEnded instead.
    /// </summary>
    public bool _allowZombieEntrance = true;

    /// <summary>
    /// Blocks every per-frame update method and feeds SetParachutePause; it does not block mouse
    /// handling.
    /// </summary>
    private bool _paused;

    /// <summary>
    /// Index of the next zombie allowed to enter, so zombies enter strictly in list order and a
    /// zombie that can't enter yet holds back all later ones.
    /// </summary>
    private int _lastActivatedZombieIdx;
    /// <summary>
    /// Set by TimeEnded and SidequestFailed; after that Update lets no more zombies enter.
    /// </summary>
    private bool _timeEnded;

    /// <summary>
    /// -1 means no new zombie; otherwise it holds the id of the first loaded zombie the active
    /// profile reports as new.
    /// </summary>
    private int _newZombieID;

    /// <summary>
    /// _heldZombie is the zombie being dragged, _mouseDownZombie a clicked zombie that can't be
    /// carried, and _lastHitZombie the result of the latest GetHitZombie call, which
    /// GetHitWalkingZombie reads back.
    /// </summary>
    public Zombie _heldZombie;
    public Zombie _mouseDownZombie;
    public Zombie _lastHitZombie;

    /// <summary>
    /// Once CheckAllZombieLeft sets this to true it stops recounting until Initialize clears it.
    /// </summary>
    public bool _allZombiesLeft;
    public bool _disableHandling;
    public GameObject _scheduleObject;

    public bool _tutorialZombieStations;
    public bool _hasMysteryCrateTutorial;
    public bool _chamomileEffectActive;

    //Rail Def
    public int _escapedCounter;
    /// <summary>
    /// The 3 is only a starting value; Initialize overwrites it from the "whack_escapelimit"
    /// graveyard constant.
    /// </summary>
    public int _ESCAPE_LIMIT = 3;

    public bool _pauseCustomCursor;

    // Class Events
    public FinishedEvent _finishedEvent;
    /// <summary>
    /// Cleared by Initialize on every level load, so listeners must subscribe again after
    /// LoadZombies.
    /// </summary>
    public ReleasedZombieEvent _releasedZombieEvent;

    // Props
    public Anvil _anvil;

    // Powerups
    private ScheduledEvent _scheduledEvent;
    /// <summary>
    /// Created only by CreatePowerUps and, unlike the anvil, not by Initialize; MouseDown calls
    /// into it when no zombie is grabbed, so it has to exist by then.
    /// </summary>
    public PowerUpCrate _powerUpCrate;
    
    //--------------------------------------------------------------------
    // Initializers
    //--------------------------------------------------------------------

    public void Initialize()
    {
        // Each scene object is created only when missing, so calling Initialize again, as
        // LoadZombies does, keeps the existing hierarchy. After Reset has destroyed the root,
        // Unity's overloaded equality makes the destroyed reference compare equal to null, and a
        // new root is built.
        if(_gameObject == null)
        {
            _gameObject = new GameObject();
            _gameObject.name = "Zombie Manager";
        }

        if(_scheduleObject == null)
        {
            _scheduleObject = new GameObject();
            _scheduleObject.transform.parent = _gameObject.transform;
            _scheduleObject.name = "schedObj";
        }

        if(_zombieList == null)
        {
            _zombieList = new List<Zombie>();
        }

        //Props
        if (_anvil == null && LevelManager.GetInstance()._levelData._interior)
        {
            GameObject anv = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/anvil"));
            _anvil = anv.GetComponent<Anvil>();

            if(_anvil == null)
            {
                Debug.Log("NULL ANVIL");
            }
            
            anv.transform.parent = _gameObject.transform;
        }

        _heldZombie = null;
        _mouseDownZombie = null;
        _lastHitZombie = null;

        _allZombiesLeft = false;
        _allowZombieEntrance = true;

        _tutorialZombieStations = false;
        _hasMysteryCrateTutorial = false;

        // Only the released-zombie listener is dropped here; _finishedEvent survives Initialize
        // and is cleared only by Reset.
        _releasedZombieEvent = null;

        _escapedCounter = 0;
        _disableHandling = false;
        // The last level's end left it paused.
        _paused = false;

        _lastActivatedZombieIdx = 0;
        _allZombiesLeft = false;
        _timeEnded = false;

        // Emptying the list lets LoadZombies and LoadSeveralZombies rebuild it from queue index 0,
        // matching _lastActivatedZombieIdx being reset to 0 above.
        _zombieList.Clear();

        _newZombieID = -1;

        // This per-graveyard value replaces the default of 3 that ZombieEscapedRailDef compares
        // _escapedCounter against.
        _ESCAPE_LIMIT = GMDataManager.GetInstance().GetGraveyardConstant("whack_escapelimit");
    }

    /// <summary>
    /// Rebuilds the whole zombie list, one Zombie per entry of the selected queue and in queue
    /// order, each parented under the manager's root object. Unlike LoadSeveralZombies it does not
    /// look for a new zombie id.
    /// </summary>
    public void LoadZombies()
    {
        Initialize();

        for(int i = 0; i < LevelManager.GetInstance()._selectedQueueData._zombieQueue.Count; i++)
        {
            ZombieQueue queue = LevelManager.GetInstance()._selectedQueueData._zombieQueue[i];
            Zombie z = new Zombie(queue);
            z._queueData = queue;
            z._gameObject.transform.parent = this._gameObject.transform;
            _zombieList.Add(z);
        }
    }

    /// <summary>
    /// Adds zombies from the selected queue, starting after the ones already loaded and stopping
    /// before index max, which is capped at the queue length. For example, with 2 zombies loaded,
    /// max 5 and a queue of 4, it adds entries 2 and 3. It does not call Initialize unless max is 0
    /// and the list is empty, in which case LoadZombies loads the full queue and the loop adds
    /// nothing because max stays 0.
    /// </summary>
    public void LoadSeveralZombies(int max = 0)
    {
        int currentCount = _zombieList.Count;
        int maxZombies = LevelManager.GetInstance()._selectedQueueData._zombieQueue.Count;

        if(max == 0 && currentCount == 0)
        {
            LoadZombies();
        }
        
        if(max > maxZombies)
        {
            max = maxZombies;
        }

        for(int i = currentCount; i < max; i++)
        {
            ZombieQueue queue = LevelManager.GetInstance()._selectedQueueData._zombieQueue[i];
            Zombie z = new Zombie(queue);
            z._queueData = queue;
            z._gameObject.transform.parent = this._gameObject.transform;
            _zombieList.Add(z);

            // Only the first zombie that the active profile reports as new is recorded; later new
            // zombies in the same batch are ignored.
            if(_newZombieID == -1 && PlayerDataManager.GetInstance().GetActiveProfile().CheckNewZombie(z.GetId()))
            {
                _newZombieID = z.GetId();
            }
        }

        //No new zombies on tutorial hardcode
        if(!LevelManager.GetInstance()._levelData._interior)
        { 
            // These overrides run after the loop, so any id found is thrown away on non-interior
            // levels and on the first level of town 1.
            _newZombieID = -1;
        }

        //First Funeral bart no new zombie
        if(LevelManager.GetInstance()._townID == 1 && LevelManager.GetInstance()._levelIndex == 0)
        {
            _newZombieID = -1;
        }
    }

	public void SetupDebug(){
		
		for(int i = 0; i < _zombieList.Count; i++) {
			Zombie zombie = _zombieList[i];
            zombie.SetupDebugText(zombie._gameObject);
        }
    }

    /// <summary>
    /// Returns -1 when no new zombie was found or the level overrides cleared it.
    /// </summary>
    public int GetNewZombie()
    {
        return _newZombieID;
    }

    //--------------------------------------------------------------------
    // Class Methods
    //--------------------------------------------------------------------

    public void Update()
    {
        if(_paused)
        {
            return;
        }

        // Update gets the frame time from Unity once and hands the same value to every zombie.
        float dt = Time.deltaTime;

        bool activated = false;
        // Every zombie is updated each frame, but only the zombie at _lastActivatedZombieIdx may
        // try to enter, and only while it is available and time hasn't ended. For example, if
        // zombie 0 enters, the index becomes 1, but zombie 1 is skipped in that same pass because
        // activated is already true, so it gets its chance next frame. At most one zombie enters
        // per frame.
        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].Update(dt);

            if(i == _lastActivatedZombieIdx && !activated && _zombieList[i].IsZombieAvailable() && !_timeEnded)
            {
                activated = CheckToActivateZombie(_zombieList[i]);

                if(activated)
                {
                    _lastActivatedZombieIdx++;
                }
            }
        }
    }

    /// <summary>
    /// Hands the zombie whatever free stretcher StationManager returns, which may be none;
    /// Zombie.Activate decides whether entry succeeds.
    /// </summary>
    private bool CheckToActivateZombie(Zombie zombie)
    {
        Station stt = StationManager.GetInstance().GetFreeStretcher();
        return zombie.Activate(stt);
    }

    /// <summary>
    /// Out-of-range indexes, negative ones included, return null instead of throwing.
    /// </summary>
    public Zombie GetZombie(int index)
    {
        if(index < 0 || index >= _zombieList.Count)
        {
            return null;
        }

        return _zombieList[index];
    }

    public void SetPaused(bool paused)
    {
        _paused = paused;
        // Every pause change is also passed on to the parachutes, which exist only in the stone
        // defense scene.
        SetParachutePause();
    }

    public void SetParachutePause()
    {
        // Outside STONE_DEFENSE the parachutes are not touched; inside it every zombie is expected
        // to have a _parachute.
        if(LevelManager.GetInstance()._currentScene == SceneType.STONE_DEFENSE)
        {
            for(int i = 0; i < _zombieList.Count; i++)
            {
                _zombieList[i]._parachute.SetPause(_paused);
            }
        }
    }

    /// <summary>
    /// A press while a zombie is already held is ignored. If no zombie is carried, the press goes
    /// to the power-up crate, and the result is true when either took it. A press on a zombie that
    /// can't be carried returns false but leaves it in _mouseDownZombie for MouseUp.
    /// </summary>
    public bool MouseDown(float x, float y)
    {
        if(_heldZombie != null)
        {
            return false;
        }

        bool grabbed = GetPickedZombie(x, y);

        if(grabbed)
        {
            // Once a zombie is picked up, every other zombie is told to drop it as a target.
            UntargetHeldZombie();
        }
        else
        {
            grabbed = _powerUpCrate.MouseDown(x, y);
        }

        return grabbed;
    }

    /// <summary>
    /// While dragging, a pointer outside the drag limits is snapped to the nearest allowed drag
    /// point before the held zombie moves.
    /// </summary>
    public void MouseMove(float x, float y)
    {
        if(_heldZombie != null)
        {
            if(!LevelWaypointData.GetInstance().IsWithinDragLimits(x, y))
            {
                Vector2 alternativePoint = LevelWaypointData.GetInstance().GetClosestDragPoint(x, y);
                x = alternativePoint.x;
                y = alternativePoint.y;
            }

            Station stationHovered = StationManager.GetInstance().GetHitStation(x, y);

            // Unupgraded caskets (upgrade level below 1) and messy or destroyed stations are not
            // offered as hover targets, so the held zombie gets no station feedback over them.
            if(stationHovered != null && (stationHovered._type == StationType.CASKET && stationHovered._dataSaved._upgradeLevel < 1 || stationHovered.IsMessyOrDestroyed()))
            {
                stationHovered = null;
            }

            _heldZombie.UpdateHeldPosition(x, y, stationHovered);
        }
        // hack for preventing the custom cursor logic to break until SD is completed
        // the hack is to not use the custom cursor in SD level, because it is not working ye
        else if(AppManager.GetInstance().UseCustomCursor && !_paused && !_pauseCustomCursor && LevelManager.GetInstance()._currentScene != SceneType.STONE_DEFENSE)
        {
            AppManager.GetInstance().SetCustomCursor(GetHoveredZombieState(x, y));
        }
    }

    /// <summary>
    /// Ends a press. A held zombie is dropped on the station under the pointer or, if that fails,
    /// put back where it came from, and the method returns false. A clicked zombie that can't be
    /// carried is attacked instead, and the method returns true only if the main character then
    /// targets it. _mouseDownZombie is cleared either way.
    /// </summary>
    public bool MouseUp(float x, float y)
    {
        bool hitPos = false;

        if(_heldZombie != null)
        {
            _heldZombie._moveEntity._withLayerAdjust = true;
            // The drop point sits below the pointer by 36% of the zombie's height: with _sizeY 100
            // and y 400, the position becomes y 364.
            _heldZombie._moveEntity._position = new Vector2(x, y-_heldZombie._data._sizeY * 0.36f);
            Station station = StationManager.GetInstance().GetHitStation(x, y);

            // The station test here checks only the unupgraded casket; messy and destroyed
            // stations are turned away inside ReleaseZombieOnStation.
            if(station != null && station._type == StationType.CASKET && station._dataSaved._upgradeLevel < 1)
            {
                station = null;
            }

            // ReleaseZombieOnStation clears _heldZombie only when it succeeds; on failure
            // ReleaseZombieOnNothing still sees the zombie and clears it.
            if(!ReleaseZombieOnStation(station))
            {
               ReleaseZombieOnNothing();
            }

            if(_releasedZombieEvent != null)
            {
                _releasedZombieEvent();
            }

            // The sound depends on the station under the pointer, not on whether the drop was
            // accepted, so a rejected drop over a freezer still plays the freezer sound.
            if(station != null)
            {
                if(station.IsFreezer())
                {
                    AppManager.GetInstance().PlaySFX("freezer_place", false);
                }
                else
                {
                    AppManager.GetInstance().PlaySFX("corpsedrop", false);
                }   
            }
            else
            {
                AppManager.GetInstance().PlaySFX("corpsedrop", false);
            }
            
        }
        else if(_mouseDownZombie != null)
        {
            Singleton.GetInstance()._mainCharacter.AttackZombie(_mouseDownZombie);

            if(Singleton.GetInstance()._mainCharacter._targetZombie == _mouseDownZombie)
            { 
                hitPos = true;
            }
        }

        _mouseDownZombie = null;
        return hitPos;
    }

    /// <summary>
    /// Returns the first zombie in list order whose hit test passes, which decides which zombie
    /// wins when they overlap, and stores that zombie, or null, in _lastHitZombie.
    /// </summary>
    public Zombie GetHitZombie(float x, float y)
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
            if(_zombieList[i].HitTest(x, y))
            {
                _lastHitZombie = _zombieList[i];
                return _zombieList[i];
            }
        }

        _lastHitZombie = null;

        return null;
    }

    /// <summary>
    /// Uses HoverTest rather than HitTest and, unlike GetHitZombie, leaves _lastHitZombie
    /// unchanged.
    /// </summary>
    public Zombie GetHoveredZombie(float x, float y)
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
            if(_zombieList[i].HoverTest(x, y))
            {
                return _zombieList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the cursor state of the first hovered zombie in list order, or NORMAL when no zombie
    /// is under the pointer.
    /// </summary>
    public CursorType GetHoveredZombieState(float x, float y)
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
            if(_zombieList[i].HoverTest(x, y))
            {
                return _zombieList[i]._currentCursorState;
            }
        }

        return CursorType.NORMAL;
    }

    /// <summary>
    /// Returns true only if the zombie under the pointer could be carried; in that case it is held
    /// and its queue's station is focused. A zombie that can't be carried moves from _heldZombie to
    /// _mouseDownZombie. With _disableHandling set, nothing is picked and _mouseDownZombie is left
    /// unchanged.
    /// </summary>
    public bool GetPickedZombie(float x, float y)
    {
        if(_disableHandling)
        {
            return false;
        }

        _heldZombie = GetHitZombie(x, y);

        if(_heldZombie == null)
        {
            return false;
        }

        if(_heldZombie.AllowCarry())
        {
            _heldZombie.HoldZombie();

            int stationId = _heldZombie.GetStationOfCurrentQueue();
            StationManager.GetInstance().FocusStations(stationId);
        }
        else
        {
            _mouseDownZombie = _heldZombie;
            _heldZombie = null;
        }

        return (_heldZombie != null);
    }

    public void UntargetHeldZombie()
    {
        if(_heldZombie == null)
        {
            return;
        }

        // Only a zombie in the HELD state is cleared from the other zombies' targets.
        if(_heldZombie._state != ZombieStateType.HELD)
        {
            return;
        }

        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].UntargetZombie(_heldZombie);
        }
    }

    /// <summary>
    /// The coordinates are not used: the answer comes from _lastHitZombie, so a GetHitZombie call
    /// for the same point must come first.
    /// </summary>
    public Zombie GetHitWalkingZombie(float x, float y)
    {
        if(_lastHitZombie != null)
        {
            if(_lastHitZombie.IsWalking())
            {
                return _lastHitZombie;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns true once an attack is issued on the last hit zombie, provided it is walking;
    /// whether the attack lands is decided by the main character.
    /// </summary>
    public bool AttackWalkingZombie(float x, float y)
    {
        Zombie z = GetHitWalkingZombie(x, y);

        if(z == null)
        {
            return false;
        }

        Singleton.GetInstance()._mainCharacter.AttackZombie(z);
        
        return true;
    }

    /// <summary>
    /// Puts a rejected drop back. A zombie that came from a station goes back onto it, reclaiming
    /// the station if it is empty, with a frozen halo on a freezer and the idle animation unless
    /// the station is a casket. A zombie with no station is laid on the ground. Every path counts a
    /// wrong drop and clears _heldZombie.
    /// </summary>
    public void ReleaseZombieOnNothing()
    {
        if(_heldZombie == null)
        {
            return;
        }
        
        _heldZombie.SetState(ZombieStateType.INGAME_IDLE);
        _heldZombie._currentCursorState = CursorType.DRAG;
        
        if(_heldZombie._station != null)
        {
            if(_heldZombie._station._zombie == null)
            {
                _heldZombie._station._zombie = _heldZombie;
            }

            _heldZombie._station.PositionZombieOnStation();

            if(_heldZombie._station.IsFreezer())
            {
                _heldZombie._patienceHalo.FreezeHalo();
            }
            if(!_heldZombie._station.IsCasket())
            {
                _heldZombie.PlayIdleAnimation();
            }
        }
        else
        {
            ReleaseZombieOnGround(_heldZombie);
        }

        StationManager.GetInstance().UnFocusStations();
        _heldZombie.UpdateHitbox();
        _heldZombie.IncrementWrongDrop();
        _heldZombie = null;
    }

    /// <summary>
    /// Lays a zombie at the drag point nearest the mouse with an offset of 50. If that point is on
    /// a station, the zombie is moved 0.15 world units toward the world origin on each axis and
    /// snapped to the nearest waypoint. It reads Input.mousePosition rather than the release
    /// coordinates.
    /// </summary>
    public void ReleaseZombieOnGround(Zombie z)
    {
        Vector2 screenMidPoint = LevelWaypointData.GetInstance().GetClosestDragPointWithOffset(Input.mousePosition.x, Input.mousePosition.y, 50f);

        z.UpdateHeldPosition(screenMidPoint.x, screenMidPoint.y, null);

        Station st = StationManager.GetInstance().GetHitStation(screenMidPoint.x, screenMidPoint.y);

        if(st != null)
        {
            Vector3 zomPos = ScreenUtils.ScreenToWorld(screenMidPoint);
            float stationOffSet = 0.15f;
            
            //x offset
            if(zomPos.x > 0)
            {
                zomPos.x -= stationOffSet;
            }
            else
            {
                zomPos.x += stationOffSet;
            }

            if(zomPos.y > 0)
            {
                zomPos.y -= stationOffSet;
            }
            else
            {
                zomPos.y += stationOffSet;
            }

            Vector2 zomScreenPos = ScreenUtils.WorldToScreen(zomPos);

            int waypointID = Map.GetInstance().NearestWayPoint((int)zomScreenPos.x, (int)zomScreenPos.y, false, true);
            
            Waypoint point = LevelWaypointData.GetInstance().GetWaypoint(waypointID);

            if(point != null)
            {
                z.UpdateHeldPosition(point._position.x, point._position.y, null);
            }
        }
        
        // The move entity's position is read back from the transform so later movement starts from
        // where the zombie was actually placed.
        Vector2 finalPos = ScreenUtils.WorldToScreen(z._moveEntity.transform.position);
        z._moveEntity._position = finalPos;

        z.ShowShadow();
        ScreenUtils.AdjustLayering(z._gameObject);
    }

    /// <summary>
    /// Checks are ordered: a freezer accepts without the messy, queue-station or occupancy checks.
    /// Any other station must be intact, must have the id of the zombie's current queue station,
    /// and must be empty or already hold this zombie. Only when PlaceZombieOnStation also succeeds
    /// is the drop finished and _heldZombie cleared; every false return leaves the held zombie for
    /// the caller to release.
    /// </summary>
    public bool ReleaseZombieOnStation(Station st)
    {
        if(_heldZombie == null || st == null)
        {
            return false;
        }

        if(st.IsFreezer())
        {
            return ReleaseZombieOnFreezer(st);
        }

        if(st.IsMessyOrDestroyed())
        {
            return false;
        }

        int queueId = _heldZombie.GetStationOfCurrentQueue();

        if(st._ID != queueId)
        {
            return false;
        }

        if(st._zombie != null)
        {
            if(st._zombie != _heldZombie)
            {
                return false;
            }
        }

        if(_heldZombie.PlaceZombieOnStation(st))
        {
            StationManager.GetInstance().UnFocusStations();
            _heldZombie.SetState(ZombieStateType.INGAME_IDLE);
            _heldZombie._currentCursorState = CursorType.NORMAL;
            _heldZombie.UpdateHitbox();

            // Must run before _heldZombie is cleared below, because the patience and tutorial
            // handling read it.
            HeldZombieWasReleasedOnStation(st);

            AssistantManager.GetInstance().ZombieDroppedOnStation(st);
            // A correct drop resets the count of wrong drops kept by ReleaseZombieOnNothing.
            _heldZombie.ResetWrongDropCounter();

            if(_heldZombie._triggeredTutorialArrow)
            {
                TutorialManager.GetInstance().HideArrow();
            }
            _heldZombie._triggeredTutorialArrow = false;
            _heldZombie = null;
            return true;
        }


        return false;
    }

    /// <summary>
    /// Stretcher, bonefix, feeding and toothbrush drops keep patience on the zombie, other
    /// non-casket stations move it to the station, and a casket instead activates the lever and
    /// hides the zombie's queue icon.
    /// </summary>
    private void HeldZombieWasReleasedOnStation(Station st)
    {
        if(!st.IsCasket())
        {
             if(st._type != StationType.STRETCHER && st._type != StationType.BONEFIX && st._type != StationType.FEEDING && st._type != StationType.TOOTHBRUSH)
            {
                _heldZombie.SetPatienceOnStation();
            }
            else
            {
                _heldZombie.SetPatienceOnZombie();
            }
        }
        else
        {
            StationManager.GetInstance().SetLeverActive();
            _heldZombie._queueIcon.SetVisible(false);
        }

        //Tutorial conditions
        if(_tutorialZombieStations)
        {
            CheckZombieQueueTutorial(_heldZombie);
        }
    }

    /// <summary>
    /// Assumes _heldZombie is set, as ReleaseZombieOnStation checks before calling. On success the
    /// zombie's halo is frozen, the freezer tutorial trigger fires, and the drag cursor is kept
    /// rather than reset to normal.
    /// </summary>
    public bool ReleaseZombieOnFreezer(Station st)
    {
        if(_heldZombie.PlaceZombieOnStation(st))
        {
            if(st.IsFreezer())
            {
                st.PositionZombieOnStation();   
            }

            _heldZombie.SetPatienceOnStation();
            StationManager.GetInstance().UnFocusStations();
            _heldZombie.SetState(ZombieStateType.INGAME_IDLE);
            _heldZombie._currentCursorState = CursorType.DRAG;
            _heldZombie.UpdateHitbox();

            if(_tutorialZombieStations)
            {
                CheckZombieQueueTutorial(_heldZombie);
            }

            _heldZombie._patienceHalo.FreezeHalo();
            TutorialManager.GetInstance().UdpateZombieTutorial(TutorialZombieTriggers.MOVED_TO_TRASH);

            _heldZombie = null;
            return true;
        }

        return false;

    }

    /// <summary>
    /// Counts zombies in the FINISHED state; escaped ones are left out.
    /// </summary>
    public int CountProcessedZombies()
    {
        int counter = 0;

        for(int i = 0; i < _zombieList.Count; i++)
        {
            if(_zombieList[i]._state == ZombieStateType.FINISHED)
            {
                counter++;
            }
        }

        return counter;
    }

    public int CountEscapedZombies()
    {
        int counter = 0;

        for(int i = 0; i < _zombieList.Count; i++)
        {
            if(_zombieList[i]._state == ZombieStateType.ESCAPED)
            {
                counter++;
            }
        }

        return counter;
    }

    public int CountZombies()
    {
        return _zombieList.Count;
    }


    /// <summary>
    /// Counts zombies that have finished or escaped and raises _finishedEvent when that is every
    /// zombie. Once the flag is true the count is skipped, and each later call raises the event
    /// again. An empty list counts as all gone, since 0 equals 0.
    /// </summary>
    public bool CheckAllZombieLeft()
    {
        if(_allZombiesLeft == false)
        {
            int counter = 0;

            for(int i = 0; i < _zombieList.Count; i++)
            {
                if(_zombieList[i]._state == ZombieStateType.FINISHED || _zombieList[i]._state == ZombieStateType.ESCAPED)
                {
                    counter = counter + 1;
                }
            }

            _allZombiesLeft = (counter == _zombieList.Count);
        }

        if(_allZombiesLeft)
        {
            if(_finishedEvent != null)
            {
                _finishedEvent();
            }
            else
            {
                Debug.LogError("Zombie Manager Finished Event is NULL");
            }
        }

        return _allZombiesLeft;
    }

    /// <summary>
    /// Marks every zombie finished and hidden whatever its state; a null list is tolerated.
    /// </summary>
    public void CheatFinishAllZombies()
    {
        if(_zombieList == null)
        { 
            return;
        }

        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].SetState(ZombieStateType.FINISHED);
            _zombieList[i].Hide();
            _zombieList[i]._currentCursorState = CursorType.NORMAL;
        }
    }

      /// <summary>
      /// Outside the FUNERARIA scene the HUD is assumed to be a WhackHud, and it is given the
      /// number of zombies in the ESCAPED state rather than _escapedCounter.
      /// </summary>
      public void ZombieEscaped()
    {
        if(LevelManager.GetInstance()._currentScene != SceneType.FUNERARIA)
        { 
            int escapedZombies = CountEscapedZombies();

            WhackHud hudWindow = ((WhackHud)UIManager.GetInstance().GetWindow(UI_Type.HUD));
            hudWindow.SetEscapedZombies(escapedZombies);
        }
    }

    /// <summary>
    /// Only increments the shared counter and updates the HUD life display; no limit is checked
    /// here.
    /// </summary>
    public void ZombieEscapedStoneDef()
    {
        this._escapedCounter++;
        StoneHud hudWindow = ((StoneHud)UIManager.GetInstance().GetWindow(UI_Type.HUD));
        hudWindow.UpdateLife(this._escapedCounter);
    }

    /// <summary>
    /// At or above _ESCAPE_LIMIT the total score is zeroed and _finishedEvent fires, once for every
    /// escape that lands at or past the limit.
    /// </summary>
    public void ZombieEscapedRailDef()
    {
        this._escapedCounter++;
        WhackHud hudWindow = ((WhackHud)UIManager.GetInstance().GetWindow(UI_Type.HUD));
        hudWindow.SetEscapedZombies(this._escapedCounter);

        if(this._escapedCounter >= this._ESCAPE_LIMIT) 
        {
            LevelManager.GetInstance()._totalScore = 0;
            Debug.Log("ZombieEscapedRailDef " + this._escapedCounter);

            if(_finishedEvent != null)
            {
                _finishedEvent();
            }
        }
    }

    /// <summary>
    /// Outside relaxed mode, stops new entries through _timeEnded, turns every WAITING zombie into
    /// ESCAPED and resets every cursor state to NORMAL.
    /// </summary>
    public void TimeEnded()
    {
        //Avoid time ended on relax mode
        if(PlayerDataManager.GetInstance().GetActiveProfile()._gameMode == GameMode.RELAXED)
        {
            return;
        }

        _timeEnded = true;

        for (int i = 0; i < _zombieList.Count; i++)
        {
            if(_zombieList[i]._state == ZombieStateType.WAITING)
            {
                _zombieList[i].SetState(ZombieStateType.ESCAPED);
            }

            _zombieList[i]._currentCursorState = CursorType.NORMAL;
        }
    }

    /// <summary>
    /// Only in-game zombies are stopped, escaped, hidden and moved to a fixed world position of
    /// (-2, -2, 1); after that no more zombies enter.
    /// </summary>
    public void SidequestFailed()
    {
        //Put zombies out of sight
        Vector3 exitPos = new Vector3(-2f, -2f, 1f);
        
        for(int i = 0; i < _zombieList.Count; i++)
        {
            
            Zombie z = _zombieList[i];

            if(z.IsIngame())
            {
                z._moveEntity.Stop();
                z.SetState(ZombieStateType.ESCAPED);
                z.Hide();
                z._gameObject.transform.position = exitPos;
            }
            
        }

        _timeEnded = true;
    }
    /// ///////////////////////////////
    /// TUTORIAL METHODS
    /// //////////////////////////////

    public void UpdateForTutorial()
    {
        if(_paused)
        {
            return;
        }

        float dt = Time.deltaTime;

        bool activated = false;
        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].Update(dt);

            if(i == _lastActivatedZombieIdx && !activated && _zombieList[i].IsZombieAvailable() && _allowZombieEntrance)
            {
                activated = CheckToActivateZombie(_zombieList[i]);

                if(activated)
                {
                    _lastActivatedZombieIdx++;

                    //This is hack to avoid the nav popup at the zombie entry by now
                    //This method is called prior to the entrance animation
                    //We only look to show the popup for the tutorial corpse not the second
                    TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.ZOMBIE_ENTRY, i);

                    // Entry is shut after an activation while the first-zombie tutorials remain;
                    // FinishedMessyTutorial or DisablePatienceDecrement turn it back on.
                    if(TutorialManager.GetInstance().HasFirstZombieTutorials())
                    {
                        _allowZombieEntrance = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks every zombie as a tutorial zombie and disables its patience, except that the zombie at
    /// queue index 2 keeps its halo decrementing. Entry stays closed unless tutorial 1 is already
    /// finished.
    /// </summary>
    public void DisablePatienceDecrement()
    {
        _allowZombieEntrance = false;

        foreach(var zombie in _zombieList)
        {
            zombie.DisablePatience();

            if(zombie._queueData._index == 2)
            {
                zombie._patienceHalo._disableDecrementing = false;
            }
            zombie._tutorial = true;
        }

        if(TutorialManager.GetInstance().IsTutorialFinished(1))
        {
            _allowZombieEntrance = true;
        }
    }

    /// <summary>
    /// Same pick rule as MouseDown without the power-up crate fallback or untargeting. Lifting the
    /// tutorial's queue-index 0 zombie off a stretcher points the tutorial at the station from
    /// GetStation(4, 0).
    /// </summary>
    public bool TutorialMouseDown(float x, float y)
    {
        
        if(_heldZombie != null)
        {
            return false;
        }

        bool grabbed = GetPickedZombie(x, y);

        if(grabbed)
        {
            if(_heldZombie != null && _heldZombie._tutorial)
            {
                if(_heldZombie._station != null && _heldZombie._station._type == StationType.STRETCHER)
                {
                    if(_heldZombie._queueData._index == 0)
                    {
                        TutorialManager.GetInstance().SetTarget(StationManager.GetInstance().GetStation(4, 0)._gameObject);
                    }
                }
            }
        }

        return grabbed;
    }

    /// <summary>
    /// Like MouseUp but with no casket-upgrade filter and always the same drop sound. An accepted
    /// drop reports the station type to the tutorial. lastZombie is kept because a successful
    /// release clears _heldZombie before the queue-index check.
    /// </summary>
    public bool TutorialMouseUp(float x, float y)
    {
        bool hitPos = false;

        if(_heldZombie != null)
        {

            _heldZombie._moveEntity._withLayerAdjust = true;
            _heldZombie._moveEntity._position = new Vector2(x, y-_heldZombie._data._sizeY * 0.36f);
            

            Zombie lastZombie = _heldZombie;

            Station hitSt = StationManager.GetInstance().GetHitStation(x, y);
            if(!ReleaseZombieOnStation(hitSt))
            {
                if(hitSt != null)
                {
                    // A rejected drop over a casket plays the idle animation before the zombie is
                    // put back.
                    if(hitSt.IsCasket())
                    {
                        _heldZombie.PlayIdleAnimation();
                    }
                }

                ReleaseZombieOnNothing();
            }
            else
            {
                if(hitSt._type == StationType.CHEMICALZ)
                {
                    TutorialManager.GetInstance().UdpateZombieTutorial(TutorialZombieTriggers.TO_CHEMICALZ);
                }
                else if(hitSt._type == StationType.BONEFIX)
                {
                    TutorialManager.GetInstance().UdpateZombieTutorial(TutorialZombieTriggers.TO_BONEFIX);
                }
                else if(hitSt._type == StationType.CASKET)
                {
                    TutorialManager.GetInstance().UdpateZombieTutorial(TutorialZombieTriggers.TO_CASKET);
                }

                //TImed step tutorial
                if(hitSt._type == StationType.BONEFIX && lastZombie._queueData._index == 1)
                {
                    TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.STATION_MESSY, -1);
                }
            }

            if(_releasedZombieEvent != null)
            {
                _releasedZombieEvent();
            }

            AppManager.GetInstance().PlaySFX("corpsedrop", false);
        }
        else if(_mouseDownZombie != null)
        {
            Singleton.GetInstance()._mainCharacter.AttackZombie(_mouseDownZombie);

            if(Singleton.GetInstance()._mainCharacter._targetZombie == _mouseDownZombie)
            { 
                hitPos = true;
            }
        }

        _mouseDownZombie = null;
        return hitPos;
    }

    /// <summary>
    /// Fires the zombies-on-stations tutorial at most once per call, when any other zombie still in
    /// the funeraria sits on a station that has a zombie for processing.
    /// </summary>
    public void CheckZombieQueueTutorial(Zombie z)
    {
        if(z == null)
        {
            return;
        }

        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie test = _zombieList[i];

            if(test == z)
            {
                continue;
            }

            if(test.IsOutOfFuneraria())
            {
                continue;
            }

            if(test._station != null)
            {
                if(test._station.HasZombieForProcessing())
                {
                    TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.ZOMBIES_ON_STATIONS, -1);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Expects at least three zombies in the list; entry reopens only when the third is still
    /// waiting and the second has finished.
    /// </summary>
    public void FinishedMessyTutorial()
    {
        if(_zombieList[2]._state == ZombieStateType.WAITING && _zombieList[1]._state == ZombieStateType.FINISHED)
        {
            _allowZombieEntrance = true;
        }
    }

    ////////////////////////////////
    /// DEBUG METHODS
    /// ////////////////////////////

    public void PrintZombieStates()
    {
        if(_zombieList == null)
        {  
            return;
        }

        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].SetText(_zombieList[i]._state.ToString());
            _zombieList[i].SetTextVisible(true);
        }
    }

    /// <summary>
    /// Returns one entry per zombie in list order: its _spriter when finished, otherwise
    /// "icon_empty".
    /// </summary>
    public List<string> GetSpriters()
    {
        List<string> spriterList = new List<string>();
        spriterList.Clear();
        
        for(int i = 0; i < _zombieList.Count; i++)
        {
            if(_zombieList[i]._state == ZombieStateType.FINISHED)
            {
                spriterList.Add(_zombieList[i]._spriter);
            }
            else
            {
                spriterList.Add("icon_empty");
            }
        }
        
        return spriterList;
    }

    ////////////////////////////
    //// PARTICLES
    ////////////////////////////////

    public void SetupParticles()
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
           _zombieList[i].SetupParticles(); 
        }
    }

    /// <summary>
    /// Walking or idle zombies, finished ones, and zombies on a station whose patience is at most 1
    /// are stopped, and their particles play at the zombie's position one unit lower in z while the
    /// zombie itself is hidden. A zombie without particles is stopped and logged but stays visible.
    /// </summary>
    public void TriggerParticles()
    {
        Debug.Log("TriggerParticles");
        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie currentZombie = _zombieList[i];

            if(currentZombie.IsWalking() || currentZombie.IsIdle())
            {
                currentZombie._moveEntity.Stop();

                if(currentZombie._particles != null)
                {
                    Vector3 pos = currentZombie._gameObject.transform.position;
                    pos.z --;
                    currentZombie._particles._gameObject.transform.position = pos;
                    currentZombie._particles.Play();
                    currentZombie.SetVisible(false);
                }
                else
                {
                    Debug.Log("zombie._particles NULL");
                }
            }
            else if(currentZombie._state == ZombieStateType.FINISHED)
            {
                currentZombie._moveEntity.Stop();
                
                if(currentZombie._particles != null)
                {
                    Vector3 pos = currentZombie._gameObject.transform.position;
                    pos.z --;
                    currentZombie._particles._gameObject.transform.position = pos;
                    currentZombie._particles.Play();
                    currentZombie.SetVisible(false);
                }
                else
                {
                    Debug.Log("zombie._particles NULL");
                } 
            }
            else if(currentZombie._station != null && currentZombie._patienceHalo._patience <= 1)
            {  
                currentZombie._moveEntity.Stop();

                if(currentZombie._particles != null)
                {
                    Vector3 pos = currentZombie._gameObject.transform.position;
                    pos.z --;
                    currentZombie._particles._gameObject.transform.position = pos;
                    currentZombie._particles.Play();
                    currentZombie.SetVisible(false);
                }
                else
                {
                    Debug.Log("zombie._particles NULL");
                }
            }
        }
    }

    /// <summary>
    /// Walking and idle zombies are always hidden; a zombie on a station is hidden only if its
    /// grave state is WITHSOIL.
    /// </summary>
    public void HideZombies()
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie currentZombie = _zombieList[i];

            if(currentZombie.IsWalking() || currentZombie.IsIdle())
            {
                currentZombie.Hide();
            }
            else if(currentZombie._station != null)
            {
                if(currentZombie._station._graveState == GraveState.WITHSOIL)
                {   
                    currentZombie.Hide();
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    // Whack Game Methods
    //------------------------------

    public void UpdateWhackGame()
    {
        if(_paused)
        {
            return;
        }

        float dt = Time.deltaTime;

        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].Update(dt);
        }

        if(CountEscapedZombies() >= 3)
        {
            LevelManager.GetInstance()._totalScore = 0;

            if(_finishedEvent != null)
            {
                _finishedEvent();
            }
        }
    }


    /// <summary>
    /// Only advances the zombies; this mode has no escape limit or entry queue here.
    /// </summary>
    public void UpdateWhacPatternGame()
    {
        if(_paused)
        {
            return;
        }

        float dt = Time.deltaTime;

        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].Update(dt);
        }
    }

    /// <summary>
    /// Same pick rule as GetPickedZombie but without the _disableHandling check or station focus.
    /// </summary>
    public bool MouseDownWhack(float x, float y)
    {
        if(_heldZombie != null)
        {
            return false;
        }

        _heldZombie = GetHitZombie(x, y);

        if(_heldZombie == null)
        {
            return false;
        }

        if(_heldZombie.AllowCarry())
        {
            _heldZombie.HoldZombie();
        }
        else
        {
            _mouseDownZombie = _heldZombie;
            _heldZombie = null;
        }

        return (_heldZombie != null);
    }

    public void MouseMoveWhack(float x, float y)
    {
        if(_heldZombie != null)
        {
            if(!LevelWaypointData.GetInstance().IsWithinDragLimits(x, y))
            {
                Vector2 alternativePoint = LevelWaypointData.GetInstance().GetClosestDragPoint(x, y);
                x = alternativePoint.x;
                y = alternativePoint.y;
            }

            Station st = StationManager.GetInstance().GetHitStation(x, y);

            // Stations that already hold a zombie are not offered to the dragged zombie as hover
            // targets.
            if(st != null && st._zombie != null)
            {
                st = null;
            }

            _heldZombie.UpdateHeldPosition(x, y, st);
        }
    }

    /// <summary>
    /// The whack version of MouseUp: the drop goes to a grave, or the zombie is put back, then the
    /// dropped zombie's patience text is refreshed and repositioned.
    /// </summary>
    public bool MouseUpWhack(float x, float y)
    {
        bool hitPos = false;

        if(_heldZombie != null)
        {
            _heldZombie._moveEntity._withLayerAdjust = true;
            _heldZombie._moveEntity._position = new Vector2(x, y-_heldZombie._data._sizeY * 0.36f);

            Zombie lastZombie = _heldZombie;
            Station st = StationManager.GetInstance().GetHitStation(x, y);

            if(!ReleaseZombieOnGraveWhack(st))
            {
               ReleaseZombieOnNothingWhack();
            }

            lastZombie.SetTextPatience();
            lastZombie.UpdateTextPosition();

            AppManager.GetInstance().PlaySFX("corpsedrop", false);
        }
        else if(_mouseDownZombie != null)
        {
            Singleton.GetInstance()._mainCharacter.AttackZombie(_mouseDownZombie);

            if(Singleton.GetInstance()._mainCharacter._targetZombie == _mouseDownZombie)
            { 
                hitPos = true;
            }
        }

        _mouseDownZombie = null;
        return hitPos;
    }

    /// <summary>
    /// Like ReleaseZombieOnNothing but with no freezer, casket or wrong-drop handling, and no
    /// station unfocus.
    /// </summary>
    public void ReleaseZombieOnNothingWhack() 
    {
        if(_heldZombie == null)
        {
            return;
        }
        
        _heldZombie.SetState(ZombieStateType.INGAME_IDLE);
        _heldZombie._currentCursorState = CursorType.DRAG;
        
        if(_heldZombie._station != null)
        {  
            // Holding freed the grave, so it is taken back before the zombie is put in it again.
            if(_heldZombie._station._zombie == null)
            {
                _heldZombie._station._zombie = _heldZombie;
            }
            _heldZombie._station.PositionZombieOnGrave();
        }
        else
        {
            ReleaseZombieOnGround(_heldZombie);
        }

        _heldZombie.UpdateHitbox();
        _heldZombie = null;
    }

    // For the whack and SD mystery stones
    public bool ReleaseZombieOnGraveWhack(Station st)
    {
        if(_heldZombie == null || st == null)
        {
            return false;
        }

        if(_heldZombie.PlaceZombieOnStation(st))
        {
            _heldZombie.SetState(ZombieStateType.INGAME_IDLE);
            _heldZombie._currentCursorState = CursorType.NORMAL;
            st.PositionZombieOnGrave();
            _heldZombie.PlayCasketAnimation();
            _heldZombie.UpdateHitbox();
            _heldZombie.SetOnGraveWhack();
            st.SetGraveState(GraveState.CLOSED);
            _heldZombie = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every zombie that hasn't escaped is hidden and marked finished, so the escaped count stays
    /// as it was.
    /// </summary>
    public void WhackEnded()
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
            if(_zombieList[i]._state != ZombieStateType.ESCAPED)
            {
                _zombieList[i].Hide();
                _zombieList[i].SetState(ZombieStateType.FINISHED);
                _zombieList[i]._currentCursorState = CursorType.NORMAL;
            }
        }
    }

    
    // Stone Def Methods
    public void UpdateStoneDefense()
    {
        if(_paused)
        {
            return;
        }

        float dt = Time.deltaTime;

        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].UpdateStoneDef(dt);
        }
    }

    /// <summary>
    /// Each zombie that is still in play with an intact parachute gets its parachute destroyed,
    /// plays the dazed animation, loses its path and is sent at speed 600 toward y -350. Returns
    /// true if at least one zombie crashed.
    /// </summary>
    public bool CrashAllZombies()
    {
        bool firstCrash = false;
        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie zombie = _zombieList[i];

            if(zombie._state != ZombieStateType.FINISHED && zombie._state != ZombieStateType.ESCAPED && zombie._parachute._state != ParachuteState.DESTROYED)
            {
                zombie._parachute._life = 0;
                zombie._parachute.SetState(ParachuteState.DESTROYED);
                zombie._parachute.SetTargetRotation(0);
                zombie.PlayAnimation("dazed", null, true);
                zombie._moveEntity.Stop();
                zombie._moveEntity.SetZLayer(-0.3f);
                zombie._moveEntity._path.Clear();
                zombie._moveEntity._speed = 600f;
                zombie._moveEntity._withLayerAdjust = false;

                zombie.GoToPoint(zombie._moveEntity._position.x, -350f);

                zombie.EmptyHealthBar();

                //Trigger bell sound for first crash
                if(!firstCrash)
                {   
                    firstCrash = true;
                }
            }
        }

        return firstCrash;
    }

    /// <summary>
    /// The cash texts must be set up before their start and end offsets are raised by 0.1.
    /// </summary>
    public void SetupZombieCashTexts()
    {
        for(int i =0; i < _zombieList.Count; i++)
        {
            _zombieList[i].SetupCashText();
            _zombieList[i]._cashText._startOffset.y += 0.1f;
            _zombieList[i]._cashText._endOffset.y += 0.1f;
        }
    }

    // Rail Def Methods
    public void UpdateRailDefense()
    {
        if(_paused)
        {
            return;
        }

        float dt = Time.deltaTime;

        for(int i = 0; i < _zombieList.Count; i++)
        {
            _zombieList[i].UpdateRailDef(dt);
        }
    }

    /// <summary>
    /// Idle or walking zombies are marked finished and stopped; those with particles play them and
    /// are hidden. Returns whether any zombie was hit.
    /// </summary>
    public bool BurnAllZombies()
    {
        bool hitZombie = false;
        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie zombie = _zombieList[i];

            if(zombie.IsIdle() || zombie.IsWalking())
            {
                hitZombie = true;
                zombie.SetState(ZombieStateType.FINISHED);
                zombie._moveEntity.Stop();

                if(zombie._particles != null)
                {
                    Vector3 pos = zombie._gameObject.transform.position;
                    pos.z --;
                    zombie._particles._gameObject.transform.position = pos;
                    zombie._particles.Play();
                    zombie.SetVisible(false);
                }
            }
        }

        return hitZombie;
    }

    //PowerUps


    public void CreatePowerUps()
    {
        GameObject crateGo = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/PowerUpCrate"));
        _powerUpCrate = crateGo.AddComponent<PowerUpCrate>();
    }

    public void ShowPowerUp(GameObject source)
    {
        if(_powerUpCrate != null)
        {
            _powerUpCrate.ShowPowerUp(source);
        }
    }

    public void ShowMysteryCrate(Zombie z)
    {
        if(_powerUpCrate != null)
        {
            _powerUpCrate.ShowZombieMysteryCrate(z);
        }
    }

    /// <summary>
    /// Walking zombies at or below the door's y position each take a whack of 10, after the main
    /// character's target is cleared.
    /// </summary>
    public void WhackAllZombies()
    {
        Singleton.GetInstance()._mainCharacter.ResetTargetZombie();

        int whackValue = 10;

        float doorEndPos = LevelWaypointData.GetInstance().GetDoorInY();

        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie z = _zombieList[i];

            if(z.IsWalking())
            {
                if(z._moveEntity._position.y <= doorEndPos)
                {
                    z.BonnieWhackedZombie(whackValue);
                }
            }
        }
    }

    /// <summary>
    /// Zombies still walking in, or already out of the funeraria, get no extra patience.
    /// </summary>
    public void AddPatienceToZombies(int amount)
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie z = _zombieList[i];

            if(z.IsWalking() || z.IsOutOfFuneraria())
            {
                continue;
            }

            z._patienceHalo.IncrementPatience(amount);
        }
    }

    /// <summary>
    /// Freezes the halo of each zombie that is inside, standing still and still in the funeraria,
    /// and marks it so UnfreezeHalo can find it. Expects CreatePowerupTimer to have run first. An
    /// idle timer starts with the duration; a running one has the duration added to its _time.
    /// </summary>
    public void FreezeZombiePatience(int duration)
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie z = _zombieList[i];

            if(z.IsWalking() || z.IsOutOfFuneraria())
            {
                continue;
            }

            if(z.IsNotYetInside())
            {
                continue;
            }

            z._patienceHalo.FreezeHalo();
            z._affectedByPowerup = true;
        }

        if(!_scheduledEvent.IsActive())
        {
            _scheduledEvent._time = duration;
            _scheduledEvent.StartTimer();
        }
        else
        {
            _scheduledEvent._time += duration;
        }

        // The callback is reassigned on every call, so an extended timer still ends in
        // UnfreezeHalo.
        _scheduledEvent._event = UnfreezeHalo;
        _chamomileEffectActive = true;
    }

    /// <summary>
    /// Thaws only zombies marked by the power-up; zombies sitting on a freezer stay frozen, since
    /// the freezer froze them too.
    /// </summary>
    public void UnfreezeHalo()
    {
        for(int i = 0; i < _zombieList.Count; i++)
        {
            Zombie z = _zombieList[i];

            if(!z.IsWalking() && !z.IsOutOfFuneraria() && z._affectedByPowerup)
            {
                if(z._station != null)
                {
                    if(z._station.IsFreezer())
                    {
                        continue;
                    }
                }

                z._patienceHalo.UnFreezeHalo();
            }

           z._affectedByPowerup = false;
        }

        _scheduledEvent._event = null;
        _chamomileEffectActive = false;
    }


    /// <summary>
    /// Builds the timer object FreezeZombiePatience relies on, as a child of the root so Reset's
    /// destroy removes it.
    /// </summary>
    public void CreatePowerupTimer()
    {
        GameObject go = new GameObject();
        go.name = "powerup_schedEvent";
        go.transform.parent = _gameObject.transform;
        _scheduledEvent = go.AddComponent<ScheduledEvent>();
    }
    
    /// <summary>
    /// Stops the timer, drops the finished listener, the held and clicked zombies and the list
    /// itself, and destroys the anvil, the crate and the root object. Until Initialize runs again,
    /// methods that walk _zombieList will fail on the null list.
    /// </summary>
    public void Reset()
    {
        if(_scheduledEvent != null)
        {
            _scheduledEvent.Stop();
            _scheduledEvent._event = null;
        }

        _chamomileEffectActive = false;
        _finishedEvent = null;
        _heldZombie = null;
        _mouseDownZombie = null;

        if(_zombieList != null)
        {
            _zombieList.Clear();
        }

        _zombieList = null;
        _paused = false;

        if(_anvil != null)
        {
            GameObject.Destroy(_anvil.gameObject);
        }

        _anvil = null;

        if(_powerUpCrate != null)
        {
            GameObject.Destroy(_powerUpCrate.gameObject);
        }

        _powerUpCrate = null;

        GameObject.Destroy(_gameObject);
    }
}

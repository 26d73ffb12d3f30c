using UnityEngine;

/// <summary>
/// One customer of the level: walks in to a free stretcher, waits with draining patience to be
/// carried from station to station in its queue order, and walks out paid when its last task is
/// done, or unpaid when its patience runs out.
/// </summary>
public class Zombie : Character
{
    /// <summary>
    /// The fee that floats up from a paid zombie, from _startOffset to _endOffset (world units
    /// from the zombie's feet).
    /// </summary>
    public class CashText
    {
        public GMText _text;
        public Vector2 _startOffset;
        public Vector2 _endOffset;
        private float _time;
        private const float DURATION = 1.5f;

        public CashText(Transform parent)
        {
            GameObject go = new GameObject();
            go.name = "cash";
            go.transform.parent = parent;
            _text = go.AddComponent<GMText>();
            _startOffset = new Vector2(0f, 0.4f);
            _endOffset = new Vector2(0f, 0.6f);
            _time = DURATION;
            _text.SetVisible(false);
        }

        public void Show(int amount)
        {
            _text.SetVisible(true);
            _text.SetText("+" + amount);
            _time = 0f;
        }

        public void Update(float dt)
        {
            if(_time >= DURATION)
            {
                return;
            }

            _time += dt;
            Vector2 offset = Vector2.Lerp(_startOffset, _endOffset, _time / DURATION);
            _text.transform.localPosition = new Vector3(offset.x, offset.y, -0.05f);

            if(_time >= DURATION)
            {
                _text.SetVisible(false);
            }
        }
    }

    /// <summary>
    /// Extra pay for each heart left when served, and for each microgame that ended happy.
    /// </summary>
    private const int BONUS_PER_HEART = 10;
    private const int BONUS_HAPPY_MICROGAME = 25;

    public ZombieQueue _queueData;
    public ZombieData _data;
    public string _spriter;
    public ZombieStateType _state;
    public Station _station;
    public CursorType _currentCursorState;
    public PatienceHalo _patienceHalo;
    public GMSprite _queueIcon;
    public CashText _cashText;
    public GMParticles _particles;
    public Parachute _parachute;
    public Zombie _targetZombie;
    /// <summary>
    /// The VIP this zombie walks in to bite, or null.
    /// </summary>
    private GameObject _targetVIP;

    public bool _affectedByPowerup;
    public bool _tutorial;
    public bool _triggeredTutorialArrow;

    private int _currentActivity;
    private float _timeWaited;
    private bool _entering;
    private bool _leaving;
    private int _wrongDrops;
    private int _bonus;
    private int _health;
    private CharacterHealthBar _healthBar;
    private GMText _debugText;

    public Zombie(ZombieQueue queue) : base()
    {
        _queueData = queue;
        _data = ZombieData.GetZombieData(queue._zombieID);
        Assertion.AssertNotNull(_data, "zombie data " + queue._zombieID);
        _spriter = _data._spriter;

        _gameObject.name = "zombie" + queue._index;
        _spriterAnimation = new SpriterAnimatedSprite("zombie" + _spriter);
        CreateMoveEntity();

        _patienceHalo = new PatienceHalo(_data._patience, _gameObject.transform);
        _health = _data._patience;

        if(LevelManager.GetInstance()._levelData._interior)
        {
            _queueIcon = GMSprite.CreateSprite("SpriteCollections/UI/queue", "queue_" + queue._activities[0]._stationID);
            _queueIcon.gameObject.name = "queue";
            _queueIcon.SetParent(_gameObject);
            _queueIcon.SetLocalPosition(0.15f, 0.35f, -0.02f);
        }
        else
        {
            _healthBar = new CharacterHealthBar(_health);
            _healthBar.GetGameObject().transform.parent = _gameObject.transform;
            _healthBar.GetGameObject().transform.localPosition = new Vector3(0f, 0.45f, -0.02f);
        }

        if(LevelManager.GetInstance()._currentScene == SceneType.STONE_DEFENSE)
        {
            _parachute = _gameObject.AddComponent<Parachute>();
        }

        _state = ZombieStateType.WAITING;
        _currentCursorState = CursorType.NORMAL;
        _currentActivity = 0;
        _timeWaited = 0f;
        SetVisible(false);
    }

    public int GetId()
    {
        return _data._ID;
    }

    public bool IsFemale()
    {
        return _data._female;
    }

    public ZombieQueue.Activity GetCurrentActivity()
    {
        return _queueData._activities[Mathf.Min(_currentActivity, _queueData._activities.Count - 1)];
    }

    /// <summary>
    /// The station ID of the zombie's current step, or -1 once every step is done.
    /// </summary>
    public int GetStationOfCurrentQueue()
    {
        if(_currentActivity >= _queueData._activities.Count)
        {
            return -1;
        }
        return _queueData._activities[_currentActivity]._stationID;
    }

    public int GetPay()
    {
        return _data._pay;
    }

    public int GetBonus()
    {
        return _bonus;
    }

    public void SetState(ZombieStateType state)
    {
        _state = state;
    }

    //--------------------------------------------------------------------
    // Queue and states
    //--------------------------------------------------------------------

    /// <summary>
    /// Outside and past its arrival time.
    /// </summary>
    public bool IsZombieAvailable()
    {
        return _state == ZombieStateType.WAITING && _timeWaited >= _queueData._arrivalTime;
    }

    /// <summary>
    /// Lets the zombie in, walking from the door to the stretcher given; without a stretcher it
    /// keeps waiting outside.
    /// </summary>
    public bool Activate(Station stretcher)
    {
        if(stretcher == null)
        {
            return false;
        }

        _station = stretcher;
        stretcher._zombie = this;
        _state = ZombieStateType.INGAME_IDLE;
        _currentCursorState = CursorType.DRAG;
        _entering = true;
        SetVisible(true);

        Vector2 door = GetDoorPosition();
        _moveEntity.SetPosition(door.x, door.y);
        Vector2 target = stretcher.GetScreenPosition();
        GoToPoint(target.x, target.y);
        TargetVIP();
        return true;
    }

    private Vector2 GetDoorPosition()
    {
        foreach(Waypoint point in LevelWaypointData.GetInstance()._waypoints.Values)
        {
            if(point._isDoor)
            {
                return point._position;
            }
        }
        return new Vector2(GlobalVariables.SCREENWIDTH / 2f, LevelWaypointData.GetInstance().GetDoorInY());
    }

    public bool IsWalking()
    {
        return _moveEntity.IsMoving();
    }

    public bool IsIdle()
    {
        return _state == ZombieStateType.INGAME_IDLE && !IsWalking();
    }

    public bool IsIngame()
    {
        return _state == ZombieStateType.INGAME_IDLE || _state == ZombieStateType.HELD || _state == ZombieStateType.INGAME_PROCESSING;
    }

    public bool IsNotYetInside()
    {
        return _state == ZombieStateType.WAITING || _entering;
    }

    public bool IsOutOfFuneraria()
    {
        return _state == ZombieStateType.FINISHED || _state == ZombieStateType.ESCAPED;
    }

    /// <summary>
    /// Only a zombie standing idle inside can be picked up.
    /// </summary>
    public bool AllowCarry()
    {
        return IsIdle() && !_entering && !_leaving;
    }

    //--------------------------------------------------------------------
    // Frames
    //--------------------------------------------------------------------

    public void Update(float dt)
    {
        Update();
        _timeWaited += dt;

        if(_cashText != null)
        {
            _cashText.Update(dt);
        }

        // The station's timer runs with the zombie it works on.
        if(_state == ZombieStateType.INGAME_PROCESSING && _station != null)
        {
            _station.UpdateTask(dt);
            return;
        }

        if(!IsIdle() || _entering)
        {
            return;
        }

        // A zombie standing at the station its step needs has the hero queued there; her work
        // there starts the station's task.
        if(_station != null && _station._zombie == this && _station._ID == GetStationOfCurrentQueue() && !_station.IsStretcher() && !_station.IsFreezer() && Singleton.GetInstance()._mainCharacter != null)
        {
            Singleton.GetInstance()._mainCharacter.AddTask(_station);
        }

        // A station's patience rate slows the patience of the zombie on it.
        _patienceHalo.Update(_station != null ? dt / Mathf.Max(1f, _station.GetUpgradeEffect(0)) : dt);
        if(_patienceHalo.IsEmpty())
        {
            Leave(false);
        }
    }

    public void UpdateStoneDef(float dt)
    {
        Update();
    }

    public void UpdateRailDef(float dt)
    {
        Update();
    }

    protected override void OnArrived()
    {
        if(_targetVIP != null)
        {
            PlayAnimation("bite", BiteVIP, false);
            return;
        }

        base.OnArrived();

        if(_entering)
        {
            _entering = false;
            if(_station != null)
            {
                _station.PositionZombieOnStation();
            }
            UpdateHitbox();
        }
        else if(_leaving)
        {
            _leaving = false;
            Hide();
        }
    }

    /// <summary>
    /// Called by the station when the current step's work is done: on to the next step, or out
    /// when it was the last.
    /// </summary>
    public void ActivityFinished(bool happy)
    {
        if(happy)
        {
            _bonus += BONUS_HAPPY_MICROGAME;
        }

        _currentActivity++;
        _state = ZombieStateType.INGAME_IDLE;
        _currentCursorState = CursorType.DRAG;
        PlayIdleAnimation();

        if(_currentActivity >= _queueData._activities.Count)
        {
            Leave(true);
            return;
        }

        if(_queueIcon != null)
        {
            _queueIcon.SwitchSprite("queue_" + GetStationOfCurrentQueue());
            _queueIcon.SetVisible(true);
        }
    }

    /// <summary>
    /// A microgame window closed on this zombie's station.
    /// </summary>
    public void StopMicrogame(bool happy)
    {
        if(_station != null)
        {
            _station.FinishTask(happy);
        }
    }

    /// <summary>
    /// Frees the station and walks out through the door. A served zombie pays its fee plus the
    /// bonus and hands over the assistant part it carries; an impatient one leaves nothing.
    /// </summary>
    public void Leave(bool served)
    {
        if(_station != null && _station._zombie == this)
        {
            _station._zombie = null;
        }
        _station = null;

        _state = served ? ZombieStateType.FINISHED : ZombieStateType.ESCAPED;
        _currentCursorState = CursorType.NORMAL;
        _patienceHalo.SetVisible(false);
        if(_queueIcon != null)
        {
            _queueIcon.SetVisible(false);
        }

        if(served)
        {
            _bonus += Mathf.CeilToInt(_patienceHalo._patience) * BONUS_PER_HEART;
            LevelManager.GetInstance().AddScore(GetPay() + GetBonus(), true);
            if(_cashText == null)
            {
                SetupCashText();
            }
            _cashText.Show(GetPay() + GetBonus());
            if(_queueData._assistantID > 0)
            {
                AssistantManager.GetInstance().CapturePart(_queueData._assistantID, _queueData._assistantPart);
            }
        }
        else
        {
            ZombieManager.GetInstance().ZombieEscaped();
        }

        _leaving = true;
        Vector2 door = GetDoorPosition();
        GoToPoint(door.x, door.y);
    }

    //--------------------------------------------------------------------
    // Carrying
    //--------------------------------------------------------------------

    public void HoldZombie()
    {
        _state = ZombieStateType.HELD;
        _currentCursorState = CursorType.DRAG;
        _moveEntity.Stop();
        _moveEntity._withLayerAdjust = false;

        // The station is free while the zombie hangs from the cursor; a drop on nothing takes it
        // back.
        if(_station != null && _station._zombie == this)
        {
            _station._zombie = null;
        }

        if(_station != null && _station.IsFreezer())
        {
            _patienceHalo.UnFreezeHalo();
        }

        PlayAnimation("held", null, true);
    }

    /// <summary>
    /// Hangs the zombie under the cursor, or over the hovered station as a preview.
    /// </summary>
    public void UpdateHeldPosition(float x, float y, Station hovered)
    {
        if(hovered != null)
        {
            Vector2 spot = hovered.GetScreenPosition();
            _moveEntity.SetPosition(spot.x, spot.y);
            return;
        }

        _moveEntity.SetPosition(x, y - _data._sizeY * 0.36f);
    }

    /// <summary>
    /// Takes the station unless another zombie holds it.
    /// </summary>
    public bool PlaceZombieOnStation(Station st)
    {
        if(st._zombie != null && st._zombie != this)
        {
            return false;
        }

        if(_station != null && _station != st && _station._zombie == this)
        {
            _station._zombie = null;
        }

        // A station's add patience gives a heart to the zombie coming onto it.
        if(_station != st)
        {
            _patienceHalo.IncrementPatience((int)st.GetUpgradeEffect(1));
        }
        _station = st;
        st._zombie = this;
        st.PositionZombieOnStation();
        _moveEntity._withLayerAdjust = true;
        PlayIdleAnimation();
        return true;
    }

    /// <summary>
    /// Patience shown over the station the zombie lies in.
    /// </summary>
    public void SetPatienceOnStation()
    {
        _patienceHalo._gameObject.transform.position = _station.GetTopSpritePosition();
    }

    /// <summary>
    /// Patience shown over the zombie's head.
    /// </summary>
    public void SetPatienceOnZombie()
    {
        _patienceHalo._gameObject.transform.localPosition = new Vector3(0f, 0.45f, -0.01f);
    }

    /// <summary>
    /// After GlobalVariables.WRONG_ZOMBIE_PLACEMENT wrong drops in a row, an arrow points at the
    /// station the zombie needs.
    /// </summary>
    public void IncrementWrongDrop()
    {
        _wrongDrops++;

        if(_wrongDrops >= GlobalVariables.WRONG_ZOMBIE_PLACEMENT && !_triggeredTutorialArrow)
        {
            Station target = StationManager.GetInstance().GetStation(GetStationOfCurrentQueue(), 0);
            if(target != null)
            {
                TutorialManager.GetInstance().SetTargetWithOffset(target._gameObject, new Vector2(0f, 0.3f), new Vector2(0f, 0.4f));
                _triggeredTutorialArrow = true;
            }
        }
    }

    public void ResetWrongDropCounter()
    {
        _wrongDrops = 0;
    }

    //--------------------------------------------------------------------
    // Biting the VIP
    //--------------------------------------------------------------------

    /// <summary>
    /// While the level has a living VIP, the zombie walking in goes first to within
    /// GlobalVariables.ZOMBIE_BITE_ZOMBIE_RANGE of it, to bite it once.
    /// </summary>
    private void TargetVIP()
    {
        if(!SideQuestManager.GetInstance().HasVIP())
        {
            return;
        }

        _targetVIP = SideQuestManager.GetInstance().GetVIPObject();
        Vector2 vip = ScreenUtils.WorldToScreen(_targetVIP.transform.position);
        Vector2 spot = vip + (_moveEntity._position - vip).normalized * GlobalVariables.ZOMBIE_BITE_ZOMBIE_RANGE;
        GoToPoint(spot.x, spot.y);
    }

    /// <summary>
    /// The end of the bite: on to the stretcher, and the VIP takes the hit.
    /// </summary>
    private void BiteVIP()
    {
        UntargetVIP();
        SideQuestManager.GetInstance().HitVIP();
    }

    /// <summary>
    /// Leaves the VIP alone and walks on to the stretcher.
    /// </summary>
    private void UntargetVIP()
    {
        if(_targetVIP == null)
        {
            return;
        }

        _targetVIP = null;
        Vector2 target = _station.GetScreenPosition();
        GoToPoint(target.x, target.y);
    }

    public void UntargetZombie(Zombie z)
    {
        if(_targetZombie == z)
        {
            _targetZombie = null;
        }
    }

    //--------------------------------------------------------------------
    // Whacking
    //--------------------------------------------------------------------

    /// <summary>
    /// The hero's whack costs health and makes it leave the VIP alone; at none left a walking zombie
    /// stops dazed and can be carried.
    /// </summary>
    public void BonnieWhackedZombie(int value)
    {
        TutorialManager.GetInstance().UpdateWhackTutorial(TutorialZombieTriggers.ZOMBIE_WHACKED);
        UntargetVIP();
        _health = Mathf.Max(0, _health - value);
        if(_healthBar != null)
        {
            _healthBar.SetHealth(_health);
        }

        if(_health == 0)
        {
            _moveEntity.Stop();
            _entering = false;
            PlayAnimation("dazed", null, true);
        }
    }

    public void EmptyHealthBar()
    {
        _health = 0;
        _healthBar.SetHealth(0);
    }

    /// <summary>
    /// In a whack game a zombie put in a grave stays there and its patience stops.
    /// </summary>
    public void SetOnGraveWhack()
    {
        _patienceHalo.FreezeHalo();
        _patienceHalo.SetVisible(false);
        _currentCursorState = CursorType.NORMAL;
    }

    //--------------------------------------------------------------------
    // Look
    //--------------------------------------------------------------------

    public void PlayIdleAnimation()
    {
        PlayAnimation("idle", null, true);
    }

    public void PlayCasketAnimation()
    {
        PlayAnimation("casket", null, false);
    }

    public void SetVisible(bool visible)
    {
        _spriterAnimation.SetVisible(visible);
        _patienceHalo.SetVisible(visible);
        if(_queueIcon != null)
        {
            _queueIcon.SetVisible(visible);
        }
        if(_healthBar != null)
        {
            _healthBar.SetVisible(visible);
        }
    }

    public void Hide()
    {
        SetVisible(false);
    }

    public void ShowShadow()
    {
        _moveEntity._withLayerAdjust = true;
        _moveEntity.UpdateTransform();
    }

    public void DisablePatience()
    {
        _patienceHalo._disableDecrementing = true;
    }

    public void EnablePatience()
    {
        _patienceHalo._disableDecrementing = false;
    }

    /// <summary>
    /// Brings the transform in line with the move entity after a drop.
    /// </summary>
    public void UpdateHitbox()
    {
        _moveEntity._position = ScreenUtils.WorldToScreen(_gameObject.transform.position);
    }

    public bool HitTest(float x, float y)
    {
        return IsIngame() && HoverTest(x, y);
    }

    public bool HoverTest(float x, float y)
    {
        if(!_spriterAnimation._gameObject.active)
        {
            return false;
        }
        return _spriterAnimation.GetScreenBox().Contains(new Vector2(x, y));
    }

    public void SetupParticles()
    {
        _particles = new GMParticles("zombie_poof");
        _particles._gameObject.transform.parent = _gameObject.transform;
    }

    public void SetupCashText()
    {
        _cashText = new CashText(_gameObject.transform);
    }

    //--------------------------------------------------------------------
    // Debug text
    //--------------------------------------------------------------------

    public void SetupDebugText(GameObject parent)
    {
        GameObject go = new GameObject();
        go.name = "debug";
        go.transform.parent = parent.transform;
        _debugText = go.AddComponent<GMText>();
        UpdateTextPosition();
        _debugText.SetVisible(false);
    }

    public void SetText(string text)
    {
        if(_debugText == null)
        {
            SetupDebugText(_gameObject);
        }
        _debugText.SetText(text);
    }

    public void SetTextPatience()
    {
        SetText("patience " + _patienceHalo._patience.ToString("0.0"));
    }

    public void SetTextVisible(bool visible)
    {
        if(_debugText == null)
        {
            SetupDebugText(_gameObject);
        }
        _debugText.SetVisible(visible);
    }

    public void UpdateTextPosition()
    {
        if(_debugText != null)
        {
            _debugText.transform.localPosition = new Vector3(0f, 0.55f, -0.05f);
        }
    }
}

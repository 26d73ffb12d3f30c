using UnityEngine;

/// <summary>
/// The hero of the funeral home: walks to the stations the player queues (the task queue markers
/// show their order), works each one she reaches, and whacks zombies she is sent after.
/// </summary>
public class MainCharacter : Character
{
    private const int WHACK_VALUE = 10;

    public MainCharState _state;
    public MainChar_MoveType _moveType;
    public Zombie _targetZombie;
    /// <summary>
    /// While the queue tutorial runs, queued stations wait until it ends.
    /// </summary>
    public bool _queueTutorial;
    public int _currentLevel;
    /// <summary>
    /// The next level for sale, or null at the top level.
    /// </summary>
    public MainCharacterData _upgradeData;
    /// <summary>
    /// Set when the player picks the hero in the upgrade stage.
    /// </summary>
    public bool _readyForUpgrade;

    private TaskQueue _taskQueue;
    private Station _workStation;
    private GMText _text;

    public MainCharacter() : base("bonnie", "bonnie", "bonnie")
    {
        _taskQueue = new TaskQueue();
        _currentLevel = UpgradeManager.GetInstance().GetHeroLevel();
        ApplyLevel();

        // The hero starts by the door, inside.
        Vector2 start = new Vector2(GlobalVariables.SCREENWIDTH / 2f, LevelWaypointData.GetInstance().GetDoorInY() - 40f);
        _moveEntity.SetPosition(start.x, start.y);

        GameObject textObject = new GameObject();
        textObject.name = "bonnie_text";
        textObject.transform.parent = _gameObject.transform;
        textObject.transform.localPosition = new Vector3(0f, 0.55f, -0.05f);
        _text = textObject.AddComponent<GMText>();
        _text.SetVisible(false);

        _state = MainCharState.IDLE;
        _moveType = MainChar_MoveType.NONE;
        PlayAnimation("idle", null, true);
    }

    private void ApplyLevel()
    {
        MainCharacterData current = MainCharacterData.Load(_currentLevel);
        if(current != null)
        {
            _moveEntity._speed = current._speed;
        }
        _upgradeData = MainCharacterData.Load(_currentLevel + 1);
    }

    public bool AllowUpgrade()
    {
        return _currentLevel < GlobalVariables.BONNIE_MAX_LEVEL && _upgradeData != null;
    }

    /// <summary>
    /// Buys the next level with the profile's money.
    /// </summary>
    public void Upgrade()
    {
        if(!AllowUpgrade() || _upgradeData._cost > PlayerDataManager.GetInstance().GetActiveProfile()._money)
        {
            return;
        }

        PlayerDataManager.GetInstance().GetActiveProfile()._money -= _upgradeData._cost;
        _currentLevel = _upgradeData._level;
        _readyForUpgrade = false;
        ApplyLevel();
        AppManager.GetInstance().PlaySFX("upgrade", false);
    }

    public bool HitTest(float x, float y)
    {
        return _spriterAnimation.GetScreenBox().Contains(new Vector2(x, y));
    }

    //--------------------------------------------------------------------
    // Stations
    //--------------------------------------------------------------------

    /// <summary>
    /// Queues the station; the hero walks to queued stations one after the other.
    /// </summary>
    public bool AddTask(Station st)
    {
        if(st == _workStation && _state == MainCharState.WORKING)
        {
            return false;
        }

        bool added = _taskQueue.AddTask(st._index);
        if(added && _moveType == MainChar_MoveType.NONE)
        {
            StartNextTask();
        }
        return added;
    }

    private void StartNextTask()
    {
        if(!_taskQueue.HasTasks() || _queueTutorial)
        {
            return;
        }

        Station st = StationManager.GetInstance()._stationList[_taskQueue._taskStationsIdx[0]];
        _workStation = st;
        _moveType = MainChar_MoveType.TO_STATION;
        _state = MainCharState.WALKING;
        // The hero stands just in front of the station.
        Vector2 spot = st.GetScreenPosition();
        GoToPoint(spot.x, spot.y - 40f);
    }

    /// <summary>
    /// Picks up the queue again once nothing holds the hero back.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if(_moveType == MainChar_MoveType.NONE && _taskQueue.HasTasks())
        {
            StartNextTask();
        }
    }

    //--------------------------------------------------------------------
    // Zombies
    //--------------------------------------------------------------------

    /// <summary>
    /// Walks to a zombie on the move and whacks it on arrival.
    /// </summary>
    public void AttackZombie(Zombie z)
    {
        if(_moveEntity._checkDoor || z.IsOutOfFuneraria() || !z.IsWalking())
        {
            return;
        }

        _targetZombie = z;
        _moveType = MainChar_MoveType.TO_ZOMBIE;
        _state = MainCharState.WALKING;
        GoToPoint(z._moveEntity._position.x, z._moveEntity._position.y);
    }

    public void ResetTargetZombie()
    {
        _targetZombie = null;
        if(_moveType == MainChar_MoveType.TO_ZOMBIE)
        {
            _moveEntity.Stop();
            _moveType = MainChar_MoveType.NONE;
            _state = MainCharState.IDLE;
            PlayAnimation("idle", null, true);
        }
    }

    protected override void OnArrived()
    {
        if(_moveType == MainChar_MoveType.TO_STATION)
        {
            _state = MainCharState.WORKING;
            PlayAnimation("work", OnWorkDone, false);
            return;
        }

        if(_moveType == MainChar_MoveType.TO_ZOMBIE && _targetZombie != null)
        {
            // A zombie that walked out of reach is missed.
            if(Vector2.Distance(_moveEntity._position, _targetZombie._moveEntity._position) <= GlobalVariables.BONNIE_WHACK_RANGE)
            {
                _targetZombie.BonnieWhackedZombie(WHACK_VALUE);
            }
            _state = MainCharState.ATTACKING;
            PlayAnimation("whack", OnWorkDone, false);
            _targetZombie = null;
            return;
        }

        base.OnArrived();
    }

    private void OnWorkDone()
    {
        if(_moveType == MainChar_MoveType.TO_STATION)
        {
            // Her work starts the task of a customer waiting there; she stays on while its
            // microgame is open.
            if(_workStation.HasZombieForProcessing())
            {
                _workStation.StartTask();
            }
            if(_workStation.IsProcessing() && _workStation.HasMicrogame())
            {
                PlayAnimation("work", OnWorkDone, false);
                return;
            }
            _taskQueue.RemoveFirstTask();
        }

        _workStation = null;
        _moveType = MainChar_MoveType.NONE;
        _state = MainCharState.IDLE;
        PlayAnimation("idle", null, true);
        StartNextTask();
    }

    //--------------------------------------------------------------------
    // Debug text
    //--------------------------------------------------------------------

    public void SetTextVisible(bool visible)
    {
        _text.SetText(_state + " " + _moveType);
        _text.SetVisible(visible);
    }
}

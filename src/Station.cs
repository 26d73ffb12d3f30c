using UnityEngine;

/// <summary>
/// One work place of the funeral home (or one grave of a graveyard game): where it stands, what it
/// does, the zombie on it and the task it runs on that zombie, timed or as a microgame.
/// </summary>
public class Station
{
    /// <summary>
    /// The part of a station kept between levels: how far it is upgraded (0 is not bought yet).
    /// </summary>
    public class SavedData
    {
        public int _upgradeLevel;
    }

    public const int FREEZER_ID = 12;

    public int _ID;
    /// <summary>
    /// Tells apart stations of the same ID in one level, from 0.
    /// </summary>
    public int _stationNumber;
    /// <summary>
    /// Position in StationManager's list.
    /// </summary>
    public int _index;
    public StationType _type;
    public GameObject _gameObject;
    public Zombie _zombie;
    public SavedData _dataSaved;
    public GraveState _graveState;
    public bool _messy;
    public bool _destroyed;

    /// <summary>
    /// Screen point where a zombie on the station stands, and the station's hit box size around it.
    /// </summary>
    private Vector2 _position;
    private Vector2 _size;
    private float _taskTime;
    private float _taskTimeLeft;
    private bool _processing;
    private bool _timerPaused;
    private bool _leverActive;
    private GMTimer _timer;

    public Station(int id, int number, StationType type, Vector2 position, Vector2 size, float taskTime, int upgradeLevel, int index)
    {
        _index = index;
        _ID = id;
        _stationNumber = number;
        _type = type;
        _position = position;
        _size = size;
        _taskTime = taskTime;
        _dataSaved = new SavedData();
        _dataSaved._upgradeLevel = upgradeLevel;

        CreateObject();
    }

    /// <summary>
    /// The look comes from the prefab of the station's ID and level.
    /// </summary>
    private void CreateObject()
    {
        string prefabName = "station" + _ID + "_" + _dataSaved._upgradeLevel;
        _gameObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/Stations/" + prefabName));
        _gameObject.name = prefabName + "_" + _stationNumber;
        _gameObject.transform.position = ScreenUtils.ScreenToWorld(_position.x, _position.y);
        ScreenUtils.AdjustLayering(_gameObject);

        GameObject timerObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/GMTimer"));
        timerObject.transform.parent = _gameObject.transform;
        timerObject.transform.localPosition = new Vector3(0f, ScreenUtils.ScreenDistanceToWorld(_size.y), -0.02f);
        _timer = timerObject.GetComponent<GMTimer>();
        _timer.SetupSpeedBoost();
        _timer._timeFinishedEvent = delegate { FinishTask(false); };
        _timer.SetVisible(false);
    }

    public bool HitTest(float x, float y)
    {
        return Mathf.Abs(x - _position.x) <= _size.x / 2f && y >= _position.y - _size.y / 2f && y <= _position.y + _size.y;
    }

    public Vector2 GetScreenPosition()
    {
        return _position;
    }

    /// <summary>
    /// World point at the top of the station, where markers and prompts go.
    /// </summary>
    public Vector3 GetTopSpritePosition()
    {
        Vector3 pos = _gameObject.transform.position;
        pos.y += ScreenUtils.ScreenDistanceToWorld(_size.y);
        return pos;
    }

    public void SetFocus(bool focus)
    {
        float scale = focus ? GlobalVariables.STATION_FOCUS_SCALE : 1f;
        _gameObject.transform.localScale = new Vector3(scale, scale, 1f);
    }

    public bool IsCasket()
    {
        return _type == StationType.CASKET;
    }

    public bool IsFreezer()
    {
        return _ID == FREEZER_ID;
    }

    /// <summary>
    /// A casket is worked by its lever.
    /// </summary>
    public bool IsLever()
    {
        return IsCasket();
    }

    public bool IsStretcher()
    {
        return _type == StationType.STRETCHER && !IsFreezer();
    }

    public bool IsMessyOrDestroyed()
    {
        return _messy || _destroyed;
    }

    public StationUpgradeData GetStationUpgradeData()
    {
        return UpgradeManager.GetInstance().GetStationData(_ID, _dataSaved._upgradeLevel + 1);
    }

    /// <summary>
    /// The size of an effect the station has at its level (0 patience rate, 1 add patience, 2 task
    /// rate), or 0 without it.
    /// </summary>
    public float GetUpgradeEffect(int effect)
    {
        StationUpgradeData data = UpgradeManager.GetInstance().GetStationData(_ID, _dataSaved._upgradeLevel);
        return data != null ? data._upgradeEffects[effect] : 0f;
    }

    public bool IsUpgradeAffordable()
    {
        StationUpgradeData data = GetStationUpgradeData();
        return data != null && data._cost <= PlayerDataManager.GetInstance().GetActiveProfile()._money;
    }

    /// <summary>
    /// Pays the next level from the profile's money and raises the station to it.
    /// </summary>
    public bool Upgrade()
    {
        if(!IsUpgradeAffordable())
        {
            return false;
        }

        PlayerDataManager.GetInstance().GetActiveProfile()._money -= GetStationUpgradeData()._cost;
        _dataSaved._upgradeLevel++;
        Object.Destroy(_gameObject);
        CreateObject();
        return true;
    }

    /// <summary>
    /// True when the zombie on it waits for this station's work and nothing runs yet.
    /// </summary>
    public bool HasZombieForProcessing()
    {
        return _zombie != null && !_processing && _zombie._state == ZombieStateType.INGAME_IDLE
            && !_zombie.IsWalking() && _zombie.GetStationOfCurrentQueue() == _ID;
    }

    public void PositionZombieOnStation()
    {
        if(_zombie == null)
        {
            return;
        }

        _zombie._moveEntity.SetPosition(_position.x, _position.y);
    }

    /// <summary>
    /// A zombie in a grave sits lower, with only its top showing.
    /// </summary>
    public void PositionZombieOnGrave()
    {
        if(_zombie == null)
        {
            return;
        }

        _zombie._moveEntity.SetPosition(_position.x, _position.y - _size.y / 4f);
    }

    public void SetGraveState(GraveState state)
    {
        _graveState = state;
    }

    public void SetLeverActive(bool active)
    {
        _leverActive = active;
    }

    /// <summary>
    /// Sets the alpha of the station's sprites.
    /// </summary>
    public void SetGlow(float alpha)
    {
        GMSprite[] sprites = _gameObject.GetComponentsInChildren<GMSprite>();
        for(int i = 0; i < sprites.Length; i++)
        {
            sprites[i].SetAlpha(alpha);
        }
    }

    public bool IsLeverActive()
    {
        return _leverActive;
    }

    /// <summary>
    /// Starts the zombie's current task here: the station's microgame, or the timer of a station
    /// without one. The station's task rate and an assistant on it shorten the time.
    /// </summary>
    public void StartTask()
    {
        _zombie.SetState(ZombieStateType.INGAME_PROCESSING);
        _zombie._currentCursorState = CursorType.NORMAL;
        _processing = true;
        _timerPaused = false;

        if(HasMicrogame())
        {
            _taskTimeLeft = 0f;
            MicrogameManager.GetInstance().ShowMicrogame(this);
            return;
        }

        _taskTimeLeft = GlobalVariables.INSTANT_TASK ? GlobalVariables.INSTANT_TASKTIME : _taskTime;
        _taskTimeLeft /= Mathf.Max(1f, GetUpgradeEffect(2));
        Assistant assistant = AssistantManager.GetInstance().GetAssistantOnStation(_ID, _stationNumber);
        if(assistant != null)
        {
            _taskTimeLeft /= assistant.GetTaskRate();
        }

        _timer.StartWithTime(_taskTimeLeft);
        MicrogameManager.GetInstance().GetWhackHelper().CheckAndGenerateHelper(this, _timer);
    }

    public bool HasMicrogame()
    {
        return _type != StationType.STRETCHER && _type != StationType.CASKET;
    }

    public bool IsProcessing()
    {
        return _processing;
    }

    /// <summary>
    /// Runs the timer of a timed task; a microgame ends through its window instead.
    /// </summary>
    public void UpdateTask(float dt)
    {
        if(!_processing || _timerPaused)
        {
            return;
        }

        _timer.UpdateTimer(dt);
    }

    /// <summary>
    /// Ends the running task; the zombie moves on to its next step.
    /// </summary>
    public void FinishTask(bool happy)
    {
        _processing = false;
        if(!HasMicrogame())
        {
            MicrogameManager.GetInstance().GetWhackHelper().CloseHelper();
        }
        _leverActive = false;

        AssistantManager assistants = AssistantManager.GetInstance();
        Assistant assistant = assistants.GetAssistantOnStation(_ID, _stationNumber);
        if(assistant != null)
        {
            assistant.StopWork();
        }

        // Tutorial 2 follows its corpse through these three stations.
        if(_type == StationType.CHEMICALZ)
        {
            TutorialManager.GetInstance().UdpateZombieTutorial(TutorialZombieTriggers.FINISHED_CHEMICALZ);
        }
        else if(_type == StationType.BONEFIX)
        {
            TutorialManager.GetInstance().UdpateZombieTutorial(TutorialZombieTriggers.FINISHED_BONEFIX);
        }
        else if(_type == StationType.CASKET)
        {
            TutorialManager.GetInstance().UdpateZombieTutorial(TutorialZombieTriggers.FINISHED_CASKET);
        }

        if(_zombie != null)
        {
            _zombie.ActivityFinished(happy);
        }
    }

    public void PauseTimer()
    {
        _timerPaused = true;
    }

    public void ResumeTimer()
    {
        _timerPaused = false;
    }

    public void Destroy()
    {
        Object.Destroy(_gameObject);
        _zombie = null;
    }
}

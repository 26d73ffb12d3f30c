/*
 * Runs one interior level as a chain of game states keyed by GameStateType: optional upgrade
 * loading, then upgrade, loading, entry, play and end. Each state's finished callback sets
 * _gameStateType and calls Start on the next state, so the order is fixed by the callbacks rather
 * than by the dictionary. Update polls input, updates the current state with the frame's deltaTime
 * and checks cheat keys, and mouse events go to the current state. One Loading screen is shared by
 * both loading states and is destroyed when regular loading ends. OnDisable stops every state,
 * resets the singletons and restores the time scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteriorScene : MonoBehaviour, InputHandler
{
    public GameStateType _gameStateType;
    public int _TestingTownID = -1;
    public int _TestingLevelID = -1;

    public Dictionary<GameStateType, GameState> _gameStates;

    InteriorBackground _background;
    InputManager _inputManager;
    Loading _loadScreen;
    GMText _debugText;
    SeaSky _sky;

    void Awake()
    {
        _loadScreen = new Loading(1);
        _loadScreen.SetFrame(1);
        _loadScreen.SetText("LOADING_UPGRADE1");

        _inputManager = InputManager.GetInstance();
        // Input is registered before the states exist; mouse events rely on _gameStates, which
        // SetupGameStates fills right after.
        _inputManager.PushLayer(eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);

        SetupGameStates();
        SetupBackground();
    }

    void SetupGameStates()
    {
        _gameStates = new Dictionary<GameStateType, GameState>();

        // The upgrade-loading state is created only when upgrades are allowed. Otherwise the chain
        // begins at LOADING, and the UPGRADE state is never entered through FinishedUpgradeLoad.
        if (LevelManager.GetInstance()._allowUpgradeScene)
        {
            LoadUpgradeState loadUpgradeState = new LoadUpgradeState();
            loadUpgradeState._stateFinishedEvent = FinishedUpgradeLoad;
            loadUpgradeState._loadscreen = _loadScreen;
            _gameStates.Add(GameStateType.UPGRADE_LOADING, loadUpgradeState);
            _gameStateType = GameStateType.UPGRADE_LOADING;
        }
        else
        {
            _gameStateType = GameStateType.LOADING;
        }

        UpgradeState upgradeState = new UpgradeState();
        upgradeState._stateFinishedEvent = FinishedUpgrade;
        _gameStates.Add(GameStateType.UPGRADE, upgradeState);

        LoadState loadState = new LoadState();
        loadState._stateFinishedEvent = LoadFinished;
        loadState._loadScreen = _loadScreen;
        _gameStates.Add(GameStateType.LOADING, loadState);

        EntranceState entranceState = new EntranceState();
        entranceState._stateFinishedEvent = EntranceFinished;
        _gameStates.Add(GameStateType.ENTRY, entranceState);

        PlayState playState = new PlayState();
        _gameStates.Add(GameStateType.PLAY, playState);

        EndState endState = new EndState();
        _gameStates.Add(GameStateType.END, endState);
        // Only the starting state is started here, after every state has been added. Each later
        // state is started by the callback that switches to it.
        _gameStates[_gameStateType].Start();
    }

    void SetupBackground()
    {
        _background = InteriorBackground.GetInstance();
        // The name is built from the town data ID, for example ID 3 gives "town3". The override
        // below checks _townID and the level index instead: town 1, level 0 loads "town11".
        string bgFileName = "town" + LevelManager.GetInstance()._townData._ID;

        if (LevelManager.GetInstance()._townID == 1 && LevelManager.GetInstance()._levelIndex == 0)
        {
            bgFileName = "town11";
        }


        _background.Load(bgFileName, true);

        // In town 2, PrepareSky has to run before _skySprite is read. A SeaSky with damper 2.0 is
        // then attached and started.
        if (LevelManager.GetInstance()._townID == 2)
        {
            _background.PrepareSky();
            _sky = _background._skySprite.gameObject.AddComponent<SeaSky>();
            _sky._damper = 2.0f;
            _sky.StartMovement();
        }
    }
    
    public bool MouseDown(float x, float y)
    {
        return _gameStates[_gameStateType].MouseDown(x, y);
    }
    
    public bool MouseUp(float x, float y)
    {
        return _gameStates[_gameStateType].MouseUp(x, y);
    }
    
    public void MouseMove(float x, float y)
    {
        _gameStates[_gameStateType].MouseMove(x, y);
    }
    
    void Update()
    {
        float deltaTime = Time.deltaTime;
        _inputManager.UpdateControls();
        _gameStates[_gameStateType].Update(deltaTime);
        CheckCheats();
    }

    public void FinishedUpgradeLoad()
    {
        SetGameState(GameStateType.UPGRADE);
        // The upgrade HUD's end event is also pointed at FinishedUpgrade, so either the state or
        // the HUD can end the upgrade.
        _gameStates[_gameStateType].Start();
        UpgradeHud upgradeHud = (UpgradeHud)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HUD);
        upgradeHud._endUpgradeEvent = FinishedUpgrade;
        LoadUpgradeState loadUpgradeState = (LoadUpgradeState)_gameStates[GameStateType.UPGRADE_LOADING];
        // Only the upgrade-loading state's reference is dropped here. The Loading object stays
        // alive for LoadState, which still uses it.
        loadUpgradeState._loadscreen = null;

        TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.UPGRADE_START, -1);
        // The flag is reset first and becomes true only when the tutorial triggered at upgrade
        // start has ID 5 or 19.
        StationManager.GetInstance()._upgradeTutorial = false;
        if (TutorialManager.GetInstance()._currentTutorial != null)
        {
            if (TutorialManager.GetInstance()._currentTutorial._ID == 5 || TutorialManager.GetInstance()._currentTutorial._ID == 19)
            {
                StationManager.GetInstance()._upgradeTutorial = true;
            }
        }
        else
        {
            // When no upgrade tutorial started, the butler-button tutorial is tried first, and the
            // complete-butler one only if that set nothing.
            AssistantManager.GetInstance().PrepareTutorialForButlerButton();
            if (TutorialManager.GetInstance()._currentTutorial == null)
            {
                AssistantManager.GetInstance().PrepareTutorialForCompleteButler();
            }
        }

        AppManager.GetInstance().PlaySFX("shopping_prompt", false);
    }

    public void FinishedUpgrade()
    {
        AssistantManager.GetInstance().SaveAssistantAssignments();
        // Assignments and player data are saved before moving on to the loading state.
        PlayerDataManager.GetInstance().SaveActivePlayer(true);
        SetGameState(GameStateType.LOADING);
        _gameStates[_gameStateType].Start();
    }

    public void LoadFinished()
    {
        SetGameState(GameStateType.ENTRY);
        _gameStates[_gameStateType].Start();
        LoadState loadState = (LoadState)_gameStates[GameStateType.LOADING];
        // The shared Loading is destroyed here. _loadScreen still refers to it until OnDisable
        // sets it to null.
        loadState._loadScreen = null;
        _loadScreen.Destroy();

        //SetupEntrance Tutorial
        if (TutorialManager.GetInstance()._hasTutorial && TutorialManager.GetInstance().HasFirstLevelTutorials())
        {
            // Add throws on an existing key, so PLAY is removed first. The swap happens before
            // EntranceFinished starts PLAY, so the tutorial state is the one started.
            _gameStates.Remove(GameStateType.PLAY);
            TutorialPlayState playState = new TutorialPlayState();
            _gameStates.Add(GameStateType.PLAY, playState);
        }
    }

    public void EntranceFinished()
    {
        SetGameState(GameStateType.PLAY);
        _gameStates[_gameStateType].Start();

        // The zombie manager's completion event and a side-quest failure both end the level
        // through PlayFinished.
        ZombieManager.GetInstance()._finishedEvent = PlayFinished;
        SideQuestManager.GetInstance()._failEvent = EndLevelBySideQuest;

        MainHud mainHud = (MainHud)UIManager.GetInstance().GetWindow(UI_Type.HUD);
        mainHud._endTimeEvent = ZombieManager.GetInstance().TimeEnded;

        TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.LEVEL_START, -1);

        // Each later tutorial is prepared only while no earlier one has become current, so at most
        // one of this chain starts here.
        if (TutorialManager.GetInstance()._currentTutorial == null)
        {
            AssistantManager.GetInstance().PrepareTutorialForBodyPart();
            if (TutorialManager.GetInstance()._currentTutorial == null)
            {
                PowerUpManager.GetInstance().PrepareTutorial();
            }
        }

        NotificationManager.GetInstance().ShowLevelNotification();
        NotificationManager.GetInstance().ShowAssistantNofication();
        NotificationManager.GetInstance().ShowSideQuestNotification();
        SideQuestManager.GetInstance().ShowTutorials();
        Singleton.GetInstance()._mainCharacter._moveEntity._checkDoor = false;

        AppManager.GetInstance().PlaySFX("gamestart", false);
    }

    public void PlayFinished()
    {
        SetGameState(GameStateType.END);
        _gameStates[_gameStateType].Start();
    }

    public void EndLevelBySideQuest()
    {
        // The failure is reported to the zombie manager before the end state starts.
        ZombieManager.GetInstance().SidequestFailed();
        PlayFinished();
    }

    public void SetGameState(GameStateType newStateType)
    {
        // Only the type changes; every caller calls Start on the new state itself.
        _gameStateType = newStateType;
    }

    public void CheckCheats()
    {
        // Cheats do nothing unless ALLOW_CHEATS is set. A and G use GetKey and act on every frame
        // the key is held; the others act once on release.
        if (!GlobalVariables.ALLOW_CHEATS)
        {
            return;
        }
        
        if (Input.GetKey(KeyCode.A))
        {
            AssistantManager.GetInstance().PrintStates();
        }

        if (Input.GetKeyUp(KeyCode.F))
        {
            ZombieManager.GetInstance().CheatFinishAllZombies();
            // Adds the gap between the perfect score and the current total, for example perfect
            // 1200 and total 900 adds 300. If the total is already above perfect, the amount is
            // negative.
            LevelManager.GetInstance().AddScore(LevelManager.GetInstance()._selectedQueueData._perfectScore - LevelManager.GetInstance()._totalScore, true);
            PlayFinished();
        }

        if (Input.GetKey(KeyCode.G))
        {
            Debug.Log("game state : "+_gameStateType);
        }

        if (Input.GetKeyUp(KeyCode.I))
        {
            InputManager.GetInstance().PrintLayers();
        }

        if (Input.GetKeyUp(KeyCode.M))
        {
            MainCharState state = Singleton.GetInstance()._mainCharacter._state;
            MainChar_MoveType type = Singleton.GetInstance()._mainCharacter._moveType;
            Debug.Log("Main Char state: " + state.ToString() + "  move: " + type.ToString());
            Singleton.GetInstance()._mainCharacter.SetTextVisible(true);
        }

        if (Input.GetKeyUp(KeyCode.O))
        {
            LevelManager.GetInstance().AddScore(500, true);
        }

        if (Input.GetKeyUp(KeyCode.P))
        {
            Zombie zombie = ZombieManager.GetInstance().GetHoveredZombie(Input.mousePosition.x, Input.mousePosition.y);
            if (zombie != null) {
                zombie._patienceHalo.IncrementPatience(1);
            }
        }

        if (Input.GetKeyUp(KeyCode.S))
        {
            // Toggles between 1 and 4; any scale above 1 goes back to 1.
            if (Time.timeScale > 1) {
                Time.timeScale = 1;
            } else {
                Time.timeScale = 4;
            }
        }

        if (Input.GetKeyUp(KeyCode.T))
        {
            GlobalVariables.INSTANT_TASK = !GlobalVariables.INSTANT_TASK;
        }

        if (Input.GetKeyUp(KeyCode.W))
        {
            WaypointToolManager.GetInstance().ToggleWaypointView();
        }

        if (Input.GetKeyUp(KeyCode.Z))
        {
            ZombieManager.GetInstance().PrintZombieStates();
            DebugZombieScores();
        }

        if (Input.GetKeyUp(KeyCode.Minus))
        {
            Zombie zombie = ZombieManager.GetInstance().GetHoveredZombie(Input.mousePosition.x, Input.mousePosition.y);
            if (zombie != null) {
                zombie._patienceHalo.CheatDecrementPatience();
            }
        }
    }

    public void DebugZombieScores()
    {
        // The debug text is created once, on first use, placed at z -900 with no parent, and
        // starts hidden.
        if (_debugText == null)
        {
            GameObject obj = (GameObject)Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/DebugText"));
            obj.name = "DebugText";
            obj.transform.position = new Vector3(0, 0, -900f);
            _debugText = obj.GetComponent<GMText>();
            _debugText.SetVisible(false);
        }

        // Each Z press toggles the text: a visible text is hidden, and a hidden one is rebuilt
        // with current values and shown.
        if (_debugText.IsVisible())
        {
            _debugText.SetVisible(false);
            return;
        }

        string score = "Zombie scores: \n";
        int totalScore = 0;
        for (int i = 0; i < ZombieManager.GetInstance()._zombieList.Count; ++i) {
            Zombie z = ZombieManager.GetInstance()._zombieList[i];
            score += "\nzombie "+i+"  pay "+z.GetPay().ToString()+",   bonus "+z.GetBonus().ToString()+",    state "+z._state.ToString();
            // Every zombie is listed, but only finished ones add to the total. For example, pay 50
            // and bonus 10 on a finished zombie adds 60.
            if (z._state == ZombieStateType.FINISHED) {
                totalScore += z.GetPay() + z.GetBonus();
            }
        }
        score += "\n\nTotal Paid: " + totalScore.ToString();
        _debugText.SetText(score);
        _debugText.SetVisible(true);
    }

    public void OnDisable()
    {
        _sky = null;

        if (_debugText != null) {
            // The debug text was instantiated without a parent, so it is destroyed explicitly
            // here.
            Destroy(_debugText.gameObject);
        }
        SideQuestManager.GetInstance().Destroy();
        AppManager.GetInstance().StopAllSounds();

        foreach (GameStateType item in _gameStates.Keys)
        {
            // Every state is stopped before the dictionary is cleared, including states that were
            // never started.
            _gameStates[item].Stop();
        }
        _inputManager = null;
        _gameStates.Clear();
        _background.Destroy();
        _background = null;
        _loadScreen = null;
        Singleton.GetInstance().SinglesReset();
        // Restores normal speed in case the S cheat left it at 4.
        Time.timeScale = 1.0f;
    }
}

/*
 * Runs at most one side quest per level through a singleton created on first use. Prepare works
 * only on interior levels: it looks up quest data by town and level index, builds the matching
 * SideQuest subtype under a shared parent GameObject, wires its completion callback and seeds the
 * HUD counter. After that, input, per-frame updates and station events are forwarded to the
 * handler only while _hasSideQuest is set. VIP protection quests are inverted: the handler's
 * finished event means failure, and the reward comes from CheckLevelEnd. Destroy tears down the
 * handler and the parent, and Initialize recreates the parent.
 */
using System;
using UnityEngine;

public class SideQuestManager
{
    /// <summary>
    /// Signature of the callback that FailedSideQuest raises after zeroing the level score.
    /// </summary>
    public delegate void FailEvent();

    private static SideQuestManager SINGLE_INSTANCE = null;

    /// <summary>
    /// Container passed to every handler's Create. After Destroy removes it, Unity's null
    /// comparison treats it as null, so Initialize builds a new one.
    /// </summary>
    private GameObject _parentObject;

    private SideQuestData _currentData;

    private SideQuest _sqHandler;

    /// <summary>
    /// True only when Prepare produced a handler; the forwarding methods use it as their guard.
    /// </summary>
    private bool _hasSideQuest;

    /// <summary>
    /// Set only for PROTECT_VIP quests, and cleared by HasVIP or HitVIP once the VIP is no longer
    /// alive.
    /// </summary>
    private bool _hasVIP;

    /// <summary>
    /// Assigned by outside code and invoked only from FailedSideQuest, if it is set.
    /// </summary>
    public FailEvent _failEvent;

    public static SideQuestManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new SideQuestManager();
        }
        return SINGLE_INSTANCE;
    }

    /// <summary>
    /// Resets the per-level fields but keeps an existing parent object.
    /// </summary>
    public void Initialize()
    {
        if (_parentObject == null)
        {
            _parentObject = new GameObject();
            _parentObject.name = "SideQuestManager";
        }
        _currentData = null;
        _sqHandler = null;
        _hasSideQuest = false;
        _hasVIP = false;
    }

    public void Prepare()
    {
        // Non-interior levels return before Initialize, so the fields keep whatever values they
        // already had.
        if (!LevelManager.GetInstance()._levelData._interior)
        {
            return;
        }
        Initialize();
        int townID = LevelManager.GetInstance()._townID;
        int levelIndex = LevelManager.GetInstance()._levelIndex;
        _currentData = SideQuestDataManager.GetInstance().GetSideQuest(townID, levelIndex);
        // No data means no quest for this level; _hasSideQuest is already false from Initialize.
        if (_currentData == null)
        {
            return;
        }
        // Each case follows the same order: create the subtype with the data and parent, run its
        // Prepare, then store it as the handler.
        switch (_currentData._type)
        {
            case SideQuestType.CLEAN_STATIONS:
                CleaningSideQuest cleaningSideQuest = new CleaningSideQuest();
                cleaningSideQuest.Create(_currentData, _parentObject);
                cleaningSideQuest.Prepare();
                _sqHandler = cleaningSideQuest;
                break;
            case SideQuestType.REPAIR_STATION:
                // A repair quest is created only when CheckPreviousMatchThreeFailed agrees;
                // otherwise the handler stays null and the level has no side quest.
                if (CheckPreviousMatchThreeFailed())
                {
                    RepairSideQuest repairSideQuest = new RepairSideQuest();
                    repairSideQuest.Create(_currentData, _parentObject);
                    repairSideQuest.Prepare();
                    _sqHandler = repairSideQuest;
                }
                break;
            case SideQuestType.COLLECT_ITEMS:
                {
                    CollectSideQuest collectSideQuest = new CollectSideQuest();
                    collectSideQuest.Create(_currentData, _parentObject);
                    collectSideQuest.Prepare();
                    _sqHandler = collectSideQuest;
                    break;
                }
            case SideQuestType.MOVE_ITEMS:
                {
                    MovingSideQuest movingSideQuest = new MovingSideQuest();
                    movingSideQuest.Create(_currentData, _parentObject);
                    movingSideQuest.Prepare();
                    _sqHandler = movingSideQuest;
                    break;
                }
            case SideQuestType.PROTECT_VIP:
                {
                    ProtectSideQuest protectSideQuest = new ProtectSideQuest();
                    protectSideQuest.Create(_currentData, _parentObject);
                    protectSideQuest.Prepare();
                    _sqHandler = protectSideQuest;
                    _hasVIP = true;
                    break;
                }
        }
        if (_sqHandler != null)
        {
            // VIP quests route the handler's finished event to the failure path; all other types
            // route it to the reward path.
            if (_currentData._type == SideQuestType.PROTECT_VIP)
            {
                _sqHandler._finishedSideQuestEvent = FailedSideQuest;
            }
            else
            {
                _sqHandler._finishedSideQuestEvent = FinishedSideQuest;
            }
            _hasSideQuest = true;
            // The HUD window is cast to MainHud. The counter starts at zero over the handler's
            // item count, for example "0/5" for five items.
            MainHud mainHud = (MainHud)UIManager.GetInstance().GetWindow(UI_Type.HUD);
            mainHud.SetupSideQuest(_currentData);
            mainHud.SetSideQuestText("0/" + _sqHandler._itemCount);
        }
        else
        {
            _hasSideQuest = false;
        }
    }

    /// <summary>
    /// The handler is destroyed before the parent object that contains it. _failEvent subscribers
    /// are left in place.
    /// </summary>
    public void Destroy()
    {
        _currentData = null;
        if (_sqHandler != null)
        {
            _sqHandler.Destroy();
        }
        _sqHandler = null;
        _hasSideQuest = false;
        _hasVIP = false;
        UnityEngine.Object.Destroy(_parentObject);
    }

    /// <summary>
    /// Only the first level of a town, index 0, checks entry townID - 1 of the active profile's
    /// match-3 scores. For example, town 3 reads entry 2, and the quest is allowed when that score
    /// is zero or less. All other levels always allow it.
    /// </summary>
    private bool CheckPreviousMatchThreeFailed()
    {
        if (_currentData._levelIdx == 0)
        {
            int townProgress = LevelManager.GetInstance()._townID - 1;
            int score = PlayerDataManager.GetInstance().GetActiveProfile()._townMatch3Scores[townProgress];
            return score <= 0;
        }
        return true;
    }

    /// <summary>
    /// Only repair, VIP and collect quests prepare tutorials.
    /// </summary>
    public void ShowTutorials()
    {
        if (_currentData != null && (_currentData._type == SideQuestType.REPAIR_STATION || _currentData._type == SideQuestType.PROTECT_VIP || _currentData._type == SideQuestType.COLLECT_ITEMS) && _sqHandler != null)
        {
            _sqHandler.PrepareTutorials();
        }
    }

    /// <summary>
    /// Only repair quests process tutorials. StationRepaired calls this before its own guards.
    /// </summary>
    public void ProcessTutorial()
    {
        if (_currentData != null && _currentData._type == SideQuestType.REPAIR_STATION && _sqHandler != null)
        {
            _sqHandler.ProcessTutorials();
        }
    }

    public void StationCleaned(Station st)
    {
        // The cleaning tutorial updates even when the level has no side quest.
        TutorialManager.GetInstance().UpdateCleaningTutorial();
        if (!_hasSideQuest)
        {
            return;
        }
        if (_sqHandler == null || _currentData == null)
        {
            return;
        }
        // Only a clean-stations quest reacts to a cleaned station, so the handler cast matches its
        // type.
        if (_currentData._type == SideQuestType.CLEAN_STATIONS)
        {
            CleaningSideQuest cleaningSideQuest = (CleaningSideQuest)_sqHandler;
            cleaningSideQuest.CheckStationCleaned(st);
        }
    }

    public void StationRepaired(Station st)
    {
        ProcessTutorial();
        if (!_hasSideQuest)
        {
            return;
        }
        if (_sqHandler == null || _currentData == null)
        {
            return;
        }
        // Only a repair quest reacts to a repaired station, so the handler cast matches its type.
        if (_currentData._type == SideQuestType.REPAIR_STATION)
        {
            RepairSideQuest repairSideQuest = (RepairSideQuest)_sqHandler;
            repairSideQuest.CheckRepairedStation(st);
        }
    }

    /// <summary>
    /// Returns false when there is no quest; otherwise it passes on the handler's result.
    /// </summary>
    public bool MouseDown(float x, float y)
    {
        if (!_hasSideQuest)
        {
            return false;
        }
        return _sqHandler.MouseDown(x, y);
    }

    public void MouseMove(float x, float y)
    {
        if (!_hasSideQuest)
        {
            return;
        }
        _sqHandler.MouseMove(x, y);
    }

    /// <summary>
    /// Same as MouseDown: false without a quest, otherwise the handler's result.
    /// </summary>
    public bool MouseUp(float x, float y)
    {
        if (!_hasSideQuest)
        {
            return false;
        }
        return _sqHandler.MouseUp(x, y);
    }

    public void Update()
    {
        if (_hasSideQuest)
        {
            _sqHandler.Update();
        }
    }

    /// <summary>
    /// While the flag is set, each call checks the VIP again. Once the VIP is dead the flag stays
    /// false.
    /// </summary>
    public bool HasVIP()
    {
        if (_hasVIP)
        {
            _hasVIP = IsVipAlive();
        }
        return _hasVIP;
    }

    /// <summary>
    /// Returns an empty string unless the current quest is PROTECT_VIP.
    /// </summary>
    public string GetVIPImage()
    {
        string result = string.Empty;
        if (_currentData != null && _currentData._type == SideQuestType.PROTECT_VIP)
        {
            result = _currentData.GetData("animatedsprite");
        }
        return result;
    }

    /// <summary>
    /// Returns an empty string unless the current quest is PROTECT_VIP.
    /// </summary>
    public string GetVIPIntro()
    {
        string result = string.Empty;
        if (_currentData != null && _currentData._type == SideQuestType.PROTECT_VIP)
        {
            result = _currentData.GetData("intro");
        }
        return result;
    }

    /// <summary>
    /// The handler must be a ProtectSideQuest; any other handler type makes this cast throw.
    /// </summary>
    public GameObject GetVIPObject()
    {
        return ((ProtectSideQuest)_sqHandler).GetVIPObject();
    }

    public bool IsVipAlive()
    {
        return ((ProtectSideQuest)_sqHandler).IsAlive();
    }

    public void HitVIP()
    {
        ((ProtectSideQuest)_sqHandler).HitVip();
        // The flag is refreshed immediately, so a fatal hit turns HasVIP false.
        _hasVIP = IsVipAlive();
    }

    /// <summary>
    /// Returns true only for a VIP quest whose VIP is dead. The health bar is hidden either way,
    /// and a living VIP plays its thankful animation.
    /// </summary>
    public bool CauseLevelFail()
    {
        if (!_hasSideQuest)
        {
            return false;
        }
        if (_currentData._type == SideQuestType.PROTECT_VIP)
        {
            ((ProtectSideQuest)_sqHandler).HideHealthBar();
            bool vipAlive = IsVipAlive();
            if (vipAlive)
            {
                ((ProtectSideQuest)_sqHandler).PlayThankfulAnimation();
            }
            return !vipAlive;
        }
        return false;
    }

    public void FinishedSideQuest()
    {
        // The reward comes from the quest data's "reward" entry and is added to the level score.
        int reward = _currentData.GetDataInt("reward");
        LevelManager.GetInstance().AddScore(reward, true);
    }

    public void FailedSideQuest()
    {
        // A VIP failure wipes the level's total score before listeners are notified.
        LevelManager.GetInstance()._totalScore = 0;
        if (_failEvent != null)
        {
            _failEvent();
        }
    }

    /// <summary>
    /// For a VIP quest, a VIP still alive at level end counts as success and earns the reward.
    /// </summary>
    public void CheckLevelEnd()
    {
        if (_hasSideQuest && _currentData._type == SideQuestType.PROTECT_VIP && IsVipAlive())
        {
            ((ProtectSideQuest)_sqHandler).PlayThankfulAnimation();
            FinishedSideQuest();
        }
    }
}

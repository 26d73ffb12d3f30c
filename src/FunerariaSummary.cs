/*
 * Fills and runs the end-of-level recap window: prepared count, total score, a rank stamp picked
 * from the level's perfect, expert and goal scores, up to 20 zombie icons and, when one was found,
 * an assistant part. A caller fills it with InitializeSummary after a played level,
 * InitializeForFailedSideQuest after a failed side quest, or ShowInMap to replay a stored result
 * from the map, which also opens the window itself. The tween calls Shown once the window is in,
 * and Shown starts a 0.5 second timer that calls ShowResult to reveal the rank and the part
 * animation. Buttons only set flags and hide the window; Hidden reads those flags to replay, end
 * the level or restore the map's black layer, and Update must run every frame to advance the two
 * animations.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FunerariaSummary : Window
{
    /// <summary>
    /// Set by the retry button and read in Hidden, where it takes priority over the map button.
    /// </summary>
    private bool _retryTriggered;
    private bool _clickedMap;
    /// <summary>
    /// Set by both Initialize methods; while false, Show keeps every zombie icon hidden and
    /// SetForSuccesfulSummary hides the prepared-count texts.
    /// </summary>
    private bool _isFuneraria;
    /// <summary>
    /// True only after ShowInMap; it makes Show skip its button and icon setup and makes Shown and
    /// Hidden switch the black layer.
    /// </summary>
    private bool _inMap;
    /// <summary>
    /// Scratch value overwritten for each icon slot; nothing reads it between calls.
    /// </summary>
    private int _zombieSpriteID;
    /// <summary>
    /// Set only by InitializeSummary; it gates the stamp animation in Shown and its ticking in
    /// Update.
    /// </summary>
    private bool _showSpriter;
    /// <summary>
    /// Set when the profile reports a new assistant part; it gates the circle animation in
    /// ShowResult and Update.
    /// </summary>
    private bool _showButlerSpriter;
    private ScheduledEvent _showResultEvent;
    private SpriterAnimatedSprite _butlerAnim;
    private SpriterAnimatedSprite _stampAnim;
    /// <summary>
    /// Defaults to true, so a window shown without an Initialize call gets the success buttons.
    /// </summary>
    public bool _success = true;

    public FunerariaSummary()
    {
        // Every _buttons, _sprites and _texts lookup below uses a child name from this prefab, so
        // renaming a child there breaks the matching lookup here.
        _gameObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/UI/FunerariaSummary"));
        _gameObject.name = "FunerariaSummary";

        Button[] buttons = _gameObject.GetComponentsInChildren<Button>();
        GMSprite[] sprites = _gameObject.GetComponentsInChildren<GMSprite>();
        GMText[] texts = _gameObject.GetComponentsInChildren<GMText>();

        SetupButtons(buttons);
        SetupSprites(sprites);
        SetupText(texts);

        GMTween gmTween = _gameObject.GetComponent<GMTween>();
        gmTween.SetupFromAbove(1.76f);
        gmTween._windowShowEvent = new GMTween.WindowShowEvent(Shown);
        gmTween._windowHideEvent = new GMTween.WindowHideEvent(Hidden);

        _state = WindowState.HIDDEN;
        _uiType = UI_Type.FUNERARIA_SUMMARY;

        AssignButtonFunctions();
        // Kept inactive until Show runs the tween.
        _gameObject.SetActiveRecursively(false);
        _retryTriggered = false;
        _clickedMap = false;
        _inMap = false;

        _zombieSpriteID = _sprites["zombie1"].GetSpriteIdByName("icon_zombie");
        _showSpriter = false;
        _showButlerSpriter = false;
        // Both animations are parented to the window so they move and hide with it, and they stay
        // hidden until Shown or ShowResult places them over their target sprite.
        _butlerAnim = new SpriterAnimatedSprite("circle", "levelrecap");
        _butlerAnim._gameObject.transform.parent = _gameObject.transform;
        _butlerAnim.SetVisible(false);
        _butlerAnim._gameObject.transform.localPosition = new Vector3(2, 2, 2);

        _stampAnim = new SpriterAnimatedSprite("levelrecap_stamp", "levelrecap");
        _stampAnim._gameObject.transform.parent = _gameObject.transform;
        _stampAnim.SetVisible(false);
        _stampAnim._gameObject.transform.localPosition = new Vector3(2, 2, 2);

        // The timer is only started in Shown, so ShowResult runs 0.5 seconds after the stamp
        // animation begins.
        _showResultEvent = _gameObject.AddComponent<ScheduledEvent>();
        _showResultEvent._time = 0.5f;
        _showResultEvent._event = new ScheduledEvent.EndTimeEvent(ShowResult);
    }

    /// <summary>
    /// Fills the window from the current level's state without showing it; Show must be called
    /// afterwards.
    /// </summary>
    public void InitializeSummary()
    {
        Debug.Log("InitializeSummary");
        int preparedCount = ZombieManager.GetInstance().CountProcessedZombies();
        int preparableCount = ZombieManager.GetInstance().CountZombies();
        int score = LevelManager.GetInstance()._totalScore;
        int perfect = LevelManager.GetInstance()._selectedQueueData._perfectScore;
        int expert = LevelManager.GetInstance()._selectedQueueData._expertScore;
        int goal = LevelManager.GetInstance()._selectedQueueData._goalScore;
        _isFuneraria = true;

        string prepared = Language.Get("SUMMARY_PREPAREDCOUNT");
        // Each {x} becomes the processed count and each {y} the total; with 12 of 15 zombies
        // processed, {x} becomes 12 and {y} 15.
        prepared = prepared.Replace("{x}", preparedCount.ToString());
        prepared = prepared.Replace("{y}", preparableCount.ToString());

        _texts["text_prepared"].SetText(prepared);
        _texts["text_totalvalue"].SetText(score.ToString());
        _sprites["resultbonnie"].SetSpriteDetails("SpriteCollections/UI/result", "bonnie_goal");

        // Reaching the goal exactly counts as success: a score of 500 against a goal of 500
        // succeeds.
        _success = score >= goal;

        SetResultIcon(score, perfect, expert, goal);
        _showSpriter = true;
        // The rank icon stays transparent until ShowResult, so it appears only after the stamp
        // animation has played for a while.
        _sprites["result"].SetAlpha(0f);

        int zombieCount = ZombieManager.GetInstance()._zombieList.Count;
        // There are 20 fixed icon slots named zombie1 to zombie20; with 7 zombies, slots 1 to 7
        // get an icon and slots 8 to 20 are hidden.
        for (int i = 0; i < 20; i++)
        {
            string name = "zombie" + (i + 1).ToString();
            GMSprite sprite = _sprites[name];

            if (i >= zombieCount)
            {
                sprite.SetVisible(false);
            }
            else
            {
                Zombie zombie = ZombieManager.GetInstance()._zombieList[i];
                // Only finished zombies show their own icon, named "z" plus their _spriter value;
                // the others show the empty icon.
                if (zombie._state == ZombieStateType.FINISHED)
                {
                    _zombieSpriteID = sprite.GetSpriteIdByName("z" + zombie._spriter);
                }else
                {
                    _zombieSpriteID = sprite.GetSpriteIdByName("icon_empty");
                }
                sprite.SwitchCollectionAndSprite(sprite.collection, _zombieSpriteID);
            }
        }

        // The parts found in a won level go into the profile now, so that it shows them.
        if (_success)
        {
            AssistantManager.GetInstance().SaveCapturedAssistants();
        }
        if (PlayerDataManager.GetInstance().GetActiveProfile().HasNewAssistantPart())
        {
            // The part index and assistant id stored on the profile select which in-game image the
            // butler sprite shows.
            int part = PlayerDataManager.GetInstance().GetActiveProfile()._lastAssistantPart;
            int id = PlayerDataManager.GetInstance().GetActiveProfile()._lastAssistantID;
            AssistantData data = GMDataManager.GetInstance()._assistantDatabase[id];

            string spriteName = data.GetIngameImageName((AssistantPart)part);
            int index = _sprites["butler"].GetSpriteIdByName(spriteName);
            _sprites["butler"].SwitchCollectionAndSprite(_sprites["butler"].collection, index);

            _texts["text_partfound"].SetText(Language.Get("ASSISTANT_PART_FOUND"));

            _showButlerSpriter = true;
        }
        else
        {
            // Without a part, the butler sprites and the caption are hidden and also passed to the
            // tween's KeepHidden.
            GMTween gmTween = _gameObject.GetComponent<GMTween>();
            _sprites["butler"].SetVisible(false);
            _sprites["butler_bg"].SetVisible(false);
            _texts["text_partfound"].SetVisible(false);

            gmTween.KeepHidden(_sprites["butler"]);
            gmTween.KeepHidden(_sprites["butler_bg"]);
            gmTween.KeepHidden(_texts["text_partfound"]);
        }
    }

    /// <summary>
    /// Prepares a failure screen with no zombie icons, no counts and no part; it leaves
    /// _showSpriter untouched, so it starts no stamp animation of its own.
    /// </summary>
    public void InitializeForFailedSideQuest()
    {
        _isFuneraria = true;

        for (int i = 0; i < 20; i++)
        {
            string name = "zombie" + (i + 1).ToString();
            // Alpha is zeroed instead of hiding, while Show still sets each slot's visibility from
            // the zombie count.
            _sprites[name].SetAlpha(0f);
        }
        _texts["text_title"].SetText(Language.Get("SQ_FAIL_VIP_TITLE"));
        _texts["text_totaltitle"].SetText(Language.Get("SQ_FAIL_VIP"));

        // Only x and y are reset, so the caption moves to the centre of its parent and keeps its
        // depth.
        Vector3 pos = _texts["text_totaltitle"].gameObject.transform.localPosition;
        pos.x = 0f;
        pos.y = 0f;
        _texts["text_totaltitle"].gameObject.transform.localPosition = pos;

        _texts["text_prepared"].SetVisible(false);
        _texts["text_preparedtitle"].SetVisible(false);
        _texts["text_totalvalue"].SetVisible(false);
        _sprites["butler"].SetVisible(false);
        _sprites["butler_bg"].SetVisible(false);
        _texts["text_partfound"].SetVisible(false);

        GMTween gmTween = _gameObject.GetComponent<GMTween>();
        gmTween.KeepHidden(_sprites["butler"]);
        gmTween.KeepHidden(_sprites["butler_bg"]);
        gmTween.KeepHidden(_texts["text_prepared"]);
        gmTween.KeepHidden(_texts["text_preparedtitle"]);
        gmTween.KeepHidden(_texts["text_totalvalue"]);
        gmTween.KeepHidden(_texts["text_partfound"]);

        // A score of 0 against thresholds of 100 falls through every check, so the failed icon and
        // failed image are chosen.
        SetResultIcon(0, 100, 100, 100);

        _success = false;
    }

    /// <summary>
    /// Opens the window from the map with a stored score and the zombie icons saved in the profile
    /// for that town and level.
    /// </summary>
    public void ShowInMap(int score, int townID, int levelIndex)
    {
        _inMap = true;
        // The format adds a dollar sign and thousands separators: 12345 is shown as $12,345.
        _texts["text_totalvalue"].SetText(score.ToString("$#,0"));
        _texts["text_title"].SetText(Language.Get("REPLAY_SUMMARY"));
        _texts["text_totaltitle"].SetText(Language.Get("PREV_SUMMARY_TOTAL"));

        List<string> spriters = PlayerDataManager.GetInstance().GetActiveProfile().GetSpritersAt(townID, levelIndex);
        int zombieCount = spriters.Count;

        // Show runs before the icons and buttons are set, but with _inMap already true it leaves
        // them for the code below.
        Show();
        TownData townData = LevelDataManager.GetInstance().GetTownData(townID);
        LevelData levelData = LevelDataManager.GetInstance().GetLevelData(townData._levelList[levelIndex]);
        LevelQueueData queueData = LevelQueueManager.GetInstance().GetLevelQueue(levelData._queueDataID);
        int perfect = queueData._perfectScore;
        int expert = queueData._expertScore;
        int goal = queueData._goalScore;
        SetResultIcon(score, perfect, expert, goal);

        for (int i = 0; i < 20; i++)
        {
            string name = "zombie" + (i + 1).ToString();
            GMSprite sprite = _sprites[name];
            
            if (i >= zombieCount)
            {
                sprite.SetVisible(false);
            }
            else
            {
                string spriter = spriters[i];
                // A stored value of "0" or one longer than two characters gets the empty icon; "7"
                // maps to the sprite "z7".
                if (spriter == "0" || spriter.Length > 2)
                {
                    _zombieSpriteID = sprite.GetSpriteIdByName("icon_empty");
                }
                else
                {
                    _zombieSpriteID = sprite.GetSpriteIdByName("z" + spriter);
                }
                
                sprite.SwitchCollectionAndSprite(sprite.collection, _zombieSpriteID);
            }
        }

        _sprites["butler"].SetVisible(false);
        _sprites["butler_bg"].SetVisible(false);
        _texts["text_partfound"].SetVisible(false);
        _texts["text_preparedtitle"].SetVisible(false);
        _texts["text_prepared"].SetVisible(false);


        GMTween gmTween = _gameObject.GetComponent<GMTween>();
        gmTween.KeepHidden(_sprites["butler"]);
        gmTween.KeepHidden(_sprites["butler_bg"]);
        gmTween.KeepHidden(_texts["text_partfound"]);
        gmTween.KeepHidden(_texts["text_preparedtitle"]);
        gmTween.KeepHidden(_texts["text_prepared"]);

        // The map button is relabelled as Back and the retry button as Play, and Hidden then
        // replays through PlayLevel(true).
        _buttons["button_map"].SetTextWithId("BACK_BUTTON");
        _buttons["button_retry"].SetTextWithId("PLAY_BUTTON");

        // Both relabelled buttons are shown and continue is hidden, whatever the stored score was.
        SetForFailedSummary();
    }

    /// <summary>
    /// Checks run from the highest threshold down and the first one met wins: with perfect 1000,
    /// expert 800 and goal 500, a score of 850 gives the expert icon and 400 gives the failed one.
    /// </summary>
    public void SetResultIcon(int score, int perfect, int expert, int goal)
    {
        int resultSpriteId = 0;
        int resultBonnieSpriteId = 0;
        string resulBonniespriteName = "bonnie";

        if (score >= perfect)
        {
            resultSpriteId = _sprites["result"].GetSpriteIdByName("icon_perfect");
            resultBonnieSpriteId = _sprites["resultbonnie"].GetSpriteIdByName(resulBonniespriteName + "_perfect");
        }
        else if (score >= expert)
        {
            resultSpriteId = _sprites["result"].GetSpriteIdByName("icon_expert");
            resultBonnieSpriteId = _sprites["resultbonnie"].GetSpriteIdByName(resulBonniespriteName + "_expert");
        }
        else if (score >= goal)
        {
            resultSpriteId = _sprites["result"].GetSpriteIdByName("icon_goal");
            resultBonnieSpriteId = _sprites["resultbonnie"].GetSpriteIdByName(resulBonniespriteName + "_goal");
        }
        else
        {
            resultSpriteId = _sprites["result"].GetSpriteIdByName("icon_failed");
            resultBonnieSpriteId = _sprites["resultbonnie"].GetSpriteIdByName(resulBonniespriteName + "_failed");
        }
        _sprites["result"].SwitchCollectionAndSprite(_sprites["result"].collection, resultSpriteId);
        _sprites["resultbonnie"].SwitchCollectionAndSprite(_sprites["resultbonnie"].collection, resultBonnieSpriteId);
    }

    public override void AssignButtonFunctions()
    {
        _buttons["button_continue"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedContinue);
        _buttons["button_retry"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedRetry);
        _buttons["button_map"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedMap);
    }

    public void SetForSuccesfulSummary()
    {
        _buttons["button_continue"].SetVisible(true);
        _buttons["button_retry"].SetVisible(false);
        _buttons["button_map"].SetVisible(false);
        if (!_isFuneraria)
        {
            _texts["text_prepared"].SetVisible(false);
            _texts["text_preparedtitle"].SetVisible(false);
        }
    }

    public void SetForFailedSummary()
    {
        _buttons["button_continue"].SetVisible(false);
        _buttons["button_retry"].SetVisible(true);
        _buttons["button_map"].SetVisible(true);
    }

    public void ClickedContinue()
    {
        // Continue ends the level directly without hiding this window, so Hidden never sees it.
        InputManager.GetInstance().PopLayer(eInputLayers.SUMMARY);
        LevelManager.GetInstance().LevelEnded(true);
    }

    public void ClickedRetry()
    {
        _retryTriggered = true;
        InputManager.GetInstance().PopLayer(eInputLayers.SUMMARY);
        Hide();
    }

    public void ClickedMap()
    {
        _clickedMap = true;
        InputManager.GetInstance().PopLayer(eInputLayers.SUMMARY);
        Hide();
    }

    /// <summary>
    /// Tween callback once the window is fully out; it acts on whichever button flag was set.
    /// </summary>
    public void Hidden()
    {
        if(_retryTriggered)
        {
            // Replays the level, passing whether the window came from the map.
            LevelManager.GetInstance().PlayLevel(_inMap);
        }
        else if (_clickedMap && !_inMap)
        {
            // The map button ends a played level as not won; from the map it only closes the
            // window.
            LevelManager.GetInstance().LevelEnded(false);
        }

        if(_inMap)
        {
            // Restores the black layer that Shown switched to BLACK_LAYER2.
            UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER);
        }

        _state = WindowState.HIDDEN;
    }

    public override bool MouseUp(float x, float y)
    {
        bool clickHandleded = false;
        foreach (string key in _buttons.Keys)
        {
            // The || short-circuits, so once one button reports the click the later buttons do not
            // receive MouseUp.
            clickHandleded = (clickHandleded || _buttons[key].MouseUp(x, y));
        }

        return clickHandleded;
    }

    public override void Show()
    {
        _gameObject.GetComponent<GMTween>().Show();
        _state = WindowState.ENTERING;

        // Opened from the map, ShowInMap sets the buttons and icons itself, so this block is
        // skipped.
        if (!_inMap)
        {
            if (_success)
            {
                SetForSuccesfulSummary();
            }
            else
            {
                SetForFailedSummary();
            }

            int zombieCount = ZombieManager.GetInstance()._zombieList.Count;
            for (int i = 0; i < 20; i++)
            {
                string name = "zombie" + (i + 1).ToString();
                GMSprite sprite = _sprites[name];
                
                // Icons show only up to the current zombie count and only after an Initialize call
                // has set _isFuneraria.
                sprite.SetVisible((i < zombieCount) && _isFuneraria);
            }
        }
    }

    public void Update()
    {
        if (_showSpriter)
        {
            _stampAnim.Update();
        }
        if (_showButlerSpriter)
        {
            _butlerAnim.Update();
        }
    }

    /// <summary>
    /// Tween callback once the window is in place; hitboxes are refreshed here because the buttons
    /// have stopped moving.
    /// </summary>
    public void Shown()
    {
        // PROCESS_THIS_LAYER_ONLY keeps input behind the window from being handled until a button
        // pops this layer.
        InputManager.GetInstance().PushLayer(eInputLayers.SUMMARY, this, LayerControl.PROCESS_THIS_LAYER_ONLY);
        RefreshButtonHitboxes();

        if (_inMap)
        {
            UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER2);
        }
        else if (_showSpriter)
        {
            GameObject resultSprite = _sprites["result"].GetGameObject();

            Vector3 pos = resultSprite.transform.localPosition;
            // The stamp is placed just off the rank icon, 0.1 lower in z and 0.3 lower in y.
            pos.z -= 0.1f;
            pos.y -= 0.3f;
            _stampAnim._gameObject.transform.localPosition = pos;
            _stampAnim.SetVisible(true);
            _stampAnim.Play("stamp", false);
            _showResultEvent.StartTimer();
        }

        AppManager.GetInstance().SetCustomCursor(CursorType.NORMAL);
    }

    /// <summary>
    /// Runs from the 0.5 second timer started in Shown.
    /// </summary>
    public void ShowResult()
    {
        _sprites["result"].SetAlpha(1f);
        AppManager.GetInstance().PlaySFX("hit", false);
        if (_showButlerSpriter)
        {
            GameObject butlerSprite = _sprites["butler"].GetGameObject();

            Vector3 pos = butlerSprite.transform.localPosition;
            pos.z -= 0.1f;
            // The circle animation goes 0.1 lower in z and 0.15 lower in y than the butler sprite.
            pos.y -= 0.15f;
            _butlerAnim._gameObject.transform.localPosition = pos;

            _butlerAnim.SetVisible(true);
            _butlerAnim.Play("circle", false);
        }
    }

    public override void Destroy()
    {
        UnityEngine.Object.Destroy(_gameObject);
    }
}

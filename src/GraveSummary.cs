/*
 * Shows the graveyard-level recap: the level score plus a consolation constant is compared with
 * the profile's stored score, shown with an old-record or consolation caption, and the art
 * switches to the no-bonus images when it is not an improvement. InitializeSummary writes that
 * final score back to LevelManager, and ShowInMap reuses the window from the map with a stored
 * score. Buttons set one flag and hide; Hidden acts on that flag.
 */
using UnityEngine;
using System;

public class GraveSummary : Window
{
    private bool _retryTriggered;
    private bool _clickedContinue;
    private bool _inMap;
    private bool _success = true;

    public GraveSummary()
    {
        SetupWindow("GraveSummary");

        _state = WindowState.HIDDEN;
        _uiType = UI_Type.GRAVE_SUMMARY;

        GMTween gmTween = _gameObject.GetComponent<GMTween>();
        gmTween.SetupFromAbove(1.76f);
        gmTween._windowShowEvent = new GMTween.WindowShowEvent(Shown);
        gmTween._windowHideEvent = new GMTween.WindowHideEvent(Hidden);

        AssignButtonFunctions();
        _gameObject.SetActiveRecursively(false);
        _retryTriggered = false;
        _clickedContinue = false;
    }

    public void InitializeSummary()
    {
        int townID = LevelManager.GetInstance()._townID;
        int levelIndex = LevelManager.GetInstance()._levelIndex;
        // The consolation constant is always added; a level score of 300 with a constant of 100
        // gives 400.
        Int32 finalScore = LevelManager.GetInstance()._totalScore + GMDataManager.GetInstance().GetGraveyardConstant("consolation_score");
        Int32 previousScore = PlayerDataManager.GetInstance().GetActiveProfile().GetScore(townID, levelIndex);

        // A final score equal to the consolation constant, from a level score of 0, never counts
        // as success, nor does one that only matches the stored score.
        _success = finalScore > previousScore && finalScore > GMDataManager.GetInstance().GetGraveyardConstant("consolation_score");

        _texts["text_totalvalue"].SetText(finalScore.ToString("$#,0"));

        if (!_success)
        {
            SetFailTextures();
        }

        // A stored score of at least the constant shows the old record; otherwise the consolation
        // caption shows only when the final score is exactly the constant.
        if (previousScore >= GMDataManager.GetInstance().GetGraveyardConstant("consolation_score"))
        {
            _texts["text_totaltitle"].SetText(Language.Get("OLD_RECORD") + " " + previousScore.ToString("$#,0"));
        }
        else if (finalScore == GMDataManager.GetInstance().GetGraveyardConstant("consolation_score"))
        {
            _texts["text_totaltitle"].SetText(Language.Get("CONSOLATION_CASH"));
        }

        //level manager is the one who stores the progress, so it's important to update
        LevelManager.GetInstance()._totalScore = finalScore;
    }

    private void SetFailTextures()
    {
        int resultBonnieSpriteId = _sprites["resultjohnny"].GetSpriteIdByName("johnny_no_bonus");
        _sprites["resultjohnny"].SwitchCollectionAndSprite(_sprites["resultjohnny"].collection, resultBonnieSpriteId);
        int resultSpriteId = _sprites["result"].GetSpriteIdByName("stamp_no_bonus");
        _sprites["result"].SwitchCollectionAndSprite(_sprites["result"].collection, resultSpriteId);
    }

    /// <summary>
    /// Shows a stored score from the map; continue becomes Play and retry becomes Back, and Hidden
    /// handles them that way.
    /// </summary>
    public void ShowInMap(int score)
    {
        _inMap = true;
        _texts["text_totalvalue"].SetText(score.ToString("$#,0"));
        Show();
        _buttons["button_continue"].SetTextWithId("PLAY_BUTTON");
        _buttons["button_retry"].SetTextWithId("BACK_BUTTON");
    }

    public override void AssignButtonFunctions()
    {
        _buttons["button_continue"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedContinue);
        _buttons["button_retry"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedRetry);
    }

    public void ClickedContinue()
    {
        // Each click handler clears the other flag, so Hidden carries out only one action.
        _clickedContinue = true;
        _retryTriggered = false;
        InputManager.GetInstance().PopLayer(eInputLayers.SUMMARY);
        Hide();
    }

    public void ClickedRetry()
    {
        _retryTriggered = true;
        _clickedContinue = false;
        InputManager.GetInstance().PopLayer(eInputLayers.SUMMARY);
        Hide();
    }

    public void Hidden()
    {
        // After a played level, retry replays and continue ends the level as won; from the map
        // only continue replays, and the black layer Shown changed is restored.
        if(!_inMap)
        {
            if (_retryTriggered)
            {
                LevelManager.GetInstance().PlayLevel(false);
            }

            if (_clickedContinue)
            {
                LevelManager.GetInstance().LevelEnded(true);
            }
        }
        else
        {
            if(_clickedContinue)
            {
                LevelManager.GetInstance().PlayLevel(true);
            }
            UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER);
        }
        _state = WindowState.HIDDEN;
    }

    public void Shown()
    {
        InputManager.GetInstance().PushLayer(eInputLayers.SUMMARY, this, LayerControl.PROCESS_THIS_LAYER_ONLY);

        if (_inMap)
        {
            UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER2);
        }
        RefreshButtonHitboxes();
        AppManager.GetInstance().SetCustomCursor(CursorType.NORMAL);
    }

    public override void Destroy()
    {
        UnityEngine.Object.Destroy(_gameObject);
    }
}

/*
 * Manages three single-use power-up buttons in the interior background, their hover tooltip, and
 * the animation, particles and overlay each one plays. LoadPowerUps builds everything once under a
 * root object. Each power-up unlocks when the current town ID reaches a game constant. Mouse input
 * is forwarded only to buttons still shown. A click hides its button for the rest of the load,
 * applies the effect to zombies, plays sound and fires an achievement. Update must run every frame
 * to advance the shared animation. Reset destroys the root so the next LoadPowerUps rebuilds it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpManager
{
    /// <summary>
    /// Button components found on the interior background's powerup_1, powerup_2 and powerup_3
    /// children.
    /// </summary>
    private Button _chamomile;
    private Button _pill;
    private Button _weight;

    /// <summary>
    /// True while the button is unlocked and unused; these flags gate all mouse forwarding.
    /// </summary>
    private bool _showChamomile;
    private bool _showPill;
    private bool _showWeight;

    /// <summary>
    /// Unlocked power-up types stored as ints, fixed at creation and not shrunk on use, so it lists
    /// unlocked rather than remaining ones.
    /// </summary>
    private List<int> _allowablePowerups;

    /// <summary>
    /// Placeholders that CreateText overwrites with localized hover text.
    /// </summary>
    private string _stringChamomile = "chamomile";
    private string _stringPill = "pill";
    private string _stringWeight = "weight";
    /// <summary>
    /// Tooltip text from the previous hover, compared in MouseMove to detect a change of button.
    /// </summary>
    private string _textString = string.Empty;

    private GMTooltipBig _textDisplay;

    private GameObject _gameObject;

    /// <summary>
    /// One animated sprite shared by the weight and gramophone effects, so each effect sets its own
    /// position and scale before playing.
    /// </summary>
    private SpriterAnimatedSprite _spriterAnimation;
    private ScheduledEvent _scheduledEvent;

    private GMParticles _chamomileParticles, _pillParticles, _weightParticles;
    private OverlayFade _overlay;

    #region Singleton
    public PowerUpManager() { }
    private static PowerUpManager SINGLE_INSTANCE = null;
    public static PowerUpManager GetInstance()
    {
        if (SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new PowerUpManager();
        }
        return SINGLE_INSTANCE;
    }
    #endregion

    public void LoadPowerUps()
    {
        // A non-null root means already loaded; Reset nulls it to allow a rebuild.
        if (_gameObject != null)
        {
            return;
        }

        // Emptied so the first hover always counts as a change and positions the tooltip.
        _textString = string.Empty;
        _gameObject = new GameObject();
        _gameObject.name = "PowerUpManager";

        // CreateButtons must come first because CreateText reads the chamomile button's position.
        CreateButtons();
        CreateText();
        CreateEffects();

        InteriorBackground.GetInstance().CreateBGMover();
    }

    public void CreateEffects()
    {
        _spriterAnimation = new SpriterAnimatedSprite("powerups");
        // ApplyWeightEffect restores this same position because the pill effect moves the shared
        // sprite.
        _spriterAnimation._gameObject.transform.position = new Vector3(0f, -0.6f, -GlobalVariables.BUBBLE_LAYER);
        _spriterAnimation._gameObject.transform.parent = _gameObject.transform;

        GameObject eventHolder = new GameObject();
        eventHolder.name = "powerup_schedEvent";
        eventHolder.transform.parent = _gameObject.transform;
        _scheduledEvent = eventHolder.AddComponent<ScheduledEvent>();

        _chamomileParticles = new GMParticles("chamomile2");
        _chamomileParticles._gameObject.transform.parent = _gameObject.transform;
        // Particles start stopped and play only when their power-up is used.
        _chamomileParticles.Stop();

        _pillParticles = new GMParticles("gramophone_notes");
        _pillParticles._gameObject.transform.parent = _gameObject.transform;
        _pillParticles.Stop();

        _weightParticles = new GMParticles("weight_debris");
        _weightParticles._gameObject.transform.parent = _gameObject.transform;
        _weightParticles.Stop();

        GameObject overlayObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GameElements/whiteoverlay"));
        overlayObject.transform.parent = _gameObject.transform;
        _overlay = overlayObject.AddComponent<OverlayFade>();
    }

    /// <summary>
    /// Finds the three buttons and unlocks each one when the town ID is at or above its constant.
    /// For example, with weight_mintown 3 and town 2, weight stays hidden, gets no handler and is
    /// left out of the list.
    /// </summary>
    public void CreateButtons()
    {
        GameObject chamomile = InteriorBackground.GetInstance().GetChildObject("powerup_1");
        GameObject pill = InteriorBackground.GetInstance().GetChildObject("powerup_2");
        GameObject weight = InteriorBackground.GetInstance().GetChildObject("powerup_3");

        _chamomile = chamomile.GetComponent<Button>();
        _pill = pill.GetComponent<Button>();
        _weight = weight.GetComponent<Button>();
        _chamomile.InitializeFromPrefab();
        _pill.InitializeFromPrefab();
        _weight.InitializeFromPrefab();

        int chamomileTownID = GMDataManager.GetInstance().GetGameConstant("chamomile_mintown");
        int pillTownID = GMDataManager.GetInstance().GetGameConstant("gramophone_mintown");
        int weightTownID = GMDataManager.GetInstance().GetGameConstant("weight_mintown");

        int currentTownID = LevelManager.GetInstance()._townID;

        _showChamomile = currentTownID >= chamomileTownID;
        _showPill = currentTownID >= pillTownID;
        _showWeight = currentTownID >= weightTownID;

        _chamomile.SetVisible(_showChamomile);
        _pill.SetVisible(_showPill);
        _weight.SetVisible(_showWeight);

        _allowablePowerups = new List<int>();
        if (_showChamomile)
        {
            // Press handlers are attached only to unlocked buttons.
            _chamomile._buttonPressedEvent = new Button.ButtonPressEvent(ClickedChamomile);
            _allowablePowerups.Add((int)FunerariaPowerUpType.CHAMOMILE);
        }
        if (_showPill)
        {
            _pill._buttonPressedEvent = new Button.ButtonPressEvent(ClickedPill);
            _allowablePowerups.Add((int)FunerariaPowerUpType.GRAMOPHONE);
        }
        if (_showWeight)
        {
            _weight._buttonPressedEvent = new Button.ButtonPressEvent(ClickedWeight);
            _allowablePowerups.Add((int)FunerariaPowerUpType.WEIGHT);
        }

        _chamomile.SetText(string.Empty);
        _pill.SetText(string.Empty);
        _weight.SetText(string.Empty);
    }

    public void CreateText()
    {
        GameObject tooltipObject = (GameObject)GameObject.Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/GMTooltipBig"));
        tooltipObject.transform.parent = _gameObject.transform;
        tooltipObject.name = "powerup_text";
        _textDisplay = tooltipObject.GetComponent<GMTooltipBig>();
        _textDisplay.Initialize();
        // Reverses the tooltip when the chamomile button sits left of x = 0.
        _textDisplay.SetReversed(_chamomile.GetGameObject().transform.position.x < 0);
        _textDisplay.SetVisible(false);

        _stringChamomile = Language.Get("CHAMOMILE_HOVER");
        _stringPill = Language.Get("PILL_HOVER");
        _stringWeight = Language.Get("WEIGHT_HOVER");
    }

    /// <summary>
    /// The first shown button that consumes the press wins, and short-circuiting skips the rest;
    /// true means the press was handled.
    /// </summary>
    public bool MouseDown(float x, float y)
    {
        if (_showChamomile && _chamomile.MouseDown(x, y))
        {
            return true;
        }
        if (_showPill && _pill.MouseDown(x, y))
        {
            return true;
        }
        if (_showWeight && _weight.MouseDown(x, y))
        {
            return true;
        }
        return false;
    }

    public bool MouseUp(float x, float y)
    {
        if (_showChamomile && _chamomile.MouseUp(x, y))
        {
            return true;
        }
        if (_showPill && _pill.MouseUp(x, y))
        {
            return true;
        }
        if (_showWeight && _weight.MouseUp(x, y))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each shown button is hit-tested; when several report a hover, the last one (weight, then
    /// pill, then chamomile) sets text and position. Text and position are pushed only when the
    /// text changed, while visibility is set on every call.
    /// </summary>
    public void MouseMove(float x, float y)
    {
        bool show = false;
        string tempText = _textString;
        Vector3 tempPos = Vector3.zero;
        if (_showChamomile && _chamomile.MouseMove(x, y))
        {
            _textString = _stringChamomile;
            show = true;
            tempPos = _chamomile.GetGameObject().transform.position;
        }
        if (_showPill && _pill.MouseMove(x, y))
        {
            _textString = _stringPill;
            show = true;
            tempPos = _pill.GetGameObject().transform.position;
        }
        if (_showWeight && _weight.MouseMove(x, y))
        {
            _textString = _stringWeight;
            show = true;
            tempPos = _weight.GetGameObject().transform.position;
        }

        if (tempText != _textString)
        {
            // Moves the tooltip 5 units toward the camera in z so it draws in front of the button.
            tempPos.z -= 5f;
            _textDisplay.SetText(_textString);
            _textDisplay.SetPosition(tempPos);
        }
        _textDisplay.SetVisible(show);
    }

    public void ClickedChamomile()
    {
        // Hiding the button and clearing its flag makes the power-up single-use and stops further
        // input to it.
        _chamomile.SetVisible(false);
        _showChamomile = false;
        ApplyChamomileEffect();
        AppManager.GetInstance().PlaySFX("item_use", false);

        AchievementManager am = AchievementManager.GetInstance();
        am.Trigger(AchievementTriggerType.POW_CHAMOMILE);
    }

    public void ClickedPill()
    {
        _pill.SetVisible(false);
        _showPill = false;
        ApplyPillEffect();
        AppManager.GetInstance().PlaySFX("item_use", false);

        AchievementManager am = AchievementManager.GetInstance();
        am.Trigger(AchievementTriggerType.POW_HYPNOTIC);
    }

    public void ClickedWeight()
    {
        _weight.SetVisible(false);
        _showWeight = false;
        ApplyWeightEffect();
        AppManager.GetInstance().PlaySFX("item_use", false);

        AchievementManager am = AchievementManager.GetInstance();
        am.Trigger(AchievementTriggerType.POW_ANVIL);
    }

    public void ApplyWeightEffect()
    {
        // shake BG + whack all zombies
        _spriterAnimation._gameObject.transform.localScale = Vector3.one;
            _spriterAnimation._gameObject.transform.position = new Vector3(0f, -0.6f, -GlobalVariables.BUBBLE_LAYER);
        // Scale and position are reset first because the pill effect may have mirrored and moved
        // this shared sprite.
        _spriterAnimation.ForcePlay("weight", false);

        // Delays the shake, the whack of all zombies and the anvil sound by 0.33 seconds after the
        // animation starts.
        _scheduledEvent._time = 0.33f;
        _scheduledEvent._event = new ScheduledEvent.EndTimeEvent(TriggerWeightEffect);
        _scheduledEvent.StartTimer();
    }

    public void TriggerWeightEffect()
    {
        // Drops the callback once it has fired so the stored event no longer points here.
        _scheduledEvent._event = null;
        InteriorBackground.GetInstance().ShakeBG();
        ZombieManager.GetInstance().WhackAllZombies();
        AppManager.GetInstance().PlaySFX("anvil_drop", false);
        if (_weightParticles != null)
        {
            _weightParticles.Play();
        }
    }

    public void ApplyChamomileEffect()
    {
        // boost patience by 1 level
        ZombieManager.GetInstance().AddPatienceToZombies(1);

        if (_chamomileParticles != null)
        {
            _chamomileParticles.Play();
        }

        if (_overlay != null)
        {
            _overlay.SetColor(new Color(0.96f, 0.874f, 0.32f, 1f));
            // Flashes the full-screen overlay in the given colour alongside the particles.
            _overlay.StartOverlay();
        }
        AppManager.GetInstance().PlaySFX("item_spray", false);
    }

    public void ApplyPillEffect()
    {
        // freeze patience
        ZombieManager.GetInstance().FreezeZombiePatience(GMDataManager.GetInstance().GetGameConstant("bonuscrate_time"));

        Vector3 buttonPos = _pill.transform.position;
        Vector3 spriteScale = _spriterAnimation._gameObject.transform.localScale;
        // Places the sprite 0.45 below the pill button and mirrors it when the button is at x >=
        // 0. For a button at (1.2, -2), the sprite goes to (1.2, -2.45) with scale x -1, and the
        // particles to (1.1, -2.19), rotated 288 degrees about y.
        _spriterAnimation._gameObject.transform.position = new Vector3(buttonPos.x, buttonPos.y - 0.45f, -GlobalVariables.BUBBLE_LAYER);
        if (buttonPos.x < 0)
        {
            spriteScale.x = 1f;
            Vector3 particlePos = _spriterAnimation._gameObject.transform.position;
            particlePos.y += 0.26f;
            particlePos.x += 0.1f;
            _pillParticles._gameObject.transform.position = particlePos;
        }
        else
        {
            spriteScale.x = -1f;
            Vector3 particlePos = _spriterAnimation._gameObject.transform.position;
            particlePos.y += 0.26f;
            particlePos.x -= 0.1f;
            _pillParticles._gameObject.transform.position = particlePos;
            _pillParticles._gameObject.transform.localRotation = Quaternion.AngleAxis(288f, new Vector3(0f, 1f, 0f));
        }
        _spriterAnimation._gameObject.transform.localScale = spriteScale;
        // Re-layers the sprite after it moves so it draws at the right depth at its new spot.
        ScreenUtils.AdjustLayering(_spriterAnimation._gameObject);
        _spriterAnimation.SetVisible(true);
        _spriterAnimation.ForcePlay("gramophone_play", false);

        if (_pillParticles != null)
        {
            _pillParticles.Play();
        }
        AppManager.GetInstance().PlaySFX("item_pill", false);
    }

    public bool IsPowerUpAvailable(FunerariaPowerUpType type)
    {
        // Tests unlocking, not whether the one use is still left.
        return _allowablePowerups.Contains((int)type);
    }

    public bool HasPowerUps()
    {
        return _allowablePowerups.Count > 0;
    }

    public List<int> GetAvailablePowerups()
    {
        // Returns the live list, so caller changes alter this manager's data.
        return _allowablePowerups;
    }

    public void Update()
    {
        // Advances the shared animation; LoadPowerUps must have run first.
        _spriterAnimation.Update();
    }

    /// <summary>
    /// Checks chamomile, pill, then weight; each block triggers its tutorial only when no tutorial
    /// is current and that tutorial ID is not finished, then points the tutorial at the button.
    /// </summary>
    public void PrepareTutorial()
    {
        // chamomile - 28
        if (_showChamomile)
        {
            if (TutorialManager.GetInstance()._currentTutorial == null)
            {
                int tutorialID = 28;
                if (!TutorialManager.GetInstance().IsTutorialFinished(tutorialID))
                {
                    TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.CHAMOMILE_UNLOCKED, -1);

                    Vector2 leftOffset = new Vector2(-0.15f, 0.2f);
                    Vector2 rightOffset = new Vector2(-0.05f, 0.1f);
                    TutorialManager.GetInstance().SetTargetWithOffset(_chamomile.gameObject, leftOffset, rightOffset);
                }
            }
        }

        // pill - 27
        if (_showPill)
        {
            if (TutorialManager.GetInstance()._currentTutorial == null)
            {
                int tutorialID = 27;
                if (!TutorialManager.GetInstance().IsTutorialFinished(tutorialID))
                {
                    TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.PILL_UNLOCKED, -1);

                    Vector2 leftOffset = new Vector2(-0.15f, 0.15f);
                    Vector2 rightOffset = new Vector2(-0.05f, 0.05f);
                    TutorialManager.GetInstance().SetTargetWithOffset(_pill.gameObject, leftOffset, rightOffset);
                }
            }
        }
        
        // weight - 29
        if (_showWeight)
        {
            if (TutorialManager.GetInstance()._currentTutorial == null)
            {
                int tutorialID = 29;
                if (!TutorialManager.GetInstance().IsTutorialFinished(tutorialID))
                {
                    TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.WEIGHT_UNLOCKED, -1);

                    Vector2 leftOffset = new Vector2(-0.15f, 0.2f);
                    Vector2 rightOffset = new Vector2(-0.05f, 0.1f);
                    TutorialManager.GetInstance().SetTargetWithOffset(_weight.gameObject, leftOffset, rightOffset);
                }
            }
        }
    }

    /// <summary>
    /// Drops button and particle references and destroys the root with all its children; nulling
    /// the root lets LoadPowerUps run again, while the flags and the list stay until the next
    /// build.
    /// </summary>
    public void Reset()
    {
        _chamomile = null;
        _pill = null;
        _weight = null;

        _chamomileParticles = null;
        _pillParticles = null;

        if (_gameObject != null)
        {
            GameObject.Destroy(_gameObject);
        }
        _gameObject = null;
    }
}

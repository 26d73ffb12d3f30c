using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Builds the stations of the level from Data/stationData and answers which station is where,
/// which is free, and which to highlight.
/// </summary>
public class StationManager
{
    private static StationManager SINGLE_INSTANCE = null;

    public static StationManager GetInstance()
    {
        if(SINGLE_INSTANCE == null)
        {
            SINGLE_INSTANCE = new StationManager();
        }
        return SINGLE_INSTANCE;
    }

    public List<Station> _stationList = new List<Station>();
    public bool _hasFreezer;
    /// <summary>
    /// Set while the station upgrade tutorial runs in the upgrade scene.
    /// </summary>
    public bool _upgradeTutorial;
    /// <summary>
    /// The station the upgrade window was opened for.
    /// </summary>
    public Station _upgradeStation;

    private List<GMSprite> _upgradeIndicators = new List<GMSprite>();
    /// <summary>
    /// The station a press began on; a release on it is a click, a drop on it is not.
    /// </summary>
    private Station _pressedStation;

    /// <summary>
    /// Loads the layout of the level LevelManager holds.
    /// </summary>
    public void LoadStations()
    {
        LoadStations(LevelManager.GetInstance()._levelData._ID);
    }

    /// <summary>
    /// Replaces the stations with the layout of the level; a level without a layout has none.
    /// </summary>
    public void LoadStations(int levelID)
    {
        Reset();

        XmlNodeList nodes = XMLReaderUtils.GetMainNodes("Data/stationData", "Stations");
        for(int i = 0; i < nodes.Count; i++)
        {
            XmlNode node = nodes[i];
            // One layout serves every level listed in it.
            if(System.Array.IndexOf(node.Attributes.GetNamedItem("levels").Value.Split(','), levelID.ToString()) < 0)
            {
                continue;
            }

            for(int c = 0; c < node.ChildNodes.Count; c++)
            {
                XmlNode st = node.ChildNodes[c];
                Station station = new Station(int.Parse(st.Attributes.GetNamedItem("id").Value),
                    int.Parse(st.Attributes.GetNamedItem("number").Value),
                    (StationType)System.Enum.Parse(typeof(StationType), st.Attributes.GetNamedItem("type").Value),
                    new Vector2(GetFloat(st, "x"), GetFloat(st, "y")),
                    new Vector2(GetFloat(st, "w"), GetFloat(st, "h")),
                    GetFloat(st, "time"),
                    UpgradeManager.GetInstance().GetStationLevel(int.Parse(st.Attributes.GetNamedItem("id").Value),
                        int.Parse(st.Attributes.GetNamedItem("number").Value), int.Parse(st.Attributes.GetNamedItem("level").Value)),
                    _stationList.Count);
                _stationList.Add(station);
                _hasFreezer = _hasFreezer || station.IsFreezer();
            }
            return;
        }

        Debug.Log("No stations for level " + levelID);
    }

    private float GetFloat(XmlNode node, string name)
    {
        return float.Parse(node.Attributes.GetNamedItem(name).Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Pulses the stations whose lever is lit, so the player sees where to look.
    /// </summary>
    public void Update()
    {
        float glow = 0.75f + 0.25f * Mathf.Sin(Time.time * 6f);
        for(int i = 0; i < _stationList.Count; i++)
        {
            _stationList[i].SetGlow(_stationList[i].IsLeverActive() ? glow : 1f);
        }
    }

    //--------------------------------------------------------------------
    // Play input: a clicked station is queued for the hero.
    //--------------------------------------------------------------------

    public bool MouseDown(float x, float y)
    {
        _pressedStation = GetHitStation(x, y);
        return _pressedStation != null;
    }

    /// <summary>
    /// With nothing held, the station under the cursor is highlighted.
    /// </summary>
    public void MouseMove(float x, float y)
    {
        if(ZombieManager.GetInstance()._heldZombie != null)
        {
            return;
        }

        Station hovered = GetHitStation(x, y);
        for(int i = 0; i < _stationList.Count; i++)
        {
            _stationList[i].SetFocus(_stationList[i] == hovered);
        }
    }

    public bool MouseUp(float x, float y)
    {
        Station st = GetHitStation(x, y);
        Station pressed = _pressedStation;
        _pressedStation = null;
        if(st == null || st != pressed || Singleton.GetInstance()._mainCharacter == null)
        {
            return false;
        }
        bool added = Singleton.GetInstance()._mainCharacter.AddTask(st);
        if(added)
        {
            TutorialManager.GetInstance().UpdateQueueTutorial();
        }
        return added;
    }

    //--------------------------------------------------------------------
    // Upgrade input: hovering shows the offer, a click opens the purchase window.
    //--------------------------------------------------------------------

    public bool UpgradeMouseDown(float x, float y)
    {
        return GetHitStation(x, y) != null || Singleton.GetInstance()._mainCharacter.HitTest(x, y);
    }

    public void UpgradeMouseMove(float x, float y)
    {
        UpgradeHoverWindow hover = (UpgradeHoverWindow)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HOVER);
        Station st = GetHitStation(x, y);

        if(st != null)
        {
            hover.Setup(st);
            UIManager.GetInstance().Show(UI_Type.UPGRADE_HOVER);
        }
        else if(Singleton.GetInstance()._mainCharacter.HitTest(x, y))
        {
            hover.SetupBonnie();
            UIManager.GetInstance().Show(UI_Type.UPGRADE_HOVER);
        }
        else
        {
            hover.HideStationManager();
        }
    }

    public bool UpgradeMouseUp(float x, float y)
    {
        UpgradeConfirmWindow confirm = (UpgradeConfirmWindow)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_CONFIRMATION);
        Station st = GetHitStation(x, y);

        if(st != null && st.GetStationUpgradeData() != null)
        {
            ResetUpgradeStationTexture();
            _upgradeStation = st;
            st.SetFocus(true);
            confirm.Setup(st);
            UIManager.GetInstance().Show(UI_Type.UPGRADE_CONFIRMATION);
            return true;
        }

        MainCharacter hero = Singleton.GetInstance()._mainCharacter;
        if(hero.HitTest(x, y) && hero.AllowUpgrade())
        {
            hero._readyForUpgrade = true;
            confirm.SetupBonnie();
            UIManager.GetInstance().Show(UI_Type.UPGRADE_CONFIRMATION);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one more stretcher beside the last station.
    /// </summary>
    public void AddStation()
    {
        float x = 150f + (_stationList.Count % 8) * 100f;
        float y = 200f + (_stationList.Count / 8) * 120f;
        _stationList.Add(new Station(1, _stationList.Count, StationType.STRETCHER, new Vector2(x, y), new Vector2(90f, 60f), 0f, 1, _stationList.Count));
    }

    public Station GetStation(int id, int number)
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            if(_stationList[i]._ID == id && _stationList[i]._stationNumber == number)
            {
                return _stationList[i];
            }
        }
        return null;
    }

    public bool HasStation(int id)
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            if(_stationList[i]._ID == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first station in list order whose box holds the screen point.
    /// </summary>
    public Station GetHitStation(float x, float y)
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            if(_stationList[i]._gameObject.active && _stationList[i].HitTest(x, y))
            {
                return _stationList[i];
            }
        }
        return null;
    }

    public AssistantPlatform GetHitPlatform(float x, float y)
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            AssistantPlatform platform = AssistantManager.GetInstance().GetPlatform(_stationList[i]);
            if(platform != null && platform.HitTest(x, y))
            {
                return platform;
            }
        }
        return null;
    }

    /// <summary>
    /// A stretcher with nobody on it, or null when all are taken. The stretcher of a held zombie is
    /// not free: a drop on nothing puts the zombie back on it.
    /// </summary>
    public Station GetFreeStretcher()
    {
        Zombie held = ZombieManager.GetInstance()._heldZombie;
        for(int i = 0; i < _stationList.Count; i++)
        {
            if(_stationList[i].IsStretcher() && _stationList[i]._zombie == null && (held == null || held._station != _stationList[i]))
            {
                return _stationList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Highlights every station with that ID, as the place a held zombie should go.
    /// </summary>
    public void FocusStations(int stationID)
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            _stationList[i].SetFocus(_stationList[i]._ID == stationID);
        }
    }

    public void UnFocusStations()
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            _stationList[i].SetFocus(false);
        }
    }

    /// <summary>
    /// Buys the next level of the station the upgrade window was opened for.
    /// </summary>
    public void UpgradeStation()
    {
        if(_upgradeStation == null)
        {
            return;
        }

        if(_upgradeStation.Upgrade())
        {
            AppManager.GetInstance().PlaySFX("upgrade", false);
        }
        ResetUpgradeStationTexture();
        DestroyUpgradeIndicators();
        ShowUpgradeIndicators();
    }

    public void ResetUpgradeStationTexture()
    {
        if(_upgradeStation != null)
        {
            _upgradeStation.SetFocus(false);
        }
    }

    /// <summary>
    /// An arrow over every station whose next level the money pays for.
    /// </summary>
    public void ShowUpgradeIndicators()
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            if(_stationList[i].IsUpgradeAffordable())
            {
                GMSprite arrow = GMSprite.CreateSprite("SpriteCollections/UI/upgrade", "upgrade_arrow");
                arrow.SetWorldPosition(_stationList[i].GetTopSpritePosition());
                _upgradeIndicators.Add(arrow);
            }
        }
    }

    public void DestroyUpgradeIndicators()
    {
        for(int i = 0; i < _upgradeIndicators.Count; i++)
        {
            _upgradeIndicators[i].DestroySprite();
        }
        _upgradeIndicators.Clear();
    }

    /// <summary>
    /// Lights the lever of every casket holding a zombie.
    /// </summary>
    public void SetLeverActive()
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            if(_stationList[i].IsCasket() && _stationList[i]._zombie != null)
            {
                _stationList[i].SetLeverActive(true);
            }
        }
    }

    public void SetPlatformGlow(bool glow)
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            AssistantPlatform platform = AssistantManager.GetInstance().GetPlatform(_stationList[i]);
            if(platform != null)
            {
                platform.Play = glow;
            }
        }
    }

    public void HideGraves()
    {
        for(int i = 0; i < _stationList.Count; i++)
        {
            _stationList[i]._gameObject.SetActiveRecursively(false);
        }
    }

    public void Reset()
    {
        DestroyUpgradeIndicators();
        for(int i = 0; i < _stationList.Count; i++)
        {
            _stationList[i].Destroy();
        }
        _stationList.Clear();
        _hasFreezer = false;
        _upgradeStation = null;
    }
}

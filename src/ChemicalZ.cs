/*
 * Runs the chemical microgame window: it creates its object from a prefab, initializes every
 * ChemicalZGrid child and, on setup, keeps the grid that accepts the round. That grid then gets
 * the hit-box refresh, supplies the timer length and receives mouse input. Initialize must run
 * before either setup call, and a setup call before Shown.
 */
using UnityEngine;
using System.Collections.Generic;
public class ChemicalZ : MicrogamesWindow
{
    private const string INSTRUCTION_TEXT = "MICROGAME_CHEMICALZ";
    private List<ChemicalZGrid> _gridList;
    private ChemicalZGrid _chemZGrid;

    public ChemicalZ()
    {
        _gameObject = (GameObject)GameObject.Instantiate(
            PrefabManager.GetInstance().GetPrefab("GMPrefabs/Microgame/ChemicalZ"));
        _gameObject.name = "ChemicalZ";

        _uiType = UI_Type.MG_CHEMICALZ;
    }

    public override void Initialize()
    {
        InitializeBase();

        _gridList = new List<ChemicalZGrid>();
        // Passing true collects inactive grids as well.
        foreach (ChemicalZGrid child in _gameObject.GetComponentsInChildren<ChemicalZGrid>(true))
        {
            child.Initialize();
            child.SetMainWindow(this);
            _gridList.Add(child);
        }
    }

    public override void SetupMicrogame_Test(int testLevel)
    {
        _testMode = true;
        _gameObject.SetActiveRecursively(true);
        SetupBase(INSTRUCTION_TEXT);

        foreach (ChemicalZGrid grid in _gridList)
        {
            // Every grid is set up; if several return true, the last one becomes active.
            if (grid.Setup_Test(testLevel))
            {
                _chemZGrid = grid;
            }
        }
    }

    public override void SetupMicrogame(Station station)
    {
        _station = station;

        SetupBase(INSTRUCTION_TEXT);        

        foreach (ChemicalZGrid grid in _gridList)
        {
            if (grid.Setup(_station._zombie))
            {
                _chemZGrid = grid;
            }
        }
    }

    public override void Shown()
    {
        ShownBase();

        _chemZGrid.RefreshHitBoxes();

        float time = _chemZGrid.GetGameTime();

        if (_hasTutorial)
        {
            // With a tutorial the grid's time is multiplied by ten, so 8 seconds become 80.
            time *= 10.0f;
        }

        _timer.StartTimer(time);
    }

    public override void AssignButtonFunctions()
    {
    }

    public void AssignSpriteFunctions()
    {
    }

    #region Mouse Methods
    public override bool MouseUp(float x, float y)
    {
        if (!_paused)
        {
            _chemZGrid.MouseUp(x, y);
        }
        return base.MouseUp(x, y);
    }

    public override void MouseMove(float x, float y)
    {
        // Unlike MouseUp and MouseDown, a paused window skips the base handler here too.
        if (_paused)
        {
            return;
        }

        _chemZGrid.MouseMove(x, y);
        base.MouseMove(x, y);
    }

    public override bool MouseDown(float x, float y)
    {
        if (!_paused)
        {
            _chemZGrid.MouseDown(x, y);
        }
        return base.MouseDown(x, y);
    }
    #endregion

    public override void Destroy()
    {
        GameObject.Destroy(_gameObject);
    }
}

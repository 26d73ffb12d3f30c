/*
 * Map window that lists towns from 3 upward and lets the player pick one and start its match-three
 * level. A first click on a town selects it and shows its tooltip. A second click on the already
 * selected town hides the window and opens the match-three summary, loading that town's level data
 * only once into a cache. The tween's show and hide callbacks push and pop the compass input
 * layer, and _gotoMatch3 tells Hidden whether to keep the black fade for the summary or remove it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CompassWindow : Window
{
	
	public CompassWindow ()
	{
		SetupWindow("CompassWindow");
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromBelow(1.75f);
		tween._time =0.5f;
		tween._windowShowEvent = new GMTween.WindowShowEvent(Shown);
		tween._windowHideEvent = new GMTween.WindowHideEvent(Hidden);
		
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.COMPASS_MENU;

		AssignButtonFunctions();
		AssignElements();
		
		_gameObject.SetActiveRecursively(false);
		_m3LevelData = new Dictionary<int, MatchThreeData>();
	}
	
	private void AssignElements()
	{
	    if ( _toolTip == null )
		{
			_toolTip = _gameObject.GetComponentInChildren<GMTooltip>();
			_toolTip._reversed = false;
			_toolTip.Initialize();
		}
	}
	public override void AssignButtonFunctions()
	{

		_buttons["button_close"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedClose);
		_buttons["button_town3"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedTown3);
		_buttons["button_town4"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedTown4);
		_buttons["button_town5"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedTown5);
		_buttons["button_town6"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedTown6);
		_buttons["button_town7"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedTown7);
		_buttons["button_town8"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedTown8);
		_buttons["button_town9"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedTown9);
	}

	/// <summary>
	/// A value of 10 is stored as 9; Show hides every town button above the stored value.
	/// </summary>
	public void SetMaxPlayableTown(int town)
    {
		if(town == 10)
        {
			town = town - 1;
        }
		_maxTown = town;
    }

	public void ClickedClose()
	{
		Hide();
	}
	
	public void ClickedTown1()
	{
		CheckSelected(1);
		SetSelectedTown(1);
	}
	
	public void ClickedTown2()
	{
		CheckSelected(2);
		SetSelectedTown(2);
	}
	
	public void ClickedTown3()
	{
		// CheckSelected runs before SetSelectedTown, so it compares against the previous
		// selection: clicking town 4 twice selects it on the first click and plays it on the
		// second.
		CheckSelected(3);
		SetSelectedTown(3);
	}

	public void ClickedTown4()
	{
		CheckSelected(4);
		SetSelectedTown(4);
	}

	public void ClickedTown5()
	{
		CheckSelected(5);
		SetSelectedTown(5);
	}

	public void ClickedTown6()
	{
		CheckSelected(6);
		SetSelectedTown(6);
	}

	public void ClickedTown7()
	{
		CheckSelected(7);
		SetSelectedTown(7);
	}

	public void ClickedTown8()
	{
		CheckSelected(8);
		SetSelectedTown(8);
	}

	public void ClickedTown9()
	{
		CheckSelected(9);
		SetSelectedTown(9);
	}

	
	public void SetSelectedTown(int town)
	{
		_selectedTown = town;
		// The tooltip appears only for towns 3 to 10.
		if ( _selectedTown >= 3 && _selectedTown <= 10)
		{
			ShowToolTip();
		}
	}
	
	public void CheckSelected(int town)
	{
		if ( town == _selectedTown )
		{
			PlaySelectedTown();
		}
	}
	public void PlaySelectedTown()
	{
		Hide();
		_gotoMatch3 = true;
		
		Match3Summary summary = (Match3Summary)UIManager.GetInstance().GetWindow( UI_Type.MATCH3_SUMMARY );

		// Level data is loaded the first time a town is played and reused from _m3LevelData
		// afterwards.
		if ( _m3LevelData.ContainsKey( _selectedTown ) == false )
		{
			MatchThreeData data = new MatchThreeData();
			data.Load(_selectedTown);
			_m3LevelData.Add(_selectedTown, data);
		}
		summary.ShowInMap(PlayerDataManager.GetInstance().GetActiveProfile()._townMatch3Scores[_selectedTown], _selectedTown, _m3LevelData[ _selectedTown ].goal);
	}
	
	public void ShowToolTip()
	{
		_toolTip.SetText(Language.Get("MATCH3_TOWN" + _selectedTown));
		Vector3 buttonPos = _sprites["town" + _selectedTown].GetGameObject().transform.position;
		buttonPos.z = _toolTip.transform.position.z;
		_toolTip.SetPosition(buttonPos);
		_toolTip.SetVisible(true);
	}
	
	public override bool MouseUp(float x, float y)
	{
		bool processed = false;
		foreach ( string name in _buttons.Keys )
		{
			// Short-circuit evaluation stops calling MouseUp on the remaining buttons once one of
			// them reports that it handled the release.
			processed = processed || _buttons[ name ].MouseUp(x, y);
		}
		
		return processed;
	}
	
	public override void MouseMove(float x, float y)
	{
		if ( _buttons == null )
		{
			return;
		}
		bool foundHover = false;
		foreach ( string key in _buttons.Keys )
		{
			if ( _buttons[ key ].MouseMove(x, y) )
			{
				// Only visible town buttons count as hovered; when none is hovered, the hover
				// state is reset with an empty name.
				if ( key.Contains("town") && _buttons[ key ].IsVisible() )
				{
					SetHoveredToolTip(key);
					foundHover = true;
				}
			}
		}
		if ( foundHover == false )
		{
			SetHoveredToolTip(string.Empty);
		}
	}
	
	public override void Show()
	{
		base.Show();
		// Towns from 3 to one below FULL_TOWN_LIMIT are shown up to _maxTown; with _maxTown at 5,
		// towns 3, 4 and 5 appear and the rest are hidden.
		for ( int i = 3; i < GlobalVariables.FULL_TOWN_LIMIT; ++i)
		{
			_buttons["button_town" + i].SetVisible((i <= _maxTown) );
			_sprites["town" + i].SetVisible((i <= _maxTown) );
		}
		_toolTip.SetVisible(false);
		
	}
	
	public void SetHoveredToolTip(string buttonName)
	{
		if (_lastHoveredButton == buttonName )
		{
			return;
		}
		_lastHoveredButton = buttonName;
		
		if ( buttonName == string.Empty )
		{
			return;
		}
	}
	
	public void Shown()
	{
		InputManager.GetInstance().PushLayer( eInputLayers.COMPASS_LAYER, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT );
		RefreshButtonHitboxes();
		_state = WindowState.NORMAL;
		_gotoMatch3 = false;
		// Show hides the tooltip while the window enters; it returns here for the current
		// selection once entering finishes.
		ShowToolTip();
		
	}
	
	public void Hidden()
	{
		InputManager.GetInstance().PopLayer( eInputLayers.COMPASS_LAYER );
		_state = WindowState.HIDDEN;
		// When leaving for the match-three summary the black fade stays; otherwise it is removed.
		// The flag is cleared in both cases.
		if ( _gotoMatch3 == false )
		{
			UIManager.GetInstance().HideBlackFade();
		}
		_gotoMatch3 = false;
		WorldMapManager.GetInstance().ClosedCompass();
	}
	
	public override void Destroy()
	{
		GameObject.Destroy(_gameObject);
	}
	private GMTooltip _toolTip;
	private string _lastHoveredButton = string.Empty;
	private bool _gotoMatch3;
	/// <summary>
	/// Both values start at 3, the lowest town the window shows.
	/// </summary>
	private int _maxTown = 3;
	private int _selectedTown = 3;
	private Dictionary<int, MatchThreeData> _m3LevelData;
}

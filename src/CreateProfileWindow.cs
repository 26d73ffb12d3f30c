/*
 * Profile-name entry window. Text arrives one character at a time through AddKey. Update handles
 * Backspace and blinks the placeholder name until the first letter or digit replaces it.
 * ClickedCreate rejects placeholder, empty, reserved and existing names, then adds the profile,
 * syncs level data and swaps to the profile panel; Cancel returns to the profile list. Both pop
 * the input layer that Shown pushed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CreateProfileWindow : Window
{
	
	public CreateProfileWindow ()
	{
		SetupWindow("CreateProfileWindow");
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromAbove(1.76f);
		tween._windowShowEvent = new GMTween.WindowShowEvent(Shown);
		tween._windowHideEvent = new GMTween.WindowHideEvent(Hidden);
		
		_name = GlobalVariables.BLANK_PROFILE;
		_texts["text_name"].SetText(_name);

		_state = WindowState.HIDDEN;
		_uiType = UI_Type.CREATE_PROFILE;
		AssignButtonFunctions();
		_hideCancel = false;

		_gameObject.SetActiveRecursively(false);
	}

	public override void AssignButtonFunctions()
	{
		_buttons["button_create"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedCreate);
		_buttons["button_cancel"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedCancel);
	}

	public override void Show()
	{
		_gameObject.GetComponent<GMTween>().Show();
		_state = WindowState.ENTERING;
		
		_name = GlobalVariables.BLANK_PROFILE;
		_texts["text_name"].SetText(_name);

		// With Cancel hidden, Create is centred at x 0.
		if(_hideCancel == true)
        {
			_buttons["button_cancel"].SetVisible(false);
			Vector3 pos = _buttons["button_create"].transform.localPosition;
			pos.x = 0f;
			_buttons["button_create"].transform.localPosition = pos;
		}
		else
		{
			// Back at its own place, across from Cancel.
			Vector3 pos = _buttons["button_cancel"].transform.localPosition;
			// Mirrors Cancel's x position, so Cancel at 80 puts Create at -80.
			pos.x = -pos.x;
			_buttons["button_create"].transform.localPosition = pos;
		}
	}

	public void ClickedCreate()
	{
		if(_name == Language.Get("PLAYER_NAME"))
        {
			return;
        }
		if(_name.Length < 1)
		{
			return;
		}
		// While the name is still blinking nothing has been typed, so the name is only the
		// placeholder.
		if(_blinkNeeded)
        {
			return;
        }

		if(HasExistingAccount())
        {
			return;
        }

		if(PlayerDataManager.GetInstance().HasProfile(_name))
        {
			return;
        }

		PlayerDataManager.GetInstance().AddPlayer(_name, true);
		// When the new profile brings the count to two, the PLAYER_NAME profile is dropped and the
		// new profile becomes active.
		if(PlayerDataManager.GetInstance().GetAllPlayers().Count == 2)
        {
			PlayerDataManager.GetInstance().RemoveProfile(Language.Get("PLAYER_NAME"));
			PlayerDataManager.GetInstance().SetActiveProfile(_name);
		}

		PlayerDataManager.GetInstance()._tempProfileAdded = false;
		LevelManager.GetInstance().SyncPlayerData();
		InputManager.GetInstance().PopLayer( eInputLayers.CREATE_PROFILE_LAYER );
		UIManager.GetInstance().HideThenShow(UI_Type.CREATE_PROFILE, UI_Type.PROFILE_PANEL);
	}

	public void ClickedCancel()
	{
		InputManager.GetInstance().PopLayer( eInputLayers.CREATE_PROFILE_LAYER );
		UIManager.GetInstance().HideThenShow(UI_Type.CREATE_PROFILE, UI_Type.SELECT_PROFILE);

	}

	public override bool MouseUp(float x, float y)
	{
		bool processed = false;
		foreach ( string name in _buttons.Keys )
		{
			processed = processed || _buttons[ name ].MouseUp(x, y);
		}
		return processed;
	}
	
	public void Shown()
	{
		_state = WindowState.NORMAL;
		InputManager.GetInstance().PushLayer( eInputLayers.CREATE_PROFILE_LAYER, this, LayerControl.PROCESS_THIS_LAYER_ONLY );
		foreach(string name in _buttons.Keys)
		{
			_buttons[ name ].SetState(ButtonState.NORMAL);
		}
		RefreshButtonHitboxes();
		// Blinking restarts on every show, with the first toggle after 0.3 seconds.
		_blinkNeeded = true;
		_blinkTimer = 0.3f;
	}
	
	public void Hidden()
	{
		
	}

	void Start ()
	{

	}
	
	public void Update ()
	{

		if ( _state != WindowState.NORMAL)
		{
			return;
		}
		
		if ( _blinkNeeded )
		{
			_blinkTimer -= Time.deltaTime;
			if ( _blinkTimer <= 0 )
			{
				// Visible phases last 1 second and hidden phases 0.3 seconds, because the timer
				// drops back to 0.3 only right after hiding.
				_texts["text_name"].SetVisible(!_texts["text_name"].IsVisible() );
				_blinkTimer = 1f;
				if ( _texts["text_name"].IsVisible() == false )
				{
					_blinkTimer = 0.3f;
				}
			}
		}
		
		// Backspace is ignored until typing has replaced the placeholder.
		if ( ((Input.GetKeyUp( KeyCode.Backspace ) && _name.Length > 0) && _blinkNeeded==false)	)
		{
			_name = _name.Remove( _name.Length - 1, 1 );
			_texts["text_name"].SetText(_name);
            AppManager.GetInstance().PlaySFX("type_char", false);
        }
	}
	
	private void CheckKeyInput()
	{
		if ( Input.anyKeyDown)
		{
			Debug.Log("Key Entered: " + _keyEntered);
		}
	}
	
	public void AddKey(char character)
	{
		if(_state != WindowState.NORMAL)
        {
			return;
        }
		
		_charEntered = character;
		_keyEntered = character.ToString();	
		
		// The first letter or digit clears the placeholder and is then appended below like any
		// other character.
		if ( _blinkNeeded && Char.IsLetterOrDigit(_charEntered))
		{
			_blinkNeeded = false;
			_texts["text_name"].SetVisible(true);
			_name = string.Empty;
            AppManager.GetInstance().PlaySFX("type_char", false);
        }
		
		// Other characters are dropped. At MAX_PROFILE_CHARACTERS the text is redrawn but not
		// extended.
		if ( Char.IsLetterOrDigit(_charEntered))
		{
			if ( _name.Length < GlobalVariables.MAX_PROFILE_CHARACTERS )
			{
				_name += _keyEntered;
                AppManager.GetInstance().PlaySFX("type_char", false);
            }
			_texts["text_name"].SetText(_name);
			_keyEntered = string.Empty;
		}
	}

	private bool HasExistingAccount()
    {
		// Names equal to the localized PLAYER_NAME or to DEFAULT_PROFILE count as taken.
		if(_name == Language.Get("PLAYER_NAME") || _name == GlobalVariables.DEFAULT_PROFILE)
        {
			return true;
        }
		return false;
    }

	public override void Destroy()
	{
		GameObject.Destroy(_gameObject);
	}

	private string _name;
	private float _blinkTimer;
	private bool _blinkNeeded = true;
	private char _charEntered;
	private string _keyEntered = string.Empty;
	public bool _hideCancel;
}

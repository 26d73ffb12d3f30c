/*
 * Yes/no dialog whose owner sets _confirmType, the texts and optional callbacks before showing it.
 * OK hides the window and runs _confirmedEvent only when the hide tween reports Hidden. Cancel
 * runs _cancelledEvent at once. Each callback is cleared after its single use. _confirmType also
 * decides where Cancel returns to and whether hiding removes the black fade.
 */
using UnityEngine;

public class ConfirmationWindow : Window
{
	public delegate void ConfirmedEvent();
	public delegate void CancelledEvent();
	
	public ConfirmationWindow ()
	{
		SetupWindow("ConfirmationWindow");
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromAbove(1.76f);
		tween._windowShowEvent = new GMTween.WindowShowEvent(Shown);
		tween._windowHideEvent = new GMTween.WindowHideEvent(Hidden);
		
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.CONFIRMATION;
		
		AssignButtonFunctions();
		
		_gameObject.SetActiveRecursively(false);
		_confirmType = ConfirmType.NONE;
		
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}

	public override bool MouseUp(float x, float y)
	{
		bool processed = false;
		foreach ( string name in _buttons.Keys )
		{
			// Stops calling MouseUp on further buttons once one of them handles the release.
			processed = processed || _buttons[ name ].MouseUp(x, y);
		}
		
		return processed;
	}
	
	public override void AssignButtonFunctions()
	{
		_buttons["button_ok"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedOK);
		_buttons["button_cancel"]._buttonPressedEvent = new Button.ButtonPressEvent(ClickedCancel);
	}

	public void ClickedOK()
	{
		Hide();
		InputManager.GetInstance().PopLayer( eInputLayers.CONFIRMATION_LAYER );
		_buttons["button_ok"].SetState(ButtonState.NORMAL);
		_buttons["button_cancel"].SetState(ButtonState.NORMAL);

		// Hidden reads this flag to decide whether to fire _confirmedEvent after the hide tween
		// completes.
		_hideAfterConfirmed = true;

	}

	public void ClickedCancel()
	{
		_hideAfterConfirmed = false;
		// Pause-related confirmations return to the pause menu, profile deletion returns to the
		// profile list, and any other type simply hides.
		if(_confirmType == ConfirmType.PAUSE_MAP ||
			_confirmType == ConfirmType.MAP_ABORT_MATCH3 ||
			_confirmType == ConfirmType.RETRY_LEVEL)
		{
			UIManager.GetInstance().HideThenShow(UI_Type.CONFIRMATION, UI_Type.PAUSE_MENU);
		}
		else if(_confirmType == ConfirmType.DELETE_PROFILE)
        {
			UIManager.GetInstance().HideThenShow(UI_Type.CONFIRMATION, UI_Type.SELECT_PROFILE);
        }
        else
		{
			Hide();
		}
		InputManager.GetInstance().PopLayer( eInputLayers.CONFIRMATION_LAYER );
		_buttons["button_ok"].SetState(ButtonState.NORMAL);
		_buttons["button_cancel"].SetState(ButtonState.NORMAL);
		
		if (_cancelledEvent != null)
		{
			_cancelledEvent();
		}
		// Cleared so that a later use of the dialog cannot rerun a stale callback.
		_cancelledEvent = null;
	}

	public override void Show()
	{
		_gameObject.GetComponent<GMTween>().Show();
		_state = WindowState.ENTERING;
		InputManager.GetInstance().PushLayer( eInputLayers.CONFIRMATION_LAYER, this, LayerControl.PROCESS_THIS_LAYER_ONLY );
	}

	public void Hide()
	{
		base.Hide();
		// The black fade is removed only for NONE and MAINMENU_EXIT; every other type leaves it in
		// place.
		if ( _confirmType == ConfirmType.NONE
	    		|| _confirmType == ConfirmType.MAINMENU_EXIT )
		{
			UIManager.GetInstance().HideBlackFade();
		}
	}
	
	public void Shown()
	{
		foreach(string name in _buttons.Keys)
		{
			_buttons[ name ].SetState(ButtonState.NORMAL);
		}
		RefreshButtonHitboxes();
	}
	public void Hidden()
	{
		if ( _hideAfterConfirmed == true )
		{
			if (_confirmedEvent != null)
			{
				_confirmedEvent();
			}
			// Cleared after firing, so each confirmation runs its callback at most once.
			_confirmedEvent = null;
		}
	}
	
	public	void SetTexts( string titleTag, string bodyTag )
	{
		_texts["text_title"].SetText(Language.Get(titleTag));
		_texts["text_body"].WrapText(Language.Get(bodyTag), 300f);
	}
	
	public override void Destroy()
	{
		GameObject.Destroy(_gameObject);
	}

	public ConfirmedEvent _confirmedEvent;
	public CancelledEvent _cancelledEvent;
	public ConfirmType _confirmType;
	private bool _hideAfterConfirmed;
}

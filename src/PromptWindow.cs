/*
 * Single-button message window. SetTexts fills the title and body from language keys. Show starts
 * the tween and pushes an exclusive input layer straight away. OK hides the window, pops that
 * layer, clears the black fade and then runs _confirmedEvent if one is set.
 */
using UnityEngine;

public class PromptWindow : Window 
{
    public delegate void ConfirmedEvent();
	/// <summary>
	/// Optional. It is not cleared after running, so it fires again on a later OK unless it is
	/// replaced.
	/// </summary>
	public ConfirmedEvent _confirmedEvent;
    
    // Use this for initialization
    public PromptWindow()
    {
        SetupWindow("PromptWindow");
        
		GMTween tween = _gameObject.GetComponent<GMTween>();
        tween.SetupFromAbove(1.76f);
		tween._windowShowEvent = Shown;
        
        _state = WindowState.HIDDEN;
		_uiType = UI_Type.PROMPT;
        AssignButtonFunctions();
        
        _gameObject.SetActiveRecursively( false );
    }
	
    public override bool MouseUp(float x, float y)
    {
		bool consumed = false;
		foreach( string key in _buttons.Keys )
		{
			// Short-circuiting stops calling the remaining buttons once one consumes the release.
			consumed = consumed || _buttons[key].MouseUp(x, y);
		}

        return consumed;
    }
    
    public override void AssignButtonFunctions()
    {
        _buttons["button_ok"]._buttonPressedEvent = ClickedOK;
    }
    
    public void ClickedOK()
    {
		Hide();
		InputManager.GetInstance().PopLayer( eInputLayers.PROMPT_LAYER );
        // Resets OK so it does not keep its pressed look the next time the prompt appears.
        _buttons["button_ok"].SetState(ButtonState.NORMAL);
		UIManager.GetInstance().HideBlackFade();

        // Runs last, after the window, its input layer and the fade have been dismissed.
        if (_confirmedEvent != null)
        {
            _confirmedEvent();
        }
    }
	
	public override void Show()
	{
		_gameObject.GetComponent<GMTween>().Show();
		_state = WindowState.ENTERING;
		
		// Unlike the Shown callbacks of the other windows, this pushes the layer when the tween
		// starts.
		InputManager.GetInstance().PushLayer( eInputLayers.PROMPT_LAYER, this, LayerControl.PROCESS_THIS_LAYER_ONLY );
	}
    
    
    public void Shown()
    {
        _state = WindowState.NORMAL;
        foreach( string key in _buttons.Keys )
        {
            _buttons[key].SetState(ButtonState.NORMAL);
        }
		
		RefreshButtonHitboxes();
    }
    
    public void SetTexts( string titleTag, string bodyTag )
    {
        string bodyText = Language.Get(bodyTag);

        _texts["text_title"].SetText(Language.Get(titleTag));
        
        // The body is wrapped to the text's bounds, not to a fixed width as in NewZombieWindow.
        _texts["text_body"].WrapTextFromBounds( bodyText );
    }
	
	public override void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}

/*
 * Places a tutorial message at a screen point, spins rays behind it and waits either for a click
 * to continue or for Skip. Setup fills in the text and position. The caller's _onContinueEvent
 * decides at Show how input is captured, and a click off Skip pops the layer and calls that
 * handler.
 */
using UnityEngine;

public class TutorialWindow : Window {
	
	public delegate void OnContinueEvent();
	Rotation _rayRotation;
	public OnContinueEvent _onContinueEvent = null;
	public bool _hasCC;
	private Button _buttonSkip;
	
	public TutorialWindow() : base()
	{
		SetupWindow( "TutorialWindow" );
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.TUTORIAL_WINDOW;
		// The Rotation component is added once here and reused by Setup, Show and Hide.
		_rayRotation = _sprites[ "rays" ].gameObject.AddComponent< Rotation >();
		_onContinueEvent = null;
		
		AssignButtonFunctions();
		
		_gameObject.SetActiveRecursively( false );
	}
	
	public override void AssignButtonFunctions ()
	{
		_buttonSkip = _buttons[ "button_skip" ];
		_buttonSkip._buttonPressedEvent = new Button.ButtonPressEvent( ClickedSkip );
	}
	
	public void Setup( string message , int x , int y , string cc )
	{
		_texts[ "text_instructions" ].WrapTextFromBounds( message );
		// An empty cc also clears the continue handler, so any handler must be assigned after
		// Setup; cc must not be null, since its Length is read.
		if( cc.Length == 0 || cc == string.Empty)
		{
			_onContinueEvent = null;
			_hasCC = false;
		}else
		{
			_texts[ "text_continue" ].SetText( cc );
			_hasCC = true;
		}
		SetPosition( x, y );
		
		_rayRotation.ResetSpeed();
	}
	
	public void SetPosition( int x, int y)
	{
		// Keeps the window's own depth and takes only x and y from the converted screen point.
		Vector3 translate = ScreenUtils.ScreenToWorld(x, y);
		translate.z = _gameObject.transform.position.z;
		_gameObject.transform.position = translate;
	}
	
	public override void Show()
	{
		_gameObject.SetActiveRecursively( true );
		_rayRotation.StartRotation();
		_texts[ "text_continue" ].SetVisible( _hasCC );
		_sprites[ "continuebg" ].SetVisible( _hasCC );
		_state = WindowState.NORMAL;
		// With a continue handler the layer is pushed as PROCESS_THIS_LAYER_ONLY, otherwise as
		// PROCESS_THIS_LAYER_IF_HIT.
		if( _onContinueEvent != null )
		{
			InputManager.GetInstance().PushLayer( eInputLayers.TUTORIAL, 
			this, LayerControl.PROCESS_THIS_LAYER_ONLY );
		}else
		{
			InputManager.GetInstance().PushLayer( eInputLayers.TUTORIAL, 
			this, LayerControl.PROCESS_THIS_LAYER_IF_HIT );
		}
		RefreshButtonHitboxes();
	}
	
	public void Hide()
	{
		if( _gameObject == null )
		{
			return;
		}
		_rayRotation.Stop();
		_gameObject.SetActiveRecursively( false );
		_state = WindowState.HIDDEN;
		InputManager.GetInstance().PopLayer( eInputLayers.TUTORIAL );
	}
	
	public void ClickedSkip()
	{
		TutorialManager.GetInstance().SkipTutorials();
	}
	
	public override bool MouseDown( float x , float y )
	{
		if( _state == WindowState.NORMAL )
		{
			bool hitbuttons = _buttonSkip.MouseDown( x , y ) ;
			// A click that misses Skip counts as continue only when a handler is set; the layer is
			// popped before the handler runs.
			if( !hitbuttons && _onContinueEvent != null )
			{
				InputManager.GetInstance().PopLayer( eInputLayers.TUTORIAL );
				_onContinueEvent();
			}
		}
		// Always reports no hit.
		return false;
	}
	
	public override void Destroy ()
	{
		GameObject.Destroy( _gameObject );
	}
}

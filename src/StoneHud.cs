/*
 * Runs the in-level HUD: a half-turn clock arrow, a life meter, the cash score and the pause
 * button. The constructor reads the level length, trigger times and player hit points from
 * LevelManager and GMDataManager. Update advances the clock on each unpaused frame, fires the
 * morning fade and the rooster sound as their times are crossed, and raises _endTimeEvent at the
 * end. UpdateLife animates the meter through ScalingBar, whose finish callback raises
 * _endLifeEvent once life reaches zero.
 */
using UnityEngine;

public class StoneHud : Window
{
	
	private float _timer;
	private float _currentTime;
	/// <summary>
	/// These defaults of 5 apply only when no queue data is selected; otherwise SyncWithLevelData
	/// sets all three life fields from the hit point constant.
	/// </summary>
	private int _currentLife = 5;
	private int _prevLife = 5;
	private int _perfect = 5;
	private int _currentScore;
	
	private GMSprite _arrow;
	private GMSprite _meter;
	private ScalingBar _meterFill;
	
	public EndTimeEvent _endTimeEvent;
	public EndLifeEvent _endLifeEvent;
	
	/// <summary>
	/// Seconds from the start of the level; each is the level time minus a constant, for example
	/// 120 minus 30 gives 90.
	/// </summary>
	float _triggerMorningTime = 60.0f;
	float _triggerRoosterTime = 60.0f;
	
	public StoneHud()
	{
		SetupWindow( "StoneHud" );
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromBelow( 0.3f );
		tween._time = 0.3f;
		tween._windowShowEvent = new GMTween.WindowShowEvent( Shown );
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.HUD;
		
		AssignButtonFunctions();
		AssignElements();
		SyncWithLevelData();
	}
	
	private void AssignElements()
	{
		_arrow = GetSprite( "arrow" );
		Assertion.AssertNotNull( _arrow , "StoneHud arrow" );
		// The arrow starts at zero rotation. The meter is set up before SyncWithLevelData runs, so
		// its first animation uses the default lives, going from 1.0 to 1.0.
		SetTime(0);
		_meter = GetSprite( "meterfill" );
		_meterFill = _meter.gameObject.AddComponent<ScalingBar>();
		SetMeter();
	}
	
	private void SetMeter()
	{
		// Fractions of full life: with _perfect 5, going from 5 lives to 3 animates from 1.0 to
		// 0.6 over 0.25 seconds.
		float end = (float)_currentLife / (float)_perfect;
		if( end > 1.0f)
		{
			end = 1.0f;
		}
		float start = (float)_prevLife / (float)_perfect;
		// A start above full skips the animation entirely, while an end above full is only
		// clamped.
		if( start > 1.0f )
		{
			return;
		}
		_meterFill.StartScale( start , end , 0.25f );
		// The finish handler is set on every call, so each animation ends by checking for zero
		// life.
		_meterFill._endScalingEvent = new ScalingBar.EndScalingEvent(FinshedScaling);
	}
	
	private void SyncWithLevelData()
	{
		// Without selected queue data, the level values keep their defaults and the labels are
		// left as they are.
		if( LevelManager.GetInstance()._selectedQueueData == null )
		{
			return;
		}
		_currentTime = 0;
		_timer = LevelManager.GetInstance()._selectedQueueData._levelTime;
		_triggerMorningTime = _timer - GMDataManager.GetInstance().GetGraveyardConstant("time_till_morning");
		_triggerRoosterTime = _timer - GMDataManager.GetInstance().GetGraveyardConstant("time_to_crow");
		_currentScore = 0;
		_currentLife = GMDataManager.GetInstance().GetGraveyardConstant("stonedef_playerhp");
		_perfect = _currentLife;
		_prevLife = _currentLife;
		_texts[ "text_scoretitle" ].SetText( Language.Get( "CASH" ) );
		// Town 2 shows the SHIP text with the default icon; any other town shows PLANE and
		// switches the icon.
		if( LevelManager.GetInstance()._townID == 2 ) _texts["text_ship"].SetText( Language.Get( "SHIP" ) );
		else 
		{
			_texts[ "text_ship" ].SetText( Language.Get( "PLANE" ) );
			_sprites["icon"].SwitchSprite( "hud_icon_plane" );
		}
	}
	
	public override void AssignButtonFunctions ()
	{
		_buttons[ "button_pause" ]._buttonPressedEvent = new Button.ButtonPressEvent( ShowPauseMenu );
	}
	
	public void ShowPauseMenu()
	{
		// Pausing happens only when the UI manager accepts the swap; then the HUD layer is popped,
		// the game is paused and the black fade is shown on the second layer.
		bool result = UIManager.GetInstance().HideThenShow( 
			UI_Type.HUD , UI_Type.PAUSE_MENU );
		if( result )
		{
			InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
			Singleton.GetInstance().GlobalPause();
			UIManager.GetInstance().ShowBlackFade();
			UIManager.GetInstance().SetBlackLayer( GlobalVariables.BLACK_LAYER2 );
		}
	}
	
	public void ShowSummary()
	{
		bool result = UIManager.GetInstance().HideThenShow( 
			UI_Type.HUD , UI_Type.GRAVE_SUMMARY );
		if( result )
		{
			InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
		}else
		{
			Debug.Log("CANNOT SHOW STONE SUMMARY");
		}
	}
	
	public void Shown()
	{
		InputManager.GetInstance().PushLayer( eInputLayers.INGAME_HUD, 
			this, LayerControl.PROCESS_THIS_LAYER_IF_HIT );
		RefreshButtonHitboxes();
		// Coming back from pause restores the first black layer and removes the fade that
		// ShowPauseMenu set.
		UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER);
		UIManager.GetInstance().HideBlackFade();
		
	}
	
	public void UpdateLife( int escaped )
	{
		// Life counts down from full: with _perfect 5 and 2 escaped, the meter goes to 3; with 7
		// escaped it is clamped to 0.
		int to = _perfect - escaped;
		if( to < 0 ) to = 0;
		_prevLife = _currentLife;
		_currentLife = to;
		SetMeter();
	}
	
	public void UpdateScore()
	{
		_currentScore = LevelManager.GetInstance()._totalScore;
		string text = _currentScore.ToString( "$#,0" );
		_texts[ "text_scorevalue" ].SetText( text );
	}
	
	public void Update()
	{
		// Escape is checked before the pause flag, so it still reaches ShowPauseMenu while time is
		// stopped.
		if( Input.GetKeyUp( KeyCode.Escape ) )
		{
			ShowPauseMenu();
		}
		if( _pauseTime ) return;
		float tempTime = _currentTime;
		_currentTime += Time.deltaTime;
		SetTime( _currentTime / _timer );
		// Comparing the previous and new time makes each trigger fire on the frame its time is
		// crossed, not on every later frame.
		if( tempTime < _triggerMorningTime && _currentTime >= _triggerMorningTime )
		{
			InteriorBackground.GetInstance().StartMorningFade();
		}
		
		if( tempTime < _triggerRoosterTime && _currentTime >= _triggerRoosterTime )
		{
			AppManager.GetInstance().PlaySFX("rooster", false );
		}
		
		// This check has no crossing test, so the handler is called on each unpaused frame from
		// the end time on, for as long as it stays assigned.
		if( _currentTime >= _timer && _endTimeEvent != null)
		{
			_endTimeEvent();
		}
	}
	
	private void SetTime( float ratio )
	{
		// A ratio of 0.5 gives -90 degrees; past the end of the level the angle stays at -180.
		float angle = ratio * -180.0f;
		if( angle < -180.0f ) angle = -180.0f;
		_arrow.SetRotation( angle );
	}
	
	public void FinshedScaling( )
	{
		if( _currentLife == 0 && _endLifeEvent != null)
		{
			// The score is zeroed before the handler runs.
			LevelManager.GetInstance()._totalScore = 0;
			_endLifeEvent();
		}
	}
	
	public override void Destroy ()
	{
		_arrow = null;
		_meter = null;
		_meterFill = null;
		GameObject.Destroy( _gameObject );
	}
	
	public delegate void EndTimeEvent();
	
	public delegate void EndLifeEvent();
}

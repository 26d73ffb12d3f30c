/*
 * Builds a load-testing scene with a town background, two buttons that spawn characters or
 * stations, and a debug line of counts and frame rate. It also adds a HUD with pause and options
 * windows and one looping Spriter animation. Update ticks the frame counter, every character and
 * the test animation. Input arrives through InputManager into MouseMove, MouseDown and MouseUp,
 * which pass the cursor position cached in Update to the buttons. A release that hits no button
 * sends the newest character to the cursor instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class StressTestScene : MonoBehaviour, InputHandler {

	private List<Character> _characters;
	private InteriorBackground _background;
	private Button _addCharacterButton;
	private Button _addStationButton;
	private Vector2 _mousePosition;
	private bool _buttonClicked;
	private GMText _frameRateText;
	private FrameRate _frameRate;
	private float _frameDelay;
	private int _characterCount;
	private int _stationCount;
	
	private MainHud _mainHud;
	
	private SpriterAnimatedSprite _testSpriter;
	
	private void Awake(){
		Application.targetFrameRate = 60;
		
		_background = InteriorBackground.GetInstance();
		_background.Load( "town1", true );
		
		_characters = new List<Character>();
		
		GameObject buttonObject = (GameObject)Instantiate( PrefabManager.GetInstance().GetPrefab( "GMPrefabs/Button" ) );
		_addCharacterButton = buttonObject.GetComponent< Button >();
		// Both buttons sit at x 120: the character button at y 720 and the station button 70 units
		// below it.
		_addCharacterButton.SetButtonData( "LONGBUTTON", "Add Character", new Vector2( 120, 720 ), GlobalVariables.UI_LAYER );
		_addCharacterButton._buttonPressedEvent = AddCharacter;
		
		GameObject stationButtonObject = (GameObject)Instantiate( PrefabManager.GetInstance().GetPrefab( "GMPrefabs/Button" ) );
		_addStationButton = stationButtonObject.GetComponent< Button >();
		_addStationButton.SetButtonData( "LONGBUTTON", "Add Station", new Vector2( 120, 650 ), GlobalVariables.UI_LAYER );
		_addStationButton._buttonPressedEvent = AddStation;
		
		GameObject textObject = (GameObject)Instantiate( PrefabManager.GetInstance().GetPrefab ( "GMPrefabs/GMText" ) );
		textObject.name = "DebugText";
		_frameRateText = textObject.GetComponent<GMText>();
		_frameRateText.maxChars = 40;
		_frameRateText.SetText( "FrameRate" );
		_frameRateText.SetPosition( 720, 730, GlobalVariables.DEBUG_LAYER );
		
		_frameRate = new FrameRate();
		// The debug line is rewritten once per second rather than every frame.
		_frameDelay = 1;
		
		_mainHud = new MainHud();
		UIManager.GetInstance().AddWindow( _mainHud );
		_mainHud.Show();
		
		PauseWindow pauseWindow = new PauseWindow(false);
		UIManager.GetInstance().AddWindow( pauseWindow );

		OptionsWindow optionsWindow = new OptionsWindow();
		UIManager.GetInstance().AddWindow( optionsWindow );
		
		InputManager.GetInstance().PushLayer( eInputLayers.MAINGAME, this, LayerControl.PROCESS_BELOW_LAYERS );
		
		
		_testSpriter = new SpriterAnimatedSprite( "Boss" );
		// The test animation loops and is placed at z -100.
		_testSpriter.Play( "animation_000", true );
		_testSpriter._gameObject.transform.localPosition = new Vector3( 0, 0, -100 );
	}
	
	private void Update() {
		float dt = Time.deltaTime;
		
		_frameRate.Update( dt );
		
		_frameDelay -= dt;
		if( _frameDelay <= 0 ){
			// The text reads, e.g., "characters: 2,  stations: 1,  fps: " followed by the rate;
			// the delay is reset to 1 rather than reduced by 1, so any overshoot is dropped.
			_frameRateText.SetText( "characters: " + _characterCount + ",  stations: " + _stationCount + ",  fps: " + _frameRate.GetFrameRate().ToString() );
			_frameDelay = 1;
		}
		
		// Cached each frame; the mouse handlers use this instead of their x and y arguments.
		_mousePosition.x = Input.mousePosition.x;
		_mousePosition.y = Input.mousePosition.y;
		InputManager.GetInstance().UpdateControls();
		foreach( Character character in _characters ){
			character.Update();
		}
		
		_testSpriter.Update();
		
		CheckKeyInput();
	}
	
	public void MouseMove( float x, float y ){
		_addCharacterButton.MouseMove( _mousePosition.x, _mousePosition.y );
		_addStationButton.MouseMove( _mousePosition.x, _mousePosition.y );
	}
	
	public bool MouseDown(float x, float y){
		// Only a left press in this frame counts. Both buttons get the press, but only the
		// character button's result is returned.
		if( !Input.GetMouseButtonDown( 0 ) ){ return false; }
		
		_addStationButton.MouseDown( _mousePosition.x, _mousePosition.y );
		return _addCharacterButton.MouseDown( _mousePosition.x, _mousePosition.y );
	}
	
	public bool MouseUp(float x, float y){
		if( !Input.GetMouseButtonUp( 0 ) ){ return false; }
		
		bool returnValue = false;
		// Short-circuit: if the character button returns true, the station button's MouseUp is not
		// called.
		returnValue = returnValue || _addCharacterButton.MouseUp( _mousePosition.x, _mousePosition.y ) || _addStationButton.MouseUp( _mousePosition.x, _mousePosition.y );
		
		// A release that did not press a button sends the newest character to the cursor;
		// _buttonClicked is set by AddCharacter or AddStation during MouseUp.
		if( _characters.Count > 0 && !_buttonClicked ){
			_characters[ _characters.Count - 1 ].GoToPoint( _mousePosition.x, _mousePosition.y );
		}
		_buttonClicked = false;
		
		return returnValue;
	}
	
	private void AddCharacter(){
		_buttonClicked = true;
		string colorCode = "bonnie";
		colorCode = "bonnie_normal";
		// Each new character gets an indexed name, e.g. the first is "bonnie_normal_0", and starts
		// at (200, 500).
		Character character = new Character( colorCode, "bonnie_normal", "bonnie_normal_" + _characters.Count );

		character._moveEntity.SetPosition(200, 500);
		_characters.Add( character );
		// _characterCount feeds the debug line and grows by one for each added character.
		_characterCount++;
	}
	
	private void AddStation(){
		_buttonClicked = true;
		StationManager.GetInstance().AddStation();
		// _stationCount feeds the debug line and grows by one per station added.
		_stationCount++;
	}
	
	
	
	public void CheckKeyInput() {
		if (Input.GetKeyUp(KeyCode.A)) {
		} else if ( Input.GetKeyUp( KeyCode.S ) ) {
		}
	}
	
	private void OnDisable(){
		_mainHud = null;
		
		_background.Destroy();
		_background = null;
		
		Destroy( _addCharacterButton );
		Destroy( _frameRateText );

		Singleton.GetInstance().SinglesReset();
	}
	
}

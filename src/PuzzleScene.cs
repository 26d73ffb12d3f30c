/*
 * Runs one puzzle round as a chain of game states held in a dictionary keyed by GameStateType:
 * LOADING, ENTRY, PLAY, END. Awake builds the chain and starts LOADING. Each finish callback moves
 * _gameStateType to the next key and calls Start on that state. Update and the mouse handlers
 * always forward to whichever state the key selects. An optional tutorial can sit between entrance
 * and play, and OnDisable stops all states and tears down the shared managers.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleScene : MonoBehaviour, InputHandler {
	private const int _PUZZLE_TUTORIAL = 36;

	public GameStateType _gameStateType;
	public Dictionary<GameStateType,GameState> _gameStates;
	private InputManager _inputManager;
	private InteriorBackground _background;
	private Loading _loadScreen;



	private void Awake(){
		_loadScreen = new Loading( 2 );
		_loadScreen.SetFrame( 1 );
		_loadScreen.SetText( "LOADING_GRAVEYARD1" );
		
		_inputManager = InputManager.GetInstance();
		_inputManager.PushLayer( eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT );
		
		SetupGameStates();
		
		SetupBackground();
	}
	
	private void Start(){
	}
	
	private void SetupGameStates(){
		_gameStates = new Dictionary<GameStateType, GameState>();
		
		_gameStateType = GameStateType.LOADING;
		PuzzleLoadState loadState = new PuzzleLoadState();
		// Only the load state is started during setup; each later state is started by the callback
		// of the one before it.
		loadState._stateFinishedEvent = FinishedLoading;
		loadState._loadScreen = _loadScreen;
		loadState.Start();
		_gameStates.Add( GameStateType.LOADING, loadState );
		
		PuzzleEntranceState entranceState = new PuzzleEntranceState();
		entranceState._stateFinishedEvent = FinishedEntrance;
		_gameStates.Add( GameStateType.ENTRY, entranceState );
		
		PuzzlePlayState playState = new PuzzlePlayState();
		_gameStates.Add( GameStateType.PLAY, playState );

		PuzzleEndState endState = new PuzzleEndState();
		_gameStates.Add( GameStateType.END, endState );
	}
	
	private void SetupBackground(){
		_background = InteriorBackground.GetInstance();
		// The background key is built from the current town's ID, e.g. an _ID of 3 gives "town3".
		string townName = "town" + LevelManager.GetInstance()._townData._ID;
		_background.Load( townName, false );
	}
	
	public void FinishedLoading(){
		// The cast assumes _gameStateType is still LOADING when this runs; any other current state
		// would throw InvalidCastException.
		PuzzleLoadState loadState = (PuzzleLoadState)_gameStates[_gameStateType];
		loadState._loadScreen = null;
		_loadScreen.Destroy();

		_gameStateType = GameStateType.ENTRY;
		_gameStates[_gameStateType].Start();
	}
	
	public void FinishedEntrance(){
		// When the tutorial triggers, its end event takes over starting play and the entrance
		// state's callback is cleared.
		if(TutorialManager.GetInstance().TriggerGraveyardTutorial(_PUZZLE_TUTORIAL)) {
			TutorialManager.GetInstance()._endTutorialEvent = TutorialEnded;
			PuzzleEntranceState entranceState = (PuzzleEntranceState)_gameStates[_gameStateType];
			entranceState._stateFinishedEvent = null;
		}
		// Covers both outcomes: when no tutorial is current, play starts at once.
		if(TutorialManager.GetInstance()._currentTutorial == null) {
			TutorialEnded();
		}
	}
	
	public void TutorialEnded() {
		
		_gameStateType = GameStateType.PLAY;
		_gameStates[_gameStateType].Start();
		
		// Two end conditions both route to EndLevel: the HUD timer running out and PuzzleManager
		// reporting all matches.
		WhackHud hud = (WhackHud)UIManager.GetInstance().GetWindow( UI_Type.HUD );
		hud._endTimeEvent = EndLevel;

		PuzzleManager.GetInstance()._allMatchEvent = EndLevel;
		
	}
	
	public void EndLevel(){
		_gameStateType = GameStateType.END;
		_gameStates[_gameStateType].Start();
	}

	private void Update(){
		_inputManager.UpdateControls();
		
		float dt = Time.deltaTime;
		_gameStates[_gameStateType].Update( dt );
		
		CheckCheats();
	}
	
	public bool MouseDown( float x, float y ){
		return _gameStates[_gameStateType].MouseDown( x, y );
	}
	
	public bool MouseUp( float x, float y ){
		return _gameStates[_gameStateType].MouseUp( x, y );
	}
	
	public void MouseMove( float x, float y ){
		_gameStates[_gameStateType].MouseMove( x, y );
	}

	public void CheckCheats(){
		if( !GlobalVariables.ALLOW_CHEATS ){
			return;
		}

		if( Input.GetKeyUp( KeyCode.F ) ){
			EndLevel();
		}
		if( Input.GetKeyUp( KeyCode.I ) ){
			InputManager.GetInstance().PrintLayers();
		}
		if( Input.GetKeyUp( KeyCode.S ) ){
			// Toggles speed: a scale above 1 goes back to 1, and anything else becomes 4.
			if( Time.timeScale > 1 ){
				Time.timeScale = 1;
			}else{
				Time.timeScale = 4;
			}
		}		
		if( Input.GetKeyUp( KeyCode.W ) ){
			WaypointToolManager.GetInstance().ToggleWaypointView();
		}
	}

	private void OnDisable(){
		PuzzleManager.GetInstance().Destroy();
		AppManager.GetInstance().StopAllSounds();
		
		// Every registered state gets Stop before the dictionary is cleared.
		foreach( GameStateType stateType in _gameStates.Keys ){
			_gameStates[ stateType ].Stop();
		}
		
		_inputManager = null;
		_gameStates.Clear();
		
		_background.Destroy();
		_background = null;
		
		_loadScreen = null;
		
		UIManager.GetInstance().Clear();
		Singleton.GetInstance().SinglesReset();
		
	}
}

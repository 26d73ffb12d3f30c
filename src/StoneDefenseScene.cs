/*
 * Runs a stone defense round through a LOADING, ENTRY, PLAY, END chain of game states stored in a
 * dictionary and chosen by _gameStateType. Update and mouse input always go to the current state.
 * Finishing the load starts the entrance, hooks the HUD's _endLifeEvent to EndLevel and hides the
 * graves. Finishing the entrance starts play directly or after a tutorial, and play can also end
 * through the HUD time event or ZombieManager's finish event. With cheats on, keys change game
 * speed, adjust a hovered zombie's patience or log debug state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class StoneDefenseScene : MonoBehaviour, InputHandler {

	private const int _STONEDEF_TUTORIAL = 15;

	public GameStateType _gameStateType;
	public Dictionary<GameStateType, GameState> _gameStates;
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
	
	private void SetupGameStates(){
		_gameStates = new Dictionary<GameStateType, GameState>();
		
		_gameStateType = GameStateType.LOADING;
		// Only the load state starts here; every later state is started by the previous state's
		// callback.
		StoneLoadState loadState = new StoneLoadState();
		loadState._stateFinishedEvent = FinishedLoading;
		loadState._loadScreen = _loadScreen;
		loadState.Start();
		_gameStates.Add( GameStateType.LOADING, loadState );
		
		StoneEntraneState entranceState = new StoneEntraneState();
		entranceState._stateFinishedEvent = FinishedEntrance;
		_gameStates.Add( GameStateType.ENTRY, entranceState );
		
		StonePlayState playState = new StonePlayState();
		_gameStates.Add( GameStateType.PLAY, playState );

		StoneEndState endState = new StoneEndState();
		_gameStates.Add( GameStateType.END, endState );
	}
	
	private void SetupBackground(){
		_background = InteriorBackground.GetInstance();
		// E.g. a town _ID of 2 loads "town2".
		string townName = "town" + LevelManager.GetInstance()._townData._ID;
		_background.Load( townName, false );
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
	
	public void FinishedLoading(){
		// The cast expects the current key to still be LOADING.
		StoneLoadState loadState = (StoneLoadState)_gameStates[_gameStateType];
		loadState._loadScreen = null;
		_loadScreen.Destroy();

		_gameStateType = GameStateType.ENTRY;
		_gameStates[_gameStateType].Start();
		
		// _endLifeEvent is hooked from the start of the entrance, while the time event is only
		// hooked once play begins.
		StoneHud hud = (StoneHud)UIManager.GetInstance().GetWindow( UI_Type.HUD );
		hud._endLifeEvent = EndLevel;
		
		StationManager.GetInstance().HideGraves();
	}

	public void FinishedEntrance(){
		// When the tutorial triggers, its end event starts play and the entrance callback is
		// cleared; otherwise the null check below starts play at once.
		if(TutorialManager.GetInstance().TriggerGraveyardTutorial(_STONEDEF_TUTORIAL)) {
			TutorialManager.GetInstance()._endTutorialEvent = TutorialEnded;
			StoneEntraneState entranceState = (StoneEntraneState)_gameStates[_gameStateType];
			entranceState._stateFinishedEvent = null;
		}
		if(TutorialManager.GetInstance()._currentTutorial == null) {
			TutorialEnded();
		}
	}
	
	public void TutorialEnded() {
	
		StoneHud hud = (StoneHud)UIManager.GetInstance().GetWindow( UI_Type.HUD );
		// Time running out goes through TimeEnded, which only forwards to EndLevel.
		hud._endTimeEvent = TimeEnded;

		ZombieManager.GetInstance()._finishedEvent = EndLevel;

		_gameStateType = GameStateType.PLAY;
		_gameStates[_gameStateType].Start();
	}
	
	public void TimeEnded(){
		EndLevel();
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

	public void CheckCheats(){
		if( !GlobalVariables.ALLOW_CHEATS ){
			return;
		}

		if( Input.GetKeyUp( KeyCode.F ) ){

		}
		if( Input.GetKeyUp( KeyCode.I ) ){
			InputManager.GetInstance().PrintLayers();
		} 
		if( Input.GetKeyUp( KeyCode.M ) ){
			MainCharState mainCharState = Singleton.GetInstance()._mainCharacter._state;
			Debug.Log( "Main Char state: " + mainCharState );
		}
		if( Input.GetKeyUp( KeyCode.S ) ){
			// A scale above 1 returns to 1; otherwise the game runs at 4x.
			if( Time.timeScale > 1 ){
				Time.timeScale = 1;
			}else{
				Time.timeScale = 4;
			}
		}
		if( Input.GetKeyUp( KeyCode.W ) ){
			WaypointToolManager.GetInstance().ToggleWaypointView();
		}
		if( Input.GetKeyUp( KeyCode.Minus ) ){
			// Both patience keys act on the zombie under the cursor and do nothing when no zombie
			// is hovered.
			Zombie zombie = ZombieManager.GetInstance().GetHoveredZombie( Input.mousePosition.x, Input.mousePosition.y );
			if( zombie != null ){
				zombie._patienceHalo.DecrementPatience();
			}
		}
		if( Input.GetKeyUp( KeyCode.Plus ) ){
			Zombie zombie = ZombieManager.GetInstance().GetHoveredZombie( Input.mousePosition.x, Input.mousePosition.y );
			if( zombie != null ){
				// Adds one step of patience to the hovered zombie.
				zombie._patienceHalo.IncrementPatience( 1 );
			}
		}
		if( Input.GetKeyUp( KeyCode.Z ) ){
			for( int i=0; i<ZombieManager.GetInstance()._zombieList.Count; i++ ){
				// Logs each zombie's index and state, e.g. "0.  " followed by the first zombie's
				// state.
				Debug.Log( i + ".  " + ZombieManager.GetInstance()._zombieList[ i ]._state );
			}
		}
	}



	private void OnDisable() {
		AppManager.GetInstance().StopAllSounds();
		
		// Every state gets Stop before the dictionary is cleared.
		foreach( GameStateType stateType in _gameStates.Keys ){
			_gameStates[ stateType ].Stop();
		}
		
		_inputManager = null;
		_gameStates.Clear();
		
		_background.Destroy();
		_background = null;
		
		_loadScreen = null;

		// StoneDefenseManager is released before singletons are reset and the UI is cleared.
		StoneDefenseManager.GetInstance().Destroy();

		Singleton.GetInstance().SinglesReset();

		UIManager.GetInstance().Clear();
	}

}

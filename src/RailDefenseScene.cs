/*
 * Runs a rail defense round through a LOADING, ENTRY, PLAY, END chain of game states stored in a
 * dictionary and selected by _gameStateType. Update and mouse input always go to the current
 * state. Loading's finish callback starts the entrance, hooks the HUD timer to EndLevel and plays
 * the start sound. The entrance then either waits for a tutorial or goes straight to play. Play
 * ends through the HUD timer or ZombieManager's finish event, and OnDisable stops all states and
 * releases the shared managers.
 */
using UnityEngine;
using System.Collections.Generic;

public class RailDefenseScene : MonoBehaviour, InputHandler {

	private const int _STONEDEF_TUTORIALB = 37;
	
	public GameStateType _gameStateType;
	public Dictionary<GameStateType, GameState> _gameStates;
	private InputManager _inputManager;
	private InteriorBackground _background;
	private Loading _loadScreen;
	
	
	
	private void Awake() {
		_loadScreen = new Loading(2);
		_loadScreen.SetFrame(1);
		_loadScreen.SetText("LOADING_GRAVEYARD1");
		
		_inputManager = InputManager.GetInstance();
		_inputManager.PushLayer(eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		
		SetupGameStates();
		
		SetupBackground();
	}
	
	private void SetupGameStates(){
		_gameStates = new Dictionary<GameStateType, GameState>();
		
		_gameStateType = GameStateType.LOADING;
		RailLoadState loadState = new RailLoadState();
		// Only the load state is started here; later states are started by the callback of the
		// state before them.
		loadState._stateFinishedEvent = FinishedLoading;
		loadState._loadScreen = _loadScreen;
		loadState.Start();
		_gameStates.Add(GameStateType.LOADING, loadState);
		
		RailEntranceState entranceState = new RailEntranceState();
		entranceState._stateFinishedEvent = FinishedEntrance;
		_gameStates.Add(GameStateType.ENTRY, entranceState);
		
		RailPlayState playState = new RailPlayState();
		_gameStates.Add(GameStateType.PLAY, playState);

		RailEndState endState = new RailEndState();
		_gameStates.Add(GameStateType.END, endState);
	}
	
		
	private void SetupBackground() {
		_background = InteriorBackground.GetInstance();
		// E.g. a town _ID of 5 loads "town5".
		string townName = "town" + LevelManager.GetInstance()._townData._ID;
		_background.Load( townName, false );
	}
	
	public void FinishedLoading() {
		// The cast relies on _gameStateType still being LOADING when this callback runs.
		RailLoadState loadState = (RailLoadState)_gameStates[_gameStateType];

		loadState._loadScreen = null;
		_loadScreen.Destroy();

		_gameStateType = GameStateType.ENTRY;
		_gameStates[_gameStateType].Start();
		
		// The HUD timer is hooked here, at the start of the entrance, rather than when play
		// starts.
		WhackHud hud = (WhackHud)UIManager.GetInstance().GetWindow( UI_Type.HUD );
		hud._endTimeEvent = EndLevel;
		AppManager.GetInstance().PlaySFX("gamestart",false);
	}
	
	public void FinishedEntrance(){
		// When the tutorial triggers, its end event starts play and the entrance callback is
		// cleared; the null check below starts play at once when no tutorial is current.
		if(TutorialManager.GetInstance().TriggerGraveyardTutorial(_STONEDEF_TUTORIALB)) {
			TutorialManager.GetInstance()._endTutorialEvent = TutorialEnded;
			RailEntranceState entranceState = (RailEntranceState)_gameStates[_gameStateType];
			entranceState._stateFinishedEvent = null;
		}
		if(TutorialManager.GetInstance()._currentTutorial == null) {
			TutorialEnded();
		}
	}
	
	public void TutorialEnded() {
		// The zombie finish hook is set before PLAY's Start runs.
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

	private void Update() {
		_inputManager.UpdateControls();
		
		float dt = Time.deltaTime;
		_gameStates[_gameStateType].Update( dt );
		
		CheckCheats();
	}
	
	public bool MouseDown(float x, float y) {
		return _gameStates[_gameStateType].MouseDown(x, y);
	}
	
	public bool MouseUp(float x, float y) {
		return _gameStates[_gameStateType].MouseUp(x, y);
	}
	
	public void MouseMove(float x, float y) {
		_gameStates[_gameStateType].MouseMove(x, y);
	}
	
	public void CheckCheats() {
		if (!GlobalVariables.ALLOW_CHEATS) {
			return;
		}

		if( Input.GetKeyUp( KeyCode.I ) ){
			InputManager.GetInstance().PrintLayers();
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
		if( Input.GetKeyUp( KeyCode.Z ) ){
			// Logs each zombie's index and state, e.g. "0.  " followed by the first zombie's
			// state.
			for( int i=0; i<ZombieManager.GetInstance()._zombieList.Count; i++ ){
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
		
		// RailDefenseManager is released here, and SinglesReset runs before UIManager.Clear.
		RailDefenseManager.GetInstance().Destroy();
		
		Singleton.GetInstance().SinglesReset();

		UIManager.GetInstance().Clear();
		
	}
	
}

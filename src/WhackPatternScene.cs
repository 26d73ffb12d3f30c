using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene controller for the whack pattern level: as in the whack zombie level zombies climb out of
/// the graves and are dragged back into open ones, but only the next zombie of the pattern that the
/// slot machine shows counts; the night clock ends the level with the grave summary.
/// </summary>
public class WhackPatternScene : MonoBehaviour, InputHandler {

	private const int _WHACK_PATTERN_TUTORIAL = 16;

	private GameStateType _gameStateType;
	private InputManager _inputManager;
	private InteriorBackground _background;
	private Loading _loadScreen;
	private WhackHud _hud;
	private WhackPatternHud _patternHud;
	private float _time;
	private int _nextZombie;
	private bool _entered;

	private void Awake(){
		_loadScreen = new Loading( 2 );
		_loadScreen.SetFrame( 1 );
		_loadScreen.SetText( "LOADING_GRAVEYARD1" );

		_inputManager = InputManager.GetInstance();
		_inputManager.PushLayer( eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT );
		_gameStateType = GameStateType.LOADING;

		LevelManager.GetInstance().LoadCurrentLevelData();
		TutorialManager.GetInstance().PrepareTutorial();
		StationManager.GetInstance().LoadStations();
		ZombieManager.GetInstance().LoadZombies();

		_hud = new WhackHud();
		UIManager.GetInstance().AddWindow( _hud );
		_patternHud = new WhackPatternHud();
		UIManager.GetInstance().AddWindow( _patternHud );
		_patternHud.SetUpSlotMachine( WhackPatternManager.GetInstance().zombieCount );
		UIManager.GetInstance().AddWindow( new GraveSummary() );
		UIManager.GetInstance().AddWindow( new PauseWindow() );
		UIManager.GetInstance().AddWindow( new OptionsWindow() );
		UIManager.GetInstance().AddWindow( new ConfirmationWindow() );

		_background = InteriorBackground.GetInstance();
		_background.Load( "town" + LevelManager.GetInstance()._townData._ID, false );
	}

	private void Update(){
		_inputManager.UpdateControls();

		if( _gameStateType == GameStateType.LOADING ){
			// The loading screen stays up for the frame the level was built in.
			_loadScreen.Destroy();
			_loadScreen = null;
			_hud.ShowWhackPatternHud();
			_patternHud.Show();
			_gameStateType = GameStateType.ENTRY;
		}else if( _gameStateType == GameStateType.ENTRY ){
			if( !_entered && _hud._gameObject.GetComponent<GMTween>().IsShown() ){
				_entered = true;
				FinishedEntrance();
			}
		}else if( _gameStateType == GameStateType.PLAY && !Singleton.GetInstance().CheckPause() ){
			_hud.Update();
			_patternHud.Update();
			ReleaseZombies( Time.deltaTime );
			ZombieManager.GetInstance().UpdateWhacPatternGame();
		}
	}

	private void FinishedEntrance(){
		if( TutorialManager.GetInstance().TriggerGraveyardTutorial( _WHACK_PATTERN_TUTORIAL ) ){
			TutorialManager.GetInstance()._endTutorialEvent = TutorialEnded;
		}
		if( TutorialManager.GetInstance()._currentTutorial == null ){
			TutorialEnded();
		}
	}

	public void TutorialEnded(){
		_hud._endTimeEvent = EndLevel;
		ZombieManager.GetInstance()._finishedEvent = EndLevel;
		_gameStateType = GameStateType.PLAY;
		AppManager.GetInstance().PlaySFX( "gamestart", false );
	}

	/// <summary>
	/// Zombies climb out in queue order, each at its arrival time, from a grave still under soil.
	/// One waits while no such grave is left.
	/// </summary>
	private void ReleaseZombies( float dt ){
		_time += dt;
		List<Zombie> zombies = ZombieManager.GetInstance()._zombieList;
		while( _nextZombie < zombies.Count && zombies[ _nextZombie ]._queueData._arrivalTime <= _time ){
			List<Station> graves = StationManager.GetInstance()._stationList.FindAll( st => st._graveState == GraveState.WITHSOIL && st._zombie == null );
			if( graves.Count == 0 ){
				return;
			}
			Station grave = graves[ Random.Range( 0, graves.Count ) ];
			Zombie zombie = zombies[ _nextZombie ];
			zombie.PlaceZombieOnStation( grave );
			grave.PositionZombieOnGrave();
			grave.SetGraveState( GraveState.OPEN );
			zombie.SetState( ZombieStateType.INGAME_IDLE );
			zombie._currentCursorState = CursorType.DRAG;
			zombie.SetVisible( true );
			zombie.UpdateHitbox();
			_nextZombie++;
		}
	}

	public void EndLevel(){
		if( _gameStateType == GameStateType.END ){
			return;
		}
		_gameStateType = GameStateType.END;
		ZombieManager.GetInstance().WhackEnded();
		UIManager.GetInstance().ShowLevelSummary();
	}

	public bool MouseDown( float x, float y ){
		return _gameStateType == GameStateType.PLAY && ZombieManager.GetInstance().MouseDownWhack( x, y );
	}

	public bool MouseUp( float x, float y ){
		if( _gameStateType != GameStateType.PLAY ){
			return false;
		}
		Zombie held = ZombieManager.GetInstance()._heldZombie;
		Station grave = StationManager.GetInstance().GetHitStation( x, y );
		bool wasOpen = grave != null && grave._graveState != GraveState.CLOSED;
		bool hit = ZombieManager.GetInstance().MouseUpWhack( x, y );
		// A zombie let go over an open grave is put back in it and the grave closes; it counts if
		// it is the next of the pattern.
		if( held != null && wasOpen && held._station == grave && grave._graveState == GraveState.CLOSED ){
			WhackPatternManager.GetInstance().ZombieOnGrave( held );
		}
		return hit;
	}

	public void MouseMove( float x, float y ){
		if( _gameStateType == GameStateType.PLAY ){
			ZombieManager.GetInstance().MouseMoveWhack( x, y );
		}
	}

	private void OnDisable(){
		AppManager.GetInstance().StopAllSounds();
		// The layers pushed for this scene go with it, so a replay of the level takes input anew.
		InputManager.GetInstance().ClearLayer();
		_inputManager = null;
		_background.Destroy();
		_background = null;
		Singleton.GetInstance().SinglesReset();
		UIManager.GetInstance().Clear();
		WhackPatternManager.GetInstance().Destroy();
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene controller for the whack zombie level: zombies of the queue climb out of the graves at
/// their arrival times, the player drags them back into open graves, which close and pay, and the
/// night clock or three escapes end the level with the grave summary.
/// </summary>
public class WhackScene : MonoBehaviour, InputHandler {

	private const int _WHACK_TUTORIAL = 14;

	private GameStateType _gameStateType;
	private InputManager _inputManager;
	private InteriorBackground _background;
	private Loading _loadScreen;
	protected WhackHud _hud;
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

		AddHud();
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
			ShowHud();
			_gameStateType = GameStateType.ENTRY;
		}else if( _gameStateType == GameStateType.ENTRY ){
			if( !_entered && _hud._gameObject.GetComponent<GMTween>().IsShown() ){
				_entered = true;
				FinishedEntrance();
			}
		}else if( _gameStateType == GameStateType.PLAY && !Singleton.GetInstance().CheckPause() ){
			UpdateGame();
		}
	}

	protected virtual void AddHud(){
		_hud = new WhackHud();
		UIManager.GetInstance().AddWindow( _hud );
	}

	protected virtual void ShowHud(){
		_hud.Show();
	}

	protected virtual void UpdateGame(){
		_hud.Update();
		ReleaseZombies( Time.deltaTime );
		ZombieManager.GetInstance().UpdateWhackGame();
	}

	protected virtual int GetTutorial(){
		return _WHACK_TUTORIAL;
	}

	private void FinishedEntrance(){
		if( TutorialManager.GetInstance().TriggerGraveyardTutorial( GetTutorial() ) ){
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
	/// One waits while no such grave is left. Each escapes after WHACK_MIN_PATIENCE_RATE to
	/// WHACK_MAX_PATIENCE_RATE seconds out of its grave.
	/// </summary>
	protected void ReleaseZombies( float dt ){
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
			zombie._patienceHalo._rate = zombie._patienceHalo._maxPatience / Random.Range( GlobalVariables.WHACK_MIN_PATIENCE_RATE, GlobalVariables.WHACK_MAX_PATIENCE_RATE );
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

	/// <summary>
	/// A zombie shut in a closed grave stays there.
	/// </summary>
	public bool MouseDown( float x, float y ){
		Zombie zombie = ZombieManager.GetInstance().GetHitZombie( x, y );
		if( zombie != null && zombie._station != null && zombie._station._graveState == GraveState.CLOSED ){
			return false;
		}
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
		if( held != null && wasOpen && held._station == grave && grave._graveState == GraveState.CLOSED ){
			ZombieBackInGrave( held );
		}
		return hit;
	}

	/// <summary>
	/// A zombie let go over an open grave is put back in it; the grave closes and the zombie pays.
	/// </summary>
	protected virtual void ZombieBackInGrave( Zombie zombie ){
		LevelManager.GetInstance().AddScore( zombie._data._pay, true );
	}

	public void MouseMove( float x, float y ){
		if( _gameStateType == GameStateType.PLAY ){
			ZombieManager.GetInstance().MouseMoveWhack( x, y );
		}
	}

	protected virtual void OnDisable(){
		AppManager.GetInstance().StopAllSounds();
		_inputManager = null;
		_background.Destroy();
		_background = null;
		Singleton.GetInstance().SinglesReset();
		UIManager.GetInstance().Clear();
	}
}

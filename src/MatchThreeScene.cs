using UnityEngine;

/// <summary>
/// Scene controller for the match-three battle: loads the town's level into MatchThreeManager,
/// builds its pieces and windows, plays the entrance, then forwards frames and mouse input to the
/// manager until the round ends and the summary shows.
/// </summary>
public class MatchThreeScene : MonoBehaviour, InputHandler {
	private InputManager _inputManager;
	private MatchThreeManager _manager;
	private MatchThreeHud _hud;
	private bool _playing;
	private bool _paused;

	private void Awake(){
		_manager = MatchThreeManager.GetInstance();
		_manager.LoadLevel( LevelManager.GetInstance()._townData._ID );
		_manager.PrepareBackground();
		_manager.PrepareTrack();
		_manager.PrepareHeroes();
		_manager.PrepareManiac();
		_manager.PrepareZombies();
		_manager.PrepareHealthBars();
		_manager.PrepareProjectiles();
		_manager.PrepareGrid();
		_manager.PrepareRecap();
		_manager._OnEnd = GameEnded;

		_hud = new MatchThreeHud();
		UIManager.GetInstance().AddWindow( _hud );
		PauseMatch3Window pauseWindow = new PauseMatch3Window();
		pauseWindow._OnReplay = _manager.Replay;
		UIManager.GetInstance().AddWindow( pauseWindow );
		UIManager.GetInstance().AddWindow( new ConfirmationWindow() );
		UIManager.GetInstance().AddWindow( new OptionsWindow() );

		_inputManager = InputManager.GetInstance();
		_inputManager.PushLayer( eInputLayers.GRAVEYARDGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT );

		AppManager.GetInstance().PlaySFX( _manager.GetAmbientSound(), true );
		_manager.PlayEntranceAnimation( EntranceEnded );
	}

	public void EntranceEnded(){
		_manager.PlayIdleAnimations();
		_hud.Show();
		_playing = true;
	}

	public void GameEnded( bool win ){
		_playing = false;
		if( win ){
			_manager.PlayWinAnimation();
		}else{
			_manager.PlayLoseAnimation();
		}
		_hud.ShowSummary();
	}

	private void Update(){
		_inputManager.UpdateControls();

		bool paused = Singleton.GetInstance().CheckPause();
		if( paused != _paused ){
			_paused = paused;
			_manager.SetPause( paused );
			// Pausing hid the bar; it comes back with play, so the summary can follow it.
			if( !paused && _playing ){
				_hud.Show();
			}
		}
		if( _playing ){
			_hud.Update();
			_manager.Update( Time.deltaTime );
		}
	}

	public bool MouseDown( float x, float y ){
		return _playing && _manager.MouseDown( x, y );
	}

	public bool MouseUp( float x, float y ){
		return _playing && _manager.MouseUp( x, y );
	}

	public void MouseMove( float x, float y ){
		if( _playing ){
			_manager.MouseMove( x, y );
		}
	}

	private void OnDisable(){
		AppManager.GetInstance().StopAllSounds();
		_manager.Destroy();
		_inputManager = null;
		UIManager.GetInstance().Clear();
		Singleton.GetInstance().SinglesReset();
	}
}

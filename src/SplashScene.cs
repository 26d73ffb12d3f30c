/*
 * Fades two splash sprites in and out one after another. It then loads the intro cut scene or,
 * when AppManager rejects the resolution, the main menu. Update drives a four-stage cycle per
 * sprite (HIDDEN, FADING_IN, SHOWN, FADING_OUT), with _timer measured against _splashTime, and
 * _focusedSprite advances when a sprite finishes. Awake also caps the frame rate at 60 and quits
 * when more than one process shares this one's name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class SplashScene : MonoBehaviour {
	private GameObject _parent;

	private BlackFadeState _splashState;
	private float _splashTime;
	private float _timer;

	private List<GMSprite> _sprites;
	private int _focusedSprite;
	
	private void Awake(){
		Application.targetFrameRate = 60;
		if (CountOtherGM2() > 1) {
			Application.Quit();
		}
		
		_sprites = new List<GMSprite>();
		
		_parent = (GameObject)Instantiate( PrefabManager.GetInstance().GetPrefab( "GMPrefabs/Splash" ) );
		// Children splashsprite1 and splashsprite2 are collected in that order and start fully
		// transparent.
		for( int i=1; i<=2; i++ ){
			Transform splashTransform = _parent.transform.FindChild( "splashsprite" + i );
			GMSprite sprite = splashTransform.gameObject.GetComponent< GMSprite >();
			sprite.SetAlpha( 0 );
			_sprites.Add( sprite );
		}

		// With 0.6 s per fade, each sprite takes 0.6 s to fade in, is held for 1.2 s and takes 0.6
		// s to fade out.
		_splashTime = .6f;
		_timer = 0;
		_focusedSprite = 0;
		_splashState = BlackFadeState.HIDDEN;
		
		AppManager.GetInstance();
	}

	private int CountOtherGM2()
	{
		Process currentProcess = Process.GetCurrentProcess();
		Process[] otherProcesses = Process.GetProcesses();
		
		int remaining = 0; // Make it zero so we can include the current process.
		for (int i=0; i < otherProcesses.Length; i++) {
			string name = string.Empty;
			bool worked = true;
			try {
				// Reading the name can throw for a process that has exited; such entries are
				// skipped.
				name = otherProcesses[i].ProcessName;
			} catch (InvalidOperationException) {
				worked = false;
				continue;
			}
			if (worked && name == currentProcess.ProcessName) {
				remaining++;
			}
		}
		return remaining;
	}
	
	private void Update(){
		// With cheats on, a click ends the current sprite at once and moves on to the next one.
		if( Input.GetMouseButtonUp( 0 ) &&
		    GlobalVariables.ALLOW_CHEATS ){
				_timer = 0;
				if( _focusedSprite < _sprites.Count ){
					_sprites[ _focusedSprite ].SetVisible( false );
				}
				_focusedSprite++;
				_splashState = BlackFadeState.HIDDEN;
		} 
	
		if( _splashState == BlackFadeState.HIDDEN ){
			if( _focusedSprite >= _sprites.Count ){
				if( AppManager.GetInstance().CheckIfResolutionIsSupported() ){
					CutSceneManager.GetInstance().SetCutScene( "Intro" );
					Application.LoadLevel( "CutScene" );
				}else{
					Application.LoadLevel( "MainMenuScene" );
				}
				return;				
			}
			_splashState = BlackFadeState.FADING_IN;
			_timer = 0;
			_sprites[ _focusedSprite ].SetAlpha( _timer / _splashTime );
		}
		else if( _splashState == BlackFadeState.FADING_IN ){
			_timer += Time.deltaTime;
			if( _timer >= _splashTime ){
				// Doubling _splashTime gives the hold time that SHOWN counts down, 1.2 s here.
				_timer = _splashTime * 2;
				_splashState = BlackFadeState.SHOWN;
				_sprites[ _focusedSprite ].SetAlpha( 1 );
			}else{
				_sprites[ _focusedSprite ].SetAlpha( _timer / _splashTime );
			}
		}
		else if( _splashState == BlackFadeState.SHOWN ){
			_timer -= Time.deltaTime;
			if( _timer <= 0 ){
				_splashState = BlackFadeState.FADING_OUT;
				_timer = _splashTime;
			}
		}
		else if( _splashState == BlackFadeState.FADING_OUT ){
			_timer -= Time.deltaTime;
			if( _timer <= 0 ){
				_timer = 0;
				_sprites[ _focusedSprite ].SetVisible( false );
				_focusedSprite++;
				_splashState = BlackFadeState.HIDDEN;
			}else{
				_sprites[ _focusedSprite ].SetAlpha( _timer / _splashTime );
			}
		}
	}
}

/*
 * Runs the match-three HUD, whose only control is a pause button that Escape also triggers. It
 * slides up from below over 0.3 s, and once shown it takes HUD input and clears the black fade.
 * ShowSummary swaps it for the match-three summary.
 */
using UnityEngine;

public class MatchThreeHud : Window {
	
	public MatchThreeHud () {
		SetupWindow("MatchThreeHud");
		
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromBelow(0.3f);
		tween._time = 0.3f;
		tween._windowShowEvent = Shown;
		
		_state = WindowState.HIDDEN;
		
		_uiType = UI_Type.HUD;
		
		AssignButtonFunctions();
	}
	
	#region buttons
	public override void AssignButtonFunctions () {
		_buttons["button_pause"]._buttonPressedEvent = ShowPauseMenu;
	}
	
	public void ShowPauseMenu () {
		// Nothing here blocks the pause. On a successful swap, HUD input is dropped, the game
		// paused and the fade raised to the upper layer.
		bool showing = UIManager.GetInstance().HideThenShow(UI_Type.HUD, UI_Type.PAUSE_MENU);
		
		if (showing) {
			InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
			Singleton.GetInstance().GlobalPause();
			UIManager.GetInstance().ShowBlackFade();
			UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER2);
		}
	}
	
	public void ShowSummary () {
		
		bool showing = UIManager.GetInstance().HideThenShow(UI_Type.HUD, UI_Type.MATCH3_SUMMARY);
		
		if (showing) {
			InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
		} else {
			Debug.Log("CANNOT SHOW MATCH THREE SUMMARY");
		}
	}
	#endregion
	
	public void Shown () {
		InputManager.GetInstance().PushLayer(eInputLayers.INGAME_HUD, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		
		RefreshButtonHitboxes(); // refresh these because player pref height could have changed
		
		UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER);
		UIManager.GetInstance().HideBlackFade();
	}
	
	public void Update () {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			ShowPauseMenu();
		}
	}
	
	public override void Destroy() {
		GameObject.Destroy(_gameObject);
	}
}

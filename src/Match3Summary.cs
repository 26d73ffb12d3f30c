/*
 * Shows the match-three result panel, either at the end of a level through InitializeSummary or
 * from the map through ShowInMap. The buttons only record a choice and start hiding. Hidden acts
 * on that choice once the hide tween finishes, by replaying, ending the level, or entering the
 * selected town's match-three game.
 */
using UnityEngine;

public class Match3Summary : Window {
	
	public delegate void Match3ReplayEvent();
	public Match3ReplayEvent _OnReplay;
	
	/// <summary>
	/// A click sets one of these two and clears the other, so they reflect the last button pressed.
	/// </summary>
	bool _retryTriggered = false;
	bool _clickedContinue = false;
	/// <summary>
	/// Selects map behaviour: different button labels in ShowInMap and a different outcome in
	/// Hidden.
	/// </summary>
	bool _inMap = false;
	int _selectedTown;
	
	public Match3Summary () {

		// setup anims
		SetupWindow("Match3Summary");
		
		_state = WindowState.HIDDEN;
		
		_uiType = UI_Type.MATCH3_SUMMARY;
		
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromAbove(1.76f);
		tween._windowShowEvent = Shown;
		tween._windowHideEvent = Hidden;

		AssignButtonFunctions();
	
		_gameObject.SetActiveRecursively(false);
	}
	
	public void InitializeSummary(bool success, MatchThreeEndType endType) {
		
		int score = PlayerDataManager.GetInstance().GetActiveProfile().GetMatchThreeScore(LevelManager.GetInstance()._townID);
		
		// The old record line is written only on success with a stored score above zero; otherwise
		// the text keeps whatever it had.
		if (success && score > 0) {
			_texts["text_totaltitle"].SetText(Language.Get("OLD_RECORD") + " " + score.ToString("$#,0"));
		}
		
		int total = LevelManager.GetInstance()._totalScore;
		
		_texts["text_totalvalue"].SetText(total.ToString("$#,0"));
		
		// End types other than these two leave the escape text unchanged.
		switch (endType) {
		
		case MatchThreeEndType.FINISH_LINE:
			_texts["text_escapetext"].SetText(Language.Get("ESCAPED_MANIAC"));
			break;
		case MatchThreeEndType.KILL:
			_texts["text_escapetext"].SetText(Language.Get("BEAT_MANIAC"));
			break;
		}
		
		GMTween tween = _gameObject.GetComponent<GMTween>();
		
		// Keeps the failed sprite hidden on success and the success sprite hidden otherwise.
		tween.ClearHideList();
		if (success) {
			tween.KeepHidden(_sprites["result_failed"].gameObject);
		} else {
			tween.KeepHidden(_sprites["result_success"].gameObject);
		}
	}
	
	public void ShowInMap(int score, int townID, MatchThreeEndType endType) {
		
		_inMap = true;
		_selectedTown = townID;
		
		_texts["text_totalvalue"].SetText(score.ToString("$#,0"));
		
		switch (endType) {
		
		case MatchThreeEndType.FINISH_LINE:
			_texts["text_escapetext"].SetText(Language.Get("ESCAPED_MANIAC"));
			break;
		case MatchThreeEndType.KILL:
			_texts["text_escapetext"].SetText(Language.Get("BEAT_MANIAC"));
			break;
		}
		
		_buttons["button_retry"].SetTextWithId("BACK_BUTTON");
		_buttons["button_continue"].SetTextWithId("PLAY_BUTTON");
		
		GMTween tween = _gameObject.GetComponent<GMTween>();
		
		tween.ClearHideList();
		// In the map, any score above zero counts as a success.
		if (score > 0) {
			tween.KeepHidden(_sprites["result_failed"].gameObject);
		} else {
			tween.KeepHidden(_sprites["result_success"].gameObject);
		}
		
		Show();
	}
	
	public override void AssignButtonFunctions () {
		_buttons["button_continue"]._buttonPressedEvent = ClickedContinue;
		_buttons["button_retry"]._buttonPressedEvent = ClickedRetry;
	}
	
	public void ClickedContinue () {
		
		_clickedContinue = true;
		_retryTriggered = false;
		// Continue also leaves the graveyard game input layer; retry does not.
		InputManager.GetInstance().PopLayer(eInputLayers.GRAVEYARDGAME);
		
		Hide();
	}
	
	public void ClickedRetry () {
		
		_retryTriggered = true;
		_clickedContinue = false;
		
		Hide();
	}
	
	public void Shown () {
		
		if (_inMap) {
			UIManager.GetInstance().SetBlackLayer(GlobalVariables.BLACK_LAYER2);
		}
		
		// While shown, only the summary layer gets input.
		InputManager.GetInstance().PushLayer(eInputLayers.SUMMARY, this, LayerControl.PROCESS_THIS_LAYER_ONLY);
		RefreshButtonHitboxes(); // refresh these because player pref height could have changed
	}
	
	public void Hidden () {	
		
		if (!_inMap) {
			if (_retryTriggered) {
				// Retry requires _OnReplay to be assigned before the panel hides.
				_OnReplay();
			} 
			
			if (_clickedContinue) {
				LevelManager.GetInstance().LevelEnded(_clickedContinue);
			}
		} else {
			// if the player clicked continue, then move forward to map
			if (_clickedContinue) {
				// In the map, back only closes the panel; only continue enters the town.
				LevelManager.GetInstance().GoToMatch3(_selectedTown);
			}
		}
		
		InputManager.GetInstance().PopLayer(eInputLayers.SUMMARY);
		
		UIManager.GetInstance().HideBlackFade();
	}
	
	public override void Destroy() {
		GameObject.Destroy(_gameObject);
	}
}

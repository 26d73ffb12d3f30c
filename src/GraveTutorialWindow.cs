/*
 * Shows a paged tutorial popup with a spinning ray background, instruction text, a sample image
 * for each page and left, right and continue buttons. Setup fills in the text and continue label,
 * places the window at a screen point and rewinds to page one. SetPageImage or SetHelpImages then
 * picks the sprite for a page and records it as the current node. UpdateButtonVisibility compares
 * that node with the max node count to decide which buttons show. Button presses, and clicks on
 * the last page, go to the tutorial manager's increment or decrement calls.
 */
using UnityEngine;

public class GraveTutorialWindow : Window {
	
	private Rotation _rayRotation;
	public delegate void OnContinueEvent();
	/// <summary>
	/// When set, any mouse down while the window is in the normal state calls this instead of
	/// routing the click to the buttons.
	/// </summary>
	public OnContinueEvent _onContinueEvent;
	
	public bool _hasCC;
	private int _maxNodes = 2;
	private int _currentNode = 1;
	
	public GraveTutorialWindow()  {
		SetupWindow("GraveTutorialWindow");
		
		_state = WindowState.HIDDEN;
		
		_uiType = UI_Type.GRAVETUTORIAL_WINDOW;
			
		_rayRotation = _sprites["rays"].gameObject.AddComponent<Rotation>();
		
		_onContinueEvent = null;
		
		AssignButtonFunctions();
		
		SetPageImage(1);
		
		_gameObject.SetActiveRecursively(false);
	}
	
	public override void AssignButtonFunctions () {
		
		_buttons["button_continue"]._buttonPressedEvent = ClickedContinue;
		
		_buttons["button_left"]._buttonPressedEvent = ClickedLeft;
		_buttons["button_right"]._buttonPressedEvent = ClickedRight;
		
		_buttons["button_left"].SetText(string.Empty);
		_buttons["button_right"].SetText(string.Empty);
	}
	
	public void Setup(string message, int x, int y, string cc) {
		
		_texts["text_instructions"].WrapTextFromBounds(message);
		
		// An empty cc label also drops any continue callback, so clicks go back to the buttons. A
		// non-empty label becomes the continue button text, though UpdateButtonVisibility replaces
		// it on the last page.
		if (cc.Length == 0 || cc == string.Empty) {
			_onContinueEvent = null;
			_hasCC = false;
		} else {
			_buttons["button_continue"].SetText(cc);
			_hasCC = true;
		}
		
		SetPosition(x, y);
		
		_rayRotation.ResetSpeed();
		
		// Only the node is rewound here; button visibility follows on the next Show or page
		// change.
		_currentNode = 1;
	}
	
	public void SetPageImage (int i) {
	
		// Scenes other than puzzle and match-three use the help sprite sheets instead of the
		// tutorial samples.
		if (LevelManager.GetInstance()._currentScene != SceneType.PUZZLE && LevelManager.GetInstance()._currentScene != SceneType.MATCH3) {
			SetHelpImages(i);
			return;
		}
		
		// The page number is appended to the scene's prefix, so page 2 in a match-three scene
		// becomes "match2".
		string spriteName = "whack" + i;
		
		switch (LevelManager.GetInstance()._currentScene) {
		case SceneType.MATCH3:
			spriteName = "match" + i;
			break;
		case SceneType.STONE_DEFENSE:
			spriteName = "stonedef" + i;
			break;
		case SceneType.PUZZLE:
			spriteName = "tut_puzzle" + i;
			break;
		case SceneType.WHACK_ZOMBIE_PATTERN:
			spriteName = "whackB_0" + i;
			break;
		case SceneType.WHACK_ZOMBIE:
			spriteName = "whack" + i;
			break;
		}

		string path = "SpriteCollections/UI/gravetutorial_samples";
		
		_sprites["infoimage"].SetSpriteDetails(path,  spriteName);

		_currentNode = i;
		UpdateButtonVisibility();
	}
	
	
	public void SetHelpImages(int i) {
		// Page 2 maps to suffix b, page 3 to c, and every other page, including 1, to a.
		string letter = "a";
		
		if (i == 2) {
			letter = "b";
		} else if (i == 3) {
			letter = "c";
		} 
		
		// These defaults apply to scenes not listed below. For example, a whack zombie scene on
		// page 2 ends up as help_2 sprite "s4-1b".
		string imageCollection = "SpriteCollections/Help/help_3";
		string spriteName = "s4-3";
		
		switch (LevelManager.GetInstance()._currentScene) {
		case SceneType.WHACK_ZOMBIE:
			imageCollection = "SpriteCollections/Help/help_2";
			spriteName = "s4-1";
			break;
		
		case SceneType.STONE_DEFENSE:
			imageCollection = "SpriteCollections/Help/help_2";
			spriteName = "s4-2";
			break;
		
		case SceneType.WHACK_ZOMBIE_PATTERN:
			imageCollection = "SpriteCollections/Help/help_3";
			spriteName = "s4-3";
			break;
		
		case SceneType.PUZZLE:
			imageCollection = "SpriteCollections/Help/help_3";
			spriteName = "s4-4";
			
			break;
			
		case SceneType.RAIL_DEFENSE:
			imageCollection = "SpriteCollections/Help/help_3";
			spriteName = "s4-5";
			
			break;
		}
		
		spriteName = spriteName + letter;
		
		_sprites["infoimage"].SetSpriteDetails(imageCollection, spriteName);
	
		_currentNode = i;
		UpdateButtonVisibility();
	}
	
	public void SetMaxNodes(int max) {
		_maxNodes = max;
	}
	
	public void UpdateButtonVisibility () {
		
		// With _maxNodes 2, page 1 shows only the right button, and page 2 shows left and continue
		// and hides right.
		_buttons["button_left"].SetVisible(_currentNode != 1);
		
		bool visible = _currentNode != _maxNodes;
		
		_buttons["button_right"].SetVisible(visible);
	
		_buttons["button_continue"].SetVisible(!visible);
		
		if (!visible) {
			_buttons["button_continue"].SetText(Language.Get("ce"));
		}
	}
	
	public void SetPosition (int x, int y) {
		
		Vector3 point = ScreenUtils.ScreenToWorld(x, y);
		
		// Keeps the current depth, so only x and y follow the screen point.
		point.z = _gameObject.transform.position.z;
		
		_gameObject.transform.position = point;
		
		RefreshButtonHitboxes(); // since position changed we need to refresh the hitboxes
	}
	
	public override void Show () {
		_gameObject.SetActiveRecursively(true);
		
		_rayRotation.StartRotation();
		
		_state = WindowState.NORMAL;
		
		// While shown, only the tutorial input layer gets events; Hide pops it again.
		InputManager.GetInstance().PushLayer(eInputLayers.TUTORIAL, this, LayerControl.PROCESS_THIS_LAYER_ONLY);
		
		UpdateButtonVisibility();
	}
	
	public void Hide () {
		_rayRotation.Stop();
		
		_gameObject.SetActiveRecursively(false);
		
		_state = WindowState.HIDDEN;
		
		InputManager.GetInstance().PopLayer(eInputLayers.TUTORIAL);
	}
	
	public override bool MouseDown (float x, float y) {
		if (_onContinueEvent != null && _state == WindowState.NORMAL) {
			_onContinueEvent();
			InputManager.GetInstance().PopLayer(eInputLayers.TUTORIAL);
		} else {
			bool hit = false;
			
			foreach(string k in _buttons.Keys) {
				// The || short-circuits, so once one button reports a hit the remaining buttons
				// are not called.
				hit = hit || _buttons[k].MouseDown(x, y);
			}
			
			// On the last page, a click that misses every button also advances the tutorial.
			if (!hit && _currentNode == _maxNodes) {
				TutorialManager.GetInstance().IncrementNodeGraveyard();
			}
		}
		
		return false;
	}
	
	public void ClickedLeft() {
		TutorialManager.GetInstance().DecrementNode();
	}
	
	public void ClickedRight() {
		TutorialManager.GetInstance().IncrementNodeGraveyard();
	}
	
	public void ClickedContinue() {
		TutorialManager.GetInstance().IncrementNodeGraveyard();
	}
	
	public override void Destroy () {
		GameObject.Destroy(_gameObject);
	}
}

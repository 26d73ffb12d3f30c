using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main menu scene: creates this screen's windows (profile badge, profile list, profile creation,
/// prompt, confirmation, options, game mode), passes typed characters to the profile creation window
/// and leads from the menu buttons to the map, help, achievements, credits, the options and quitting.
/// With no profile yet it asks for one first.
/// </summary>
public class MainMenuScene : MonoBehaviour, InputHandler
{
	InputManager _inputManager;
	ProfilePanel _profilePanel;
	CreateProfileWindow _createProfileWindow;
	GameModeWindow _gameModeWindow;
	Dictionary<string, Button> _buttons = new Dictionary<string, Button>();

	void Awake()
	{
		LevelManager.GetInstance()._currentScene = SceneType.MAINMENU;
		Singleton.GetInstance().SinglesReset();

		UIManager uiManager = UIManager.GetInstance();
		_profilePanel = new ProfilePanel();
		_createProfileWindow = new CreateProfileWindow();
		_gameModeWindow = new GameModeWindow();
		uiManager.AddWindow(_profilePanel);
		uiManager.AddWindow(new SelectProfileWindow());
		uiManager.AddWindow(_createProfileWindow);
		uiManager.AddWindow(new PromptWindow());
		uiManager.AddWindow(new ConfirmationWindow());
		uiManager.AddWindow(new OptionsWindow());
		uiManager.AddWindow(_gameModeWindow);

		GameObject menu = (GameObject)Instantiate(PrefabManager.GetInstance().GetPrefab("GMPrefabs/MainMenu"));
		menu.transform.parent = gameObject.transform;
		foreach (Button button in menu.GetComponentsInChildren<Button>())
		{
			button.InitializeFromPrefab();
			button.SetToDefault();
			_buttons.Add(button.name, button);
		}
		_buttons["button_play"]._buttonPressedEvent = ClickedPlay;
		_buttons["button_options"]._buttonPressedEvent = ClickedOptions;
		_buttons["button_help"]._buttonPressedEvent = LevelManager.GetInstance().GoToHelp;
		_buttons["button_achievements"]._buttonPressedEvent = LevelManager.GetInstance().GoToAchievementScene;
		_buttons["button_credits"]._buttonPressedEvent = LevelManager.GetInstance().GotoCredits;
		_buttons["button_exit"]._buttonPressedEvent = ClickedExit;

		_inputManager = InputManager.GetInstance();
		_inputManager.ClearLayer();
		_inputManager.PushLayer(eInputLayers.MAINGAME, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		AppManager.GetInstance().SetCustomCursor(CursorType.NORMAL);
		AppManager.GetInstance().PlayBGM("mainmenu", true);

		// Without a profile the only way on is creating one, so that window has no cancel.
		if (PlayerDataManager.GetInstance()._tempProfileAdded)
		{
			_createProfileWindow._hideCancel = true;
			uiManager.ShowBlackFade();
			uiManager.Show(UI_Type.CREATE_PROFILE);
		}
		else
		{
			uiManager.Show(UI_Type.PROFILE_PANEL);
		}
	}

	void Update()
	{
		foreach (char character in Input.inputString)
		{
			_createProfileWindow.AddKey(character);
		}
		_createProfileWindow.Update();
		_gameModeWindow.Update();
		_inputManager.UpdateControls();
	}

	void OnDisable()
	{
		UIManager.GetInstance().Reset();
		_inputManager.ClearLayer();
	}

	/// <summary>
	/// A profile that has not finished the first level picks its game mode before the map opens.
	/// </summary>
	void ClickedPlay()
	{
		if (PlayerDataManager.GetInstance().GetActiveProfile().GetScore(1, 0) > 0)
		{
			LevelManager.GetInstance().GoToMap();
			return;
		}
		_gameModeWindow._confirmedEvent = LevelManager.GetInstance().GoToMap;
		UIManager.GetInstance().ShowBlackFade();
		UIManager.GetInstance().Show(UI_Type.GAMEMODE_WINDOW);
	}

	void ClickedOptions()
	{
		UIManager.GetInstance().ShowBlackFade();
		UIManager.GetInstance().Show(UI_Type.OPTIONS_MENU);
	}

	void ClickedExit()
	{
		ConfirmationWindow confirmation = (ConfirmationWindow)UIManager.GetInstance().GetWindow(UI_Type.CONFIRMATION);
		confirmation._confirmType = ConfirmType.MAINMENU_EXIT;
		confirmation._confirmedEvent = Application.Quit;
		confirmation.SetTexts("QUIT_TITLE", "QUIT_PROMPT");
		UIManager.GetInstance().ShowBlackFade();
		UIManager.GetInstance().Show(UI_Type.CONFIRMATION);
	}

	public bool MouseDown(float x, float y)
	{
		if (_profilePanel.IsPresent() && _profilePanel.MouseDown(x, y))
		{
			return true;
		}
		bool hit = false;
		foreach (Button button in _buttons.Values)
		{
			hit = button.MouseDown(x, y) || hit;
		}
		return hit;
	}

	public bool MouseUp(float x, float y)
	{
		bool hit = false;
		foreach (Button button in _buttons.Values)
		{
			hit = button.MouseUp(x, y) || hit;
		}
		return hit;
	}

	public void MouseMove(float x, float y)
	{
		foreach (Button button in _buttons.Values)
		{
			button.MouseMove(x, y);
		}
	}
}

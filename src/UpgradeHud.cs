/*
 * Runs the HUD for the upgrade phase, which shows cash and has back and continue buttons. It
 * slides in from below. When the slide-in finishes, Shown pushes the in-game HUD input layer.
 * Continue hides the HUD and pops its input layers, and the end of the hide tween raises
 * _endUpgradeEvent.
 */
using System;

public class UpgradeHud : Window
{
	public delegate void EndUpgradeEvent();

	public EndUpgradeEvent _endUpgradeEvent;

	public UpgradeHud()
	{
		SetupWindow("UpgradeHud");
		GMTween tween = _gameObject.GetComponent<GMTween>();
		tween.SetupFromBelow(0.3f);
		tween._time = 0.3f;
		tween._windowShowEvent = Shown;
		tween._windowHideEvent = Hidden;
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.UPGRADE_HUD;
		AssignButtonFunctions();
	}

	public override void AssignButtonFunctions()
	{
		_buttons["button_back"]._buttonPressedEvent = ClickedBack;
		_buttons["button_continue"]._buttonPressedEvent = ClickedContinue;
	}

	/// <summary>
	/// The || short-circuits, so once one button reports a hit, the buttons after it get no MouseUp
	/// call.
	/// </summary>
	public override bool MouseUp(float x, float y)
	{
		bool hit = false;
		foreach (string key in _buttons.Keys)
		{
			hit = hit || _buttons[key].MouseUp(x, y);
		}
		return hit;
	}

	public void Shown()
	{
		InputManager.GetInstance().PushLayer(eInputLayers.INGAME_HUD, this, LayerControl.PROCESS_THIS_LAYER_IF_HIT);
		RefreshButtonHitboxes();
	}

	public void Hidden()
	{
		if (_endUpgradeEvent != null)
		{
			_endUpgradeEvent();
		}
	}

	public void ClickedBack()
	{
		// Removes the upgrade assets and indicators before the level is ended.
		AssistantManager.GetInstance().DestroyUpgradeAssets();
		StationManager.GetInstance().DestroyUpgradeIndicators();
		LevelManager.GetInstance().LevelEnded(false);
	}

	public void ClickedContinue()
	{
		AssistantManager.GetInstance().SkipButlerCompleteTutorial();
		Hide();
		InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
		// Continue also pops the tutorial layer after skipping the butler tutorial.
		InputManager.GetInstance().PopLayer(eInputLayers.TUTORIAL);
	}

	public void SetMoney(int money)
	{
		_texts["text_cash"].SetText(money.ToString("$#,0"));
	}

	public override void Destroy()
	{
		// Destroy also pops the input layer pushed in Shown.
		InputManager.GetInstance().PopLayer(eInputLayers.INGAME_HUD);
		UnityEngine.Object.Destroy(_gameObject);
	}
}

/*
 * Runs one hover tooltip that shows the title, description and cost of the next upgrade for a
 * station, an assistant or the main character, and marks whether the player can afford it. The
 * last target shown is cached as station id, level and number, an assistant id, or a Bonnie flag.
 * Each Setup call compares against that cache and rebuilds the content only when the target
 * changed. Setting up one kind of target resets the other kinds' cache fields to -1, so switching
 * back always rebuilds. Show and Hide toggle the game object directly with a _showing flag,
 * without tweening.
 */
using System;
using UnityEngine;

public class UpgradeHoverWindow : Window
{
	/// <summary>
	/// Kept so that Show can apply it again after the object is reactivated.
	/// </summary>
	private bool _showInsufficient;

	private bool _showing;

	private bool _showingBonnieData;

	private int _lastStationId = -1;

	private int _lastStationLevel = -1;

	private int _lastStationNumber = -1;

	/// <summary>
	/// -1 means no assistant tooltip is shown. HideStationManager relies on this value.
	/// </summary>
	private int _lastAssistantId = -1;

	public UpgradeHoverWindow()
	{
		SetupWindow("UpgradeHoverWindow");
		_state = WindowState.HIDDEN;
		_uiType = UI_Type.UPGRADE_HOVER;
		_gameObject.SetActiveRecursively(false);
	}

	public override void AssignButtonFunctions()
	{
	}

	public override void Show()
	{
		// The guard keeps repeated hover calls from playing the sound again.
		if (!_showing)
		{
			_gameObject.SetActiveRecursively(true);
			_showing = true;
			_sprites["insufficient"].SetVisible(_showInsufficient);
			AppManager.GetInstance().PlaySFX("queue", false);
		}
	}

	public void Hide()
	{
		// Clearing the Bonnie flag lets the next SetupBonnie rebuild and show. The station cache
		// is kept, so Setup on the same station skips its rebuild.
		if (_showing)
		{
			_gameObject.SetActiveRecursively(false);
			_showing = false;
			_showingBonnieData = false;
		}
	}

	/// <summary>
	/// Closes the tooltip only when it holds station content. Leaving a station therefore never
	/// closes an assistant or Bonnie tooltip.
	/// </summary>
	public void HideStationManager()
	{
		if (_lastAssistantId == -1)
		{
			if (!_showingBonnieData)
			{
				Hide();
			}
		}
	}

	public void HideBonnie()
	{
		if (_showingBonnieData)
		{
			Hide();
		}
	}

	public void Setup(Station st)
	{
		// For example, hovering the same station twice at level 2 skips the rebuild, but buying
		// level 3 changes the level and forces it. Setup never calls Show itself; the caller must.
		if (_lastStationId != st._ID || _lastStationLevel != st._dataSaved._upgradeLevel || _lastStationNumber != st._stationNumber || _showingBonnieData)
		{
			_showingBonnieData = false;
			_lastAssistantId = -1;
			_lastStationId = st._ID;
			_lastStationLevel = st._dataSaved._upgradeLevel;
			_lastStationNumber = st._stationNumber;
			// Assistants and Bonnie compare cost to money directly, but stations ask the station
			// itself.
			_showInsufficient = !st.IsUpgradeAffordable();
			_sprites["insufficient"].SetVisible(_showInsufficient);
			// Level 0 means the station is not bought yet, so the purchase title is shown.
			string title = ((st._dataSaved._upgradeLevel > 0) ? Language.Get("STATION_UPGRADE") : Language.Get("PURCHASE_STATION"));
			_texts["text_title"].SetText(title);
			// The key uses the id and the next level. Id 4 at level 1 gives "STATION4_2_HOVER".
			_texts["text_description"].WrapTextFromBounds(Language.Get("STATION" + st._ID + "_" + (st._dataSaved._upgradeLevel + 1) + "_HOVER"));
			StationUpgradeData stationUpgradeData = st.GetStationUpgradeData();
			_texts["text_cost"].SetText(stationUpgradeData._cost.ToString("$#,0"));
			// Freezers and caskets hide the three effect icons. Their colours are still set below.
			SetIconsVisible(!st.IsFreezer() && !st.IsCasket());
			SetupUpgradeIcons(stationUpgradeData);
			AdjustPosition(st._gameObject.transform.localPosition);
		}
	}

	public void SetupAssistant(Assistant asst)
	{
		// A null assistant closes the tooltip only if it was showing assistant content.
		if (asst == null)
		{
			if (_lastAssistantId != -1)
			{
				Hide();
				_lastAssistantId = -1;
			}
		}
		else if (asst.IsUpgradeable() && _lastAssistantId != asst._data._ID)
		{
			// While the assistant collection window is entering or open, the call returns without
			// touching the cache, so a later call tries again.
			Window window = UIManager.GetInstance().GetWindow(UI_Type.ASSISTANT_WINDOW);
			if (window != null)
			{
				AssistantCollectionWindow assistantCollectionWindow = (AssistantCollectionWindow)window;
				if (assistantCollectionWindow._state == WindowState.ENTERING || assistantCollectionWindow._state == WindowState.NORMAL)
				{
					return;
				}
			}
			_showingBonnieData = false;
			_lastStationId = -1;
			_lastStationLevel = -1;
			_lastStationNumber = -1;
			_lastAssistantId = asst._data._ID;
			_texts["text_title"].SetText(Language.Get("ASSISTANT_UPGRADE"));
			_texts["text_description"].WrapText(Language.Get("ASSISTANT_UPGRADE_HOVER"));
			AssistantUpgradeData assistantData = UpgradeManager.GetInstance().GetAssistantData(asst._data._ID);
			_texts["text_cost"].SetText(assistantData._cost.ToString("$#,0"));
			// A cost equal to the money counts as affordable.
			_showInsufficient = assistantData._cost > PlayerDataManager.GetInstance().GetActiveProfile()._money;
			_sprites["insufficient"].SetVisible(_showInsufficient);
			SetIconsVisible(false);
			AdjustPosition(asst._gameObject.transform.localPosition);
			Show();
		}
	}

	public void SetupBonnie()
	{
		// Once Bonnie content is shown, later calls do nothing until Hide or Setup clears the
		// flag.
		if (!_showingBonnieData)
		{
			MainCharacter mainCharacter = Singleton.GetInstance()._mainCharacter;
			if (mainCharacter.AllowUpgrade())
			{
				// The description key uses the next level: level 2 reads "BONNIE_HOVER_3".
				int nextLevel = mainCharacter._currentLevel + 1;
				_texts["text_title"].SetText(Language.Get("BONNIE_UPGRADE"));
				_texts["text_description"].SetText(Language.Get("BONNIE_HOVER_" + nextLevel.ToString()));
				_texts["text_cost"].SetText(mainCharacter._upgradeData._cost.ToString("$#,0"));
				_showInsufficient = mainCharacter._upgradeData._cost > PlayerDataManager.GetInstance().GetActiveProfile()._money;
				_sprites["insufficient"].SetVisible(_showInsufficient);
				_showingBonnieData = true;
				_lastStationId = -1;
				_lastStationLevel = -1;
				_lastStationNumber = -1;
				// Uses the world position here, where stations and assistants pass localPosition.
				AdjustPosition(mainCharacter._gameObject.transform.position);
				SetIconsVisible(false);
				Show();
			}
		}
	}

	/// <summary>
	/// Reads effect index 0 for patiencerate, 2 for taskrate and 1 for addpatience. A value of 1 or
	/// more lights the icon white; otherwise it is nearly black.
	/// </summary>
	private void SetupUpgradeIcons(StationUpgradeData suData)
	{
		Color dimmed = new Color(0.05f, 0.05f, 0.05f);
		Color lit = new Color(1f, 1f, 1f);
		if (suData._upgradeEffects[0] >= 1)
		{
			_sprites["patiencerate"].SetColor(lit);
		}
		else
		{
			_sprites["patiencerate"].SetColor(dimmed);
		}
		if (suData._upgradeEffects[2] >= 1)
		{
			_sprites["taskrate"].SetColor(lit);
		}
		else
		{
			_sprites["taskrate"].SetColor(dimmed);
		}
		if (suData._upgradeEffects[1] >= 1)
		{
			_sprites["addpatience"].SetColor(lit);
		}
		else
		{
			_sprites["addpatience"].SetColor(dimmed);
		}
	}

	private void SetIconsVisible(bool visible)
	{
		// Changes only alpha, so the colours from SetupUpgradeIcons stay in place.
		float alpha = (visible ? 1f : 0f);
		_sprites["patiencerate"].SetAlpha(alpha);
		_sprites["taskrate"].SetAlpha(alpha);
		_sprites["addpatience"].SetAlpha(alpha);
	}

	/// <summary>
	/// Puts the tooltip on the side of the target that faces the screen centre. With a screen 1000
	/// wide, a target at screen x 750 is past 700, so the tooltip goes 0.35 to its left. A target
	/// at screen y at or above 70% of the height moves the tooltip 0.15 down instead of 0.35 up.
	/// The z value is kept.
	/// </summary>
	private void AdjustPosition(Vector3 pos)
	{
		Vector2 screenPos = ScreenUtils.WorldToScreen(pos);
		Vector3 localPosition = _gameObject.transform.localPosition;
		if (screenPos.x >= 0.7f * GlobalVariables.SCREENWIDTH)
		{
			localPosition.x = pos.x - 0.35f;
		}
		else
		{
			localPosition.x = pos.x + 0.35f;
		}
		if (screenPos.y >= 0.7f * GlobalVariables.SCREENHEIGHT)
		{
			localPosition.y = pos.y - 0.15f;
		}
		else
		{
			localPosition.y = pos.y + 0.35f;
		}
		_gameObject.transform.localPosition = localPosition;
	}

	public override void Destroy()
	{
		UnityEngine.Object.Destroy(_gameObject);
	}
}

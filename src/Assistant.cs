using UnityEngine;

/// <summary>
/// A complete assistant in the funeral home: it stands on the platform of the station it was
/// assigned to, speeds up the task of the zombies put on that station and can be upgraded.
/// </summary>
public class Assistant : Character
{
	private const string _COLLECTION = "SpriteCollections/UI/upgrade";

	public AssistantData _data;
	public int _level;
	public int _stationID = -1;
	public int _stationNumber = -1;
	public AssistantPlatform _platform;
	public Station _workStation;

	private GMSprite _sprite;
	private GMSprite _arrow;

	public Assistant(AssistantData data, int level) : base()
	{
		_data = data;
		_level = level;
		_gameObject.name = "assistant" + data._ID;
		CreateMoveEntity();
		_moveEntity._withLayerAdjust = false;

		_sprite = GMSprite.CreateSprite(_COLLECTION, GetSpriteName());
		_sprite.SetParent(_gameObject);
		_sprite.SetLocalPosition(0f, 0f, 0f);

		_arrow = GMSprite.CreateSprite(_COLLECTION, "upgrade_arrow");
		_arrow.SetParent(_gameObject);
		_arrow.SetLocalPosition(0f, 0.2f, -0.1f);

		SetVisible(false);
	}

	private string GetSpriteName()
	{
		return (_level > 1) ? "butler_whole_upgrade" : "butler_whole";
	}

	public bool IsAssignedToStation()
	{
		return _stationID >= 0;
	}

	public bool IsUpgradeable()
	{
		return _level < UpgradeManager.GetInstance().GetAssistantMaxLevel(_data._ID);
	}

	/// <summary>
	/// Buys the next level with the profile's money; nothing happens when it is short.
	/// </summary>
	public void UpgradeAssistant()
	{
		if (!IsUpgradeable())
		{
			return;
		}
		AssistantUpgradeData upgradeData = UpgradeManager.GetInstance().GetAssistantData(_data._ID);
		if (upgradeData._cost > PlayerDataManager.GetInstance().GetActiveProfile()._money)
		{
			return;
		}
		PlayerDataManager.GetInstance().GetActiveProfile()._money -= upgradeData._cost;
		_level = upgradeData._level;
		AssistantManager.GetInstance().SetAssistantLevel(_data._ID, _level);
		_sprite.SwitchSprite(GetSpriteName());
		ShowArrow();

		UpgradeHud hud = (UpgradeHud)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HUD);
		if (hud != null)
		{
			hud.SetMoney(PlayerDataManager.GetInstance().GetActiveProfile()._money);
		}
		TutorialManager.GetInstance().UpdateAssistantUpgradeTutorial();
		AppManager.GetInstance().PlaySFX("upgrade", false);
	}

	/// <summary>
	/// The task speed of the zombies on this assistant's station.
	/// </summary>
	public float GetTaskRate()
	{
		return UpgradeManager.GetInstance().GetAssistantData(_data._ID, _level)._taskRate;
	}

	public void AssignToStation(int stationID, int stationNumber, AssistantPlatform platform)
	{
		_stationID = stationID;
		_stationNumber = stationNumber;
		_platform = platform;
		SetVisible(true);
		platform.PositionAssistant(this);
	}

	public void RemoveFromStation()
	{
		_stationID = -1;
		_stationNumber = -1;
		_platform = null;
		_workStation = null;
		SetVisible(false);
	}

	/// <summary>
	/// A zombie was put on the assistant's station: it works along until the zombie leaves.
	/// </summary>
	public void StartWork(Station st)
	{
		_workStation = st;
		_sprite.SwitchSprite("butler_work");
	}

	public void StopWork()
	{
		_workStation = null;
		_sprite.SwitchSprite(GetSpriteName());
	}

	public void UpdateHitbox()
	{
		_sprite.UpdateHitBox();
	}

	public bool HitTest(float x, float y)
	{
		return _gameObject.active && _sprite.HitTest(x, y);
	}

	/// <summary>
	/// In the upgrade phase the arrow tells that the next level is for sale and the money pays for it.
	/// </summary>
	public void ShowArrow()
	{
		bool show = AssistantManager.GetInstance().IsUpgradePhase() && IsAssignedToStation() && IsUpgradeable() && UpgradeManager.GetInstance().GetAssistantData(_data._ID)._cost <= PlayerDataManager.GetInstance().GetActiveProfile()._money;
		_arrow.SetVisible(show);
	}

	public void SetVisible(bool visible)
	{
		_gameObject.SetActiveRecursively(visible);
	}

	public void Destroy()
	{
		Object.Destroy(_gameObject);
	}
}

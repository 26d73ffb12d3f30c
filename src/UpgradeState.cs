/// <summary>
/// Upgrade stage of a funeral-home level: the upgrade bar shows the player's cash, arrows mark the
/// stations the cash pays for, hovering a station describes its next level and clicking it opens
/// the purchase window; the assistants can be moved between platforms. The bar's Continue ends the
/// stage through its hide event.
/// </summary>
public class UpgradeState : GameState
{
	private UpgradeHud _hud;
	
	public override void Start()
	{
		_hud = (UpgradeHud)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HUD);
		_hud.SetMoney(PlayerDataManager.GetInstance().GetActiveProfile()._money);
		_hud.Show();
		StationManager.GetInstance().ShowUpgradeIndicators();
		UIManager.GetInstance().HideBlackFade();
		AppManager.GetInstance().PlayBGM("upgrade", true);
	}
	
	public override void Update(float dt)
	{
		_hud.SetMoney(PlayerDataManager.GetInstance().GetActiveProfile()._money);
	}
	
	public override bool MouseDown(float x, float y)
	{
		if(AssistantManager.GetInstance().MouseDown(x, y))
		{
			return true;
		}
		return StationManager.GetInstance().GetHitStation(x, y) != null;
	}
	
	public override void MouseMove(float x, float y)
	{
		AssistantManager.GetInstance().MouseMove(x, y);
		Station st = StationManager.GetInstance().GetHitStation(x, y);
		UpgradeHoverWindow hover = (UpgradeHoverWindow)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HOVER);
		if(st != null)
		{
			hover.Setup(st);
			hover.Show();
		}
		else
		{
			hover.HideStationManager();
		}
	}
	
	public override bool MouseUp(float x, float y)
	{
		if(AssistantManager.GetInstance().MouseUp(x, y))
		{
			return true;
		}
		Station st = StationManager.GetInstance().GetHitStation(x, y);
		if(st == null)
		{
			return false;
		}
		
		StationManager.GetInstance().ResetUpgradeStationTexture();
		StationManager.GetInstance()._upgradeStation = st;
		st.SetFocus(true);
		UpgradeConfirmWindow confirm = (UpgradeConfirmWindow)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_CONFIRMATION);
		confirm.Setup(st);
		confirm.Show();
		return true;
	}
}

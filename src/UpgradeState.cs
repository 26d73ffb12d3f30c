/// <summary>
/// Upgrade stage of a funeral-home level: the upgrade bar shows the player's cash, arrows mark the
/// stations the cash pays for, clicks go to the assistants and to the stations and main character
/// to upgrade. The bar's Continue ends the stage through its hide event.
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
		return StationManager.GetInstance().UpgradeMouseDown(x, y);
	}
	
	public override void MouseMove(float x, float y)
	{
		AssistantManager.GetInstance().MouseMove(x, y);
		StationManager.GetInstance().UpgradeMouseMove(x, y);
		// The hero's tooltip goes once the cursor leaves her.
		if(!Singleton.GetInstance()._mainCharacter.HitTest(x, y))
		{
			((UpgradeHoverWindow)UIManager.GetInstance().GetWindow(UI_Type.UPGRADE_HOVER)).HideBonnie();
		}
	}
	
	public override bool MouseUp(float x, float y)
	{
		if(AssistantManager.GetInstance().MouseUp(x, y))
		{
			return true;
		}
		return StationManager.GetInstance().UpgradeMouseUp(x, y);
	}
}

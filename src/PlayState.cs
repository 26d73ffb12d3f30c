using UnityEngine;

/// <summary>
/// Play of a funeral-home level: the closing-time clock runs on the HUD, the customers come in,
/// and clicks go to the power-ups, the side quest, the customers and the stations. The level ends
/// through ZombieManager's finished event once every customer is done or gone.
/// </summary>
public class PlayState : GameState
{
	protected MainHud _hud;
	
	public override void Start()
	{
		_hud = (MainHud)UIManager.GetInstance().GetWindow(UI_Type.HUD);
	}
	
	public override void Update(float dt)
	{
		if(Singleton.GetInstance().CheckPause())
		{
			return;
		}
		
		_hud.Update();
		Singleton.GetInstance()._mainCharacter.Update();
		StationManager.GetInstance().Update();
		ZombieManager.GetInstance().Update();
		PowerUpManager.GetInstance().Update();
		SideQuestManager.GetInstance().Update();
		ZombieManager.GetInstance().CheckAllZombieLeft();
	}
	
	public override bool MouseDown(float x, float y)
	{
		if(Singleton.GetInstance().CheckPause())
		{
			return false;
		}
		if(PowerUpManager.GetInstance().MouseDown(x, y))
		{
			return true;
		}
		if(SideQuestManager.GetInstance().MouseDown(x, y))
		{
			return true;
		}
		if(ZombieManager.GetInstance().MouseDown(x, y))
		{
			return true;
		}
		return StationManager.GetInstance().MouseDown(x, y);
	}
	
	public override void MouseMove(float x, float y)
	{
		if(Singleton.GetInstance().CheckPause())
		{
			return;
		}
		PowerUpManager.GetInstance().MouseMove(x, y);
		SideQuestManager.GetInstance().MouseMove(x, y);
		ZombieManager.GetInstance().MouseMove(x, y);
		StationManager.GetInstance().MouseMove(x, y);
	}
	
	public override bool MouseUp(float x, float y)
	{
		if(Singleton.GetInstance().CheckPause())
		{
			return false;
		}
		if(PowerUpManager.GetInstance().MouseUp(x, y))
		{
			return true;
		}
		if(SideQuestManager.GetInstance().MouseUp(x, y))
		{
			return true;
		}
		if(ZombieManager.GetInstance().MouseUp(x, y))
		{
			return true;
		}
		return StationManager.GetInstance().MouseUp(x, y);
	}
}

/// <summary>
/// Play of the first level while its tutorials are pending: patience stays off, customers come in
/// only when the tutorials let them (each entry can open its tutorial), and they are handled
/// through the tutorial's own drag rules, which point the arrow at each next station.
/// </summary>
public class TutorialPlayState : PlayState
{
	public override void Start()
	{
		base.Start();
		ZombieManager.GetInstance().DisablePatienceDecrement();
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
		// With no pop-up open the next customer may come in again.
		if(TutorialManager.GetInstance()._currentTutorial == null)
		{
			ZombieManager.GetInstance().DisablePatienceDecrement();
		}
		ZombieManager.GetInstance().UpdateForTutorial();
		PowerUpManager.GetInstance().Update();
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
		if(ZombieManager.GetInstance().TutorialMouseDown(x, y))
		{
			return true;
		}
		return StationManager.GetInstance().MouseDown(x, y);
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
		if(ZombieManager.GetInstance().TutorialMouseUp(x, y))
		{
			return true;
		}
		return StationManager.GetInstance().MouseUp(x, y);
	}
}

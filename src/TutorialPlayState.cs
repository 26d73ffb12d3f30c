/// <summary>
/// Play of the first level while its tutorials are pending: patience starts off, customers come in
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
		// With no pop-up up, the first customer's tutorial done lets the second customer in, and
		// the messy-station tutorial done lets the third in once the second is served.
		TutorialManager tutorials = TutorialManager.GetInstance();
		if(tutorials._currentTutorial == null && tutorials.IsTutorialFinished(2) && ZombieManager.GetInstance().GetZombie(1)._state == ZombieStateType.WAITING)
		{
			ZombieManager.GetInstance()._allowZombieEntrance = true;
		}
		if(tutorials._currentTutorial == null && tutorials.IsTutorialFinished(18))
		{
			ZombieManager.GetInstance().FinishedMessyTutorial();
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

using UnityEngine;

/// <summary>
/// Entrance of a funeral-home level: the HUD slides in and the stage ends once it is shown and no
/// card is open. A customer never met before is introduced by its card first.
/// </summary>
public class EntranceState : GameState
{
	private Window _hud;
	private bool _finished;
	
	public override void Start()
	{
		_finished = false;
		UIManager.GetInstance().HideBlackFade();
		_hud = UIManager.GetInstance().GetWindow(UI_Type.HUD);
		_hud.Show();
		
		int newZombie = ZombieManager.GetInstance().GetNewZombie();
		NewZombieWindow card = (NewZombieWindow)UIManager.GetInstance().GetWindow(UI_Type.NEW_ZOMBIE);
		if(newZombie != -1)
		{
			card.Setup(newZombie);
		}
		else if(SideQuestManager.GetInstance().HasVIP())
		{
			card.SetupVIP(SideQuestManager.GetInstance().GetVIPIntro(), SideQuestManager.GetInstance().GetVIPImage());
		}
	}
	
	public override void Update(float dt)
	{
		if(_finished || Singleton.GetInstance().CheckPause())
		{
			return;
		}
		
		if(_hud._gameObject.GetComponent<GMTween>().IsShown())
		{
			_finished = true;
			FinishState();
		}
	}
}

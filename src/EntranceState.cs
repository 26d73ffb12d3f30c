using UnityEngine;

/// <summary>
/// Entrance of a funeral-home level: the HUD slides in and the stage ends once it is shown and no
/// card is open. A customer never met before is introduced by its card first, then the VIP by its own.
/// </summary>
public class EntranceState : GameState
{
	private Window _hud;
	private bool _finished;
	private bool _vipIntroduced;
	
	public override void Start()
	{
		_finished = false;
		UIManager.GetInstance().HideBlackFade();
		_hud = UIManager.GetInstance().GetWindow(UI_Type.HUD);
		_hud.Show();
		
		_vipIntroduced = !SideQuestManager.GetInstance().HasVIP();
		int newZombie = ZombieManager.GetInstance().GetNewZombie();
		if(newZombie != -1)
		{
			((NewZombieWindow)UIManager.GetInstance().GetWindow(UI_Type.NEW_ZOMBIE)).Setup(newZombie);
		}
	}
	
	public override void Update(float dt)
	{
		if(_finished || Singleton.GetInstance().CheckPause())
		{
			return;
		}
		
		// The VIP's card follows the card of a customer not met before.
		if(!_vipIntroduced)
		{
			_vipIntroduced = true;
			((NewZombieWindow)UIManager.GetInstance().GetWindow(UI_Type.NEW_ZOMBIE)).SetupVIP(SideQuestManager.GetInstance().GetVIPIntro(), SideQuestManager.GetInstance().GetVIPImage());
			return;
		}
		
		if(_hud._gameObject.GetComponent<GMTween>().IsShown())
		{
			_finished = true;
			FinishState();
		}
	}
}

/// <summary>
/// Loading stage of the stone defense: the graveyard loading steps with the stone HUD, the last
/// one loading the graves, the zombies and the slingshot.
/// </summary>
public class StoneLoadState : GraveyardLoadState
{
	protected override Window CreateHud()
	{
		return new StoneHud();
	}

	protected override void LoadLevel()
	{
		StationManager.GetInstance().LoadStations();
		ZombieManager.GetInstance().LoadZombies();
		ZombieManager.GetInstance().CreatePowerUps();
		StoneDefenseManager.GetInstance().Load();
	}
}

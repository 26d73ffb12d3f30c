/// <summary>
/// Loading stage of the rail defense: the graveyard loading steps, the last one loading the
/// zombies and the cart.
/// </summary>
public class RailLoadState : GraveyardLoadState
{
	protected override void LoadLevel()
	{
		ZombieManager.GetInstance().LoadZombies();
		RailDefenseManager.GetInstance().Load();
	}
}

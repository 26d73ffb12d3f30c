/// <summary>
/// End of the stone defense: the graveyard end, the slingshot hidden first.
/// </summary>
public class StoneEndState : GraveyardEndState
{
	protected override void HideWindows()
	{
		UIManager.GetInstance().GetWindow(UI_Type.SLINGSHOT).Hide();
	}
}

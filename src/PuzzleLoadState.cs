/// <summary>
/// Loading stage of the puzzle level: the graveyard loading steps, the last one loading the
/// pieces.
/// </summary>
public class PuzzleLoadState : GraveyardLoadState
{
	protected override void LoadLevel()
	{
		PuzzleManager.GetInstance().Load();
	}
}

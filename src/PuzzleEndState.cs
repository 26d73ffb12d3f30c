/// <summary>
/// End of the puzzle level: the clock stops and the grave summary is shown.
/// </summary>
public class PuzzleEndState : GameState
{
	public override void Start()
	{
		PuzzleManager.GetInstance()._allMatchEvent = null;
		UIManager.GetInstance().ShowLevelSummary();
	}
}

/// <summary>
/// Entrance of the rail defense, as the puzzle level's: the HUD slides in, and the stage ends once
/// its show tween is done.
/// </summary>
public class RailEntranceState : PuzzleEntranceState
{
}

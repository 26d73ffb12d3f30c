/// <summary>
/// End of the rail defense: the graveyard end.
/// </summary>
public class RailEndState : GraveyardEndState
{
}

/// <summary>
/// State of a grave in the graveyard games: filled with soil over a buried zombie, open once the
/// zombie has climbed out, and closed again when a zombie is dropped back in.
/// </summary>
public enum GraveState
{
	WITHSOIL,
	OPEN,
	CLOSED
}

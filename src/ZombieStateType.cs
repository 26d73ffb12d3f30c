/// <summary>
/// Where a zombie is in its visit: outside waiting its turn, inside idle or held, being worked
/// on, or gone (served or escaped).
/// </summary>
public enum ZombieStateType
{
    WAITING,
    INGAME_IDLE,
    HELD,
    INGAME_PROCESSING,
    FINISHED,
    ESCAPED
}

/// <summary>
/// Where the hero's current walk leads.
/// </summary>
public enum MainChar_MoveType
{
    NONE,
    TO_STATION,
    TO_ZOMBIE
}

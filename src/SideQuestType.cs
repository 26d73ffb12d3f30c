/// <summary>
/// Kinds of side quest a level can hold; the data file names them by these words.
/// </summary>
public enum SideQuestType
{
    CLEAN_STATIONS,
    REPAIR_STATION,
    COLLECT_ITEMS,
    MOVE_ITEMS,
    PROTECT_VIP
}

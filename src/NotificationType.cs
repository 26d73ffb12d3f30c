/// <summary>
/// Kinds of in-level pop-up notice; the manager keeps at most one of each.
/// </summary>
public enum NotificationType
{
    LEVEL,
    SCORE,
    ACHIEVEMENT,
    ASSISTANT,
    ASSISTANT_COLLECTION,
    SIDEQUEST_COLLECTION
}

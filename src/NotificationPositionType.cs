/// <summary>
/// Screen corners where notices are shown, one at a time per corner.
/// </summary>
public enum NotificationPositionType
{
    UPPER_RIGHT,
    LOWER_RIGHT
}

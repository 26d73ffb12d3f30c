/// <summary>
/// What the hero is doing: standing, walking, working a station or whacking a zombie.
/// </summary>
public enum MainCharState
{
    IDLE,
    WALKING,
    WORKING,
    ATTACKING
}

/// <summary>
/// The three one-shot power-ups of the funeral home, in button order.
/// </summary>
public enum FunerariaPowerUpType
{
    CHAMOMILE,
    GRAMOPHONE,
    WEIGHT
}

/// <summary>
/// One bouquet spot: its flower and its local position under the bouquet.
/// </summary>
public struct FlowerPositions
{
	public UnityEngine.Vector3 position;
	public FlowerType type;
}

using UnityEngine;

/// <summary>
/// One bouquet spot: its flower and its local position under the bouquet.
/// </summary>
public struct FlowerPositions
{
	public Vector3 position;
	public FlowerType type;
}

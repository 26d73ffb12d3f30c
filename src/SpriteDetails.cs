/// <summary>
/// Names a sprite by its collection path and sprite name.
/// </summary>
public struct SpriteDetails
{
	public string _collection;
	public string _name;
}

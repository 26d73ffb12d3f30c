/// <summary>
/// States of a GMSpriteObject.
/// </summary>
public enum SpriteObjectState
{
	IDLE,
	ROTATING,
	TRANSLATING,
	SELECTED
}

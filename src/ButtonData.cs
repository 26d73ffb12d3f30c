/// <summary>
/// Sprite ids of a button's normal, hover and click looks and how much it grows on hover.
/// </summary>
public class ButtonData
{
	public string _ID;
	public int _normalSpriteId;
	public int _hoverSpriteId;
	public int _clickSpriteID;
	public float _hoverScale;
}

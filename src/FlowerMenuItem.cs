/// <summary>
/// One flower menu entry: its flower and whether the entry hides once it is placed right.
/// </summary>
public class FlowerMenuItem
{
	public FlowerType type;
	public bool hideOnCorrect;
}

/// <summary>
/// Shape of a brushing arrow.
/// </summary>
public enum ToothbrushDirectionType
{
	ARC,
	CIRCLE,
	ZIGZAG
}

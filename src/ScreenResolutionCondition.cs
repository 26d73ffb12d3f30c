/// <summary>
/// Layout class picked by ScreenManager from the monitor resolution.
/// </summary>
public enum ScreenResolutionCondition
{
	FREE_LAYOUT,
	EXACT_LAYOUT,
	SMALL_LAYOUT
}

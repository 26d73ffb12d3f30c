/// <summary>
/// Where a window is in its show/hide tween.
/// </summary>
public enum WindowState
{
	HIDDEN,
	ENTERING,
	NORMAL,
	LEAVING
}

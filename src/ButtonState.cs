/// <summary>
/// Look of a Button: its sprite and hover scale follow this state.
/// </summary>
public enum ButtonState
{
	NORMAL,
	HOVER,
	CLICK,
	DISABLED
}

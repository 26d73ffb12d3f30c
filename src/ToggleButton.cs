/// <summary>
/// On/off switch drawn by one sprite ("toggle_on" or "toggle_off"). Toggle flips the value and fires
/// _toggleEvent; SetValue only sets it.
/// </summary>
public class ToggleButton
{
	public delegate void ToggleEvent();
	public ToggleEvent _toggleEvent;
	public GMSprite _sprite;

	private bool _value;

	public ToggleButton(GMSprite sprite)
	{
		_sprite = sprite;
		SetValue(false);
	}

	public void Toggle()
	{
		SetValue(!_value);
		if (_toggleEvent != null)
		{
			_toggleEvent();
		}
	}

	public void SetValue(bool value)
	{
		_value = value;
		_sprite.SwitchSprite(_value ? "toggle_on" : "toggle_off");
	}

	public bool GetValue()
	{
		return _value;
	}
}

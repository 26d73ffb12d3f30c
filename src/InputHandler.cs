/// <summary>
/// Receives mouse events from InputManager in screen pixels; MouseDown and MouseUp return whether the
/// handler was hit.
/// </summary>
public interface InputHandler
{
	bool MouseDown(float x, float y);
	bool MouseUp(float x, float y);
	void MouseMove(float x, float y);
}

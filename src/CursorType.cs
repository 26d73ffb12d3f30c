/// <summary>
/// Custom cursor tools. NORMAL is not the first member, so the first SetCursor(NORMAL) in
/// CursorManager.Initialize does set the sprite ids.
/// </summary>
public enum CursorType
{
	BONE_FIX,
	CLIPPER,
	CROSSHAIR,
	DRAG,
	NORMAL,
	TOOTHBRUSH,
	WHACK
}

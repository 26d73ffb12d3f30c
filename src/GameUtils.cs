using System;

internal class GameUtils
{
	public GameUtils()
	{
	}

	public static float GetSlope(float x1, float y1, float x2, float y2)
	{
		return (y2 - y1) / (x2 - x1);
	}

	public static float GetSlope(UnityEngine.Vector2 pt1, UnityEngine.Vector2 pt2)
	{
		return (pt2.y - pt1.y) / (pt2.x - pt1.x);
	}

	public static float GetMovementX(float speed, float slope)
	{
		// Splits speed along a line of that slope; the result is never negative, so callers set
		// the direction. E.g. speed 5, slope 0.75 gives 4.
		return (float)Math.Sqrt(speed * speed / (1f + slope * slope));
	}

	public static float GetMovementY(float speed, float movementX)
	{
		// With the previous example, 5 and 4 give 3.
		return (float)Math.Sqrt(speed * speed - movementX * movementX);
	}

	public static float GetDistance(UnityEngine.Vector2 startpt, UnityEngine.Vector2 endpt)
	{
		float num = (endpt.x - startpt.x) * (endpt.x - startpt.x);
		float num2 = (endpt.y - startpt.y) * (endpt.y - startpt.y);
		return UnityEngine.Mathf.Sqrt(num + num2);
	}

	public static float GetSquaredDistance(UnityEngine.Vector2 startpt, UnityEngine.Vector2 endpt)
	{
		float num = (endpt.x - startpt.x) * (endpt.x - startpt.x);
		float num2 = (endpt.y - startpt.y) * (endpt.y - startpt.y);
		return num + num2;
	}

	public static bool ConsiderClick(float x1, float y1, float x2, float y2)
	{
		float num = x1 - x2;
		float num2 = y1 - y2;
		float num3 = 20f;
		if (num > 0f - num3 && num < num3 && num2 > 0f - num3 && num2 < num3)
		{
			return true;
		}
		return false;
	}
}

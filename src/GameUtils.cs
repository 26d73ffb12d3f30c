/*
 * Provides static 2D helpers for slopes, distances and click tests. GetMovementX and GetMovementY
 * work as a pair, splitting a speed into axis components along a slope.
 */
using System;
using UnityEngine;

internal class GameUtils
{
	public GameUtils()
	{
	}

	public static float GetSlope(float x1, float y1, float x2, float y2)
	{
		return (y2 - y1) / (x2 - x1);
	}

	public static float GetSlope(Vector2 pt1, Vector2 pt2)
	{
		return (pt2.y - pt1.y) / (pt2.x - pt1.x);
	}

	/// <summary>
	/// Returns the x share of speed along a line of the given slope, as speed / sqrt(1 + slope²).
	/// For example, speed 5 and slope 0.75 give sqrt(25 / 1.5625) = 4. The result is never
	/// negative, so the caller chooses the direction.
	/// </summary>
	public static float GetMovementX(float speed, float slope)
	{
		return (float)Math.Sqrt(speed * speed / (1f + slope * slope));
	}

	/// <summary>
	/// Takes the x share from GetMovementX and returns the rest of the speed. Continuing the
	/// example, sqrt(25 - 16) = 3.
	/// </summary>
	public static float GetMovementY(float speed, float movementX)
	{
		return (float)Math.Sqrt(speed * speed - movementX * movementX);
	}

	public static float GetDistance(Vector2 startpt, Vector2 endpt)
	{
		float dxSquared = (endpt.x - startpt.x) * (endpt.x - startpt.x);
		float dySquared = (endpt.y - startpt.y) * (endpt.y - startpt.y);
		return Mathf.Sqrt(dxSquared + dySquared);
	}

	public static float GetSquaredDistance(Vector2 startpt, Vector2 endpt)
	{
		float dxSquared = (endpt.x - startpt.x) * (endpt.x - startpt.x);
		float dySquared = (endpt.y - startpt.y) * (endpt.y - startpt.y);
		return dxSquared + dySquared;
	}

	public static bool ConsiderClick(float x1, float y1, float x2, float y2)
	{
		float dx = x1 - x2;
		float dy = y1 - y2;
		float tolerance = 20f;
		// The test is a square box, not a circle, and its bounds are strict: a difference of
		// exactly 20 on either axis is not a click.
		return dx > -tolerance && dx < tolerance && dy > -tolerance && dy < tolerance;
	}
}

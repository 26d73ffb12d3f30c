using UnityEngine;

/// <summary>
/// Logs an error when a condition the code relies on does not hold; the game carries on.
/// </summary>
public class Assertion
{
	public static void AssertNotNull(object obj, string name)
	{
		if (obj == null || (obj is Object && (Object)obj == null))
		{
			Debug.LogError("Assertion failed: " + name + " is null");
		}
	}

	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assertion failed: " + message);
		}
	}
}

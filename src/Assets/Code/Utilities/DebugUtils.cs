using UnityEngine;

public static class DebugUtils
{
	/// <summary>
	/// Logs an error with the message when the condition does not hold.
	/// </summary>
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assertion failed: " + message);
		}
	}
}

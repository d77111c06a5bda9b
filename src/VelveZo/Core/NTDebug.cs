using UnityEngine;

/// <summary>
/// Debug checks that log and go on.
/// </summary>
public static class NTDebug
{
	/// <summary>
	/// Logs the message as an error when the condition is false. Does not throw.
	/// </summary>
	public static void Assert(bool condition, string message)
	{
		if (!condition)
			Debug.LogError(message);
	}
}

using UnityEngine;

/// <summary>The game's log: errors go to the engine's error log.</summary>
public static class Logger
{
	public static void Error(string _message)
	{
		Debug.LogError(_message);
	}
}

// Stand-in for the Unity engine's Debug (UnityEngine): the log goes to the console, one line per message, warnings and
// errors marked. This is a release player, so isDebugBuild is false.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		static void Write(string level, object message)
		{
			Console.Out.WriteLine(level + (message == null ? "Null" : message.ToString()));
		}
	}
}

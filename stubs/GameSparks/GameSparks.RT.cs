// Stand-in for the GameSparks SDK's real-time parts (namespaces GameSparks.RT and GameSparksRT) and
// its cloud-code namespace (GameSparks.CloudScript). The game only imports these namespaces and uses
// nothing from them, so the stand-in holds a real-time session that never connects.
namespace GameSparks.RT
{
	/// <summary>A real-time session: never connected here.</summary>
	public class RTSession
	{
		public bool Connected
		{
			get { return false; }
		}
	}
}

namespace GameSparksRT
{
	/// <summary>The state of a real-time connection: there is none here.</summary>
	public enum GameSparksRTConnectionState
	{
		Disconnected
	}
}

namespace GameSparks.CloudScript
{
	/// <summary>The namespace the game imports; nothing from it is used.</summary>
	public static class CloudScriptNamespace
	{
	}
}

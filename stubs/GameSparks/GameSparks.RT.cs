// Stand-in for the GameSparks SDK's real-time parts (namespaces GameSparks.RT and GameSparksRT) and
// its cloud-code namespace (GameSparks.CloudScript). The game only imports these namespaces and uses
// nothing from them, so each holds a placeholder type.
namespace GameSparks.RT
{
	/// <summary>A real-time session; nothing from it is used.</summary>
	public class RTSession
	{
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

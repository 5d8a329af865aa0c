// Stand-in for the GameSparks SDK's global types: GameSparksSettings (the project's keys and build
// switches), GameSparksUnity (the MonoBehaviour the game puts in its scene: Init connects GS, and
// its Update hands the server's answers to the game, see GameSparks.Core.GS), PlatformBase (the
// platform services GS uses; the game's GameSparks.Platforms.DefaultPlatform overrides them),
// GameSparksTimer, and GameSparksWebSocket (the connection, here to the in-process server stand-in
// GameSparks.Server.GameSparksServer instead of a network socket).
using System;
using GameSparks.Core;
using GameSparks.Server;

public static class GameSparksSettings
{
	public static bool PreviewBuild { get; set; }
	public static bool DebugBuild { get; set; }
	public static string ApiKey { get; set; } = string.Empty;
	public static string ApiSecret { get; set; } = string.Empty;
}

public class GameSparksUnity : UnityEngine.MonoBehaviour
{
	public bool alreadtInitialized;

	/// <summary>Kept across scene loads: the connection outlives the scene that opened it (the game's
	/// PrefabForInstantiate looks for a surviving copy before making one).</summary>
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>Connects GS once (until alreadtInitialized is cleared), on the game's DefaultPlatform.</summary>
	public void Init()
	{
		if (alreadtInitialized)
		{
			return;
		}
		alreadtInitialized = true;
		// The platform class lives in the game's own assembly, so it is found by name.
		Type platformType = Type.GetType("GameSparks.Platforms.DefaultPlatform, Assembly-CSharp", true);
		GS.Initialise((PlatformBase)Activator.CreateInstance(platformType));
	}

	private void Update()
	{
		GS.DeliverPending();
	}
}

/// <summary>Platform services: the socket, the timer, the HMAC, and the signed-in player.</summary>
public abstract class PlatformBase
{
	public string UserId { get; set; }
	public string AuthToken { get; set; }

	public abstract IGameSparksTimer GetTimer();

	public abstract string MakeHmac(string stringToHmac, string secret);

	public abstract IGameSparksWebSocket GetSocket(string url, Action<string> messageReceived, Action closed, Action opened, Action<string> error);
}

public class GameSparksTimer : IGameSparksTimer
{
}

/// <summary>A connection to the in-process server stand-in: what is sent reaches the server at once,
/// and what the server sends comes back through messageReceived (GS queues it for a later frame).</summary>
public class GameSparksWebSocket : IGameSparksWebSocket
{
	private Action<string> _messageReceived;
	private Action _closed;
	private Action _opened;
	private GameSparksServer.Session _session;

	public void Initialize(string url, Action<string> messageReceived, Action closed, Action opened, Action<string> error)
	{
		_messageReceived = messageReceived;
		_closed = closed;
		_opened = opened;
	}

	public void Open()
	{
		_session = GameSparksServer.Instance.Connect(_messageReceived);
		if (_opened != null)
		{
			_opened();
		}
	}

	public void Close()
	{
		if (_session == null)
		{
			return;
		}
		GameSparksServer.Instance.Disconnect(_session);
		_session = null;
		if (_closed != null)
		{
			_closed();
		}
	}

	public void Send(string message)
	{
		if (_session != null)
		{
			GameSparksServer.Instance.Receive(_session, message);
		}
	}
}

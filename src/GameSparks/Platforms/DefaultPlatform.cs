/*
 * Supplies PlatformBase with plain implementations: a new GameSparksTimer for each GetTimer call,
 * HMAC delegated to GameSparksUtil, and a new web socket built on each call.
 */
using System;
using GameSparks.Core;

namespace GameSparks.Platforms
{
	public class DefaultPlatform : PlatformBase
	{
		public DefaultPlatform () : base ()
		{
			
		}
		
		public override IGameSparksTimer GetTimer ()
		{
			return new GameSparksTimer();
		}
		
		public override string MakeHmac (string stringToHmac, string secret)
		{
			return GameSparksUtil.MakeHmac(stringToHmac, secret);	
		}
		
		public override IGameSparksWebSocket GetSocket (string url, Action<string> messageReceived, 
			Action closed, Action opened, Action<string> error)
		{
			GameSparksWebSocket webSocket = new GameSparksWebSocket();
			// Initialize runs before the socket is returned, so the caller receives it already
			// wired to the url and callbacks.
			webSocket.Initialize(url, messageReceived, closed, opened, error);
			return webSocket;
		}
	}
}

/*
 * Maps the ".ScriptMessage_DEATHMATCH_MESSAGE" key in GSMessage.handlers to Create, which wraps
 * the GSData in this type. NotifyListeners then calls the static Listener with that instance.
 */
using System;
using GameSparks.Core;

// base class for this is of the following types
// GameSparks.Core.GSMessage
// GameSparks.Core.GSEvent
// GameSparks.Core.GSRequestData
// GameSparks.Core.GSResponseData
// GameSparks.Core.GSMessageHandler
// GameSparks.Core.GSTypedMessage
// GameSparks.Api.Messages.ScriptMessage


namespace GameSparks.Api.Messages
{
	public class ScriptMessage_DEATHMATCH_MESSAGE : ScriptMessage
	{
		public static System.Action<ScriptMessage_DEATHMATCH_MESSAGE> Listener;
		
		static ScriptMessage_DEATHMATCH_MESSAGE () {
			GSMessage.handlers.Add (".ScriptMessage_DEATHMATCH_MESSAGE", Create);
		}
		
		private static ScriptMessage_DEATHMATCH_MESSAGE Create(GSData data) 
		{
			ScriptMessage_DEATHMATCH_MESSAGE ret = new ScriptMessage_DEATHMATCH_MESSAGE (data);
			
			return ret;
		}

		/// <summary>
		/// Passes the data straight to the ScriptMessage constructor and stores nothing of its own.
		/// </summary>
		public ScriptMessage_DEATHMATCH_MESSAGE (GSData data) : base(data)
		{
		}
		
		public override void NotifyListeners()
		{
			// The null check keeps an unset Listener from throwing on invocation.
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}
}

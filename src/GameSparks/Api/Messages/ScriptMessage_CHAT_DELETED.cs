/*
 * Wraps the script message keyed ".ScriptMessage_CHAT_DELETED". Create, registered in
 * GSMessage.handlers, builds it from GSData, and NotifyListeners passes it to the static Listener.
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
	public class ScriptMessage_CHAT_DELETED : ScriptMessage
	{
		/// <summary>
		/// One slot shared by every instance; assigning it replaces the previous callback.
		/// </summary>
		public static System.Action<ScriptMessage_CHAT_DELETED> Listener;
		
		static ScriptMessage_CHAT_DELETED () {
			GSMessage.handlers.Add (".ScriptMessage_CHAT_DELETED", Create);
		}
		
		private static ScriptMessage_CHAT_DELETED Create(GSData data) 
		{
			ScriptMessage_CHAT_DELETED ret = new ScriptMessage_CHAT_DELETED (data);
			
			return ret;
		}

		public ScriptMessage_CHAT_DELETED (GSData data) : base(data)
		{
		}
		
		public override void NotifyListeners()
		{
			// With no Listener set, the message is dropped without error.
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}
}

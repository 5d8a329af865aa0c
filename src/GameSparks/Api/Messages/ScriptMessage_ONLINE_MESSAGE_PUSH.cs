/*
 * Gives the ".ScriptMessage_ONLINE_MESSAGE_PUSH" script message a type of its own. Create,
 * registered under that key, wraps the GSData, and NotifyListeners calls the static Listener with
 * the instance.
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
	public class ScriptMessage_ONLINE_MESSAGE_PUSH : ScriptMessage
	{
		/// <summary>
		/// Shared by all instances rather than held per message; a later assignment replaces an
		/// earlier one.
		/// </summary>
		public static System.Action<ScriptMessage_ONLINE_MESSAGE_PUSH> Listener;
		
		static ScriptMessage_ONLINE_MESSAGE_PUSH () {
			GSMessage.handlers.Add (".ScriptMessage_ONLINE_MESSAGE_PUSH", Create);
		}
		
		private static ScriptMessage_ONLINE_MESSAGE_PUSH Create(GSData data) 
		{
			ScriptMessage_ONLINE_MESSAGE_PUSH ret = new ScriptMessage_ONLINE_MESSAGE_PUSH (data);
			
			return ret;
		}

		public ScriptMessage_ONLINE_MESSAGE_PUSH (GSData data) : base(data)
		{
		}
		
		public override void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}
}

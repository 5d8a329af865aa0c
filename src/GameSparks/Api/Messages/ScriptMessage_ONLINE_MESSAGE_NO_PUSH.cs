/*
 * Wraps the ".ScriptMessage_ONLINE_MESSAGE_NO_PUSH" script message. Create, stored in
 * GSMessage.handlers by the static constructor, turns GSData into this type, and NotifyListeners
 * passes it to Listener.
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
	public class ScriptMessage_ONLINE_MESSAGE_NO_PUSH : ScriptMessage
	{
		public static System.Action<ScriptMessage_ONLINE_MESSAGE_NO_PUSH> Listener;
		
		static ScriptMessage_ONLINE_MESSAGE_NO_PUSH () {
			GSMessage.handlers.Add (".ScriptMessage_ONLINE_MESSAGE_NO_PUSH", Create);
		}
		
		/// <summary>
		/// Private; within this class it is reached only through the delegate placed in
		/// GSMessage.handlers.
		/// </summary>
		private static ScriptMessage_ONLINE_MESSAGE_NO_PUSH Create(GSData data) 
		{
			ScriptMessage_ONLINE_MESSAGE_NO_PUSH ret = new ScriptMessage_ONLINE_MESSAGE_NO_PUSH (data);
			
			return ret;
		}

		public ScriptMessage_ONLINE_MESSAGE_NO_PUSH (GSData data) : base(data)
		{
		}
		
		public override void NotifyListeners()
		{
			// If no Listener is set, NotifyListeners does nothing.
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}
}

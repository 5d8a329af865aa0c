/*
 * Typed form of the ".ScriptMessage_ONLINE_MESSAGE_BROADCAST" script message. The static
 * constructor adds Create to GSMessage.handlers under that key, Create builds the instance from
 * GSData, and NotifyListeners invokes the static Listener.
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
	public class ScriptMessage_ONLINE_MESSAGE_BROADCAST : ScriptMessage
	{
		public static System.Action<ScriptMessage_ONLINE_MESSAGE_BROADCAST> Listener;
		
		/// <summary>
		/// Runs only on first use of the type, so touching it, for example by setting Listener, is
		/// what puts the key in the table.
		/// </summary>
		static ScriptMessage_ONLINE_MESSAGE_BROADCAST () {
			GSMessage.handlers.Add (".ScriptMessage_ONLINE_MESSAGE_BROADCAST", Create);
		}
		
		private static ScriptMessage_ONLINE_MESSAGE_BROADCAST Create(GSData data) 
		{
			ScriptMessage_ONLINE_MESSAGE_BROADCAST ret = new ScriptMessage_ONLINE_MESSAGE_BROADCAST (data);
			
			return ret;
		}

		public ScriptMessage_ONLINE_MESSAGE_BROADCAST (GSData data) : base(data)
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

/*
 * Lets code subscribe to the ".ScriptMessage_MATCH_FINISHED" script message. Create, registered
 * under that key, wraps incoming GSData, and NotifyListeners delivers the instance to the static
 * Listener.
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
	public class ScriptMessage_MATCH_FINISHED : ScriptMessage
	{
		/// <summary>
		/// Static, so one callback serves all instances; set it with = to replace it, or += to
		/// chain several.
		/// </summary>
		public static System.Action<ScriptMessage_MATCH_FINISHED> Listener;
		
		static ScriptMessage_MATCH_FINISHED () {
			GSMessage.handlers.Add (".ScriptMessage_MATCH_FINISHED", Create);
		}
		
		private static ScriptMessage_MATCH_FINISHED Create(GSData data) 
		{
			ScriptMessage_MATCH_FINISHED ret = new ScriptMessage_MATCH_FINISHED (data);
			
			return ret;
		}

		public ScriptMessage_MATCH_FINISHED (GSData data) : base(data)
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

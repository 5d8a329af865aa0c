/*
 * Registers Create under ".ScriptMessage_ORBS_DONATED" so that matching GSData becomes this type.
 * NotifyListeners then hands that instance to the static Listener.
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
	public class ScriptMessage_ORBS_DONATED : ScriptMessage
	{
		public static System.Action<ScriptMessage_ORBS_DONATED> Listener;
		
		/// <summary>
		/// Runs once per type on first use, so nothing is registered until this class is
		/// referenced.
		/// </summary>
		static ScriptMessage_ORBS_DONATED () {
			GSMessage.handlers.Add (".ScriptMessage_ORBS_DONATED", Create);
		}
		
		private static ScriptMessage_ORBS_DONATED Create(GSData data) 
		{
			ScriptMessage_ORBS_DONATED ret = new ScriptMessage_ORBS_DONATED (data);
			
			return ret;
		}

		public ScriptMessage_ORBS_DONATED (GSData data) : base(data)
		{
		}
		
		public override void NotifyListeners()
		{
			// Skips the call when Listener is null.
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}
}

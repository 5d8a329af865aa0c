/*
 * Gives the script message keyed ".ScriptMessage_CLAN_WAR_EVENT" its own type. The handler table
 * calls Create with the GSData, and NotifyListeners forwards the result to the static Listener.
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
	public class ScriptMessage_CLAN_WAR_EVENT : ScriptMessage
	{
		public static System.Action<ScriptMessage_CLAN_WAR_EVENT> Listener;
		
		/// <summary>
		/// Registration happens in the static constructor, which runs once on first use of this
		/// type, not at program start.
		/// </summary>
		static ScriptMessage_CLAN_WAR_EVENT () {
			GSMessage.handlers.Add (".ScriptMessage_CLAN_WAR_EVENT", Create);
		}
		
		private static ScriptMessage_CLAN_WAR_EVENT Create(GSData data) 
		{
			ScriptMessage_CLAN_WAR_EVENT ret = new ScriptMessage_CLAN_WAR_EVENT (data);
			
			return ret;
		}

		public ScriptMessage_CLAN_WAR_EVENT (GSData data) : base(data)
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

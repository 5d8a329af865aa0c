/*
 * Typed wrapper for a script message. The static constructor registers Create in
 * GSMessage.handlers under this type's key, and NotifyListeners hands each built instance to the
 * single static Listener, if one is set.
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
	public class ScriptMessage_BANNED_MESSAGE : ScriptMessage
	{
		public static System.Action<ScriptMessage_BANNED_MESSAGE> Listener;
		
		/// <summary>
		/// Runs once, before the type is first used, so the handler key is registered only after
		/// something touches this class.
		/// </summary>
		static ScriptMessage_BANNED_MESSAGE () {
			GSMessage.handlers.Add (".ScriptMessage_BANNED_MESSAGE", Create);
		}
		
		private static ScriptMessage_BANNED_MESSAGE Create(GSData data) 
		{
			ScriptMessage_BANNED_MESSAGE ret = new ScriptMessage_BANNED_MESSAGE (data);
			
			return ret;
		}

		public ScriptMessage_BANNED_MESSAGE (GSData data) : base(data)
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

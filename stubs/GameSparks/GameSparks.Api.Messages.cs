// Stand-in for the GameSparks SDK's standard messages (GameSparks.Api.Messages): what the server
// pushes. Each class registers its factory in GSMessage.handlers (under its "@class") and calls its
// static Listener when a message of its kind arrives.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	/// <summary>A message sent by a server script; the game's ScriptMessage_XXX classes derive from it
	/// and register under ".ScriptMessage_" + the script's extCode.</summary>
	public class ScriptMessage : GSMessage
	{
		public static Action<ScriptMessage> Listener;

		static ScriptMessage()
		{
			handlers.Add(".ScriptMessage", data => new ScriptMessage(data));
		}

		public ScriptMessage(GSData data) : base(data)
		{
		}

		public GSData Data
		{
			get { return response.GetGSData("data"); }
		}

		public override void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}

	public class UploadCompleteMessage : GSMessage
	{
		public static Action<UploadCompleteMessage> Listener;

		static UploadCompleteMessage()
		{
			handlers.Add(".UploadCompleteMessage", data => new UploadCompleteMessage(data));
		}

		public UploadCompleteMessage(GSData data) : base(data)
		{
		}

		public string UploadId
		{
			get { return response.GetString("uploadId"); }
		}

		public _UploadData UploadData
		{
			get
			{
				GSData data = response.GetGSData("uploadData");
				return data == null ? null : new _UploadData(data);
			}
		}

		public override void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}

		/// <summary>What the server knows of the uploaded file.</summary>
		public class _UploadData : GSTypedResponse
		{
			public _UploadData(GSData data) : base(data)
			{
			}

			public string FileName
			{
				get { return response.GetString("fileName"); }
			}
		}
	}

	public class TeamChatMessage : GSMessage
	{
		public static Action<TeamChatMessage> Listener;

		static TeamChatMessage()
		{
			handlers.Add(".TeamChatMessage", data => new TeamChatMessage(data));
		}

		public TeamChatMessage(GSData data) : base(data)
		{
		}

		public string ChatMessageId
		{
			get { return response.GetString("chatMessageId"); }
		}

		public string FromId
		{
			get { return response.GetString("fromId"); }
		}

		public string Message
		{
			get { return response.GetString("message"); }
		}

		public string TeamType
		{
			get { return response.GetString("teamType"); }
		}

		public string Who
		{
			get { return response.GetString("who"); }
		}

		public override void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}

	/// <summary>Sent when the same player signs in on another connection.</summary>
	public class SessionTerminatedMessage : GSMessage
	{
		public static Action<SessionTerminatedMessage> Listener;

		static SessionTerminatedMessage()
		{
			handlers.Add(".SessionTerminatedMessage", data => new SessionTerminatedMessage(data));
		}

		public SessionTerminatedMessage(GSData data) : base(data)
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

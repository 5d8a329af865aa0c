// Stand-in for the game's GameSparks backend (see GameSparksServer.cs): the players' inboxes and push flags.
//   - DELIVER_DIRECT_MESSAGE (playerIDs, comma separated) and BROADCAST_MESSAGE (every player) keep messageText in
//     each target's inbox as an "OnlineMessage"; with delaySeconds above 0 it is held until then, otherwise it is
//     pushed at once (ONLINE_MESSAGE_PUSH, data.extra). Orb donations (GameSparksServer.Clans.cs) and clan war results
//     (GameSparksServer.ClanWars.cs) land in the same inboxes under their own types.
//   - GET_IMPORTANT_MESSAGES (entryCount, offset, type or "null", includeConsumed) answers scriptData.messages
//     [{id, message, type}], newest first, the message text with its "seen" and "actionPerformed" fields set from
//     the inbox; SET_IMPORTANT_MESSAGE_STATE (messageId, or type and timestamp; seen, consumed, deleted: 1 sets,
//     0 clears, -1 keeps) and DELETE_OLD_MESSAGES (expiryDays, consumedDays, typeFilter) update the inbox;
//     SENT_BATCH_MESSAGES (type) lists it in the batch form [{_id: {$oid}, type, seen, consumed, form}], the form
//     holding the message's own fields, its text as "extra" and an orb donation's amount as "orbsDonated".
//   - SET_PUSH_MESSAGE_FLAG (key, state 1/0) and GET_PUSH_MESSAGE_FLAG (key: isSubscribed, absent until set).
//   - TEST_PUSH_MESSAGE (admin): pushes messageText to targetPlayerId's sessions without keeping it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Server
{
	public partial class GameSparksServer
	{
		/// <summary>A message kept for a player (an "important message").</summary>
		public class InboxMessage
		{
			public string Id;
			public string Type;
			public string Text;
			public bool Seen;
			public bool Consumed;
			/// <summary>When it is (or is to be) delivered, ms since 1970.</summary>
			public long Time;
		}

		private const string OnlineMessageType = "OnlineMessage";

		/// <summary>Each player's inbox by player id, oldest first.</summary>
		[JsonProperty] public readonly Dictionary<string, List<InboxMessage>> Inboxes = new Dictionary<string, List<InboxMessage>>();

		private void RegisterMessageHandlers()
		{
			Events["DELIVER_DIRECT_MESSAGE"] = DeliverDirectMessage;
			Events["BROADCAST_MESSAGE"] = (session, request) =>
			{
				long time = Now() + (request.GetLong("delaySeconds") ?? 0) * 1000L;
				foreach (Player player in Players.ToList())
				{
					Deliver(player, OnlineMessageType, request.GetString("messageText"), time, true);
				}
				return null;
			};
			Events["GET_IMPORTANT_MESSAGES"] = GetImportantMessages;
			Events["SET_IMPORTANT_MESSAGE_STATE"] = SetImportantMessageState;
			Events["DELETE_OLD_MESSAGES"] = DeleteOldMessages;
			Events["SENT_BATCH_MESSAGES"] = SentBatchMessages;
			Events["SET_PUSH_MESSAGE_FLAG"] = (session, request) =>
			{
				session.Player.PushFlags[request.GetString("key") ?? string.Empty] = (request.GetLong("state") ?? 0) == 1;
				return null;
			};
			Events["GET_PUSH_MESSAGE_FLAG"] = (session, request) =>
			{
				bool subscribed;
				return ScriptData(session.Player.PushFlags.TryGetValue(request.GetString("key") ?? string.Empty, out subscribed)
					? new Dictionary<string, object> { { "isSubscribed", subscribed } }
					: new Dictionary<string, object>());
			};
			Events["TEST_PUSH_MESSAGE"] = (session, request) =>
			{
				Player target = FindPlayer(request.GetString("targetPlayerId"));
				if (target == null)
				{
					return Error("targetPlayerId", "NOT_FOUND");
				}
				SendMessage(target, ScriptMessage("ONLINE_MESSAGE_PUSH", new Dictionary<string, object> { { "extra", request.GetString("messageText") } }));
				return null;
			};
			AdminEvents.Add("TEST_PUSH_MESSAGE");
		}

		/// <summary>
		/// Keeps a message in the player's inbox, to be delivered at time (ms since 1970); an online message that is due
		/// is pushed (ONLINE_MESSAGE_PUSH, data.extra) to the player's sessions.
		/// </summary>
		public InboxMessage Deliver(Player player, string type, string text, long time, bool push)
		{
			List<InboxMessage> inbox;
			if (!Inboxes.TryGetValue(player.Id, out inbox))
			{
				inbox = new List<InboxMessage>();
				Inboxes[player.Id] = inbox;
			}
			InboxMessage message = new InboxMessage { Id = NewId("message"), Type = type, Text = text, Time = time };
			inbox.Add(message);
			if (push && time <= Now())
			{
				Dictionary<string, object> pushed = ScriptMessage("ONLINE_MESSAGE_PUSH", new Dictionary<string, object> { { "extra", text } });
				pushed["messageId"] = message.Id;
				SendMessage(player, pushed);
			}
			return message;
		}

		/// <summary>The player's inbox: the messages due by now, or all of them.</summary>
		private List<InboxMessage> InboxOf(Player player, bool dueOnly = true)
		{
			List<InboxMessage> inbox;
			if (!Inboxes.TryGetValue(player.Id, out inbox))
			{
				return new List<InboxMessage>();
			}
			long now = Now();
			return dueOnly ? inbox.Where(m => m.Time <= now).ToList() : inbox;
		}

		private static bool OfType(InboxMessage message, string type)
		{
			return string.IsNullOrEmpty(type) || type == "null" || message.Type == type;
		}

		/// <summary>DELIVER_DIRECT_MESSAGE: messageText to each of playerIDs (comma separated), after delaySeconds.</summary>
		private Dictionary<string, object> DeliverDirectMessage(Session session, GSData request)
		{
			List<Player> targets = (request.GetString("playerIDs") ?? string.Empty)
				.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(id => FindPlayer(id.Trim()))
				.ToList();
			if (targets.Count == 0 || targets.Contains(null))
			{
				return Error("playerIDs", "NOT_FOUND");
			}
			long time = Now() + (request.GetLong("delaySeconds") ?? 0) * 1000L;
			foreach (Player target in targets)
			{
				Deliver(target, OnlineMessageType, request.GetString("messageText"), time, true);
			}
			return null;
		}

		/// <summary>The message text as a JSON object, or null when it is not one.</summary>
		private static JObject TextObject(InboxMessage message)
		{
			try
			{
				JsonTextReader reader = new JsonTextReader(new StringReader(message.Text ?? string.Empty)) { DateParseHandling = DateParseHandling.None };
				return JObject.Load(reader);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>The message text with its "seen" and "actionPerformed" fields set from the inbox (when it is a JSON object).</summary>
		private static string TextWithState(InboxMessage message)
		{
			JObject json = TextObject(message);
			if (json == null)
			{
				return message.Text;
			}
			json["seen"] = message.Seen;
			json["actionPerformed"] = message.Consumed;
			return json.ToString(Formatting.None);
		}

		/// <summary>GET_IMPORTANT_MESSAGES: a page of the caller's inbox, newest first, as scriptData.messages [{id, message}].</summary>
		private Dictionary<string, object> GetImportantMessages(Session session, GSData request)
		{
			string type = request.GetString("type");
			bool includeConsumed = (request.GetLong("includeConsumed") ?? 0) != 0;
			int offset = (int)(request.GetLong("offset") ?? 0);
			int count = (int)(request.GetLong("entryCount") ?? 50);
			List<object> messages = Enumerable.Reverse(InboxOf(session.Player))
				.Where(m => OfType(m, type) && (includeConsumed || !m.Consumed))
				.Skip(offset)
				.Take(count)
				.Select(m => (object)new Dictionary<string, object> { { "id", m.Id }, { "message", TextWithState(m) }, { "type", m.Type } })
				.ToList();
			return ScriptData(new Dictionary<string, object> { { "messages", messages } });
		}

		/// <summary>
		/// SET_IMPORTANT_MESSAGE_STATE: the message messageId (or, with messageId "null", the messages of
		/// type sent up to timestamp); seen, consumed and deleted: 1 sets, 0 clears, -1 keeps.
		/// </summary>
		private Dictionary<string, object> SetImportantMessageState(Session session, GSData request)
		{
			List<InboxMessage> inbox = InboxOf(session.Player, false);
			string messageId = request.GetString("messageId");
			List<InboxMessage> targets;
			if (!string.IsNullOrEmpty(messageId) && messageId != "null")
			{
				targets = inbox.Where(m => m.Id == messageId).ToList();
			}
			else
			{
				long timestamp = request.GetLong("timestamp") ?? 0;
				string type = request.GetString("type");
				targets = inbox.Where(m => OfType(m, type) && m.Time <= timestamp).ToList();
			}
			if (targets.Count == 0)
			{
				return Error("messageId", "NOT_FOUND");
			}
			long seen = request.GetLong("seen") ?? -1;
			long consumed = request.GetLong("consumed") ?? -1;
			long deleted = request.GetLong("deleted") ?? -1;
			foreach (InboxMessage message in targets)
			{
				if (seen >= 0)
				{
					message.Seen = seen == 1;
				}
				if (consumed >= 0)
				{
					message.Consumed = consumed == 1;
				}
				if (deleted == 1)
				{
					inbox.Remove(message);
				}
			}
			return null;
		}

		/// <summary>DELETE_OLD_MESSAGES: drops the caller's messages older than expiryDays, and consumed ones older than consumedDays.</summary>
		private Dictionary<string, object> DeleteOldMessages(Session session, GSData request)
		{
			long now = Now();
			long expiry = (request.GetLong("expiryDays") ?? 0) * 86400000L;
			long consumedExpiry = (request.GetLong("consumedDays") ?? 0) * 86400000L;
			string type = request.GetString("typeFilter");
			InboxOf(session.Player, false).RemoveAll(m => OfType(m, type) && m.Time <= now && (now - m.Time > expiry || (m.Consumed && now - m.Time > consumedExpiry)));
			return null;
		}

		/// <summary>SENT_BATCH_MESSAGES: the caller's messages of type in the batch form (see the header).</summary>
		private Dictionary<string, object> SentBatchMessages(Session session, GSData request)
		{
			string type = request.GetString("type");
			List<object> result = InboxOf(session.Player)
				.Where(m => OfType(m, type))
				.Select(m =>
				{
					JObject json = TextObject(m);
					Dictionary<string, object> form = json == null ? new Dictionary<string, object>() : (Dictionary<string, object>)GSJson.FromToken(json);
					form["extra"] = m.Text;
					if (form.ContainsKey("amount"))
					{
						form["orbsDonated"] = form["amount"];
					}
					return (object)new Dictionary<string, object>
					{
						{ "_id", ObjectId(m.Id) },
						{ "type", m.Type },
						{ "seen", m.Seen },
						{ "consumed", m.Consumed },
						{ "form", form }
					};
				})
				.ToList();
			return ScriptData(new Dictionary<string, object> { { "result", result } });
		}
	}
}

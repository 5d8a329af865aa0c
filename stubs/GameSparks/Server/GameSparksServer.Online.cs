// Stand-in for the game's online cloud-code scripts on its GameSparks backend (clans, clan chat,
// online messages and gifts, leaderboards, clan wars), in the in-process server (see
// GameSparksServer.cs). Everything is kept for the run only. What the game posts and reads back:
//   - clans: CreateTeamRequest keeps the script data it is sent (description, banner, isOpen, minFame,
//     language). GET_CLAN_LIST (entryCount, offset, nameFilter, "null" for all) answers scriptData.teams
//     and scriptData.extraData[teamId]; GetTeamRequest answers the team with its members' stats and
//     scriptData.extraData[teamId]; GET_MY_TEAM answers scriptData.teams and scriptData.extra (the
//     clan's data and parallel lists of the members' level, fame, power, icon and last activity).
//     JoinTeamRequest joins an open clan; a closed one keeps a join request and answers the error
//     PERMISSION_REQUIRED (a player already in another clan gets MAX_MEMBERSHIP_REACHED). The owner
//     can MIGRATE_CLAN_MASTER (and leave), KICK_FROM_CLAN and SET_CLAN_ROLE; members MODIFY_CLAN_DATA.
//     Member stats come from the saved user info (fame, level, playerPower).
//   - clan chat: SendTeamChatMessage / ListTeamChat (GameSparksServer.cs); CLAN_CHAT_DELETE_MESSAGE
//     (by the author or the owner) removes a message and pushes CHAT_DELETED to the members;
//     CLAN_CHAT_UPDATE_LAST_SEEN stamps the caller, and GET_MY_TEAM tells hasUnseenMessages from it.
//   - online messages: DELIVER_DIRECT_MESSAGE (playerIDs, comma separated) and BROADCAST_MESSAGE keep
//     messageText in each target's inbox as an "OnlineMessage" and push it (ONLINE_MESSAGE_PUSH,
//     data.extra). GET_IMPORTANT_MESSAGES (entryCount, offset, type or "null", includeConsumed) answers
//     scriptData.messages [{id, message}], the message text with its "seen" and "actionPerformed"
//     fields set from the inbox; SET_IMPORTANT_MESSAGE_STATE (messageId, or type and timestamp; seen,
//     consumed, deleted: 1 sets, 0 clears, -1 keeps) and DELETE_OLD_MESSAGES update the inbox;
//     SENT_BATCH_MESSAGES (type) lists the same inbox in the batch form.
//   - leaderboards: AROUND_DIFFICULTY_LEADERBOARD_REQUEST picks the entries of lbShortCode whose SCORE2 is
//     nearest matchmakingPower (the caller and, with useShield 1, shielded players left out);
//     ADD_BRIEF_SHIELD shields a defender for BriefShieldMinutes; LeaderboardDataRequest for
//     CLAN_RANKING(_QUARANTINE) ranks the clans by their members' fame.
//   - CHECK_SEASON_END: no season ends here (an empty success). CHANGE_USER_NAME, ADMIN_GET_GAME_DATA.
//   - clan wars: no clan war is ever running here, so CLAN_WARS_GET_DETAILS and CLAN_WARS_PERFORM_ATTACK
//     answer the error NO_CLAN_WAR and CLAN_WARS_GET_MATCH_HISTORY an empty history.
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
			public long Time;
		}

		/// <summary>How long ADD_BRIEF_SHIELD keeps a defender out of matchmaking.</summary>
		public const int BriefShieldMinutes = 5;

		private const string ClanType = "CLAN";
		private const string OnlineMessageType = "OnlineMessage";

		/// <summary>Each player's inbox by player id, oldest first.</summary>
		public readonly Dictionary<string, List<InboxMessage>> Inboxes = new Dictionary<string, List<InboxMessage>>();
		/// <summary>Shield end (ms since 1970) by player id.</summary>
		public readonly Dictionary<string, long> Shields = new Dictionary<string, long>();
		/// <summary>Last look at the clan chat (ms since 1970) by player id.</summary>
		public readonly Dictionary<string, long> ChatLastSeen = new Dictionary<string, long>();
		/// <summary>Pending join requests of closed clans: team id to (player id, ms since 1970).</summary>
		public readonly Dictionary<string, Dictionary<string, long>> JoinRequests = new Dictionary<string, Dictionary<string, long>>();

		private void RegisterOnlineHandlers()
		{
			Requests["GetTeamRequest"] = GetClanTeam;
			Requests["JoinTeamRequest"] = JoinClanTeam;
			Handler leaderboardData = Requests["LeaderboardDataRequest"];
			Requests["LeaderboardDataRequest"] = (session, request) =>
			{
				string shortCode = request.GetString("leaderboardShortCode");
				return shortCode == "CLAN_RANKING" || shortCode == "CLAN_RANKING_QUARANTINE" ? ClanRanking(session, request) : leaderboardData(session, request);
			};

			Events["GET_CLAN_LIST"] = GetClanList;
			Events["GET_MY_TEAM"] = GetMyTeam;
			Events["MIGRATE_CLAN_MASTER"] = MigrateClanMaster;
			Events["KICK_FROM_CLAN"] = (session, request) =>
			{
				Team team = ClanById(request.GetString("teamID"));
				Player target = FindPlayer(request.GetString("targetPlayerID"));
				if (team == null || team.Owner != session.Player || target == null || target == team.Owner || !team.Members.Remove(target))
				{
					return Error("teamID", "NOT_ALLOWED");
				}
				return null;
			};
			Events["SET_CLAN_ROLE"] = (session, request) =>
			{
				Team team = ClanById(request.GetString("teamId"));
				Player target = FindPlayer(request.GetString("targetPlayerId"));
				if (team == null || team.Owner != session.Player || target == null || !team.Members.Contains(target))
				{
					return Error("teamId", "NOT_ALLOWED");
				}
				Roles(team)[target.Id] = request.GetString("role");
				return null;
			};
			Events["MODIFY_CLAN_DATA"] = (session, request) =>
			{
				Team team = ClanById(request.GetString("teamID"));
				if (team == null || !team.Members.Contains(session.Player))
				{
					return Error("teamID", "NOT_ALLOWED");
				}
				team.Name = request.GetString("teamName") ?? team.Name;
				team.Data["description"] = request.GetString("teamDescription");
				team.Data["banner"] = request.GetString("banner");
				team.Data["isOpen"] = (request.GetLong("isOpen") ?? 1) != 0;
				team.Data["minFame"] = request.GetLong("minFame") ?? 0;
				team.Data["language"] = request.GetString("languageCode");
				return null;
			};
			Events["CLAN_CHAT_DELETE_MESSAGE"] = DeleteClanChat;
			Events["CLAN_CHAT_UPDATE_LAST_SEEN"] = (session, request) =>
			{
				ChatLastSeen[session.Player.Id] = Now();
				return null;
			};

			Events["DELIVER_DIRECT_MESSAGE"] = DeliverDirectMessage;
			Events["BROADCAST_MESSAGE"] = (session, request) =>
			{
				foreach (Player player in Players.ToList())
				{
					Deliver(player, OnlineMessageType, request.GetString("messageText"));
				}
				return null;
			};
			Events["GET_IMPORTANT_MESSAGES"] = GetImportantMessages;
			Events["SET_IMPORTANT_MESSAGE_STATE"] = SetImportantMessageState;
			Events["DELETE_OLD_MESSAGES"] = DeleteOldMessages;
			Events["SENT_BATCH_MESSAGES"] = SentBatchMessages;

			Events["AROUND_DIFFICULTY_LEADERBOARD_REQUEST"] = AroundDifficultyLeaderboard;
			Events["ADD_BRIEF_SHIELD"] = (session, request) =>
			{
				Player defender = FindPlayer(request.GetString("defenderId"));
				if (defender == null)
				{
					return Error("defenderId", "NOT_FOUND");
				}
				Shields[defender.Id] = Now() + BriefShieldMinutes * 60000L;
				return null;
			};
			Events["CHECK_SEASON_END"] = (session, request) => null;
			Events["CHANGE_USER_NAME"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("targetPlayerId"));
				if (player == null)
				{
					return Error("targetPlayerId", "NOT_FOUND");
				}
				player.DisplayName = request.GetString("customUserName");
				return null;
			};
			Events["ADMIN_GET_GAME_DATA"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("playerID"));
				if (player == null)
				{
					return Error("playerID", "NOT_FOUND");
				}
				Dictionary<string, object> info = new Dictionary<string, object>(player.UserInfo);
				info["playerID"] = player.Id;
				return ScriptData(new Dictionary<string, object> { { "playerData", info } });
			};

			Events["CLAN_WARS_GET_DETAILS"] = (session, request) => Error("teamId", "NO_CLAN_WAR");
			Events["CLAN_WARS_PERFORM_ATTACK"] = (session, request) => Error("teamId", "NO_CLAN_WAR");
			Events["CLAN_WARS_GET_MATCH_HISTORY"] = (session, request) =>
				ScriptData(new Dictionary<string, object> { { "ClanWarHistory", new List<object>() } });
		}

		private static long Now()
		{
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}

		private bool IsOnline(Player player)
		{
			return _sessions.Any(s => s.Player == player);
		}

		#region Clans

		private static int Stat(Player player, string key)
		{
			return (int)(new GSData(player.UserInfo).GetLong(key) ?? 0);
		}

		private Team ClanOf(Player player)
		{
			return Teams.Values.FirstOrDefault(t => t.Type == ClanType && t.Members.Contains(player));
		}

		private Team ClanById(string teamId)
		{
			Team team;
			return Teams.TryGetValue(teamId ?? string.Empty, out team) && team.Type == ClanType ? team : null;
		}

		/// <summary>The roles given with SET_CLAN_ROLE (player id to role name), kept in the team's data.</summary>
		private static Dictionary<string, string> Roles(Team team)
		{
			object roles;
			if (!team.Data.TryGetValue("roles", out roles) || !(roles is Dictionary<string, string>))
			{
				roles = new Dictionary<string, string>();
				team.Data["roles"] = roles;
			}
			return (Dictionary<string, string>)roles;
		}

		/// <summary>MIGRATE_CLAN_MASTER: the owner hands the clan to a member, and leaves it when leaveClanOnSuccess is 1.</summary>
		private Dictionary<string, object> MigrateClanMaster(Session session, GSData request)
		{
			Team team = ClanById(request.GetString("teamID"));
			Player target = FindPlayer(request.GetString("targetPlayerID"));
			if (team == null || team.Owner != session.Player || target == null || !team.Members.Contains(target))
			{
				return Error("teamID", "NOT_ALLOWED");
			}
			team.Owner = target;
			Roles(team).Remove(target.Id);
			if ((request.GetLong("leaveClanOnSuccess") ?? 0) == 1)
			{
				team.Members.Remove(session.Player);
				Roles(team).Remove(session.Player.Id);
			}
			return null;
		}

		/// <summary>The clan's own data as the game reads it (description, banner, isOpen, minRank, totals, memberCount...).</summary>
		private static Dictionary<string, object> ClanExtra(Team team)
		{
			GSData data = new GSData(team.Data);
			return new Dictionary<string, object>
			{
				{ "description", data.GetString("description") },
				{ "banner", data.GetString("banner") },
				{ "language", data.GetString("language") },
				{ "isOpen", data.GetBoolean("isOpen") ?? true },
				{ "minRank", data.GetLong("minFame") ?? 0 },
				{ "totalRank", (long)team.Members.Sum(m => Stat(m, "fame")) },
				{ "totalPower", (long)team.Members.Sum(m => Stat(m, "playerPower")) },
				{ "memberCount", (long)team.Members.Count },
				{ "xp", data.GetLong("xp") ?? 0 },
				{ "clanFame", (long)team.Members.Sum(m => Stat(m, "fame")) },
				{ "roles", Roles(team).Select(r => (object)new Dictionary<string, object> { { "playerID", r.Key }, { "role", r.Value } }).ToList() }
			};
		}

		private Dictionary<string, object> MemberData(Player player)
		{
			return new Dictionary<string, object>
			{
				{ "id", player.Id },
				{ "displayName", player.DisplayName },
				{ "online", IsOnline(player) },
				{ "scriptData", new Dictionary<string, object>
					{
						{ "fame", (long)Stat(player, "fame") },
						{ "level", (long)Stat(player, "level") },
						{ "playerPower", (long)Stat(player, "playerPower") }
					}
				}
			};
		}

		private Dictionary<string, object> ClanTeamData(Team team)
		{
			Dictionary<string, object> teamData = TeamData(team);
			teamData["members"] = team.Members.Select(m => (object)MemberData(m)).ToList();
			return teamData;
		}

		/// <summary>GetTeamRequest: the team with its members' stats in "teams", its data in scriptData.extraData[teamId].</summary>
		private Dictionary<string, object> GetClanTeam(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null)
			{
				return Error("team", "INVALID");
			}
			Dictionary<string, object> answer = ClanTeamData(team);
			answer["teams"] = new List<object> { ClanTeamData(team) };
			answer["scriptData"] = new Dictionary<string, object> { { "extraData", new Dictionary<string, object> { { team.Id, ClanExtra(team) } } } };
			return answer;
		}

		/// <summary>JoinTeamRequest: joins an open clan; a closed one keeps a join request and answers PERMISSION_REQUIRED.</summary>
		private Dictionary<string, object> JoinClanTeam(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null)
			{
				return Error("teamId", "INVALID");
			}
			Team current = ClanOf(session.Player);
			if (team.Type == ClanType && current != null && current != team)
			{
				return Error("MAX_MEMBERSHIP_REACHED", current.Id);
			}
			if (team.Type == ClanType && !team.Members.Contains(session.Player) && new GSData(team.Data).GetBoolean("isOpen") == false)
			{
				Dictionary<string, long> requests;
				if (!JoinRequests.TryGetValue(team.Id, out requests))
				{
					requests = new Dictionary<string, long>();
					JoinRequests[team.Id] = requests;
				}
				requests[session.Player.Id] = Now();
				return Error("PERMISSION_REQUIRED", team.Id);
			}
			if (!team.Members.Contains(session.Player))
			{
				team.Members.Add(session.Player);
			}
			return TeamData(team);
		}

		/// <summary>GET_CLAN_LIST: the clans whose name holds nameFilter ("null" for all), a page of them, with the caller's join requests.</summary>
		private Dictionary<string, object> GetClanList(Session session, GSData request)
		{
			string filter = request.GetString("nameFilter");
			int offset = (int)(request.GetLong("offset") ?? 0);
			int count = (int)(request.GetLong("entryCount") ?? 50);
			List<Team> clans = Teams.Values
				.Where(t => t.Type == ClanType && (string.IsNullOrEmpty(filter) || filter == "null" || (t.Name ?? string.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))
				.Skip(offset)
				.Take(count)
				.ToList();
			Dictionary<string, object> extraData = new Dictionary<string, object>();
			foreach (Team clan in clans)
			{
				extraData[clan.Id] = ClanExtra(clan);
			}
			List<object> joinRequests = new List<object>();
			foreach (KeyValuePair<string, Dictionary<string, long>> pair in JoinRequests)
			{
				long time;
				if (pair.Value.TryGetValue(session.Player.Id, out time))
				{
					joinRequests.Add(new Dictionary<string, object> { { "teamID", pair.Key }, { "time", time } });
				}
			}
			return ScriptData(new Dictionary<string, object>
			{
				{ "teams", clans.Select(t => (object)TeamData(t)).ToList() },
				{ "extraData", extraData },
				{ "joinRequests", joinRequests }
			});
		}

		/// <summary>GET_MY_TEAM: the caller's clan in scriptData.teams, its data and its members' stats in scriptData.extra.</summary>
		private Dictionary<string, object> GetMyTeam(Session session, GSData request)
		{
			Team team = ClanOf(session.Player);
			if (team == null)
			{
				return ScriptData(new Dictionary<string, object> { { "teams", new List<object>() }, { "extra", new Dictionary<string, object>() } });
			}
			long now = Now();
			long lastSeen;
			ChatLastSeen.TryGetValue(session.Player.Id, out lastSeen);
			Dictionary<string, object> extra = ClanExtra(team);
			extra["time"] = (double)now;
			extra["hasUnseenMessages"] = team.Chat.Any(c => (string)c["fromId"] != session.Player.Id && Convert.ToInt64(c["when"]) > lastSeen);
			extra["playerLevel"] = team.Members.Select(m => (object)(long)Stat(m, "level")).ToList();
			extra["playerFame"] = team.Members.Select(m => (object)(long)Stat(m, "fame")).ToList();
			extra["playerPower"] = team.Members.Select(m => (object)(long)Stat(m, "playerPower")).ToList();
			extra["playerIcon"] = team.Members.Select(m => (object)0L).ToList();
			extra["playerActivity"] = team.Members.Select(m => (object)(double)(IsOnline(m) ? now : new GSData(m.UserInfo).GetLong("time") ?? now)).ToList();
			return ScriptData(new Dictionary<string, object>
			{
				{ "teams", new List<object> { ClanTeamData(team) } },
				{ "extra", extra },
				{ "upToDate", false }
			});
		}

		/// <summary>CLAN_CHAT_DELETE_MESSAGE: by its author or the clan's owner; the members get a CHAT_DELETED push.</summary>
		private Dictionary<string, object> DeleteClanChat(Session session, GSData request)
		{
			Team team = FindTeam(request);
			string messageId = request.GetString("messageId");
			Dictionary<string, object> chat = team == null ? null : team.Chat.FirstOrDefault(c => (string)c["id"] == messageId);
			if (chat == null)
			{
				return Error("messageId", "NOT_FOUND");
			}
			if ((string)chat["fromId"] != session.Player.Id && team.Owner != session.Player)
			{
				return Error("messageId", "NOT_ALLOWED");
			}
			team.Chat.Remove(chat);
			foreach (Player member in team.Members)
			{
				SendMessage(member, ScriptMessage("CHAT_DELETED", new Dictionary<string, object> { { "messageId", messageId }, { "teamId", team.Id } }));
			}
			return null;
		}

		/// <summary>LeaderboardDataRequest for the clan ranking: clans by their members' fame, best first.</summary>
		private Dictionary<string, object> ClanRanking(Session session, GSData request)
		{
			List<Team> clans = Teams.Values.Where(t => t.Type == ClanType)
				.OrderByDescending(t => t.Members.Sum(m => Stat(m, "fame")))
				.ToList();
			int count = (int)(request.GetLong("entryCount") ?? clans.Count);
			List<object> data = new List<object>();
			Dictionary<string, object> extraData = new Dictionary<string, object>();
			for (int i = 0; i < clans.Count && i < count; i++)
			{
				Dictionary<string, object> extra = ClanExtra(clans[i]);
				data.Add(new Dictionary<string, object>
				{
					{ "teamId", clans[i].Id },
					{ "teamName", clans[i].Name },
					{ "rank", (long)(i + 1) },
					{ "LAST-totalFame", extra["totalRank"] },
					{ "LAST-xp", extra["xp"] }
				});
				extraData[clans[i].Id] = extra;
			}
			GSData scriptData = request.GetGSData("scriptData");
			string teamId = scriptData == null ? null : scriptData.GetString("teamId");
			extraData["playerTeamRanking"] = (long)(clans.FindIndex(t => t.Id == teamId) + 1);
			return new Dictionary<string, object>
			{
				{ "leaderboardShortCode", request.GetString("leaderboardShortCode") },
				{ "data", data },
				{ "scriptData", new Dictionary<string, object> { { "extraData", extraData } } }
			};
		}

		#endregion

		#region Online messages

		private Dictionary<string, object> ScriptMessage(string extCode, Dictionary<string, object> data)
		{
			return new Dictionary<string, object>
			{
				{ "@class", ".ScriptMessage" },
				{ "extCode", extCode },
				{ "messageId", NewId("message") },
				{ "data", data }
			};
		}

		/// <summary>Keeps a message in the player's inbox and pushes it (ONLINE_MESSAGE_PUSH, data.extra) to their sessions.</summary>
		public InboxMessage Deliver(Player player, string type, string text)
		{
			List<InboxMessage> inbox;
			if (!Inboxes.TryGetValue(player.Id, out inbox))
			{
				inbox = new List<InboxMessage>();
				Inboxes[player.Id] = inbox;
			}
			InboxMessage message = new InboxMessage { Id = NewId("message"), Type = type, Text = text, Time = Now() };
			inbox.Add(message);
			Dictionary<string, object> push = ScriptMessage("ONLINE_MESSAGE_PUSH", new Dictionary<string, object> { { "extra", text } });
			push["messageId"] = message.Id;
			SendMessage(player, push);
			return message;
		}

		private List<InboxMessage> InboxOf(Player player)
		{
			List<InboxMessage> inbox;
			return Inboxes.TryGetValue(player.Id, out inbox) ? inbox : new List<InboxMessage>();
		}

		private static bool OfType(InboxMessage message, string type)
		{
			return string.IsNullOrEmpty(type) || type == "null" || message.Type == type;
		}

		/// <summary>DELIVER_DIRECT_MESSAGE: messageText to each of playerIDs (comma separated).</summary>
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
			foreach (Player target in targets)
			{
				Deliver(target, OnlineMessageType, request.GetString("messageText"));
			}
			return null;
		}

		/// <summary>The message text with its "seen" and "actionPerformed" fields set from the inbox (when it is a JSON object).</summary>
		private static string TextWithState(InboxMessage message)
		{
			try
			{
				JsonTextReader reader = new JsonTextReader(new StringReader(message.Text ?? string.Empty)) { DateParseHandling = DateParseHandling.None };
				JObject json = JObject.Load(reader);
				json["seen"] = message.Seen;
				json["actionPerformed"] = message.Consumed;
				return json.ToString(Formatting.None);
			}
			catch (JsonException)
			{
				return message.Text;
			}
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
			List<InboxMessage> inbox = InboxOf(session.Player);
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
			InboxOf(session.Player).RemoveAll(m => OfType(m, type) && (now - m.Time > expiry || (m.Consumed && now - m.Time > consumedExpiry)));
			return null;
		}

		/// <summary>SENT_BATCH_MESSAGES: the caller's messages of type as scriptData.result [{_id: {$oid}, type, seen, consumed, form: {extra}}].</summary>
		private Dictionary<string, object> SentBatchMessages(Session session, GSData request)
		{
			string type = request.GetString("type");
			List<object> result = InboxOf(session.Player)
				.Where(m => OfType(m, type))
				.Select(m => (object)new Dictionary<string, object>
				{
					{ "_id", new Dictionary<string, object> { { "$oid", m.Id } } },
					{ "type", m.Type },
					{ "seen", m.Seen },
					{ "consumed", m.Consumed },
					{ "form", new Dictionary<string, object> { { "extra", m.Text } } }
				})
				.ToList();
			return ScriptData(new Dictionary<string, object> { { "result", result } });
		}

		#endregion

		#region Leaderboards

		/// <summary>
		/// AROUND_DIFFICULTY_LEADERBOARD_REQUEST: the numResults entries of lbShortCode whose SCORE2 is nearest
		/// matchmakingPower (not the caller; not shielded players when useShield is 1), in
		/// scriptData.leaderboardDataResponse.data, with onlineUsers and usersGameData by user id.
		/// </summary>
		private Dictionary<string, object> AroundDifficultyLeaderboard(Session session, GSData request)
		{
			List<Dictionary<string, object>> ranked = Ranked(request.GetString("lbShortCode") ?? string.Empty) ?? new List<Dictionary<string, object>>();
			long power = request.GetLong("matchmakingPower") ?? 0;
			int count = (int)(request.GetLong("numResults") ?? 10);
			bool useShield = (request.GetLong("useShield") ?? 0) == 1;
			long now = Now();
			List<Dictionary<string, object>> picked = ranked
				.Where(e => (string)e["userId"] != session.Player.Id)
				.Where(e =>
				{
					long shieldEnd;
					return !useShield || !Shields.TryGetValue((string)e["userId"], out shieldEnd) || shieldEnd <= now;
				})
				.OrderBy(e => Math.Abs((new GSData(e).GetLong("SCORE2") ?? 0) - power))
				.Take(count)
				.ToList();
			Dictionary<string, object> online = new Dictionary<string, object>();
			Dictionary<string, object> gameData = new Dictionary<string, object>();
			foreach (Dictionary<string, object> entry in picked)
			{
				Player player = FindPlayer((string)entry["userId"]);
				online[player.Id] = IsOnline(player);
				gameData[player.Id] = new GSData(player.UserInfo).GetString("gameDataUploadId");
			}
			return ScriptData(new Dictionary<string, object>
			{
				{ "leaderboardDataResponse", new Dictionary<string, object> { { "data", picked.Cast<object>().ToList() } } },
				{ "onlineUsers", online },
				{ "usersGameData", gameData }
			});
		}

		#endregion
	}
}

// Stand-in for the game's GameSparks backend (see GameSparksServer.cs): teams and clans, clan chat, join requests, orbs.
//   - teams: CreateTeamRequest (the script data sent with it is kept as the team's data: description, banner,
//     isOpen, minFame, language), GetTeamRequest (the team with its members' stats in "teams", its data in
//     scriptData.extraData[teamId]), JoinTeamRequest, LeaveTeamRequest, DropTeamRequest (the owner; not while the
//     clan is at war: CLAN_WAR_ACTIVE).
//   - clans: GET_CLAN_LIST (entryCount, offset, nameFilter, "null" for all) answers scriptData.teams, extraData and
//     the caller's joinRequests; GET_MY_TEAM answers scriptData.teams and scriptData.extra (the clan's data, its clan
//     war state, and parallel lists of the members' level, fame, power, icon and last activity). JoinTeamRequest joins
//     an open clan; a closed one keeps a join request, posts "#SYSTEM#JOIN_REQUEST#id#name#level#fame" in the clan's
//     chat from the asker and answers the error PERMISSION_REQUIRED (a player already in another clan gets
//     MAX_MEMBERSHIP_REACHED). A member who is the owner or a General answers it: JOIN_REQUEST_ACCEPTED adds the
//     asker (MAX_MEMBERSHIP_REACHED when it joined another clan since), JOIN_REQUEST_REJECTED drops the request;
//     both delete the request's chat message and the "additional" ones (comma separated). The owner can
//     MIGRATE_CLAN_MASTER (and leave), KICK_FROM_CLAN and SET_CLAN_ROLE; members MODIFY_CLAN_DATA. Member stats come
//     from the saved user info (fame, level, playerPower). SET_CLAN_SCORES(_QUARANTINE) keeps the caller's clan's xp,
//     totalFame and totalPower; SAVE_TEAM_INFO / DELETE_TEAM_INFO keep and drop a "teamInfo" collection entry (and
//     its upload); DEBUG_REBUILD_CLAN_LEADERBOARD answers the clan ranking's size (the ranking is built on each read).
//   - clan chat: SendTeamChatMessageRequest (kept, pushed to the members as a TeamChatMessage), ListTeamChatRequest
//     (the latest entryCount, most recent first), CLAN_CHAT_DELETE_MESSAGE (by the author or the owner; CHAT_DELETED
//     is pushed), CLAN_CHAT_UPDATE_LAST_SEEN (GET_MY_TEAM tells hasUnseenMessages from it).
//   - clan ranking: LeaderboardDataRequest for CLAN_RANKING(_QUARANTINE) ranks the clans by their members' fame.
//   - orbs: REQUEST_ORBS keeps the caller's request in the "orbRequests" collection (totalRequested, totalDonated)
//     and posts "#SYSTEM#ORB_REQUEST#id#name#message#donated#requested" in the chat; with a cooldown (minutes) a new
//     request is refused with REQUEST_PENDING (the ms left) until it has passed. DONATE_ORBS adds to the request
//     (up to what was requested, and maxDonations per donor when above 0), updates its chat message and keeps an
//     "OrbDonation" message (orbColor, amount, timestamp) in the asker's inbox; it and GET_MY_ORB_DONATIONS answer
//     orbsDonated, what the caller gave to that request. DELETE_ORB_REQUEST (the asker or the owner) and
//     RESET_MY_ORB_REQUESTS drop requests; GET_MY_COLLECTION_ENTRY("orbRequests") answers the caller's request.
//     Cooldowns are kept as expiring keys (DELETE_REDIS_KEY drops one).
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json;

namespace GameSparks.Server
{
	public partial class GameSparksServer
	{
		private const string ClanType = "CLAN";
		private const string OrbRequestsCollection = "orbRequests";

		/// <summary>Last look at the clan chat (ms since 1970) by player id.</summary>
		[JsonProperty] public readonly Dictionary<string, long> ChatLastSeen = new Dictionary<string, long>();
		/// <summary>Pending join requests of closed clans: team id to (player id, ms since 1970).</summary>
		[JsonProperty] public readonly Dictionary<string, Dictionary<string, long>> JoinRequests = new Dictionary<string, Dictionary<string, long>>();
		/// <summary>Expiring keys (cooldowns): key to its end (ms since 1970).</summary>
		[JsonProperty] public readonly Dictionary<string, long> Keys = new Dictionary<string, long>();

		private void RegisterClanHandlers()
		{
			Requests["CreateTeamRequest"] = CreateTeam;
			Requests["GetTeamRequest"] = GetClanTeam;
			Requests["JoinTeamRequest"] = JoinClanTeam;
			Requests["LeaveTeamRequest"] = LeaveTeam;
			Requests["DropTeamRequest"] = DropTeam;
			Requests["SendTeamChatMessageRequest"] = SendTeamChatMessage;
			Requests["ListTeamChatRequest"] = ListTeamChat;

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
				team.Roles.Remove(target.Id);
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
				team.Roles[target.Id] = request.GetString("role");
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
			Events["JOIN_REQUEST_ACCEPTED"] = (session, request) => AnswerJoinRequest(session, request, true);
			Events["JOIN_REQUEST_REJECTED"] = (session, request) => AnswerJoinRequest(session, request, false);
			Events["CLAN_CHAT_DELETE_MESSAGE"] = DeleteClanChat;
			Events["CLAN_CHAT_UPDATE_LAST_SEEN"] = (session, request) =>
			{
				ChatLastSeen[session.Player.Id] = Now();
				return null;
			};
			Handler setClanScores = (session, request) =>
			{
				Team team = ClanOf(session.Player);
				if (team == null)
				{
					return Error("teamId", "NO_CLAN");
				}
				team.Data["xp"] = request.GetLong("xp") ?? 0;
				team.Data["totalFame"] = request.GetLong("totalFame") ?? 0;
				team.Data["totalPower"] = request.GetLong("totalPower") ?? 0;
				return null;
			};
			Events["SET_CLAN_SCORES"] = setClanScores;
			Events["SET_CLAN_SCORES_QUARANTINE"] = setClanScores;
			Events["SAVE_TEAM_INFO"] = (session, request) =>
			{
				Dictionary<string, object> entry = NewEntry("teamInfo", Attributes(request));
				return ScriptData(new Dictionary<string, object> { { "result", entry } });
			};
			Events["DELETE_TEAM_INFO"] = (session, request) =>
			{
				string teamId = request.GetString("TeamId");
				int deleted = CollectionOf("teamInfo").RemoveAll(e => new GSData(e).GetGSData("body").GetString("TeamId") == teamId || EntryId(e) == teamId);
				DeleteUploadById(request.GetString("uploadId"));
				return ScriptData(new Dictionary<string, object> { { "deleted", (long)deleted } });
			};
			Events["DEBUG_REBUILD_CLAN_LEADERBOARD"] = (session, request) =>
				ScriptData(new Dictionary<string, object> { { "clans", (long)Teams.Values.Count(t => t.Type == ClanType) } });

			Events["REQUEST_ORBS"] = RequestOrbs;
			Events["DONATE_ORBS"] = DonateOrbs;
			Events["GET_MY_ORB_DONATIONS"] = (session, request) =>
			{
				Dictionary<string, object> orbRequest = OrbRequestOf(request.GetString("targetPlayerId"), null);
				return ScriptData(new Dictionary<string, object> { { "orbsDonated", orbRequest == null ? 0L : DonatedBy(orbRequest, session.Player.Id) } });
			};
			Events["DELETE_ORB_REQUEST"] = (session, request) =>
			{
				Team team = ClanById(request.GetString("teamId"));
				Dictionary<string, object> orbRequest = OrbRequestOf(null, request.GetString("messageId"));
				if (team == null || orbRequest == null || ((string)orbRequest["playerId"] != session.Player.Id && team.Owner != session.Player))
				{
					return Error("messageId", "NOT_ALLOWED");
				}
				DropOrbRequest(orbRequest);
				return null;
			};
			Events["RESET_MY_ORB_REQUESTS"] = (session, request) =>
			{
				foreach (Dictionary<string, object> orbRequest in CollectionOf(OrbRequestsCollection).Where(e => (string)e["playerId"] == session.Player.Id).ToList())
				{
					DropOrbRequest(orbRequest);
				}
				Keys.Remove(OrbCooldownKey(session.Player));
				return null;
			};
		}

		#region Teams

		private Team FindTeam(GSData request)
		{
			Team team;
			return Teams.TryGetValue(request.GetString("teamId") ?? string.Empty, out team) ? team : null;
		}

		private static Dictionary<string, object> PlayerData(Player player)
		{
			return new Dictionary<string, object> { { "id", player.Id }, { "displayName", player.DisplayName } };
		}

		/// <summary>The team as GameSparks describes it: teamId, teamName, teamType, owner and members.</summary>
		public static Dictionary<string, object> TeamData(Team team)
		{
			return new Dictionary<string, object>
			{
				{ "teamId", team.Id },
				{ "teamName", team.Name },
				{ "teamType", team.Type },
				{ "owner", PlayerData(team.Owner) },
				{ "members", team.Members.Select(m => (object)PlayerData(m)).ToList() }
			};
		}

		/// <summary>CreateTeamRequest: the script data sent with it is kept as the team's data.</summary>
		private Dictionary<string, object> CreateTeam(Session session, GSData request)
		{
			Team team = new Team
			{
				Id = NewId("team"),
				Name = request.GetString("teamName"),
				Type = request.GetString("teamType"),
				Owner = session.Player
			};
			team.Members.Add(session.Player);
			GSData scriptData = request.GetGSData("scriptData");
			if (scriptData != null)
			{
				team.Data = new Dictionary<string, object>(scriptData.BaseData);
			}
			Teams[team.Id] = team;
			return TeamData(team);
		}

		private Dictionary<string, object> LeaveTeam(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null || !team.Members.Remove(session.Player))
			{
				return Error("teamId", "NOT_MEMBER");
			}
			team.Roles.Remove(session.Player.Id);
			if (team.Owner == session.Player)
			{
				if (team.Members.Count == 0)
				{
					Teams.Remove(team.Id);
				}
				else
				{
					team.Owner = team.Members[0];
				}
			}
			return null;
		}

		private Dictionary<string, object> DropTeam(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null || team.Owner != session.Player)
			{
				return Error("teamId", "NOT_OWNER");
			}
			if (WarOf(team) != null)
			{
				return Error("CLAN_WAR_ACTIVE", team.Id);
			}
			Teams.Remove(team.Id);
			return null;
		}

		/// <summary>Keeps a chat message in the team's chat and pushes it to the members as a TeamChatMessage.</summary>
		private Dictionary<string, object> PostChat(Team team, Player from, string text)
		{
			Dictionary<string, object> chat = new Dictionary<string, object>
			{
				{ "id", NewId("chat") },
				{ "fromId", from == null ? null : from.Id },
				{ "who", from == null ? null : from.DisplayName },
				{ "message", text },
				{ "when", Now() }
			};
			team.Chat.Add(chat);
			foreach (Player member in team.Members)
			{
				SendMessage(member, new Dictionary<string, object>
				{
					{ "@class", ".TeamChatMessage" },
					{ "messageId", NewId("message") },
					{ "chatMessageId", chat["id"] },
					{ "fromId", chat["fromId"] },
					{ "who", chat["who"] },
					{ "message", chat["message"] },
					{ "teamId", team.Id },
					{ "teamType", team.Type }
				});
			}
			return chat;
		}

		/// <summary>Removes a chat message and pushes CHAT_DELETED to the members.</summary>
		private void RemoveChat(Team team, Dictionary<string, object> chat)
		{
			team.Chat.Remove(chat);
			foreach (Player member in team.Members)
			{
				SendMessage(member, ScriptMessage("CHAT_DELETED", new Dictionary<string, object> { { "messageId", chat["id"] }, { "teamId", team.Id } }));
			}
		}

		private Dictionary<string, object> SendTeamChatMessage(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null || !team.Members.Contains(session.Player))
			{
				return Error("teamId", "NOT_MEMBER");
			}
			PostChat(team, session.Player, request.GetString("message"));
			return null;
		}

		private Dictionary<string, object> ListTeamChat(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null)
			{
				return Error("teamId", "INVALID");
			}
			int count = (int)(request.GetLong("entryCount") ?? 50);
			List<object> messages = Enumerable.Reverse(team.Chat).Take(count).Cast<object>().ToList();
			return new Dictionary<string, object> { { "messages", messages } };
		}

		#endregion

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
			team.Roles.Remove(target.Id);
			if ((request.GetLong("leaveClanOnSuccess") ?? 0) == 1)
			{
				team.Members.Remove(session.Player);
				team.Roles.Remove(session.Player.Id);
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
				{ "totalPower", (long)ClanPower(team) },
				{ "memberCount", (long)team.Members.Count },
				{ "xp", data.GetLong("xp") ?? 0 },
				{ "clanFame", (long)team.Members.Sum(m => Stat(m, "fame")) },
				{ "roles", team.Roles.Select(r => (object)new Dictionary<string, object> { { "playerID", r.Key }, { "role", r.Value } }).ToList() }
			};
		}

		private static int ClanPower(Team team)
		{
			return team.Members.Sum(m => Stat(m, "playerPower"));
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

		/// <summary>JoinTeamRequest: joins an open clan; a closed one keeps a join request, tells the clan's chat and answers PERMISSION_REQUIRED.</summary>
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
				Player asker = session.Player;
				PostChat(team, asker, string.Format("#SYSTEM#JOIN_REQUEST#{0}#{1}#{2}#{3}", asker.Id, UserName(asker), Stat(asker, "level"), Stat(asker, "fame")));
				return Error("PERMISSION_REQUIRED", team.Id);
			}
			if (!team.Members.Contains(session.Player))
			{
				team.Members.Add(session.Player);
			}
			return TeamData(team);
		}

		/// <summary>JOIN_REQUEST_ACCEPTED / JOIN_REQUEST_REJECTED: by the owner or a General; the request's chat messages are deleted.</summary>
		private Dictionary<string, object> AnswerJoinRequest(Session session, GSData request, bool accept)
		{
			Team team = ClanById(request.GetString("teamId"));
			Player asker = FindPlayer(request.GetString("targetPlayerId"));
			string role;
			bool mayAnswer = team != null && (team.Owner == session.Player || (team.Roles.TryGetValue(session.Player.Id, out role) && role == "General"));
			Dictionary<string, long> requests;
			if (!mayAnswer || asker == null || !JoinRequests.TryGetValue(team.Id, out requests) || !requests.Remove(asker.Id))
			{
				return Error("targetPlayerId", "NO_REQUEST");
			}
			List<string> messageIds = (request.GetString("additional") ?? string.Empty).Split(',').ToList();
			messageIds.Add(request.GetString("messageId"));
			foreach (Dictionary<string, object> chat in team.Chat.Where(c => messageIds.Contains((string)c["id"])).ToList())
			{
				RemoveChat(team, chat);
			}
			if (accept)
			{
				Team current = ClanOf(asker);
				if (current != null && current != team)
				{
					return Error("MAX_MEMBERSHIP_REACHED", current.Id);
				}
				if (current == null)
				{
					team.Members.Add(asker);
				}
			}
			return null;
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

		/// <summary>GET_MY_TEAM: the caller's clan in scriptData.teams, its data, clan war state and its members' stats in scriptData.extra.</summary>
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
			foreach (KeyValuePair<string, object> pair in ClanWarExtra(team))
			{
				extra[pair.Key] = pair.Value;
			}
			extra["matchmakingPower"] = (long)ClanPower(team);
			extra["time"] = (double)now;
			extra["hasUnseenMessages"] = team.Chat.Any(c => (string)c["fromId"] != session.Player.Id && Convert.ToInt64(c["when"]) > lastSeen);
			extra["playerLevel"] = team.Members.Select(m => (object)(long)Stat(m, "level")).ToList();
			extra["playerFame"] = team.Members.Select(m => (object)(long)Stat(m, "fame")).ToList();
			extra["playerPower"] = team.Members.Select(m => (object)(long)Stat(m, "playerPower")).ToList();
			extra["playerIcon"] = team.Members.Select(m => (object)(long)Stat(m, "iconIndex")).ToList();
			extra["playerActivity"] = team.Members.Select(m => (object)(double)(IsOnline(m) ? now : m.LastSeen)).ToList();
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
			RemoveChat(team, chat);
			return null;
		}

		/// <summary>The clans ranked by their members' fame, best first.</summary>
		private List<Team> RankedClans()
		{
			return Teams.Values.Where(t => t.Type == ClanType).OrderByDescending(t => t.Members.Sum(m => Stat(m, "fame"))).ToList();
		}

		/// <summary>LeaderboardDataRequest for the clan ranking: clans by their members' fame, best first.</summary>
		private Dictionary<string, object> ClanRanking(Session session, GSData request)
		{
			List<Team> clans = RankedClans();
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

		#region Orbs

		private static string OrbCooldownKey(Player player)
		{
			return "orbRequest." + player.Id;
		}

		/// <summary>Whether an expiring key is there and has not run out.</summary>
		private bool KeyAlive(string key, out long left)
		{
			long end;
			left = Keys.TryGetValue(key, out end) ? end - Now() : 0;
			return left > 0;
		}

		/// <summary>The latest orb request of a player, or the one whose chat message is messageId.</summary>
		private Dictionary<string, object> OrbRequestOf(string playerId, string messageId)
		{
			return CollectionOf(OrbRequestsCollection).LastOrDefault(e => messageId != null ? (string)e["messageId"] == messageId : (string)e["playerId"] == playerId);
		}

		private static long DonatedBy(Dictionary<string, object> orbRequest, string playerId)
		{
			return new GSData(orbRequest).GetGSData("donors").GetLong(playerId) ?? 0;
		}

		private static string OrbRequestText(Dictionary<string, object> orbRequest, string name)
		{
			GSData data = new GSData(orbRequest);
			return string.Format("#SYSTEM#ORB_REQUEST#{0}#{1}#{2}#{3}#{4}", data.GetString("playerId"), name, data.GetString("customMessage"),
				(long)(data.GetDouble("totalDonated") ?? 0), (long)(data.GetDouble("totalRequested") ?? 0));
		}

		/// <summary>REQUEST_ORBS: a new request of the caller in its clan (see the header).</summary>
		private Dictionary<string, object> RequestOrbs(Session session, GSData request)
		{
			Team team = ClanById(request.GetString("teamId"));
			if (team == null || !team.Members.Contains(session.Player))
			{
				return Error("teamId", "NOT_MEMBER");
			}
			long left;
			if (KeyAlive(OrbCooldownKey(session.Player), out left))
			{
				return Error("REQUEST_PENDING", left.ToString());
			}
			foreach (Dictionary<string, object> old in CollectionOf(OrbRequestsCollection).Where(e => (string)e["playerId"] == session.Player.Id).ToList())
			{
				DropOrbRequest(old);
			}
			Dictionary<string, object> orbRequest = new Dictionary<string, object>
			{
				{ "_id", ObjectId(NewId("entry")) },
				{ "playerId", session.Player.Id },
				{ "teamId", team.Id },
				{ "customMessage", request.GetString("customMessage") },
				{ "totalRequested", (double)(request.GetLong("totalRequested") ?? 0) },
				{ "totalDonated", 0.0 },
				{ "donors", new Dictionary<string, object>() },
				{ "time", Now() }
			};
			Dictionary<string, object> chat = PostChat(team, session.Player, OrbRequestText(orbRequest, UserName(session.Player)));
			orbRequest["messageId"] = chat["id"];
			CollectionOf(OrbRequestsCollection).Add(orbRequest);
			long cooldown = request.GetLong("cooldown") ?? 0;
			if (cooldown > 0)
			{
				Keys[OrbCooldownKey(session.Player)] = Now() + cooldown * 60000L;
			}
			return null;
		}

		/// <summary>DONATE_ORBS: orbs to a member's request; the asker finds them in its inbox as an OrbDonation.</summary>
		private Dictionary<string, object> DonateOrbs(Session session, GSData request)
		{
			Team team = ClanById(request.GetString("teamId"));
			Dictionary<string, object> orbRequest = OrbRequestOf(request.GetString("targetPlayerId"), request.GetString("messageId"));
			Player asker = orbRequest == null ? null : FindPlayer((string)orbRequest["playerId"]);
			if (team == null || !team.Members.Contains(session.Player) || asker == null || asker == session.Player || !team.Members.Contains(asker))
			{
				return Error("messageId", "NOT_FOUND");
			}
			long amount = request.GetLong("orbsDonated") ?? 0;
			long maxDonations = request.GetLong("maxDonations") ?? 0;
			long mine = DonatedBy(orbRequest, session.Player.Id);
			double donated = (double)orbRequest["totalDonated"];
			if (amount <= 0 || donated + amount > (double)orbRequest["totalRequested"] || (maxDonations > 0 && mine + amount > maxDonations))
			{
				return Error("orbsDonated", "TOO_MANY");
			}
			orbRequest["totalDonated"] = donated + amount;
			((Dictionary<string, object>)orbRequest["donors"])[session.Player.Id] = mine + amount;
			Dictionary<string, object> chat = team.Chat.FirstOrDefault(c => (string)c["id"] == (string)orbRequest["messageId"]);
			if (chat != null)
			{
				chat["message"] = OrbRequestText(orbRequest, UserName(asker));
			}
			long now = Now();
			string donation = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "orbColor", request.GetString("orbColor") },
				{ "amount", amount },
				{ "timestamp", now }
			});
			Deliver(asker, "OrbDonation", donation, now, false);
			return ScriptData(new Dictionary<string, object> { { "orbsDonated", mine + amount } });
		}

		/// <summary>Drops an orb request and its chat message.</summary>
		private void DropOrbRequest(Dictionary<string, object> orbRequest)
		{
			CollectionOf(OrbRequestsCollection).Remove(orbRequest);
			Team team = ClanById((string)orbRequest["teamId"]);
			Dictionary<string, object> chat = team == null ? null : team.Chat.FirstOrDefault(c => (string)c["id"] == (string)orbRequest["messageId"]);
			if (chat != null)
			{
				RemoveChat(team, chat);
			}
		}

		#endregion
	}
}

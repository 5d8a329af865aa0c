// Stand-in for the game's GameSparks backend (see GameSparksServer.cs): clan wars.
//   - matchmaking: CLAN_WARS_FIND_A_MATCH (teamId, maxPowerDelta) pairs the clan with another searching clan whose
//     power (the members' playerPower) is within maxPowerDelta (any, when 0) and answers Result "WAR"; else the clan
//     is searching (Result "SEARCHING", "#SYSTEM#CLAN_WAR_SEARCHING#name" in its chat). A clan at war gets the error
//     ALREADY_IN_A_WAR. CLAN_WARS_CANCEL_MATCHMAKING stops searching ("#SYSTEM#CLAN_WAR_CANCELLED#name").
//     CLAN_WARS_MATCHMAKE_BY_IDS (teamId1, teamId2) and CLAN_WARS_MATCHMAKING_TASK (every searching clan in turn) pair
//     clans the same way; DEBUG_CLAN_WARS_SET_SEARCHING makes the caller's clan search. The finder's clan is the war's
//     owner (team 1).
//   - a war lasts WarHours from its start, the first PreviewHours of them a preview in which no attack counts.
//     CLAN_WARS_SETUP_ARENAS (compatVersion, tier, deadZone, maxScorePerArena, arenas by index: d1 d2 c1 c2 m1 m2 f1
//     f2) lays out its arenas and tells both clans' chats "#SYSTEM#CLAN_WAR_STARTED#yours#theirs".
//     CLAN_WARS_SKIP_PREVIEW ends the preview now; CLAN_WARS_SKIP_WAR ends the war now; CLAN_WARS_END_CLAN_WAR
//     (ownerTeamId) ends it once its time has passed, or now with force 1; otherwise a war ends when its time has
//     passed on the server's clock. CLAN_WARS_HEARTBEAT notes the time.
//   - CLAN_WARS_GET_DETAILS answers the caller's war (the error NO_CLAN_WAR when there is none): YourScore and
//     EnemyScore (the banked war points), XP (the caller's clan's winning attacks), Fame (the fame of the arenas it
//     holds), reward1..3 (the tokens the caller posted), TimeLeft, LastHeartbeat, IsParticipant (the caller is a member
//     of a clan at war: it may attack, not only watch), and, when something
//     happened since lastEventSeen, IsDetailed with Details: ownerTeamID, warStartedAt, endDate, lastEvent, the
//     setup, both teams (id, teamName, banner, warPoints, totalRank, memberCount, xp, and the caller's own clan's
//     orders) and the arenas (score, multiplier, nextAttack for the caller, lastStateChange, the setup, heat1/2).
//     CLAN_WARS_GET_ARENA_DETAILS (result, or upToDate) adds the arena's attackers; CLAN_WARS_GET_PARTICIPATION_DETAILS
//     answers a clan's attackers (name, id, score, attackCount) and lastEvent. Scores are answered as the caller's
//     clan sees them: above 0 its own.
//   - attacks: CLAN_WARS_ATTACK_STARTED marks the caller attacking an arena (its clan's heat there grows);
//     CLAN_WARS_PERFORM_ATTACK and CLAN_WARS_POST_ATTACK_RESULT (points, arenaIndex, reward1..3) add the points for the
//     caller's clan, clamped to the arena's clamp for that side (POINTS_CLAMPED), and keep the tokens; the caller may
//     attack that arena again AttackCooldownMinutes later (until then the error COOLDOWN; in the preview IN_PREVIEW).
//     They answer score and nextAttack (ArenaScore, NextAttack for POST_ATTACK_RESULT). An arena is held by a side
//     once its score is past that side's dead zone; while held it earns its holder (seconds held / ScoreSampleSeconds
//     x that side's multiplier) war points, banked when it changes hands and at the war's end. Both clans' members
//     get a CLAN_WAR_EVENT push (type 0: arenaIndex, score, heat1, heat2) on each change.
//   - CLAN_WARS_FIND_PLAYERS (teamId, playerPower, maxPowerDelta) answers the enemy clan's members with a save
//     (players [{id, power}], within maxPowerDelta of playerPower when both are above 0). CLAN_WARS_GIVE_ORDER keeps
//     the caller's order (orderType, targetIndex, extraData) and pushes it to its clan (CLAN_WAR_EVENT type 2).
//   - the end: the side with more war points wins (warWins); each clan's history gets the war (CLAN_WARS_GET_MATCH_HISTORY
//     answers it newest first: fame, xp, maxFame, maxXP, time, startDate, teams, attackers), its chat
//     "#SYSTEM#CLAN_WAR_FINISHED#WIN|LOSE|DRAW#ours#theirs", and each attacker an online message of type
//     TYPE_CLAN_WAR_RESULT whose body is its ranking in its clan and its tokens. GET_MY_TEAM tells clanWarState
//     (1 searching, 2 preview, 3 war), lastEvent and warWins.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json;

namespace GameSparks.Server
{
	public partial class GameSparksServer
	{
		public const int WarHours = 48;
		public const int PreviewHours = 24;
		public const int AttackCooldownMinutes = 60;
		/// <summary>The seconds an arena must be held to earn its multiplier in war points (the game's heartbeat time).</summary>
		public const int ScoreSampleSeconds = 300;
		/// <summary>TYPE_CLAN_WAR_RESULT in the game's OnlineMessageType.</summary>
		private const int ClanWarResultMessageType = 7;

		/// <summary>One side's attacker in a war: its score, attacks and tokens, and its state by arena.</summary>
		public class WarAttacker
		{
			public int Side;
			public string Name;
			public long Score;
			public int AttackCount;
			public int Wins;
			public readonly long[] Rewards = new long[3];
		}

		/// <summary>An arena: its score (above 0 team 1's), setup, holder (0 none, 1 or 2), heat and attackers.</summary>
		public class WarArena
		{
			public double Score;
			public int DeadZone1, DeadZone2, Clamp1, Clamp2, Fame1, Fame2;
			public double Multiplier1 = 1, Multiplier2 = 1;
			public int Holder;
			public long LastStateChange;
			public long LastEvent;
			public long Heat1, Heat2;
			/// <summary>Each attacker's next allowed attack (ms) and state (1 attacking, 2 attacked), by player id.</summary>
			public readonly Dictionary<string, long> NextAttack = new Dictionary<string, long>();
			public readonly Dictionary<string, int> State = new Dictionary<string, int>();
			public readonly Dictionary<string, long> Points = new Dictionary<string, long>();
		}

		public class ClanWar
		{
			public string[] TeamIds;
			public long Started, PreviewEnd, End, LastEvent, LastHeartbeat;
			public int CompatVersion, Tier, DeadZone = 10, Clamp = 50;
			public readonly double[] WarPoints = new double[2];
			public readonly List<WarArena> Arenas = new List<WarArena>();
			public readonly Dictionary<string, WarAttacker> Attackers = new Dictionary<string, WarAttacker>();
			/// <summary>Each side's orders, by player id.</summary>
			public readonly Dictionary<string, Dictionary<string, object>>[] Orders = { new Dictionary<string, Dictionary<string, object>>(), new Dictionary<string, Dictionary<string, object>>() };
		}

		[JsonProperty] public readonly List<ClanWar> ClanWars = new List<ClanWar>();
		/// <summary>The clans searching for a war, with the time they started.</summary>
		[JsonProperty] public readonly Dictionary<string, long> WarSearching = new Dictionary<string, long>();
		/// <summary>Each clan's finished wars, oldest first.</summary>
		[JsonProperty] public readonly Dictionary<string, List<Dictionary<string, object>>> WarHistory = new Dictionary<string, List<Dictionary<string, object>>>();

		private void RegisterClanWarHandlers()
		{
			Events["CLAN_WARS_FIND_A_MATCH"] = FindAWar;
			Events["CLAN_WARS_CANCEL_MATCHMAKING"] = (session, request) =>
			{
				Team team = MemberClan(session, request.GetString("teamId"));
				if (team == null)
				{
					return Error("teamId", "NOT_MEMBER");
				}
				if (WarSearching.Remove(team.Id))
				{
					PostChat(team, null, "#SYSTEM#CLAN_WAR_CANCELLED#" + team.Name);
				}
				return null;
			};
			Events["CLAN_WARS_MATCHMAKE_BY_IDS"] = (session, request) =>
			{
				Team team1 = ClanById(request.GetString("teamId1"));
				Team team2 = ClanById(request.GetString("teamId2"));
				if (team1 == null || team2 == null || team1 == team2 || WarOf(team1) != null || WarOf(team2) != null)
				{
					return Error("teamId", "CANNOT_MATCH");
				}
				StartWar(team1, team2);
				return ScriptData(new Dictionary<string, object> { { "Result", "WAR" } });
			};
			Events["CLAN_WARS_MATCHMAKING_TASK"] = (session, request) =>
			{
				int made = 0;
				foreach (string teamId in WarSearching.Keys.ToList())
				{
					Team team = ClanById(teamId);
					Team other = team == null || !WarSearching.ContainsKey(teamId) ? null : SearchingRival(team, 0);
					if (other != null)
					{
						StartWar(team, other);
						made++;
					}
				}
				return ScriptData(new Dictionary<string, object> { { "wars", (long)made } });
			};
			Events["DEBUG_CLAN_WARS_SET_SEARCHING"] = (session, request) =>
			{
				Team team = ClanOf(session.Player);
				if (team == null || WarOf(team) != null)
				{
					return Error("teamId", "CANNOT_SEARCH");
				}
				WarSearching[team.Id] = Now();
				return null;
			};
			Events["CLAN_WARS_SETUP_ARENAS"] = SetupArenas;
			Events["CLAN_WARS_GET_DETAILS"] = GetWarDetails;
			Events["CLAN_WARS_GET_ARENA_DETAILS"] = GetArenaDetails;
			Events["CLAN_WARS_GET_PARTICIPATION_DETAILS"] = (session, request) =>
			{
				Team team = ClanById(request.GetString("teamId"));
				ClanWar war = team == null ? null : WarOf(team);
				if (war == null)
				{
					return Error("teamId", "NO_CLAN_WAR");
				}
				return ScriptData(new Dictionary<string, object> { { "attackers", AttackersOf(war, SideOf(war, team)) }, { "lastEvent", war.LastEvent } });
			};
			Events["CLAN_WARS_GET_MATCH_HISTORY"] = (session, request) =>
			{
				List<Dictionary<string, object>> history;
				WarHistory.TryGetValue(request.GetString("teamId") ?? string.Empty, out history);
				int offset = (int)(request.GetLong("offset") ?? 0);
				int count = (int)(request.GetLong("entryCount") ?? 10);
				List<object> page = Enumerable.Reverse(history ?? new List<Dictionary<string, object>>()).Skip(offset).Take(count).Cast<object>().ToList();
				return ScriptData(new Dictionary<string, object> { { "ClanWarHistory", page } });
			};
			Events["CLAN_WARS_ATTACK_STARTED"] = (session, request) =>
			{
				Team team;
				ClanWar war;
				WarArena arena;
				Dictionary<string, object> refused = WarArenaOf(session, request, out team, out war, out arena);
				if (refused != null)
				{
					return refused;
				}
				int side = SideOf(war, team);
				arena.State[session.Player.Id] = 1;
				if (side == 0)
				{
					arena.Heat1++;
				}
				else
				{
					arena.Heat2++;
				}
				Attacker(war, session.Player, side);
				WarEvent(war, arena);
				return null;
			};
			Events["CLAN_WARS_PERFORM_ATTACK"] = (session, request) =>
			{
				bool clamped;
				WarArena arena;
				Dictionary<string, object> answer = PerformAttack(session, request, out arena, out clamped);
				return answer ?? ScriptData(new Dictionary<string, object> { { "score", (long)Relative(arena, SideOf(WarOf(ClanOf(session.Player)), ClanOf(session.Player))) }, { "nextAttack", arena.NextAttack[session.Player.Id] } });
			};
			Events["CLAN_WARS_POST_ATTACK_RESULT"] = (session, request) =>
			{
				bool clamped;
				WarArena arena;
				Dictionary<string, object> answer = PerformAttack(session, request, out arena, out clamped);
				if (answer != null)
				{
					return answer;
				}
				Dictionary<string, object> data = new Dictionary<string, object>
				{
					{ "ArenaScore", Relative(arena, SideOf(WarOf(ClanOf(session.Player)), ClanOf(session.Player))) },
					{ "NextAttack", arena.NextAttack[session.Player.Id] }
				};
				if (clamped)
				{
					data["POINTS_CLAMPED"] = true;
				}
				return ScriptData(data);
			};
			Events["CLAN_WARS_FIND_PLAYERS"] = (session, request) =>
			{
				Team team = MemberClan(session, request.GetString("teamId"));
				ClanWar war = team == null ? null : WarOf(team);
				if (war == null)
				{
					return Error("teamId", "NO_CLAN_WAR");
				}
				Team enemy = ClanById(war.TeamIds[1 - SideOf(war, team)]);
				long power = request.GetLong("playerPower") ?? 0;
				long delta = request.GetLong("maxPowerDelta") ?? 0;
				List<object> players = (enemy == null ? new List<Player>() : enemy.Members)
					.Where(p => SaveOf(p) != null && (power <= 0 || delta <= 0 || Math.Abs(Stat(p, "playerPower") - power) <= delta))
					.Select(p => (object)new Dictionary<string, object> { { "id", p.Id }, { "power", (long)Stat(p, "playerPower") } })
					.ToList();
				return ScriptData(new Dictionary<string, object> { { "players", players } });
			};
			Events["CLAN_WARS_GIVE_ORDER"] = (session, request) =>
			{
				Team team = MemberClan(session, request.GetString("teamId"));
				ClanWar war = team == null ? null : WarOf(team);
				if (war == null)
				{
					return Error("teamId", "NO_CLAN_WAR");
				}
				Dictionary<string, object> order = new Dictionary<string, object>
				{
					{ "playerId", session.Player.Id },
					{ "orderType", request.GetLong("orderType") ?? 0 },
					{ "targetIndex", request.GetLong("targetIndex") ?? 0 },
					{ "extraData", request.GetString("extraData") },
					{ "time", Now() }
				};
				war.Orders[SideOf(war, team)][session.Player.Id] = order;
				war.LastEvent = Now();
				Dictionary<string, object> data = new Dictionary<string, object>(order);
				data["type"] = 2L;
				foreach (Player member in team.Members)
				{
					SendMessage(member, ScriptMessage("CLAN_WAR_EVENT", data));
				}
				return null;
			};
			Events["CLAN_WARS_HEARTBEAT"] = (session, request) =>
			{
				ClanWar war = WarOwnedBy(request.GetString("ownerTeamId"));
				if (war == null)
				{
					return Error("ownerTeamId", "NO_CLAN_WAR");
				}
				war.LastHeartbeat = Now();
				return null;
			};
			Events["CLAN_WARS_END_CLAN_WAR"] = (session, request) =>
			{
				ClanWar war = WarOwnedBy(request.GetString("ownerTeamId"));
				if (war == null)
				{
					return Error("ownerTeamId", "NO_CLAN_WAR");
				}
				if (war.End > Now() && (request.GetLong("force") ?? 0) != 1)
				{
					return Error("WAR_NOT_OVER", war.End);
				}
				FinishWar(war);
				return null;
			};
			Events["CLAN_WARS_SKIP_PREVIEW"] = (session, request) =>
			{
				ClanWar war = WarOfClan(request.GetString("teamId"));
				if (war == null || war.PreviewEnd <= Now())
				{
					return Error("teamId", "NOT_IN_PREVIEW");
				}
				war.PreviewEnd = Now();
				war.End = war.PreviewEnd + (WarHours - PreviewHours) * 3600000L;
				war.LastEvent = Now();
				ConfigurationChanged(war);
				return null;
			};
			Events["CLAN_WARS_SKIP_WAR"] = (session, request) =>
			{
				ClanWar war = WarOfClan(request.GetString("teamId"));
				if (war == null)
				{
					return Error("teamId", "NO_CLAN_WAR");
				}
				war.End = Now();
				FinishWar(war);
				return null;
			};
		}

		#region Wars

		private Team MemberClan(Session session, string teamId)
		{
			Team team = ClanById(teamId);
			return team != null && team.Members.Contains(session.Player) ? team : null;
		}

		private ClanWar WarOf(Team team)
		{
			return ClanWars.FirstOrDefault(w => w.TeamIds.Contains(team.Id));
		}

		private ClanWar WarOfClan(string teamId)
		{
			return ClanWars.FirstOrDefault(w => w.TeamIds.Contains(teamId));
		}

		private ClanWar WarOwnedBy(string ownerTeamId)
		{
			return ClanWars.FirstOrDefault(w => w.TeamIds[0] == ownerTeamId);
		}

		private static int SideOf(ClanWar war, Team team)
		{
			return war.TeamIds[0] == team.Id ? 0 : 1;
		}

		/// <summary>The arena's score as a side sees it (above 0 its own).</summary>
		private static double Relative(WarArena arena, int side)
		{
			return side == 0 ? arena.Score : -arena.Score;
		}

		/// <summary>What GET_MY_TEAM tells of the clan's war: clanWarState, lastEvent, nextWar, warWins.</summary>
		private Dictionary<string, object> ClanWarExtra(Team team)
		{
			ClanWar war = WarOf(team);
			long now = Now();
			int state = war != null ? (war.PreviewEnd > now ? 2 : 3) : (WarSearching.ContainsKey(team.Id) ? 1 : 0);
			return new Dictionary<string, object>
			{
				{ "clanWarState", (long)state },
				{ "lastEvent", war == null ? 0L : war.LastEvent },
				{ "nextWar", war == null ? 0L : war.End },
				{ "warWins", new GSData(team.Data).GetLong("warWins") ?? 0 }
			};
		}

		/// <summary>Another searching clan whose power is within maxPowerDelta of the clan's (any, when 0).</summary>
		private Team SearchingRival(Team team, long maxPowerDelta)
		{
			return WarSearching.Keys.Where(id => id != team.Id).Select(ClanById)
				.Where(t => t != null && WarOf(t) == null && (maxPowerDelta <= 0 || Math.Abs(ClanPower(t) - ClanPower(team)) <= maxPowerDelta))
				.OrderBy(t => Math.Abs(ClanPower(t) - ClanPower(team)))
				.FirstOrDefault();
		}

		/// <summary>CLAN_WARS_FIND_A_MATCH: a war with a searching clan, or the clan searches.</summary>
		private Dictionary<string, object> FindAWar(Session session, GSData request)
		{
			Team team = MemberClan(session, request.GetString("teamId"));
			if (team == null)
			{
				return Error("teamId", "NOT_MEMBER");
			}
			if (WarOf(team) != null)
			{
				return Error("ALREADY_IN_A_WAR", team.Id);
			}
			Team rival = SearchingRival(team, request.GetLong("maxPowerDelta") ?? 0);
			if (rival != null)
			{
				StartWar(team, rival);
				return ScriptData(new Dictionary<string, object> { { "Result", "WAR" } });
			}
			if (!WarSearching.ContainsKey(team.Id))
			{
				WarSearching[team.Id] = Now();
				PostChat(team, null, "#SYSTEM#CLAN_WAR_SEARCHING#" + team.Name);
			}
			return ScriptData(new Dictionary<string, object> { { "Result", "SEARCHING" } });
		}

		private ClanWar StartWar(Team owner, Team other)
		{
			WarSearching.Remove(owner.Id);
			WarSearching.Remove(other.Id);
			long now = Now();
			ClanWar war = new ClanWar
			{
				TeamIds = new[] { owner.Id, other.Id },
				Started = now,
				PreviewEnd = now + PreviewHours * 3600000L,
				End = now + WarHours * 3600000L,
				LastEvent = now,
				LastHeartbeat = now
			};
			ClanWars.Add(war);
			return war;
		}

		/// <summary>CLAN_WARS_SETUP_ARENAS: the war's setup and arenas; both clans' chats are told the war started.</summary>
		private Dictionary<string, object> SetupArenas(Session session, GSData request)
		{
			Team team = MemberClan(session, request.GetString("teamId"));
			ClanWar war = team == null ? null : WarOf(team);
			if (war == null)
			{
				return Error("teamId", "NO_CLAN_WAR");
			}
			bool first = war.Arenas.Count == 0;
			war.CompatVersion = (int)(request.GetLong("compatVersion") ?? 0);
			war.Tier = (int)(request.GetLong("tier") ?? 0);
			war.DeadZone = (int)(request.GetLong("deadZone") ?? war.DeadZone);
			war.Clamp = (int)(request.GetLong("maxScorePerArena") ?? war.Clamp);
			GSData arenas = request.GetGSData("arenas") ?? new GSData();
			war.Arenas.Clear();
			foreach (KeyValuePair<string, object> pair in arenas.BaseData.OrderBy(p => int.Parse(p.Key)))
			{
				GSData config = new GSData((Dictionary<string, object>)pair.Value);
				war.Arenas.Add(new WarArena
				{
					DeadZone1 = (int)(config.GetLong("d1") ?? war.DeadZone),
					DeadZone2 = (int)(config.GetLong("d2") ?? war.DeadZone),
					Clamp1 = (int)(config.GetLong("c1") ?? war.Clamp),
					Clamp2 = (int)(config.GetLong("c2") ?? war.Clamp),
					Multiplier1 = config.GetDouble("m1") ?? 1,
					Multiplier2 = config.GetDouble("m2") ?? 1,
					Fame1 = (int)(config.GetLong("f1") ?? 0),
					Fame2 = (int)(config.GetLong("f2") ?? 0),
					LastStateChange = Now()
				});
			}
			war.LastEvent = Now();
			if (first)
			{
				Team[] teams = war.TeamIds.Select(ClanById).ToArray();
				for (int side = 0; side < 2; side++)
				{
					if (teams[side] != null)
					{
						PostChat(teams[side], null, string.Format("#SYSTEM#CLAN_WAR_STARTED#{0}#{1}", teams[side].Name, teams[1 - side] == null ? null : teams[1 - side].Name));
					}
				}
			}
			return null;
		}

		private WarAttacker Attacker(ClanWar war, Player player, int side)
		{
			WarAttacker attacker;
			if (!war.Attackers.TryGetValue(player.Id, out attacker))
			{
				attacker = new WarAttacker { Side = side, Name = UserName(player) };
				war.Attackers[player.Id] = attacker;
			}
			return attacker;
		}

		private static List<object> AttackersOf(ClanWar war, int side)
		{
			return war.Attackers.Where(a => a.Value.Side == side)
				.OrderByDescending(a => a.Value.Score)
				.Select(a => (object)new Dictionary<string, object> { { "id", a.Key }, { "name", a.Value.Name }, { "score", a.Value.Score }, { "attackCount", (long)a.Value.AttackCount } })
				.ToList();
		}

		/// <summary>The caller's clan, its war and the arena of arenaIndex, or the error that refuses them.</summary>
		private Dictionary<string, object> WarArenaOf(Session session, GSData request, out Team team, out ClanWar war, out WarArena arena)
		{
			team = MemberClan(session, request.GetString("teamId"));
			war = team == null ? null : WarOf(team);
			arena = null;
			if (war == null)
			{
				return Error("teamId", "NO_CLAN_WAR");
			}
			int index = (int)(request.GetLong("arenaIndex") ?? -1);
			if (index < 0 || index >= war.Arenas.Count)
			{
				return Error("arenaIndex", "INVALID");
			}
			arena = war.Arenas[index];
			return null;
		}

		/// <summary>An attack's points for the caller's clan (see the header); null when it counted.</summary>
		private Dictionary<string, object> PerformAttack(Session session, GSData request, out WarArena arena, out bool clamped)
		{
			Team team;
			ClanWar war;
			clamped = false;
			Dictionary<string, object> refused = WarArenaOf(session, request, out team, out war, out arena);
			if (refused != null)
			{
				return refused;
			}
			long now = Now();
			if (war.PreviewEnd > now)
			{
				return Error("IN_PREVIEW", war.PreviewEnd - now);
			}
			long next;
			if (arena.NextAttack.TryGetValue(session.Player.Id, out next) && next > now)
			{
				return Error("COOLDOWN", next - now);
			}
			int side = SideOf(war, team);
			long points = Math.Max(0, request.GetLong("points") ?? 0);
			double wanted = arena.Score + (side == 0 ? points : -points);
			double score = Math.Max(-arena.Clamp2, Math.Min(arena.Clamp1, wanted));
			clamped = score != wanted;
			long gained = (long)Math.Abs(score - arena.Score);
			arena.Score = score;
			arena.NextAttack[session.Player.Id] = now + AttackCooldownMinutes * 60000L;
			arena.State[session.Player.Id] = 2;
			long before;
			arena.Points.TryGetValue(session.Player.Id, out before);
			arena.Points[session.Player.Id] = before + gained;
			WarAttacker attacker = Attacker(war, session.Player, side);
			attacker.Score += gained;
			attacker.AttackCount++;
			if (points > 0)
			{
				attacker.Wins++;
			}
			string[] rewards = { "reward1", "reward2", "reward3" };
			for (int i = 0; i < 3; i++)
			{
				attacker.Rewards[i] += Math.Max(0, request.GetLong(rewards[i]) ?? 0);
			}
			int holder = arena.Score >= arena.DeadZone1 && arena.Score > 0 ? 1 : (-arena.Score >= arena.DeadZone2 && arena.Score < 0 ? 2 : 0);
			if (holder != arena.Holder)
			{
				Bank(war, arena, now);
				arena.Holder = holder;
			}
			WarEvent(war, arena);
			return null;
		}

		/// <summary>Banks what the arena's holder earned since its last change, up to time.</summary>
		private static void Bank(ClanWar war, WarArena arena, long time)
		{
			if (arena.Holder > 0)
			{
				double seconds = Math.Max(0, time - arena.LastStateChange) / 1000.0;
				war.WarPoints[arena.Holder - 1] += seconds / ScoreSampleSeconds * (arena.Holder == 1 ? arena.Multiplier1 : arena.Multiplier2);
			}
			arena.LastStateChange = time;
		}

		/// <summary>Tells both clans' members of the arena's new state (CLAN_WAR_EVENT type 0, its score as each side sees it).</summary>
		private void WarEvent(ClanWar war, WarArena arena)
		{
			war.LastEvent = arena.LastEvent = Now();
			for (int side = 0; side < 2; side++)
			{
				Team team = ClanById(war.TeamIds[side]);
				if (team == null)
				{
					continue;
				}
				Dictionary<string, object> data = new Dictionary<string, object>
				{
					{ "type", 0L },
					{ "arenaIndex", (long)war.Arenas.IndexOf(arena) },
					{ "score", (long)Relative(arena, side) },
					{ "heat1", arena.Heat1 },
					{ "heat2", arena.Heat2 }
				};
				foreach (Player member in team.Members)
				{
					SendMessage(member, ScriptMessage("CLAN_WAR_EVENT", data));
				}
			}
		}

		private void ConfigurationChanged(ClanWar war)
		{
			foreach (Team team in war.TeamIds.Select(ClanById).Where(t => t != null))
			{
				foreach (Player member in team.Members)
				{
					SendMessage(member, ScriptMessage("CLAN_WAR_EVENT", new Dictionary<string, object> { { "type", 1L } }));
				}
			}
		}

		private Dictionary<string, object> ArenaData(ClanWar war, WarArena arena, int side, string playerId)
		{
			long next;
			arena.NextAttack.TryGetValue(playerId, out next);
			return new Dictionary<string, object>
			{
				{ "score", (long)Relative(arena, side) },
				{ "multiplier", side == 0 ? arena.Multiplier1 : arena.Multiplier2 },
				{ "nextAttack", next },
				{ "lastStateChange", arena.LastStateChange },
				{ "multiplier1", arena.Multiplier1 },
				{ "multiplier2", arena.Multiplier2 },
				{ "clamp1", (long)arena.Clamp1 },
				{ "clamp2", (long)arena.Clamp2 },
				{ "deadZone1", (long)arena.DeadZone1 },
				{ "deadZone2", (long)arena.DeadZone2 },
				{ "fame", (long)(side == 0 ? arena.Fame1 : arena.Fame2) },
				{ "fame1", (long)arena.Fame1 },
				{ "fame2", (long)arena.Fame2 },
				{ "lastEvent", arena.LastEvent },
				{ "heat1", arena.Heat1 },
				{ "heat2", arena.Heat2 }
			};
		}

		/// <summary>The war points a side has banked, with what its held arenas earned up to now.</summary>
		private static double WarPoints(ClanWar war, int side, long now)
		{
			double points = war.WarPoints[side];
			foreach (WarArena arena in war.Arenas.Where(a => a.Holder == side + 1))
			{
				points += Math.Max(0, now - arena.LastStateChange) / 1000.0 / ScoreSampleSeconds * (side == 0 ? arena.Multiplier1 : arena.Multiplier2);
			}
			return points;
		}

		private int WarFame(ClanWar war, int side)
		{
			return war.Arenas.Where(a => a.Holder == side + 1).Sum(a => side == 0 ? a.Fame1 : a.Fame2);
		}

		private int WarXp(ClanWar war, int side)
		{
			return war.Attackers.Values.Where(a => a.Side == side).Sum(a => a.Wins);
		}

		private Dictionary<string, object> WarTeamData(ClanWar war, int side, bool withOrders)
		{
			Team team = ClanById(war.TeamIds[side]);
			Dictionary<string, object> extra = team == null ? new Dictionary<string, object>() : ClanExtra(team);
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "id", war.TeamIds[side] },
				{ "teamName", team == null ? null : team.Name },
				{ "banner", extra.ContainsKey("banner") ? extra["banner"] : null },
				{ "warPoints", (long)war.WarPoints[side] },
				{ "totalRank", extra.ContainsKey("totalRank") ? extra["totalRank"] : 0L },
				{ "totalPrestige", 0L },
				{ "memberCount", extra.ContainsKey("memberCount") ? extra["memberCount"] : 0L },
				{ "xp", (long)WarXp(war, side) }
			};
			if (withOrders)
			{
				data["orders"] = war.Orders[side].ToDictionary(o => o.Key, o => (object)o.Value);
			}
			return data;
		}

		/// <summary>CLAN_WARS_GET_DETAILS: the caller's war as its clan sees it (see the header).</summary>
		private Dictionary<string, object> GetWarDetails(Session session, GSData request)
		{
			Team team = MemberClan(session, request.GetString("teamId"));
			ClanWar war = team == null ? null : WarOf(team);
			if (war == null)
			{
				return Error("teamId", "NO_CLAN_WAR");
			}
			int side = SideOf(war, team);
			long now = Now();
			long lastEventSeen = request.GetLong("lastEventSeen") ?? 0;
			WarAttacker mine;
			war.Attackers.TryGetValue(session.Player.Id, out mine);
			bool detailed = lastEventSeen <= 0 || lastEventSeen < war.LastEvent;
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "YourScore", (long)war.WarPoints[side] },
				{ "EnemyScore", (long)war.WarPoints[1 - side] },
				{ "XP", (long)WarXp(war, side) },
				{ "Fame", (long)WarFame(war, side) },
				{ "reward1", mine == null ? 0L : mine.Rewards[0] },
				{ "reward2", mine == null ? 0L : mine.Rewards[1] },
				{ "reward3", mine == null ? 0L : mine.Rewards[2] },
				{ "TimeLeft", Math.Max(0, war.End - now) },
				{ "LastHeartbeat", war.LastHeartbeat },
				{ "IsDetailed", detailed },
				{ "IsParticipant", true }
			};
			if (detailed)
			{
				data["Details"] = new Dictionary<string, object>
				{
					{ "ownerTeamID", war.TeamIds[0] },
					{ "warStartedAt", war.Started },
					{ "endDate", war.End },
					{ "lastEvent", war.LastEvent },
					{ "deadZone", (long)war.DeadZone },
					{ "clamp", (long)war.Clamp },
					{ "compatVersion", (long)war.CompatVersion },
					{ "tier", (long)war.Tier },
					{ "yourXP", (long)WarXp(war, side) },
					{ "yourFame", (long)WarFame(war, side) },
					{ "maxXP", (long)war.Arenas.Count },
					{ "maxFame", (long)war.Arenas.Sum(a => side == 0 ? a.Fame1 : a.Fame2) },
					{ "teams", new List<object> { WarTeamData(war, 0, side == 0), WarTeamData(war, 1, side == 1) } },
					{ "arenas", war.Arenas.Select(a => (object)ArenaData(war, a, side, session.Player.Id)).ToList() }
				};
			}
			return ScriptData(data);
		}

		/// <summary>CLAN_WARS_GET_ARENA_DETAILS: the arena with its attackers, or upToDate.</summary>
		private Dictionary<string, object> GetArenaDetails(Session session, GSData request)
		{
			Team team;
			ClanWar war;
			WarArena arena;
			Dictionary<string, object> refused = WarArenaOf(session, request, out team, out war, out arena);
			if (refused != null)
			{
				return refused;
			}
			long lastEventSeen = request.GetLong("lastEventSeen") ?? 0;
			if (lastEventSeen > 0 && lastEventSeen >= arena.LastEvent)
			{
				return ScriptData(new Dictionary<string, object> { { "upToDate", true } });
			}
			int side = SideOf(war, team);
			Dictionary<string, object> result = ArenaData(war, arena, side, session.Player.Id);
			result["attackers"] = arena.State.Select(s =>
			{
				WarAttacker attacker = war.Attackers[s.Key];
				long points;
				arena.Points.TryGetValue(s.Key, out points);
				return (object)new Dictionary<string, object>
				{
					{ "id", s.Key },
					{ "name", attacker.Name },
					{ "score", points },
					{ "attackCount", (long)attacker.AttackCount },
					{ "state", (long)s.Value },
					{ "isYourTeam", attacker.Side == side }
				};
			}).ToList();
			return ScriptData(new Dictionary<string, object> { { "result", result } });
		}

		private void TickClanWars()
		{
			foreach (ClanWar war in ClanWars.Where(w => w.End <= Now()).ToList())
			{
				FinishWar(war);
			}
		}

		/// <summary>Ends a war: banks the arenas, writes both clans' histories, tells their chats and each attacker (see the header).</summary>
		private void FinishWar(ClanWar war)
		{
			long end = Math.Min(war.End, Now());
			foreach (WarArena arena in war.Arenas)
			{
				Bank(war, arena, end);
			}
			ClanWars.Remove(war);
			Team[] teams = war.TeamIds.Select(ClanById).ToArray();
			for (int side = 0; side < 2; side++)
			{
				long ours = (long)war.WarPoints[side];
				long theirs = (long)war.WarPoints[1 - side];
				string result = ours > theirs ? "WIN" : (ours < theirs ? "LOSE" : "DRAW");
				List<Dictionary<string, object>> history;
				if (!WarHistory.TryGetValue(war.TeamIds[side], out history))
				{
					history = new List<Dictionary<string, object>>();
					WarHistory[war.TeamIds[side]] = history;
				}
				history.Add(new Dictionary<string, object>
				{
					{ "fame", (long)WarFame(war, side) },
					{ "xp", (long)WarXp(war, side) },
					{ "maxFame", (long)war.Arenas.Sum(a => side == 0 ? a.Fame1 : a.Fame2) },
					{ "maxXP", (long)war.Arenas.Count },
					{ "time", end },
					{ "startDate", war.Started },
					{ "result", result },
					{ "teams", new List<object> { WarTeamData(war, 0, false), WarTeamData(war, 1, false) } },
					{ "attackers", AttackersOf(war, side) }
				});
				if (teams[side] == null)
				{
					continue;
				}
				if (result == "WIN")
				{
					teams[side].Data["warWins"] = (new GSData(teams[side].Data).GetLong("warWins") ?? 0) + 1;
				}
				PostChat(teams[side], null, string.Format("#SYSTEM#CLAN_WAR_FINISHED#{0}#{1}#{2}", result, ours, theirs));
				List<KeyValuePair<string, WarAttacker>> ranked = war.Attackers.Where(a => a.Value.Side == side).OrderByDescending(a => a.Value.Score).ToList();
				for (int i = 0; i < ranked.Count; i++)
				{
					Player player = FindPlayer(ranked[i].Key);
					if (player == null)
					{
						continue;
					}
					string body = JsonConvert.SerializeObject(new Dictionary<string, object>
					{
						{ "ranking", i + 1 },
						{ "reward1", ranked[i].Value.Rewards[0] },
						{ "reward2", ranked[i].Value.Rewards[1] },
						{ "reward3", ranked[i].Value.Rewards[2] }
					});
					string message = JsonConvert.SerializeObject(new Dictionary<string, object>
					{
						{ "messageType", ClanWarResultMessageType },
						{ "messageTarget", "TARGET_INDIVIDUAL" },
						{ "targetPlayerIds", player.Id },
						{ "body", body }
					});
					Deliver(player, OnlineMessageType, message, Now(), true);
				}
			}
		}

		#endregion
	}
}

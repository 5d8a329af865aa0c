// Stand-in for the game's GameSparks backend (see GameSparksServer.cs): leaderboards, PvP matches, league seasons, shards.
//   - leaderboards: LeaderboardDataRequest and AroundMeLeaderboardRequest answer a board's entries, best first (by
//     SCORE1, then SCORE2, then SCORE), ranked from 1 (LeaderboardDataRequest with scriptData.extraData: each listed
//     player's division and level from the saved user info); CLAN_RANKING(_QUARANTINE) is the clan ranking
//     (GameSparksServer.Clans.cs). POST_FAME_AND_POWER posts SCORE1 (fame), SCORE2 (power) and COUNTRY to
//     GENERAL_RANKING_LB, GENERAL_RANKING_LB_LOCAL and MATCHMAKING_POWER_LB (and keeps the country);
//     DEBUG_SET_FAME_AND_POWER sets the caller's fame and power and posts them the same way; POST_SCORE posts
//     SCORE and CITY_NAME to the POST_SCORE board; DELETE_LEADERBOARD_ENTRY (admin) drops targetPlayerId from
//     leaderboardId; FILL_LEADERBOARD (admin) posts every player's saved fame and power. A board's partition by
//     country, "BOARD.COUNTRY.XX" (as GameSparks names them), answers BOARD's entries whose COUNTRY (else their
//     player's country, as GET_COUNTRY answers it) is XX.
//   - matchmaking: AROUND_DIFFICULTY_LEADERBOARD_REQUEST picks, among the players who posted on lbShortCode and
//     uploaded a save (a gameDataUploadId), the numResults whose SCORE2 is nearest matchmakingPower (not the caller;
//     with useShield 1, not shielded players), in scriptData.leaderboardDataResponse.data, with onlineUsers and
//     usersGameData (the gameDataUploadId) by user id. FIND_DEATHMATCH posts SCORE1 and SCORE2 to DEATHMATCH and
//     answers the same way from it. ADD_BRIEF_SHIELD shields defenderId for BriefShieldMinutes; SUBTRACT_SHIELD takes
//     hours off targetPlayerId's shield (hours of 0 or less lift it).
//   - matches: SAVE_ONGOING_MATCH (attackerId, defenderId, matchSnapshotUploadId) answers scriptData.ongoingMatch
//     with its _id; UPDATE_ONGOING_MATCH_SIMULATION_DATA keeps combatSimulationDataJson on it;
//     RETRIEVE_ONGOING_MATCHES answers the caller's ongoing matches (and drops those it attacks in with
//     wantToDeleteResults "True"). SAVE_MATCH_RESULT keeps the result as the game sent it (with matchDate and both
//     players' gameDataUploadIds), ends its ongoing match and answers the league season as CHECK_SEASON_END does;
//     RETRIEVE_MATCH_RESULTS answers scriptData.matchResults, the caller's defences not yet taken (deleteResults 1
//     takes them). DELETE_MATCH_RESULTS and DELETE_OLD_MATCH_RESULTS_FILES (admin) drop results and their files older
//     than expiryDays (taken ones older than consumedDays), at most entryCount.
//   - league season: an index and an end; a season lasts SeasonDays and the next starts when it ends, on the
//     server's clock or with END_LEADERBOARD_SEASON (admin; before its end only with force 1; clearLeaderboards 1
//     empties the player boards). At its end each board and the clan ranking are kept as the last season's, which
//     GET_LAST_LEADERBOARD (shortCode, countryCode) answers as scriptData.entries (the clan ranking as id, name,
//     ranking, banner, SCORE1, xp, memberCount). STOP_SEASON_CALENDAR (admin) stops the calendar: no season ends by
//     time any more. CHECK_SEASON_END answers SEASON_ENDED (the season's index) and SEASON_END_DATE once the player
//     has not been told of the current season.
//   - shards: groups of up to PlayersPerShard players in a weekly shard season named "SHARD.yyyy-MM-dd" (its start;
//     it ends SeasonDays later, or at DEBUG_END_SHARD_NOW). FIND_SHARD puts the caller into a shard of the current
//     season (keeping it where it is when its shard is current); GET_SHARD_LEADERBOARD answers season, rank, elo,
//     score and result [{id, name, rank, score1, score2}], or the error NO_SHARD, or SEASON_ENDED once its shard's
//     season is over; GET_FINAL_SHARD_RANKING answers the rank and score in the caller's shard; POST_TO_SHARD adds
//     SCORE1 to the caller's score and keeps SCORE2 (fame); SET_ELO_SCORE keeps the caller's elo.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json;

namespace GameSparks.Server
{
	public partial class GameSparksServer
	{
		/// <summary>How long ADD_BRIEF_SHIELD keeps a defender out of matchmaking.</summary>
		public const int BriefShieldMinutes = 5;
		/// <summary>How long a league or shard season lasts.</summary>
		public const int SeasonDays = 7;
		public const int PlayersPerShard = 20;

		/// <summary>The league season: its index, its end (ms since 1970) and whether seasons end by time.</summary>
		public class LeagueSeason
		{
			public int Index;
			public long End;
			public bool CalendarRunning = true;
		}

		/// <summary>A shard: its season's name and end, and its members' score and fame by player id.</summary>
		public class Shard
		{
			public string Id;
			public string Season;
			public long End;
			public readonly Dictionary<string, long[]> Members = new Dictionary<string, long[]>();
		}

		/// <summary>Shield end (ms since 1970) by player id.</summary>
		[JsonProperty] public readonly Dictionary<string, long> Shields = new Dictionary<string, long>();
		/// <summary>Ongoing matches and match results as the game posted them (with "id").</summary>
		[JsonProperty] public readonly List<Dictionary<string, object>> OngoingMatches = new List<Dictionary<string, object>>();
		[JsonProperty] public readonly List<Dictionary<string, object>> MatchResults = new List<Dictionary<string, object>>();
		[JsonProperty] public readonly LeagueSeason League = new LeagueSeason();
		/// <summary>The boards as they stood at the end of the last league season, by short code.</summary>
		[JsonProperty] public readonly Dictionary<string, List<Dictionary<string, object>>> LastLeaderboards = new Dictionary<string, List<Dictionary<string, object>>>();
		[JsonProperty] public readonly List<Shard> Shards = new List<Shard>();
		/// <summary>The current shard season's name and end (ms since 1970).</summary>
		[JsonProperty] public string ShardSeason;
		[JsonProperty] public long ShardSeasonEnd;

		private static readonly string[] FameAndPowerBoards = { "GENERAL_RANKING_LB", "GENERAL_RANKING_LB_LOCAL", "MATCHMAKING_POWER_LB" };

		/// <summary>What joins a board's name and a country in the name of its partition by country.</summary>
		private const string CountryPartition = ".COUNTRY.";

		private void RegisterPvPHandlers()
		{
			League.End = Now() + SeasonDays * 86400000L;
			Requests["LeaderboardDataRequest"] = (session, request) =>
			{
				string shortCode = request.GetString("leaderboardShortCode");
				return shortCode == "CLAN_RANKING" || shortCode == "CLAN_RANKING_QUARANTINE" ? ClanRanking(session, request) : LeaderboardData(session, request);
			};
			Requests["AroundMeLeaderboardRequest"] = AroundMeLeaderboard;

			Events["POST_FAME_AND_POWER"] = (session, request) =>
			{
				PostFameAndPower(session.Player, request.GetLong("SCORE1") ?? 0, request.GetLong("SCORE2") ?? 0, request.GetString("COUNTRY"));
				return null;
			};
			Events["DEBUG_SET_FAME_AND_POWER"] = (session, request) =>
			{
				session.Player.UserInfo["fame"] = request.GetLong("fame") ?? 0;
				session.Player.UserInfo["playerPower"] = request.GetLong("playerPower") ?? 0;
				PostFameAndPower(session.Player, request.GetLong("fame") ?? 0, request.GetLong("playerPower") ?? 0, new GSData(session.Player.UserInfo).GetString("country"));
				return null;
			};
			Events["POST_SCORE"] = (session, request) =>
			{
				PostScore("POST_SCORE", session.Player, Attributes(request));
				return null;
			};
			Events["DELETE_LEADERBOARD_ENTRY"] = (session, request) =>
			{
				Dictionary<string, Dictionary<string, object>> board;
				bool deleted = Leaderboards.TryGetValue(request.GetString("leaderboardId") ?? string.Empty, out board) && board.Remove(request.GetString("targetPlayerId") ?? string.Empty);
				return deleted ? null : Error("targetPlayerId", "NOT_FOUND");
			};
			Events["FILL_LEADERBOARD"] = (session, request) =>
			{
				foreach (Player player in Players)
				{
					GSData info = new GSData(player.UserInfo);
					if (info.ContainsKey("fame") || info.ContainsKey("playerPower"))
					{
						PostFameAndPower(player, info.GetLong("fame") ?? 0, info.GetLong("playerPower") ?? 0, info.GetString("country"));
					}
				}
				return null;
			};
			Events["AROUND_DIFFICULTY_LEADERBOARD_REQUEST"] = (session, request) =>
				Opponents(session, request.GetString("lbShortCode"), request.GetLong("matchmakingPower") ?? 0, (int)(request.GetLong("numResults") ?? 10), (request.GetLong("useShield") ?? 0) == 1);
			Events["FIND_DEATHMATCH"] = (session, request) =>
			{
				PostScore("DEATHMATCH", session.Player, new Dictionary<string, object> { { "SCORE1", request.GetLong("SCORE1") ?? 0 }, { "SCORE2", request.GetLong("SCORE2") ?? 0 } });
				return Opponents(session, "DEATHMATCH", request.GetLong("SCORE2") ?? 0, 10, true);
			};
			Events["ADD_BRIEF_SHIELD"] = (session, request) =>
			{
				Player defender = FindPlayer(request.GetString("defenderId"));
				if (defender == null)
				{
					return Error("defenderId", "NOT_FOUND");
				}
				Shields[defender.Id] = Math.Max(ShieldEnd(defender.Id), Now() + BriefShieldMinutes * 60000L);
				return null;
			};
			Events["SUBTRACT_SHIELD"] = (session, request) =>
			{
				Player target = FindPlayer(request.GetString("targetPlayerId"));
				if (target == null)
				{
					return Error("targetPlayerId", "NOT_FOUND");
				}
				double hours = Number(request, "hours");
				if (hours <= 0)
				{
					Shields.Remove(target.Id);
				}
				else if (Shields.ContainsKey(target.Id))
				{
					Shields[target.Id] -= (long)(hours * 3600000);
				}
				return null;
			};

			Events["SAVE_ONGOING_MATCH"] = (session, request) =>
			{
				Dictionary<string, object> match = Attributes(request);
				match["id"] = NewId("match");
				match["time"] = Now();
				OngoingMatches.Add(match);
				Dictionary<string, object> answer = new Dictionary<string, object>(match);
				answer["_id"] = ObjectId((string)match["id"]);
				return ScriptData(new Dictionary<string, object> { { "ongoingMatch", answer } });
			};
			Events["UPDATE_ONGOING_MATCH_SIMULATION_DATA"] = (session, request) =>
			{
				Dictionary<string, object> match = OngoingMatches.FirstOrDefault(m => (string)m["id"] == request.GetString("ongoingMatchId"));
				if (match == null)
				{
					return Error("ongoingMatchId", "NOT_FOUND");
				}
				match["combatSimulationDataJson"] = request.GetString("combatSimulationDataJson");
				return null;
			};
			Events["RETRIEVE_ONGOING_MATCHES"] = (session, request) =>
			{
				string me = session.Player.Id;
				List<Dictionary<string, object>> mine = OngoingMatches.Where(m => (string)m["attackerId"] == me || (string)m["defenderId"] == me).ToList();
				if (request.GetString("wantToDeleteResults") == "True")
				{
					OngoingMatches.RemoveAll(m => (string)m["attackerId"] == me);
				}
				return ScriptData(new Dictionary<string, object> { { "ongoingMatches", mine.Cast<object>().ToList() } });
			};
			Events["SAVE_MATCH_RESULT"] = SaveMatchResult;
			Events["RETRIEVE_MATCH_RESULTS"] = (session, request) =>
			{
				List<Dictionary<string, object>> mine = MatchResults.Where(r => (string)r["defenderId"] == session.Player.Id && !new GSData(r).GetBoolean("taken").GetValueOrDefault()).ToList();
				if ((request.GetLong("deleteResults") ?? 0) == 1)
				{
					mine.ForEach(r => r["taken"] = true);
				}
				return ScriptData(new Dictionary<string, object> { { "matchResults", mine.Cast<object>().ToList() } });
			};
			Events["DELETE_MATCH_RESULTS"] = (session, request) =>
				ScriptData(new Dictionary<string, object> { { "deleted", (long)DeleteOldResults(request, false) } });
			Events["DELETE_OLD_MATCH_RESULTS_FILES"] = (session, request) =>
				ScriptData(new Dictionary<string, object> { { "deleted", (long)DeleteOldResults(request, true) } });

			Events["CHECK_SEASON_END"] = (session, request) => ScriptData(SeasonAnswer(session.Player));
			Events["END_LEADERBOARD_SEASON"] = (session, request) =>
			{
				if (League.End > Now() && (request.GetLong("force") ?? 0) != 1)
				{
					return Error("SEASON_NOT_OVER", League.End);
				}
				EndLeagueSeason((request.GetLong("clearLeaderboards") ?? 0) == 1);
				return ScriptData(new Dictionary<string, object> { { "seasonIndex", (long)League.Index }, { "seasonEnd", League.End } });
			};
			Events["STOP_SEASON_CALENDAR"] = (session, request) =>
			{
				League.CalendarRunning = false;
				return null;
			};
			Events["GET_LAST_LEADERBOARD"] = (session, request) =>
			{
				List<Dictionary<string, object>> entries;
				LastLeaderboards.TryGetValue(request.GetString("shortCode") ?? string.Empty, out entries);
				string country = request.GetString("countryCode");
				return ScriptData(new Dictionary<string, object>
				{
					{ "entries", (entries ?? new List<Dictionary<string, object>>()).Where(e => string.IsNullOrEmpty(country) || new GSData(e).GetString("COUNTRY") == country).Cast<object>().ToList() }
				});
			};

			Events["FIND_SHARD"] = (session, request) =>
			{
				FindShard(session.Player);
				return null;
			};
			Events["GET_SHARD_LEADERBOARD"] = GetShardLeaderboard;
			Events["GET_FINAL_SHARD_RANKING"] = (session, request) =>
			{
				Shard shard = ShardOf(session.Player);
				if (shard == null)
				{
					return Error("NO_SHARD", session.Player.Id);
				}
				return ScriptData(new Dictionary<string, object> { { "rank", (long)ShardRank(shard, session.Player.Id) }, { "score", shard.Members[session.Player.Id][0] } });
			};
			Events["POST_TO_SHARD"] = (session, request) =>
			{
				Shard shard = ShardOf(session.Player);
				if (shard == null || shard.End <= Now())
				{
					return shard == null ? Error("NO_SHARD", session.Player.Id) : Error("SEASON_ENDED", shard.Season);
				}
				long[] entry = shard.Members[session.Player.Id];
				entry[0] += request.GetLong("SCORE1") ?? 0;
				entry[1] = request.GetLong("SCORE2") ?? entry[1];
				return null;
			};
			Events["SET_ELO_SCORE"] = (session, request) =>
			{
				session.Player.Elo = (int)(request.GetLong("elo") ?? 0);
				return null;
			};
			Events["DEBUG_END_SHARD_NOW"] = (session, request) =>
			{
				CurrentShardSeason();
				ShardSeasonEnd = Now();
				foreach (Shard shard in Shards.Where(s => s.Season == ShardSeason))
				{
					shard.End = ShardSeasonEnd;
				}
				return null;
			};
			AdminEvents.UnionWith(new[] { "DELETE_LEADERBOARD_ENTRY", "FILL_LEADERBOARD", "DELETE_MATCH_RESULTS", "DELETE_OLD_MATCH_RESULTS_FILES", "END_LEADERBOARD_SEASON", "STOP_SEASON_CALENDAR" });
		}

		#region Leaderboards

		/// <summary>Keeps the player's entry on a leaderboard (the values given, with userId and userName).</summary>
		public void PostScore(string leaderboard, Player player, Dictionary<string, object> values)
		{
			Dictionary<string, Dictionary<string, object>> board;
			if (!Leaderboards.TryGetValue(leaderboard, out board))
			{
				board = new Dictionary<string, Dictionary<string, object>>();
				Leaderboards[leaderboard] = board;
			}
			Dictionary<string, object> entry = new Dictionary<string, object>(values);
			entry["userId"] = player.Id;
			entry["userName"] = UserName(player);
			board[player.Id] = entry;
		}

		private void PostFameAndPower(Player player, long fame, long power, string country)
		{
			if (country != null)
			{
				player.UserInfo["country"] = country;
			}
			foreach (string board in FameAndPowerBoards)
			{
				PostScore(board, player, new Dictionary<string, object> { { "SCORE1", fame }, { "SCORE2", power }, { "COUNTRY", country } });
			}
		}

		/// <summary>The board's entries, best first (by SCORE1, then SCORE2, then SCORE), ranked from 1.</summary>
		public List<Dictionary<string, object>> Ranked(string leaderboard)
		{
			Dictionary<string, Dictionary<string, object>> board;
			IEnumerable<Dictionary<string, object>> entries;
			int partition = leaderboard.IndexOf(CountryPartition, StringComparison.Ordinal);
			if (Leaderboards.TryGetValue(leaderboard, out board))
			{
				entries = board.Values;
			}
			else if (partition > 0 && Leaderboards.TryGetValue(leaderboard.Substring(0, partition), out board))
			{
				// The board's partition by country: the entries of its players of that country.
				string country = leaderboard.Substring(partition + CountryPartition.Length);
				entries = board.Values.Where(e => EntryCountry(e) == country);
			}
			else
			{
				return null;
			}
			List<Dictionary<string, object>> ranked = entries
				.OrderByDescending(e => Score(e, "SCORE1"))
				.ThenByDescending(e => Score(e, "SCORE2"))
				.ThenByDescending(e => Score(e, "SCORE"))
				.Select(e => new Dictionary<string, object>(e))
				.ToList();
			for (int i = 0; i < ranked.Count; i++)
			{
				ranked[i]["rank"] = (long)(i + 1);
			}
			return ranked;
		}

		/// <summary>The country of a board's entry: the one posted with it, else its player's (as GET_COUNTRY answers it).</summary>
		private string EntryCountry(Dictionary<string, object> entry)
		{
			string country = new GSData(entry).GetString("COUNTRY");
			Player player = FindPlayer((string)entry["userId"]);
			return !string.IsNullOrEmpty(country) ? country : (player == null ? null : CountryOf(player)) ?? string.Empty;
		}

		private static double Score(Dictionary<string, object> entry, string key)
		{
			return new GSData(entry).GetDouble(key) ?? 0;
		}

		private Dictionary<string, object> LeaderboardData(Session session, GSData request)
		{
			string shortCode = request.GetString("leaderboardShortCode");
			List<Dictionary<string, object>> ranked = Ranked(shortCode ?? string.Empty);
			if (ranked == null)
			{
				return Error("leaderboardShortCode", "INVALID");
			}
			int count = (int)(request.GetLong("entryCount") ?? ranked.Count);
			int offset = (int)(request.GetLong("offset") ?? 0);
			List<Dictionary<string, object>> page = ranked.Skip(offset).Take(count).ToList();
			// Each listed player's division and level, from the saved user info, as the ranking rows show them.
			Dictionary<string, object> extraData = new Dictionary<string, object>();
			foreach (Player player in page.Select(e => FindPlayer((string)e["userId"])).Where(p => p != null))
			{
				extraData[player.Id] = new Dictionary<string, object> { { "division", (long)Stat(player, "division") }, { "level", (long)Stat(player, "level") } };
			}
			return new Dictionary<string, object>
			{
				{ "leaderboardShortCode", shortCode },
				{ "data", page.Cast<object>().ToList() },
				{ "scriptData", new Dictionary<string, object> { { "extraData", extraData } } }
			};
		}

		private Dictionary<string, object> AroundMeLeaderboard(Session session, GSData request)
		{
			string shortCode = request.GetString("leaderboardShortCode");
			List<Dictionary<string, object>> ranked = Ranked(shortCode ?? string.Empty);
			if (ranked == null)
			{
				return Error("leaderboardShortCode", "INVALID");
			}
			int count = (int)(request.GetLong("entryCount") ?? 10);
			int mine = ranked.FindIndex(e => (string)e["userId"] == session.Player.Id);
			int start = Math.Max(0, (mine < 0 ? ranked.Count : mine) - count / 2);
			return new Dictionary<string, object> { { "leaderboardShortCode", shortCode }, { "data", ranked.Skip(start).Take(count).Cast<object>().ToList() } };
		}

		#endregion

		#region Matchmaking and matches

		private long ShieldEnd(string playerId)
		{
			long end;
			return Shields.TryGetValue(playerId, out end) ? end : 0;
		}

		/// <summary>The player's uploaded save, when the upload it names is there.</summary>
		private string SaveOf(Player player)
		{
			string uploadId = new GSData(player.UserInfo).GetString("gameDataUploadId");
			Upload upload;
			return uploadId != null && Uploads.TryGetValue(uploadId, out upload) && upload.Complete ? uploadId : null;
		}

		/// <summary>
		/// The count entries of the board whose SCORE2 is nearest power, among the players with a save (not the caller;
		/// not shielded ones when useShield), as AROUND_DIFFICULTY_LEADERBOARD_REQUEST answers them.
		/// </summary>
		private Dictionary<string, object> Opponents(Session session, string board, long power, int count, bool useShield)
		{
			List<Dictionary<string, object>> ranked = Ranked(board ?? string.Empty) ?? new List<Dictionary<string, object>>();
			long now = Now();
			List<Dictionary<string, object>> picked = ranked
				.Where(e => (string)e["userId"] != session.Player.Id && FindPlayer((string)e["userId"]) != null && SaveOf(FindPlayer((string)e["userId"])) != null)
				.Where(e => !useShield || ShieldEnd((string)e["userId"]) <= now)
				.OrderBy(e => Math.Abs((new GSData(e).GetLong("SCORE2") ?? 0) - power))
				.Take(count)
				.ToList();
			Dictionary<string, object> online = new Dictionary<string, object>();
			Dictionary<string, object> gameData = new Dictionary<string, object>();
			foreach (Dictionary<string, object> entry in picked)
			{
				Player player = FindPlayer((string)entry["userId"]);
				online[player.Id] = IsOnline(player);
				gameData[player.Id] = SaveOf(player);
			}
			return ScriptData(new Dictionary<string, object>
			{
				{ "leaderboardDataResponse", new Dictionary<string, object> { { "data", picked.Cast<object>().ToList() } } },
				{ "onlineUsers", online },
				{ "usersGameData", gameData }
			});
		}

		/// <summary>SAVE_MATCH_RESULT: keeps the result, ends its ongoing match and answers the league season.</summary>
		private Dictionary<string, object> SaveMatchResult(Session session, GSData request)
		{
			Dictionary<string, object> result = Attributes(request);
			result["id"] = NewId("result");
			result["matchDate"] = Now();
			Player attacker = FindPlayer(request.GetString("attackerId"));
			Player defender = FindPlayer(request.GetString("defenderId"));
			result["attackerGameDataUploadId"] = attacker == null ? null : SaveOf(attacker);
			result["defenderGameDataUploadId"] = defender == null ? null : SaveOf(defender);
			MatchResults.Add(result);
			OngoingMatches.RemoveAll(m => (string)m["id"] == request.GetString("ongoingMatchId"));
			return ScriptData(SeasonAnswer(session.Player));
		}

		/// <summary>The uploads the matches refer to (results, snapshots, saves).</summary>
		private IEnumerable<string> MatchUploads()
		{
			string[] keys = { "uploadId", "matchSnapshotUploadId", "attackerGameDataUploadId", "defenderGameDataUploadId" };
			return MatchResults.Concat(OngoingMatches).SelectMany(m => keys.Select(k => new GSData(m).GetString(k))).Where(id => id != null);
		}

		/// <summary>DELETE_MATCH_RESULTS / DELETE_OLD_MATCH_RESULTS_FILES: results (or only their files) past their days, at most entryCount.</summary>
		private int DeleteOldResults(GSData request, bool filesOnly)
		{
			long now = Now();
			long expiry = (request.GetLong("expiryDays") ?? 0) * 86400000L;
			long consumedExpiry = (request.GetLong("consumedDays") ?? request.GetLong("expiryDays") ?? 0) * 86400000L;
			int count = (int)(request.GetLong("entryCount") ?? int.MaxValue);
			List<Dictionary<string, object>> old = MatchResults.Where(r =>
			{
				long age = now - (new GSData(r).GetLong("matchDate") ?? 0);
				return age > expiry || (new GSData(r).GetBoolean("taken").GetValueOrDefault() && age > consumedExpiry);
			}).Take(count).ToList();
			foreach (Dictionary<string, object> result in old)
			{
				if (DeleteUploadById(new GSData(result).GetString("uploadId")))
				{
					result.Remove("uploadId");
				}
				if (!filesOnly)
				{
					MatchResults.Remove(result);
				}
			}
			return old.Count;
		}

		#endregion

		#region League season

		/// <summary>SEASON_ENDED (the index) and SEASON_END_DATE, once the player has not been told of the current season.</summary>
		private Dictionary<string, object> SeasonAnswer(Player player)
		{
			if (player.SeasonIndex == League.Index)
			{
				return new Dictionary<string, object>();
			}
			player.SeasonIndex = League.Index;
			return new Dictionary<string, object> { { "SEASON_ENDED", (long)League.Index }, { "SEASON_END_DATE", League.End } };
		}

		private void TickSeason()
		{
			if (League.CalendarRunning && League.End <= Now())
			{
				EndLeagueSeason(false);
			}
		}

		/// <summary>Keeps the boards and the clan ranking as the last season's and starts the next season.</summary>
		private void EndLeagueSeason(bool clearLeaderboards)
		{
			LastLeaderboards.Clear();
			foreach (string board in Leaderboards.Keys)
			{
				LastLeaderboards[board] = Ranked(board);
			}
			List<Team> clans = RankedClans();
			LastLeaderboards["CLAN_RANKING"] = clans.Select((clan, i) =>
			{
				Dictionary<string, object> extra = ClanExtra(clan);
				return new Dictionary<string, object>
				{
					{ "id", clan.Id },
					{ "name", clan.Name },
					{ "ranking", (long)(i + 1) },
					{ "banner", extra["banner"] },
					{ "SCORE1", extra["totalRank"] },
					{ "xp", extra["xp"] },
					{ "memberCount", extra["memberCount"] }
				};
			}).ToList();
			if (clearLeaderboards)
			{
				Leaderboards.Clear();
			}
			long now = Now();
			League.Index++;
			League.End = League.End > now ? now + SeasonDays * 86400000L : League.End;
			while (League.End <= now)
			{
				League.End += SeasonDays * 86400000L;
			}
		}

		#endregion

		#region Shards

		/// <summary>The current shard season (a new one, starting today, once the last has ended).</summary>
		private string CurrentShardSeason()
		{
			if (ShardSeason == null || ShardSeasonEnd <= Now())
			{
				DateTime today = Clock().Date;
				ShardSeason = "SHARD." + today.ToString("yyyy-MM-dd");
				ShardSeasonEnd = ToMillis(DateTime.SpecifyKind(today, DateTimeKind.Utc).AddDays(SeasonDays));
			}
			return ShardSeason;
		}

		private Shard ShardOf(Player player)
		{
			return Shards.LastOrDefault(s => s.Members.ContainsKey(player.Id));
		}

		/// <summary>FIND_SHARD: a shard of the current season with room, or a new one.</summary>
		private Shard FindShard(Player player)
		{
			Shard shard = ShardOf(player);
			string season = CurrentShardSeason();
			if (shard != null && shard.Season == season && shard.End > Now())
			{
				return shard;
			}
			Shard found = Shards.FirstOrDefault(s => s.Season == season && s.End > Now() && s.Members.Count < PlayersPerShard);
			if (found == null)
			{
				found = new Shard { Id = NewId("shard"), Season = season, End = ShardSeasonEnd };
				Shards.Add(found);
			}
			if (shard != null)
			{
				shard.Members.Remove(player.Id);
			}
			found.Members[player.Id] = new long[] { 0, Stat(player, "fame") };
			return found;
		}

		private static List<KeyValuePair<string, long[]>> ShardRows(Shard shard)
		{
			return shard.Members.OrderByDescending(m => m.Value[0]).ThenByDescending(m => m.Value[1]).ToList();
		}

		private static int ShardRank(Shard shard, string playerId)
		{
			return ShardRows(shard).FindIndex(m => m.Key == playerId) + 1;
		}

		/// <summary>GET_SHARD_LEADERBOARD: the caller's shard, or NO_SHARD, or SEASON_ENDED.</summary>
		private Dictionary<string, object> GetShardLeaderboard(Session session, GSData request)
		{
			Shard shard = ShardOf(session.Player);
			if (shard == null)
			{
				return Error("NO_SHARD", session.Player.Id);
			}
			if (shard.End <= Now())
			{
				return Error("SEASON_ENDED", shard.Season);
			}
			List<KeyValuePair<string, long[]>> rows = ShardRows(shard);
			return ScriptData(new Dictionary<string, object>
			{
				{ "season", shard.Season },
				{ "rank", (long)ShardRank(shard, session.Player.Id) },
				{ "elo", (long)session.Player.Elo },
				{ "score", shard.Members[session.Player.Id][0] },
				{ "result", rows.Select((row, i) => (object)new Dictionary<string, object>
					{
						{ "id", row.Key },
						{ "name", FindPlayer(row.Key) == null ? null : UserName(FindPlayer(row.Key)) },
						{ "rank", (long)(i + 1) },
						{ "score1", row.Value[0] },
						{ "score2", row.Value[1] }
					}).ToList() }
			});
		}

		#endregion
	}
}

// Stand-in for the game's GameSparks backend (see GameSparksServer.cs): the operators' tools and the content they post.
// The events marked (admin) are served only to an admin session (AuthenticateAsAdmin, GameSparksServer.Accounts.cs).
//   - bans: SET_USER_BAN (admin; targetPlayerID, banned 1/0, minutes (0: no end), banReasonKey, banTypeKey, starting
//     now); GET_USER_BAN (admin, or the player itself) answers banMinutes, banReasonKey, banTypeKey and dateStart while
//     the ban runs, and no script data otherwise. The login tells "banned" the same way.
//   - maintenance: SET_MAINTENANCE_MODE (admin; playerID, maintenanceActivated 1/0, resetForce 1 clears the user info's
//     "force"), GET_MAINTENANCE_MODE (admin, or the player itself; maintenance), UNLOCK_USER (admin; ends playerIdUnlock's
//     maintenance). The login tells "maintenance".
//   - forced updates: SET_FORCE_UPDATE (admin; gameVersion, forcedUpdate "True"/"False"); GET_FORCE_UPDATE and the
//     login answer them as AndroidGameVersion and AndroidForcedUpdate.
//   - players: ADMIN_GET_GAME_DATA (admin; playerID: scriptData.playerData, the user info with its gameDataUploadId);
//     DELETE_USER_INFO (admin; areYouSure 1: the target's user info and leaderboard entries go); REPLACE_PLAYER_FILES
//     (admin; the source player's current files are copied to the caller, whose own go); PURGE_SYSTEM_UPLOADED_FILES
//     (admin; playerID's uploads that nothing refers to); DELETE_APP_ORPHAN_FILES (admin; every upload that nothing
//     refers to); FIX_USERS_FB_ (admin; areYouSure 1: unlinks targetPlayerID's Facebook token); FIX_USERS_WITHOUT_PASSWORD
//     (admin; lists the players with a user name and no password).
//   - collections: documents {_id: {$oid}, body} by collection name. GET_COLLECTION (result list), GET_COLLECTION_ENTRY
//     (collectionName, entryId: result; the version is not kept), GET_MY_COLLECTION_ENTRY (the caller's own document,
//     e.g. its orb request), SET_COLLECTION_ENTRY (admin; body, a new entry when entryId is empty: insertedDocId), SAVE_COLLECTION_ENTRY
//     (admin; jsonEntry as a new entry), DELETE_FROM_COLLECTION (admin; the entries whose fieldName is fieldValue; for
//     "playerData" the players' user info; only with the magic word the setting GAMESPARKS_COLLECTION_DELETE_KEY names,
//     so with no setting nothing is deleted), CLEAN_UP_TASK (admin; at most entryCount entries whose timestampName is
//     older than expiryDays, with the upload their uploadName names).
//   - offers and events: GET_EVENT_OFFER (tier) answers the entry of the "eventOffers" collection for that tier whose
//     startDate..endDate (ms) holds now; GET_SP_AND_SEASON_EVENTS (collectionName, arrayOfExceptions) the collection's
//     entries but those, and those whose startDate..endDate does not hold now.
//   - snapshots: SAVE_SNAPSHOT keeps the caller's snapshot (gameData, level, fame, prestige, power, progress, cityLevel,
//     fileSize, with its time); SEND_RECOVERY_SNAPSHOT (admin) keeps one for targetPlayerId and puts an online message of
//     type TYPE_RECOVERY_DATA with it in its inbox; GET_SNAPSHOTS_FOR_PLAYER (admin, or the player itself; entryCount,
//     offset) answers them newest first as scriptData.result.
//   - localization: SET_DATA_VERSION (admin; type, version, autoIncrement: answers version), UPLOAD_LOCALIZATION_DELTA
//     (admin; base64), DOWNLOAD_LOCALIZATION_DELTA (base64). The login tells the "localization" version.
//   - logs and tests: DEVICE_LOG and DEBUG_LOG are appended to log.txt; TEST_EVENT answers somethingNastyThisWayComes,
//     how many TEST_EVENTs the server has had; DELETE_REDIS_KEY (admin) drops an expiring key.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json;

namespace GameSparks.Server
{
	public partial class GameSparksServer
	{
		/// <summary>The setting naming the magic word DELETE_FROM_COLLECTION needs.</summary>
		public const string CollectionDeleteKeyVariable = "GAMESPARKS_COLLECTION_DELETE_KEY";
		private const string EventOffersCollection = "eventOffers";
		/// <summary>TYPE_RECOVERY_DATA in the game's OnlineMessageType.</summary>
		private const int RecoveryMessageType = 8;

		/// <summary>SET_FORCE_UPDATE's gameVersion and forcedUpdate.</summary>
		[JsonProperty] public readonly Dictionary<string, string> ForceUpdate = new Dictionary<string, string>();
		/// <summary>Collections of documents by name.</summary>
		[JsonProperty] public readonly Dictionary<string, List<Dictionary<string, object>>> Collections = new Dictionary<string, List<Dictionary<string, object>>>();
		/// <summary>Each player's snapshots, oldest first.</summary>
		[JsonProperty] public readonly Dictionary<string, List<Dictionary<string, object>>> Snapshots = new Dictionary<string, List<Dictionary<string, object>>>();
		/// <summary>Data versions (SET_DATA_VERSION) by type.</summary>
		[JsonProperty] public readonly Dictionary<string, int> DataVersions = new Dictionary<string, int>();
		[JsonProperty] public string LocalizationDelta;
		[JsonProperty] public int TestEvents;

		private void RegisterAdminHandlers()
		{
			Events["SET_USER_BAN"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("targetPlayerID"));
				if (player == null)
				{
					return Error("targetPlayerID", "NOT_FOUND");
				}
				player.Banned = (request.GetLong("banned") ?? 0) == 1;
				player.BanMinutes = (int)(request.GetLong("minutes") ?? 0);
				player.BanReasonKey = request.GetString("banReasonKey");
				player.BanTypeKey = request.GetString("banTypeKey");
				player.BanStart = Now();
				return null;
			};
			Events["GET_USER_BAN"] = (session, request) =>
			{
				Player player = SelfOrAdmin(session, request.GetString("targetPlayerID"));
				if (player == null)
				{
					return Error("targetPlayerID", "NOT_FOUND");
				}
				if (!IsBanned(player))
				{
					return new Dictionary<string, object> { { "scriptData", null } };
				}
				return ScriptData(new Dictionary<string, object>
				{
					{ "banMinutes", (long)player.BanMinutes },
					{ "banReasonKey", player.BanReasonKey },
					{ "banTypeKey", player.BanTypeKey },
					{ "dateStart", player.BanStart }
				});
			};
			Events["SET_MAINTENANCE_MODE"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("playerID"));
				if (player == null)
				{
					return Error("playerID", "NOT_FOUND");
				}
				player.Maintenance = (request.GetLong("maintenanceActivated") ?? 0) == 1;
				if ((request.GetLong("resetForce") ?? 0) == 1)
				{
					player.UserInfo["force"] = "false";
				}
				return null;
			};
			Events["GET_MAINTENANCE_MODE"] = (session, request) =>
			{
				Player player = SelfOrAdmin(session, request.GetString("targetPlayerID"));
				if (player == null)
				{
					return Error("targetPlayerID", "NOT_FOUND");
				}
				return ScriptData(new Dictionary<string, object> { { "maintenance", player.Maintenance } });
			};
			Events["UNLOCK_USER"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("playerIdUnlock"));
				if (player == null)
				{
					return Error("playerIdUnlock", "NOT_FOUND");
				}
				player.Maintenance = false;
				return null;
			};
			Events["SET_FORCE_UPDATE"] = (session, request) =>
			{
				ForceUpdate["gameVersion"] = request.GetString("gameVersion");
				ForceUpdate["forcedUpdate"] = request.GetString("forcedUpdate");
				return null;
			};
			Events["GET_FORCE_UPDATE"] = (session, request) =>
			{
				Dictionary<string, object> data = GlobalLoginData();
				return ScriptData(data.Where(p => p.Key.StartsWith("Android")).ToDictionary(p => p.Key, p => p.Value));
			};

			Events["ADMIN_GET_GAME_DATA"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("playerID"));
				if (player == null)
				{
					return Error("playerID", "NOT_FOUND");
				}
				return ScriptData(new Dictionary<string, object> { { "playerData", PlayerInfo(player) } });
			};
			Events["DELETE_USER_INFO"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("targetPlayerId"));
				if (player == null || (request.GetLong("areYouSure") ?? 0) != 1)
				{
					return Error("targetPlayerId", player == null ? "NOT_FOUND" : "NOT_SURE");
				}
				player.UserInfo.Clear();
				foreach (Dictionary<string, Dictionary<string, object>> board in Leaderboards.Values)
				{
					board.Remove(player.Id);
				}
				return null;
			};
			Events["REPLACE_PLAYER_FILES"] = ReplacePlayerFiles;
			Events["PURGE_SYSTEM_UPLOADED_FILES"] = (session, request) =>
			{
				HashSet<string> used = UsedUploads();
				string playerId = request.GetString("playerID");
				List<string> orphans = Uploads.Values.Where(u => u.PlayerId == playerId && !used.Contains(u.Id)).Select(u => u.Id).ToList();
				orphans.ForEach(id => DeleteUploadById(id));
				return ScriptData(new Dictionary<string, object> { { "deleted", (long)orphans.Count } });
			};
			Events["DELETE_APP_ORPHAN_FILES"] = (session, request) =>
			{
				HashSet<string> used = UsedUploads();
				List<string> orphans = Uploads.Values.Where(u => u.Complete && !used.Contains(u.Id)).Select(u => u.Id).ToList();
				orphans.ForEach(id => DeleteUploadById(id));
				return ScriptData(new Dictionary<string, object> { { "deleted", (long)orphans.Count } });
			};
			Events["FIX_USERS_FB_"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("targetPlayerID"));
				if (player == null || (request.GetLong("areYouSure") ?? 0) != 1)
				{
					return Error("targetPlayerID", player == null ? "NOT_FOUND" : "NOT_SURE");
				}
				player.FacebookToken = null;
				return null;
			};
			Events["FIX_USERS_WITHOUT_PASSWORD"] = (session, request) =>
				ScriptData(new Dictionary<string, object>
				{
					{ "players", Players.Where(p => p.UserName != null && string.IsNullOrEmpty(p.Password)).Select(p => (object)p.Id).ToList() }
				});

			Events["GET_COLLECTION"] = (session, request) =>
				ScriptData(new Dictionary<string, object> { { "result", CollectionOf(request.GetString("collectionName")).Cast<object>().ToList() } });
			Events["GET_COLLECTION_ENTRY"] = (session, request) =>
			{
				Dictionary<string, object> entry = CollectionOf(request.GetString("collectionName")).LastOrDefault(e => EntryId(e) == request.GetString("entryId"));
				return entry == null ? Error("entryId", "NOT_FOUND") : ScriptData(new Dictionary<string, object> { { "result", entry } });
			};
			Events["GET_MY_COLLECTION_ENTRY"] = (session, request) =>
			{
				Dictionary<string, object> entry = CollectionOf(request.GetString("collectionName")).LastOrDefault(e => new GSData(e).GetString("playerId") == session.Player.Id);
				return ScriptData(entry == null ? new Dictionary<string, object>() : new Dictionary<string, object> { { "result", entry } });
			};
			Events["SET_COLLECTION_ENTRY"] = (session, request) =>
			{
				List<Dictionary<string, object>> collection = CollectionOf(request.GetString("collectionName"));
				string entryId = request.GetString("entryId");
				GSData body = request.GetGSData("body") ?? new GSData();
				Dictionary<string, object> entry = collection.FirstOrDefault(e => EntryId(e) == entryId);
				if (entry == null)
				{
					entry = NewEntry(request.GetString("collectionName"), body.BaseData);
					if (!string.IsNullOrEmpty(entryId))
					{
						entry["_id"] = ObjectId(entryId);
					}
				}
				else
				{
					entry["body"] = new Dictionary<string, object>(body.BaseData);
				}
				return ScriptData(new Dictionary<string, object> { { "insertedDocId", EntryId(entry) } });
			};
			Events["SAVE_COLLECTION_ENTRY"] = (session, request) =>
			{
				Dictionary<string, object> body = GSJson.From(request.GetString("jsonEntry"));
				if (body == null)
				{
					return Error("jsonEntry", "INVALID");
				}
				return ScriptData(new Dictionary<string, object> { { "result", NewEntry(request.GetString("collectionName"), body) } });
			};
			Events["DELETE_FROM_COLLECTION"] = DeleteFromCollection;
			Events["CLEAN_UP_TASK"] = (session, request) =>
			{
				string timestampName = request.GetString("timestampName");
				string uploadName = request.GetString("uploadName");
				long expiry = (request.GetLong("expiryDays") ?? 0) * 86400000L;
				int count = (int)(request.GetLong("entryCount") ?? int.MaxValue);
				List<Dictionary<string, object>> collection = CollectionOf(request.GetString("collectionName"));
				List<Dictionary<string, object>> old = collection.Where(e => Now() - (Field(e, timestampName) is long ? (long)Field(e, timestampName) : long.MaxValue / 2) > expiry).Take(count).ToList();
				foreach (Dictionary<string, object> entry in old)
				{
					collection.Remove(entry);
					DeleteUploadById(Field(entry, uploadName) as string);
				}
				return ScriptData(new Dictionary<string, object> { { "deleted", (long)old.Count } });
			};

			Events["GET_EVENT_OFFER"] = (session, request) =>
			{
				long tier = request.GetLong("tier") ?? 0;
				Dictionary<string, object> offer = CollectionOf(EventOffersCollection).LastOrDefault(e => Field(e, "tier") is long && (long)Field(e, "tier") == tier && IsCurrent(e));
				return offer == null ? Error("tier", "NO_OFFER") : ScriptData(new Dictionary<string, object> { { "result", offer } });
			};
			Events["GET_SP_AND_SEASON_EVENTS"] = (session, request) =>
			{
				GSData exceptions = request.GetGSData("arrayOfExceptions") ?? new GSData();
				HashSet<string> excluded = new HashSet<string>(exceptions.BaseData.Values.Select(v => Convert.ToString(v)));
				List<object> result = CollectionOf(request.GetString("collectionName")).Where(e => !excluded.Contains(EntryId(e)) && IsCurrent(e)).Cast<object>().ToList();
				return ScriptData(new Dictionary<string, object> { { "result", result } });
			};

			Events["SAVE_SNAPSHOT"] = (session, request) =>
			{
				KeepSnapshot(session.Player, request);
				return null;
			};
			Events["SEND_RECOVERY_SNAPSHOT"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("targetPlayerId"));
				if (player == null)
				{
					return Error("targetPlayerId", "NOT_FOUND");
				}
				Dictionary<string, object> snapshot = KeepSnapshot(player, request);
				GSData data = new GSData(snapshot);
				string body = JsonConvert.SerializeObject(new Dictionary<string, object>
				{
					{ "PlayerID", player.Id },
					{ "d", data.GetString("gameData") },
					{ "l", data.GetLong("level") ?? 0 },
					{ "f", data.GetLong("fame") ?? 0 },
					{ "a", data.GetLong("prestige") ?? 0 },
					{ "b", data.GetLong("power") ?? 0 },
					{ "c", data.GetLong("progress") ?? 0 },
					{ "e", data.GetLong("cityLevel") ?? 0 },
					{ "t", data.GetLong("time") ?? 0 }
				});
				string message = JsonConvert.SerializeObject(new Dictionary<string, object>
				{
					{ "messageType", RecoveryMessageType },
					{ "messageTarget", "TARGET_INDIVIDUAL" },
					{ "targetPlayerIds", player.Id },
					{ "body", body }
				});
				Deliver(player, OnlineMessageType, message, Now(), true);
				return null;
			};
			Events["GET_SNAPSHOTS_FOR_PLAYER"] = (session, request) =>
			{
				Player player = SelfOrAdmin(session, request.GetString("targetPlayerId"));
				if (player == null)
				{
					return Error("targetPlayerId", "NOT_FOUND");
				}
				List<Dictionary<string, object>> snapshots;
				Snapshots.TryGetValue(player.Id, out snapshots);
				List<object> result = Enumerable.Reverse(snapshots ?? new List<Dictionary<string, object>>())
					.Skip((int)(request.GetLong("offset") ?? 0))
					.Take((int)(request.GetLong("entryCount") ?? 10))
					.Cast<object>()
					.ToList();
				return ScriptData(new Dictionary<string, object> { { "result", result } });
			};

			Events["SET_DATA_VERSION"] = (session, request) =>
			{
				string type = request.GetString("type") ?? string.Empty;
				int version;
				DataVersions.TryGetValue(type, out version);
				DataVersions[type] = (request.GetLong("autoIncrement") ?? 0) == 1 ? version + 1 : (int)(request.GetLong("version") ?? 0);
				return ScriptData(new Dictionary<string, object> { { "version", (long)DataVersions[type] } });
			};
			Events["UPLOAD_LOCALIZATION_DELTA"] = (session, request) =>
			{
				LocalizationDelta = request.GetString("base64");
				return null;
			};
			Events["DOWNLOAD_LOCALIZATION_DELTA"] = (session, request) =>
				ScriptData(LocalizationDelta == null ? new Dictionary<string, object>() : new Dictionary<string, object> { { "base64", LocalizationDelta } });

			Events["DEVICE_LOG"] = (session, request) =>
			{
				AppendLog(string.Format("DEVICE_LOG {0} {1}: {2}", session.Player.Id, request.GetString("level"), request.GetString("message")));
				return null;
			};
			Events["DEBUG_LOG"] = (session, request) =>
			{
				AppendLog(string.Format("DEBUG_LOG {0} {1} clan {2}: {3}", session.Player.Id, request.GetString("type"), request.GetString("clanId"), request.GetString("message")));
				return null;
			};
			Events["TEST_EVENT"] = (session, request) =>
			{
				TestEvents++;
				return ScriptData(new Dictionary<string, object> { { "somethingNastyThisWayComes", (long)TestEvents } });
			};
			Events["DELETE_REDIS_KEY"] = (session, request) =>
				Keys.Remove(request.GetString("key") ?? string.Empty) ? null : Error("key", "NOT_FOUND");

			AdminEvents.UnionWith(new[]
			{
				"SET_USER_BAN", "SET_MAINTENANCE_MODE", "UNLOCK_USER", "SET_FORCE_UPDATE", "ADMIN_GET_GAME_DATA", "DELETE_USER_INFO",
				"REPLACE_PLAYER_FILES", "PURGE_SYSTEM_UPLOADED_FILES", "DELETE_APP_ORPHAN_FILES", "FIX_USERS_FB_", "FIX_USERS_WITHOUT_PASSWORD",
				"SET_COLLECTION_ENTRY", "SAVE_COLLECTION_ENTRY", "DELETE_FROM_COLLECTION", "CLEAN_UP_TASK", "SEND_RECOVERY_SNAPSHOT",
				"SET_DATA_VERSION", "UPLOAD_LOCALIZATION_DELTA", "DELETE_REDIS_KEY", "DELETE_TEAM_INFO"
			});
		}

		/// <summary>A ban set with SET_USER_BAN that has not run out.</summary>
		private bool IsBanned(Player player)
		{
			return player.Banned && (player.BanMinutes <= 0 || player.BanStart + player.BanMinutes * 60000L > Now());
		}

		/// <summary>The player named, when it is the caller or the caller is an admin.</summary>
		private Player SelfOrAdmin(Session session, string playerId)
		{
			Player player = FindPlayer(playerId);
			return player != null && (player == session.Player || session.IsAdmin) ? player : null;
		}

		#region Collections

		private List<Dictionary<string, object>> CollectionOf(string name)
		{
			List<Dictionary<string, object>> collection;
			if (!Collections.TryGetValue(name ?? string.Empty, out collection))
			{
				collection = new List<Dictionary<string, object>>();
				Collections[name ?? string.Empty] = collection;
			}
			return collection;
		}

		/// <summary>A new document {_id: {$oid}, body} in the collection.</summary>
		private Dictionary<string, object> NewEntry(string collection, IDictionary<string, object> body)
		{
			Dictionary<string, object> entry = new Dictionary<string, object> { { "_id", ObjectId(NewId("entry")) }, { "body", new Dictionary<string, object>(body) } };
			CollectionOf(collection).Add(entry);
			return entry;
		}

		private static string EntryId(Dictionary<string, object> entry)
		{
			GSData id = new GSData(entry).GetGSData("_id");
			return id == null ? null : id.GetString("$oid");
		}

		/// <summary>A field of a document, in its body or at its top.</summary>
		private static object Field(Dictionary<string, object> entry, string name)
		{
			GSData body = new GSData(entry).GetGSData("body");
			if (name == null)
			{
				return null;
			}
			return body != null && body.ContainsKey(name) ? body.GetObject(name) : new GSData(entry).GetObject(name);
		}

		/// <summary>Whether now lies within the document's startDate..endDate (ms), where it has them.</summary>
		private bool IsCurrent(Dictionary<string, object> entry)
		{
			long now = Now();
			object start = Field(entry, "startDate");
			object end = Field(entry, "endDate");
			return (!(start is long) || (long)start <= now) && (!(end is long) || (long)end == 0 || now < (long)end);
		}

		/// <summary>DELETE_FROM_COLLECTION: only with the magic word the setting names (see the header).</summary>
		private Dictionary<string, object> DeleteFromCollection(Session session, GSData request)
		{
			string key = Environment.GetEnvironmentVariable(CollectionDeleteKeyVariable);
			if (string.IsNullOrEmpty(key) || request.GetString("magicWord") != key)
			{
				return Error("magicWord", "INVALID");
			}
			string collectionName = request.GetString("collectionName");
			string fieldName = request.GetString("fieldName");
			string fieldValue = request.GetString("fieldValue");
			int deleted = CollectionOf(collectionName).RemoveAll(e => Convert.ToString(Field(e, fieldName)) == fieldValue);
			if (collectionName == "playerData")
			{
				foreach (Player player in Players.Where(p => (fieldName == "playerID" ? p.Id : Convert.ToString(new GSData(p.UserInfo).GetObject(fieldName))) == fieldValue && p.UserInfo.Count > 0))
				{
					player.UserInfo.Clear();
					deleted++;
				}
			}
			return ScriptData(new Dictionary<string, object> { { "deleted", (long)deleted } });
		}

		#endregion

		/// <summary>REPLACE_PLAYER_FILES: the source's current files become the caller's (its own go).</summary>
		private Dictionary<string, object> ReplacePlayerFiles(Session session, GSData request)
		{
			Player source = FindPlayer(request.GetString("sourcePlayerId"));
			if (source == null)
			{
				return Error("sourcePlayerId", "NOT_FOUND");
			}
			List<Upload> files = Uploads.Values.Where(u => u.PlayerId == source.Id && u.Complete)
				.GroupBy(u => u.FileName).Select(g => g.OrderBy(u => u.Time).Last()).ToList();
			foreach (Upload old in Uploads.Values.Where(u => u.PlayerId == session.Player.Id).ToList())
			{
				DeleteUploadById(old.Id);
			}
			foreach (Upload file in files)
			{
				Upload copy = new Upload
				{
					Id = NewId("upload"),
					FileName = file.FileName,
					PlayerId = session.Player.Id,
					Time = Now(),
					Data = file.Data,
					Complete = true,
					ScriptData = new Dictionary<string, object>(file.ScriptData),
					UploadData = new Dictionary<string, object>()
				};
				Uploads[copy.Id] = copy;
				SaveUploadBytes(copy);
				if (copy.FileName == GameDataFileName)
				{
					session.Player.UserInfo["gameDataUploadId"] = copy.Id;
				}
			}
			return null;
		}

		/// <summary>Keeps a snapshot of the player (the request's attributes, with the time).</summary>
		private Dictionary<string, object> KeepSnapshot(Player player, GSData request)
		{
			Dictionary<string, object> snapshot = Attributes(request);
			snapshot.Remove("targetPlayerId");
			snapshot["time"] = request.GetLong("timestamp") ?? Now();
			List<Dictionary<string, object>> snapshots;
			if (!Snapshots.TryGetValue(player.Id, out snapshots))
			{
				snapshots = new List<Dictionary<string, object>>();
				Snapshots[player.Id] = snapshots;
			}
			snapshots.Add(snapshot);
			return snapshot;
		}
	}
}

// Stand-in for the game's GameSparks backend (see GameSparksServer.cs): accounts, the login, user info and files.
//   - authentication: RegistrationRequest (user name, password, display name), AuthenticationRequest (user name and
//     password; an unknown user gets the error DETAILS = UNRECOGNISED), FacebookConnectRequest (access token),
//     DeviceAuthenticationRequest (device id). The same user name, token or device id gets the same player id;
//     newPlayer is true only when the player was just made. Signing in ends the player's other sessions
//     (SessionTerminatedMessage).
//   - admin login: an AuthenticationRequest whose script data carries ghAdmin "true" (AuthenticateAsAdmin) succeeds
//     only for a "user:password" the setting GAMESPARKS_ADMIN_ACCOUNTS names (entries separated by commas, semicolons
//     or new lines; or the path of a file holding them); nothing is built in, so with no setting every admin login is
//     refused. The session is then an admin session, the only kind the admin events are served to.
//   - the login's script data, as GFFOnlineManager and GameSparksManager read it: banned (a ban set with SET_USER_BAN
//     that has not run out), maintenance (SET_MAINTENANCE_MODE), forceDataCheck (the user info's "force" set by a
//     maintenance save), AndroidGameVersion and AndroidForcedUpdate (SET_FORCE_UPDATE), seasonIndex and seasonEnd
//     (the league season), localization (SET_DATA_VERSION), utcNow and lastSeen. A refused login carries the
//     forced-update and season part too, as a new player is registered from it.
//   - user info: SAVE_USER_INFO keeps every attribute sent (with the time; manteinancePlayerId, for an admin, saves
//     for that player); LOAD_USER_INFO answers scriptData.player (the user info with playerID, maintenance, banned,
//     country); REGISTER_USER_DEVICE (multidevice, deviceChanged); GET_PLAYERS_FILES_ID (gameDataId, taskManagerId);
//     RETRIEVE_USER_NAME (userName), CHANGE_USER_NAME, GET_COUNTRY (the country posted with the scores or the
//     nationality), GET_CREATION_DATE (creationDate), GET_LAST_SEEN (lastSeen), SocialDisconnectRequest.
//   - files: GetUploadUrlRequest hands out an upload URL; what is posted to it (HandleHttp) keeps the file part's
//     own bytes and is announced by an UploadCompleteMessage. A file named "GameData" becomes the uploader's
//     gameDataUploadId, and the upload data's userInfo (with its time) updates the user info. GetUploadedRequest
//     and GET_UPLOADED_FILE hand out a URL that gives the bytes back; GET_UPLOAD_ID finds a player's latest upload
//     of a file name; DELETE_UPLOAD drops one; DELETE_ORPHAN_FILES drops the caller's uploads that nothing refers
//     to (not the latest of their file name, nor a gameDataUploadId, match, snapshot or collection entry);
//     REPLACE_BATCH_UPLOAD makes the uploads of a batch (scriptData batchId) the caller's current ones.
//   - the small file the game's connectivity check (InternetConnectionChecker) fetches from the game's CDN
//     (ConnectivityUrl), so the game finds its servers reachable and goes online.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GameSparks.Core;

namespace GameSparks.Server
{
	public partial class GameSparksServer
	{
		/// <summary>The setting naming the admin accounts ("user:password" entries, or a file of them).</summary>
		public const string AdminAccountsVariable = "GAMESPARKS_ADMIN_ACCOUNTS";

		/// <summary>A player's country: the one posted with its scores, else its nationality.</summary>
		private static string CountryOf(Player player)
		{
			GSData info = new GSData(player.UserInfo);
			return info.GetString("country") ?? info.GetString("nationality");
		}

		private void RegisterAccountHandlers()
		{
			Events["SAVE_USER_INFO"] = SaveUserInfo;
			Events["LOAD_USER_INFO"] = LoadUserInfo;
			Events["REGISTER_USER_DEVICE"] = RegisterUserDevice;
			Events["GET_PLAYERS_FILES_ID"] = GetPlayersFilesId;
			Events["RETRIEVE_USER_NAME"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("playerID"));
				if (player == null)
				{
					return Error("playerID", "NOT_FOUND");
				}
				return ScriptData(new Dictionary<string, object> { { "userName", UserName(player) } });
			};
			Events["CHANGE_USER_NAME"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("targetPlayerId"));
				if (player == null)
				{
					return Error("targetPlayerId", "NOT_FOUND");
				}
				player.DisplayName = request.GetString("customUserName");
				player.UserInfo["customUserName"] = player.DisplayName;
				return null;
			};
			Events["GET_COUNTRY"] = (session, request) =>
			{
				string country = CountryOf(session.Player);
				return ScriptData(country == null ? new Dictionary<string, object>() : new Dictionary<string, object> { { "country", country } });
			};
			Events["GET_CREATION_DATE"] = (session, request) =>
				ScriptData(new Dictionary<string, object> { { "creationDate", session.Player.Created } });
			Events["GET_LAST_SEEN"] = (session, request) =>
			{
				Player player = FindPlayer(request.GetString("playerID"));
				if (player == null)
				{
					return Error("playerID", "NOT_FOUND");
				}
				return ScriptData(new Dictionary<string, object> { { "lastSeen", (double)player.LastSeen } });
			};

			Events["DELETE_UPLOAD"] = (session, request) =>
				DeleteUploadById(request.GetString("uploadId")) ? null : Error("uploadId", "NOT_FOUND");
			Events["GET_UPLOADED_FILE"] = (session, request) =>
			{
				Dictionary<string, object> answer = GetUploaded(session, request);
				return answer.ContainsKey("error") ? answer : ScriptData(answer);
			};
			Events["GET_UPLOAD_ID"] = (session, request) =>
			{
				string playerId = request.GetString("targetUserId") ?? session.Player.Id;
				Upload upload = LatestUpload(playerId, request.GetString("filename"));
				if (upload == null)
				{
					return Error("filename", "NOT_FOUND");
				}
				return ScriptData(new Dictionary<string, object> { { "uploadId", upload.Id } });
			};
			Events["DELETE_ORPHAN_FILES"] = (session, request) =>
			{
				HashSet<string> used = UsedUploads();
				List<string> orphans = Uploads.Values.Where(u => u.PlayerId == session.Player.Id && !used.Contains(u.Id)).Select(u => u.Id).ToList();
				orphans.ForEach(id => DeleteUploadById(id));
				return ScriptData(new Dictionary<string, object> { { "deleted", (long)orphans.Count } });
			};
			Events["REPLACE_BATCH_UPLOAD"] = ReplaceBatchUpload;
		}

		#region Authentication

		private Player NewPlayer(string userName, string displayName)
		{
			Player player = new Player { Id = NewId("player"), UserName = userName, DisplayName = displayName, Created = Now() };
			Players.Add(player);
			return player;
		}

		/// <summary>Signs the player in on the session (ending their other sessions) and gives the answer with the login's script data.</summary>
		private Dictionary<string, object> SignIn(Session session, Player player, bool newPlayer)
		{
			foreach (Session other in _sessions.ToList())
			{
				if (other != session && other.Player == player)
				{
					other.Player = null;
					other.IsAdmin = false;
					Send(other, new Dictionary<string, object> { { "@class", ".SessionTerminatedMessage" } });
				}
			}
			session.Player = player;
			session.IsAdmin = false;
			return new Dictionary<string, object>
			{
				{ "authToken", AuthToken(player) },
				{ "userId", player.Id },
				{ "displayName", player.DisplayName },
				{ "newPlayer", newPlayer },
				{ "scriptData", LoginScriptData(player) }
			};
		}

		/// <summary>What every login says whoever logs in: the forced update, the league season, the localization version.</summary>
		private Dictionary<string, object> GlobalLoginData()
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			if (ForceUpdate.Count > 0)
			{
				data["AndroidGameVersion"] = ForceUpdate.ContainsKey("gameVersion") ? ForceUpdate["gameVersion"] : null;
				data["AndroidForcedUpdate"] = ForceUpdate.ContainsKey("forcedUpdate") ? ForceUpdate["forcedUpdate"] : null;
			}
			if (League.CalendarRunning)
			{
				data["seasonIndex"] = (long)League.Index;
				data["seasonEnd"] = League.End;
			}
			int localization;
			if (DataVersions.TryGetValue("localization", out localization))
			{
				data["localization"] = (long)localization;
			}
			return data;
		}

		/// <summary>The login's script data for the player (see the header).</summary>
		private Dictionary<string, object> LoginScriptData(Player player)
		{
			Dictionary<string, object> data = GlobalLoginData();
			data["banned"] = IsBanned(player);
			data["maintenance"] = player.Maintenance;
			data["forceDataCheck"] = new GSData(player.UserInfo).GetString("force") == "true";
			data["utcNow"] = Now();
			if (player.LastSeen > 0)
			{
				data["lastSeen"] = player.LastSeen;
			}
			return data;
		}

		private Dictionary<string, object> Register(Session session, GSData request)
		{
			string userName = request.GetString("userName");
			if (string.IsNullOrEmpty(userName))
			{
				return Error("USERNAME", "REQUIRED");
			}
			if (Players.Any(p => p.UserName == userName))
			{
				return Error("USERNAME", "TAKEN");
			}
			Player player = NewPlayer(userName, request.GetString("displayName"));
			player.Password = request.GetString("password");
			return SignIn(session, player, true);
		}

		private Dictionary<string, object> Authenticate(Session session, GSData request)
		{
			string userName = request.GetString("userName");
			string password = request.GetString("password");
			GSData scriptData = request.GetGSData("scriptData");
			if (scriptData != null && scriptData.GetString("ghAdmin") == "true")
			{
				return AuthenticateAdmin(session, userName, password);
			}
			Player player = Players.FirstOrDefault(p => p.UserName != null && p.UserName == userName);
			if (player == null || player.Password != password)
			{
				Dictionary<string, object> refused = Error("DETAILS", "UNRECOGNISED");
				refused["scriptData"] = GlobalLoginData();
				return refused;
			}
			return SignIn(session, player, false);
		}

		/// <summary>AuthenticateAsAdmin: only an account the admin setting names; its player is made on its first login.</summary>
		private Dictionary<string, object> AuthenticateAdmin(Session session, string userName, string password)
		{
			if (string.IsNullOrEmpty(userName) || !AdminAccounts().Contains(userName + ":" + password))
			{
				return Error("DETAILS", "UNRECOGNISED");
			}
			Player player = Players.FirstOrDefault(p => p.UserName == userName);
			bool isNew = player == null;
			if (isNew)
			{
				player = NewPlayer(userName, userName);
				player.Password = password;
			}
			Dictionary<string, object> answer = SignIn(session, player, isNew);
			session.IsAdmin = true;
			return answer;
		}

		/// <summary>The "user:password" entries of the admin setting (its text, or the lines of the file it names).</summary>
		private static HashSet<string> AdminAccounts()
		{
			string setting = Environment.GetEnvironmentVariable(AdminAccountsVariable);
			if (string.IsNullOrEmpty(setting))
			{
				return new HashSet<string>();
			}
			if (File.Exists(setting))
			{
				setting = File.ReadAllText(setting);
			}
			return new HashSet<string>(setting.Split(new[] { ',', ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Contains(":")));
		}

		private Dictionary<string, object> FacebookConnect(Session session, GSData request)
		{
			string token = request.GetString("accessToken");
			if (string.IsNullOrEmpty(token))
			{
				return Error("accessToken", "REQUIRED");
			}
			Player player = Players.FirstOrDefault(p => p.FacebookToken == token);
			if (player != null)
			{
				return SignIn(session, player, false);
			}
			if (session.Player != null && request.GetBoolean("doNotLinkToCurrentPlayer") != true)
			{
				session.Player.FacebookToken = token;
				return SignIn(session, session.Player, false);
			}
			player = NewPlayer(null, null);
			player.FacebookToken = token;
			return SignIn(session, player, true);
		}

		private Dictionary<string, object> DeviceAuthenticate(Session session, GSData request)
		{
			string deviceId = request.GetString("deviceId");
			if (string.IsNullOrEmpty(deviceId))
			{
				return Error("deviceId", "REQUIRED");
			}
			Player player = Players.FirstOrDefault(p => p.DeviceId == deviceId);
			bool isNew = player == null;
			if (isNew)
			{
				player = NewPlayer(null, request.GetString("displayName"));
				player.DeviceId = deviceId;
			}
			return SignIn(session, player, isNew);
		}

		private Dictionary<string, object> SocialDisconnect(Session session, GSData request)
		{
			if (request.GetString("systemId") == "FB")
			{
				session.Player.FacebookToken = null;
			}
			return null;
		}

		#endregion

		#region User info

		private static string UserName(Player player)
		{
			return new GSData(player.UserInfo).GetString("customUserName") ?? player.DisplayName;
		}

		/// <summary>The player's user info as LOAD_USER_INFO and ADMIN_GET_GAME_DATA answer it.</summary>
		private Dictionary<string, object> PlayerInfo(Player player)
		{
			Dictionary<string, object> info = new Dictionary<string, object>(player.UserInfo);
			info["playerID"] = player.Id;
			info["maintenance"] = player.Maintenance;
			info["banned"] = IsBanned(player);
			return info;
		}

		/// <summary>SAVE_USER_INFO: keeps every attribute sent, with the time of the save (ms since 1970, UTC).</summary>
		private Dictionary<string, object> SaveUserInfo(Session session, GSData request)
		{
			Player player = session.Player;
			string target = request.GetString("manteinancePlayerId");
			if (target != null && target != player.Id)
			{
				player = session.IsAdmin ? FindPlayer(target) : null;
				if (player == null)
				{
					return Error("manteinancePlayerId", session.IsAdmin ? "NOT_FOUND" : "NOT_ADMIN");
				}
			}
			foreach (KeyValuePair<string, object> pair in Attributes(request))
			{
				if (pair.Key != "manteinancePlayerId")
				{
					player.UserInfo[pair.Key] = pair.Value;
				}
			}
			player.UserInfo["time"] = Now();
			return null;
		}

		/// <summary>LOAD_USER_INFO: the saved user info of playerIdTarget (or of the caller) as scriptData.player.</summary>
		private Dictionary<string, object> LoadUserInfo(Session session, GSData request)
		{
			Player player = request.ContainsKey("playerIdTarget") ? FindPlayer(request.GetString("playerIdTarget")) : session.Player;
			if (player == null)
			{
				return Error("playerIdTarget", "NOT_FOUND");
			}
			return ScriptData(new Dictionary<string, object> { { "player", PlayerInfo(player) } });
		}

		/// <summary>REGISTER_USER_DEVICE: notes the device; multidevice once a second one is seen, deviceChanged when it differs from the last.</summary>
		private Dictionary<string, object> RegisterUserDevice(Session session, GSData request)
		{
			string deviceId = request.GetString("deviceId");
			List<string> devices = session.Player.Devices;
			bool changed = devices.Count > 0 && devices[devices.Count - 1] != deviceId;
			devices.Remove(deviceId);
			devices.Add(deviceId);
			return ScriptData(new Dictionary<string, object> { { "multidevice", devices.Count > 1 }, { "deviceChanged", changed } });
		}

		/// <summary>GET_PLAYERS_FILES_ID: the target's gameDataUploadId as gameDataId, and its latest task manager file.</summary>
		private Dictionary<string, object> GetPlayersFilesId(Session session, GSData request)
		{
			Player player = FindPlayer(request.GetString("targetPlayerId"));
			if (player == null)
			{
				return Error("targetPlayerId", "NOT_FOUND");
			}
			Upload taskManager = Uploads.Values.Where(u => u.PlayerId == player.Id && u.Complete && (u.FileName ?? string.Empty).Contains("TaskManager")).OrderBy(u => u.Time).LastOrDefault();
			return ScriptData(new Dictionary<string, object>
			{
				{ "gameDataId", new GSData(player.UserInfo).GetString("gameDataUploadId") },
				{ "taskManagerId", taskManager == null ? null : taskManager.Id }
			});
		}

		#endregion

		#region Files

		private Dictionary<string, object> GetUploadUrl(Session session, GSData request)
		{
			GSData uploadData = request.GetGSData("uploadData");
			GSData scriptData = request.GetGSData("scriptData");
			Upload upload = new Upload
			{
				Id = NewId("upload"),
				PlayerId = (uploadData == null ? null : uploadData.GetString("targetId")) ?? session.Player.Id,
				FileName = scriptData == null ? null : scriptData.GetString("Filename"),
				ScriptData = scriptData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(scriptData.BaseData),
				UploadData = uploadData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(uploadData.BaseData),
				Session = session
			};
			Uploads[upload.Id] = upload;
			return new Dictionary<string, object> { { "url", UrlPrefix + "upload/" + upload.Id } };
		}

		private Dictionary<string, object> GetUploaded(Session session, GSData request)
		{
			Upload upload;
			string uploadId = request.GetString("uploadId") ?? string.Empty;
			if (!Uploads.TryGetValue(uploadId, out upload) || upload.Data == null)
			{
				return Error("uploadId", "NOT_FOUND");
			}
			return new Dictionary<string, object> { { "url", UrlPrefix + "download/" + upload.Id }, { "size", (long)upload.Data.Length } };
		}

		private Upload LatestUpload(string playerId, string fileName)
		{
			return Uploads.Values.Where(u => u.PlayerId == playerId && u.Complete && u.FileName == fileName).OrderBy(u => u.Time).LastOrDefault();
		}

		/// <summary>The uploads something refers to: each player's latest of each file name, gameDataUploadIds, matches, snapshots, collections.</summary>
		private HashSet<string> UsedUploads()
		{
			HashSet<string> used = new HashSet<string>(Uploads.Values.Where(u => u.Complete)
				.GroupBy(u => u.PlayerId + "/" + u.FileName)
				.Select(g => g.OrderBy(u => u.Time).Last().Id));
			foreach (Player player in Players)
			{
				string id = new GSData(player.UserInfo).GetString("gameDataUploadId");
				if (id != null)
				{
					used.Add(id);
				}
			}
			used.UnionWith(MatchUploads());
			used.UnionWith(Collections.Values.SelectMany(c => c).Select(e => GSJson.To(e)).SelectMany(json => Uploads.Keys.Where(json.Contains)).ToList());
			return used;
		}

		/// <summary>REPLACE_BATCH_UPLOAD: the batch's uploads replace the caller's others of the same file names.</summary>
		private Dictionary<string, object> ReplaceBatchUpload(Session session, GSData request)
		{
			string batchId = request.GetString("batchId");
			List<Upload> batch = Uploads.Values.Where(u => u.PlayerId == session.Player.Id && u.Complete && (u.Id == batchId || new GSData(u.ScriptData).GetString("batchId") == batchId)).ToList();
			if (batch.Count == 0)
			{
				return Error("batchId", "NOT_FOUND");
			}
			foreach (Upload upload in batch)
			{
				foreach (Upload old in Uploads.Values.Where(u => u.PlayerId == upload.PlayerId && u.FileName == upload.FileName && !batch.Contains(u)).ToList())
				{
					DeleteUploadById(old.Id);
				}
				upload.Time = Now();
				if (upload.FileName == GameDataFileName)
				{
					session.Player.UserInfo["gameDataUploadId"] = upload.Id;
				}
			}
			return null;
		}

		private const string GameDataFileName = "GameData";

		/// <summary>
		/// The file URLs this server hands out (for the engine stand-in's WWW / UnityWebRequest to pass on):
		/// a POST to an upload URL keeps the file's bytes and sends the uploader an UploadCompleteMessage; a GET
		/// of a download URL gives the bytes; ConnectivityUrl gives a small text. Returns null for any URL that is
		/// not one of them, or that is unknown.
		/// </summary>
		public byte[] HandleHttp(string url, byte[] postBody)
		{
			if (url == ConnectivityUrl)
			{
				return Encoding.UTF8.GetBytes("ok");
			}
			if (url == null || !url.StartsWith(UrlPrefix))
			{
				return null;
			}
			string[] parts = url.Substring(UrlPrefix.Length).Split('/');
			Upload upload;
			if (parts.Length != 2 || !Uploads.TryGetValue(parts[1], out upload))
			{
				return null;
			}
			if (parts[0] == "download")
			{
				return upload.Data;
			}
			if (parts[0] != "upload" || upload.Complete || postBody == null)
			{
				return null;
			}
			upload.Data = FilePart(postBody);
			upload.Complete = true;
			upload.Time = Now();
			SaveUploadBytes(upload);
			Player player = FindPlayer(upload.PlayerId);
			GSData uploadData = new GSData(upload.UploadData);
			GSData userInfo = uploadData.GetGSData("userInfo");
			if (player != null && userInfo != null)
			{
				foreach (KeyValuePair<string, object> pair in userInfo.BaseData)
				{
					player.UserInfo[pair.Key] = pair.Value;
				}
				if (uploadData.ContainsKey("time"))
				{
					player.UserInfo["time"] = uploadData.GetLong("time");
				}
			}
			if (player != null && upload.FileName == GameDataFileName)
			{
				player.UserInfo["gameDataUploadId"] = upload.Id;
			}
			Save();
			if (_sessions.Contains(upload.Session))
			{
				Send(upload.Session, new Dictionary<string, object>
				{
					{ "@class", ".UploadCompleteMessage" },
					{ "messageId", NewId("message") },
					{ "uploadId", upload.Id },
					{ "uploadData", new Dictionary<string, object> { { "fileName", upload.FileName }, { "playerId", upload.PlayerId } } },
					{ "scriptData", new Dictionary<string, object>() }
				});
			}
			return new byte[0];
		}

		/// <summary>The bytes of the file part of a multipart/form-data body (the part with a filename); any other body as it is.</summary>
		private static byte[] FilePart(byte[] body)
		{
			int lineEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n"), 0);
			if (lineEnd <= 2 || body[0] != '-' || body[1] != '-')
			{
				return body;
			}
			byte[] boundary = new byte[lineEnd + 2];
			boundary[0] = (byte)'\r';
			boundary[1] = (byte)'\n';
			Array.Copy(body, 0, boundary, 2, lineEnd);
			int start = lineEnd + 2;
			while (start < body.Length)
			{
				int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				int end = IndexOf(body, boundary, start);
				if (headersEnd < 0 || end < 0)
				{
					break;
				}
				string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
				if (headers.IndexOf("filename", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					byte[] file = new byte[end - headersEnd - 4];
					Array.Copy(body, headersEnd + 4, file, 0, file.Length);
					return file;
				}
				start = end + boundary.Length + 2;
			}
			return body;
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}

		#endregion
	}
}

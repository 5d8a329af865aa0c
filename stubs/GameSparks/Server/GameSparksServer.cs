// Stand-in for the game's GameSparks backend (the hosted server and the game's cloud-code scripts on
// it): a plain in-process server that keeps everything for the run only. The SDK stand-in reaches it
// through GameSparksWebSocket: Connect when the socket opens, Receive for each JSON text the client
// sends; the server answers at once through the connection's send callback, and GS hands the answer
// to the game in the next frame (see GameSparks.Core.GS).
//
// What it serves:
//   - the game's connectivity probe (the small file InternetConnectionChecker fetches over HTTP), so the
//     game sees its backend reachable;
//   - the connection handshake (a nonce, answered with its HMAC-SHA256 under GameSparksSettings.ApiSecret);
//   - authentication: RegistrationRequest (user name, password, display name), AuthenticationRequest
//     (user name and password; an unknown user gets the error DETAILS = UNRECOGNISED), FacebookConnectRequest
//     (access token), DeviceAuthenticationRequest (device id). The same user name, token or device id
//     gets the same player id for the whole run; newPlayer is true only when the player was just made;
//   - files: GetUploadUrlRequest hands out an upload URL; what is posted to it (HandleHttp) is kept and
//     announced by an UploadCompleteMessage; GetUploadedRequest hands out a URL that gives the bytes back;
//   - leaderboards (LeaderboardDataRequest, AroundMeLeaderboardRequest) from scores posted with PostScore
//     (POST_FAME_AND_POWER posts SCORE1/SCORE2/COUNTRY to GENERAL_RANKING_LB);
//   - teams (clans): CreateTeam, GetTeam, JoinTeam, LeaveTeam, DropTeam, SendTeamChatMessage, ListTeamChat;
//   - DismissMessageRequest, PushRegistrationRequest, SocialDisconnectRequest, GetPropertyRequest (from Properties);
//   - LogEventRequest / LogChallengeEventRequest by eventKey, from the Events table (the user info events
//     SAVE_USER_INFO, LOAD_USER_INFO, REGISTER_USER_DEVICE, GET_PLAYERS_FILES_ID, DELETE_UPLOAD, POST_FAME_AND_POWER
//     are there).
// Any request type or event key it does not serve is answered with an error ({"error": {...}}), so the
// game's error path runs. Every answer carries a "scriptData" object (empty when there is nothing to say),
// as the game's own scripts did.
//
// To serve one more event: add a handler to Events, keyed by the eventKey, e.g.
//   GameSparksServer.Instance.Events["GET_SERVER_TIME"] = (session, request) =>
//       GameSparksServer.ScriptData(new Dictionary<string, object> { { "serverTime", 0L } });
// A handler gets the caller's session (session.Player is the signed-in player) and the request's data
// (its attributes by name) and returns the answer's fields (null for an empty success, Error(...) for an
// error). Requests other than LogEvent are in Requests, keyed by the request type without the dot.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Server
{
	public partial class GameSparksServer
	{
		/// <summary>Answers one request (or event): the answer's fields, or null for an empty success.</summary>
		public delegate Dictionary<string, object> Handler(Session session, GSData request);

		/// <summary>One client connection and the player signed in on it.</summary>
		public class Session
		{
			internal Action<string> ToClient;
			internal string Nonce;
			internal bool Ready;
			public Player Player;
		}

		/// <summary>A player account and what the game has stored for it.</summary>
		public class Player
		{
			public string Id;
			public string UserName;
			public string Password;
			public string DisplayName;
			public string FacebookToken;
			public string DeviceId;
			public readonly Dictionary<string, object> UserInfo = new Dictionary<string, object>();
			public readonly List<string> Devices = new List<string>();
		}

		/// <summary>A file the game uploaded.</summary>
		public class Upload
		{
			public string Id;
			public string FileName;
			public string PlayerId;
			public byte[] Data;
			public Dictionary<string, object> ScriptData;
			public Session Session;
		}

		/// <summary>A team (clan) with its members (owner first) and chat, newest message last.</summary>
		public class Team
		{
			public string Id;
			public string Name;
			public string Type;
			public Player Owner;
			public readonly List<Player> Members = new List<Player>();
			public readonly List<Dictionary<string, object>> Chat = new List<Dictionary<string, object>>();
			public Dictionary<string, object> Data = new Dictionary<string, object>();
		}

		public static GameSparksServer Instance { get; set; } = new GameSparksServer();

		private const string UrlPrefix = "gamesparks-standin://files/";

		/// <summary>
		/// The small file the game fetches from its own content host to tell whether it is online
		/// (InternetConnectionChecker). The game's backend is this in-process server, always reachable,
		/// so the file is there; every other host stays unreachable.
		/// </summary>
		private const string ConnectivityProbeUrl = "http://cdn.example/connectivity/smallTxt.txt";

		public readonly Dictionary<string, Handler> Requests = new Dictionary<string, Handler>();
		public readonly Dictionary<string, Handler> Events = new Dictionary<string, Handler>();
		public readonly List<Player> Players = new List<Player>();
		public readonly Dictionary<string, Upload> Uploads = new Dictionary<string, Upload>();
		public readonly Dictionary<string, Team> Teams = new Dictionary<string, Team>();
		/// <summary>Leaderboards by short code: each player's latest posted entry.</summary>
		public readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> Leaderboards = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
		/// <summary>Game properties by short code (GetPropertyRequest).</summary>
		public readonly Dictionary<string, Dictionary<string, object>> Properties = new Dictionary<string, Dictionary<string, object>>();

		private readonly List<Session> _sessions = new List<Session>();
		private int _nextId;

		public GameSparksServer()
		{
			Requests["RegistrationRequest"] = Register;
			Requests["AuthenticationRequest"] = Authenticate;
			Requests["FacebookConnectRequest"] = FacebookConnect;
			Requests["DeviceAuthenticationRequest"] = DeviceAuthenticate;
			Requests["LogEventRequest"] = LogEvent;
			Requests["LogChallengeEventRequest"] = LogEvent;
			Requests["GetUploadUrlRequest"] = GetUploadUrl;
			Requests["GetUploadedRequest"] = GetUploaded;
			Requests["LeaderboardDataRequest"] = LeaderboardData;
			Requests["AroundMeLeaderboardRequest"] = AroundMeLeaderboard;
			Requests["CreateTeamRequest"] = CreateTeam;
			Requests["GetTeamRequest"] = GetTeam;
			Requests["JoinTeamRequest"] = JoinTeam;
			Requests["LeaveTeamRequest"] = LeaveTeam;
			Requests["DropTeamRequest"] = DropTeam;
			Requests["SendTeamChatMessageRequest"] = SendTeamChatMessage;
			Requests["ListTeamChatRequest"] = ListTeamChat;
			Requests["GetPropertyRequest"] = GetProperty;
			Requests["DismissMessageRequest"] = (session, request) => null;
			Requests["PushRegistrationRequest"] = (session, request) => null;
			Requests["SocialDisconnectRequest"] = SocialDisconnect;

			Events["SAVE_USER_INFO"] = SaveUserInfo;
			Events["LOAD_USER_INFO"] = LoadUserInfo;
			Events["REGISTER_USER_DEVICE"] = RegisterUserDevice;
			Events["GET_PLAYERS_FILES_ID"] = GetPlayersFilesId;
			Events["DELETE_UPLOAD"] = DeleteUpload;
			Events["POST_FAME_AND_POWER"] = (session, request) =>
			{
				PostScore("GENERAL_RANKING_LB", session.Player, Attributes(request));
				return null;
			};
			RegisterOnlineHandlers();
		}

		#region Connection

		public Session Connect(Action<string> toClient)
		{
			Session session = new Session { ToClient = toClient, Nonce = NewId("nonce") };
			_sessions.Add(session);
			Send(session, new Dictionary<string, object> { { "@class", ".AuthenticatedConnectResponse" }, { "nonce", session.Nonce } });
			return session;
		}

		public void Disconnect(Session session)
		{
			_sessions.Remove(session);
		}

		/// <summary>One JSON text from a client: answered on the same connection.</summary>
		public void Receive(Session session, string json)
		{
			GSData request = new GSData(GSJson.From(json));
			string type = (request.GetString("@class") ?? string.Empty).TrimStart('.');
			if (type == "AuthenticatedConnectRequest")
			{
				Handshake(session, request);
				return;
			}
			Dictionary<string, object> answer;
			Handler handler;
			if (!session.Ready)
			{
				answer = Error("authentication", "NOT_CONNECTED");
			}
			else if (!Requests.TryGetValue(type, out handler))
			{
				answer = Error("@class", "UNKNOWN_REQUEST");
			}
			else if (session.Player == null && !type.EndsWith("AuthenticationRequest") && type != "RegistrationRequest" && type != "FacebookConnectRequest")
			{
				answer = Error("authentication", "NOTAUTHORIZED");
			}
			else
			{
				answer = handler(session, request) ?? new Dictionary<string, object>();
			}
			answer["@class"] = "." + (type.EndsWith("Request") ? type.Substring(0, type.Length - "Request".Length) : type) + "Response";
			answer["requestId"] = request.GetString("requestId");
			if (!answer.ContainsKey("scriptData"))
			{
				answer["scriptData"] = new Dictionary<string, object>();
			}
			Send(session, answer);
		}

		private void Handshake(Session session, GSData request)
		{
			if (request.GetString("hmac") != GameSparksUtil.MakeHmac(session.Nonce, GameSparksSettings.ApiSecret))
			{
				Send(session, new Dictionary<string, object> { { "@class", ".AuthenticatedConnectResponse" }, { "error", new Dictionary<string, object> { { "hmac", "INVALID" } } } });
				return;
			}
			session.Ready = true;
			string authToken = request.GetString("authToken");
			if (authToken != null)
			{
				session.Player = Players.FirstOrDefault(p => AuthToken(p) == authToken);
			}
			Send(session, new Dictionary<string, object> { { "@class", ".AuthenticatedConnectResponse" }, { "sessionId", NewId("session") } });
		}

		private static void Send(Session session, Dictionary<string, object> message)
		{
			session.ToClient(GSJson.To(message));
		}

		/// <summary>Pushes a message (e.g. a ScriptMessage with an extCode) to every connection the player is signed in on.</summary>
		public void SendMessage(Player player, Dictionary<string, object> message)
		{
			foreach (Session session in _sessions.ToList())
			{
				if (session.Player == player)
				{
					Send(session, message);
				}
			}
		}

		#endregion

		#region Helpers for handlers

		public static Dictionary<string, object> Error(string key, object value)
		{
			return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { key, value } } } };
		}

		public static Dictionary<string, object> ScriptData(Dictionary<string, object> scriptData)
		{
			return new Dictionary<string, object> { { "scriptData", scriptData } };
		}

		public string NewId(string prefix)
		{
			return prefix + "-" + (++_nextId).ToString("D4");
		}

		public Player FindPlayer(string id)
		{
			return id == null ? null : Players.FirstOrDefault(p => p.Id == id);
		}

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
			entry["userName"] = player.DisplayName;
			board[player.Id] = entry;
		}

		/// <summary>The board's entries, best first (by SCORE1, then SCORE2, then SCORE), ranked from 1.</summary>
		public List<Dictionary<string, object>> Ranked(string leaderboard)
		{
			Dictionary<string, Dictionary<string, object>> board;
			if (!Leaderboards.TryGetValue(leaderboard, out board))
			{
				return null;
			}
			List<Dictionary<string, object>> ranked = board.Values
				.OrderByDescending(e => Number(e, "SCORE1"))
				.ThenByDescending(e => Number(e, "SCORE2"))
				.ThenByDescending(e => Number(e, "SCORE"))
				.Select(e => new Dictionary<string, object>(e))
				.ToList();
			for (int i = 0; i < ranked.Count; i++)
			{
				ranked[i]["rank"] = (long)(i + 1);
			}
			return ranked;
		}

		private static double Number(Dictionary<string, object> entry, string key)
		{
			return new GSData(entry).GetDouble(key) ?? 0;
		}

		private static string AuthToken(Player player)
		{
			return "token-" + player.Id;
		}

		/// <summary>The request's attributes (everything but the SDK's own keys), as the game sent them.</summary>
		private static Dictionary<string, object> Attributes(GSData request)
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in request.BaseData)
			{
				if (pair.Key != "@class" && pair.Key != "requestId" && pair.Key != "eventKey" && pair.Key != "scriptData")
				{
					attributes[pair.Key] = pair.Value;
				}
			}
			return attributes;
		}

		#endregion

		#region Authentication

		private Player NewPlayer(string userName, string displayName)
		{
			Player player = new Player { Id = NewId("player"), UserName = userName, DisplayName = displayName };
			Players.Add(player);
			return player;
		}

		/// <summary>Signs the player in on the session (ending their other sessions) and gives the answer.</summary>
		private Dictionary<string, object> SignIn(Session session, Player player, bool newPlayer)
		{
			foreach (Session other in _sessions.ToList())
			{
				if (other != session && other.Player == player)
				{
					other.Player = null;
					Send(other, new Dictionary<string, object> { { "@class", ".SessionTerminatedMessage" } });
				}
			}
			session.Player = player;
			return new Dictionary<string, object>
			{
				{ "authToken", AuthToken(player) },
				{ "userId", player.Id },
				{ "displayName", player.DisplayName },
				{ "newPlayer", newPlayer }
			};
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
			Player player = Players.FirstOrDefault(p => p.UserName != null && p.UserName == userName);
			if (player == null || player.Password != request.GetString("password"))
			{
				return Error("DETAILS", "UNRECOGNISED");
			}
			return SignIn(session, player, false);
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

		#region Events

		private Dictionary<string, object> LogEvent(Session session, GSData request)
		{
			string eventKey = request.GetString("eventKey");
			Handler handler;
			if (eventKey == null || !Events.TryGetValue(eventKey, out handler))
			{
				return Error("eventKey", "UNKNOWN_EVENT " + eventKey);
			}
			return handler(session, request);
		}

		/// <summary>SAVE_USER_INFO: keeps every attribute sent, with the time of the save (ms since 1970, UTC).</summary>
		private Dictionary<string, object> SaveUserInfo(Session session, GSData request)
		{
			foreach (KeyValuePair<string, object> pair in Attributes(request))
			{
				session.Player.UserInfo[pair.Key] = pair.Value;
			}
			session.Player.UserInfo["time"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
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
			Dictionary<string, object> info = new Dictionary<string, object>(player.UserInfo);
			info["playerID"] = player.Id;
			return ScriptData(new Dictionary<string, object> { { "player", info } });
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

		/// <summary>GET_PLAYERS_FILES_ID: the upload ids kept in the target's user info.</summary>
		private Dictionary<string, object> GetPlayersFilesId(Session session, GSData request)
		{
			Player player = FindPlayer(request.GetString("targetPlayerId"));
			if (player == null)
			{
				return Error("targetPlayerId", "NOT_FOUND");
			}
			GSData info = new GSData(player.UserInfo);
			return ScriptData(new Dictionary<string, object> { { "gameDataUploadId", info.GetString("gameDataUploadId") }, { "userInfoUploadId", info.GetString("userInfoUploadId") } });
		}

		private Dictionary<string, object> DeleteUpload(Session session, GSData request)
		{
			return Uploads.Remove(request.GetString("uploadId") ?? string.Empty) ? null : Error("uploadId", "NOT_FOUND");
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

		/// <summary>
		/// The file URLs this server hands out (for the engine stand-in's WWW / UnityWebRequest to pass on):
		/// a POST to an upload URL keeps the bytes and sends the uploader an UploadCompleteMessage (and a
		/// "userInfo" in the upload's script data updates the player's user info); a GET of a download URL
		/// gives the bytes; the connectivity probe gives a short text. Returns null for any URL that is not one
		/// of them, or that is unknown.
		/// </summary>
		public byte[] HandleHttp(string url, byte[] postBody)
		{
			if (url == ConnectivityProbeUrl)
			{
				return new byte[] { (byte)'o', (byte)'k' };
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
			if (parts[0] != "upload" || upload.Data != null || postBody == null)
			{
				return null;
			}
			upload.Data = postBody;
			Player player = FindPlayer(upload.PlayerId);
			GSData userInfo = new GSData(upload.ScriptData).GetGSData("userInfo");
			if (player != null && userInfo != null)
			{
				foreach (KeyValuePair<string, object> pair in userInfo.BaseData)
				{
					player.UserInfo[pair.Key] = pair.Value;
				}
				if (upload.ScriptData.ContainsKey("time"))
				{
					player.UserInfo["time"] = upload.ScriptData["time"];
				}
			}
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

		#endregion

		#region Leaderboards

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
			return new Dictionary<string, object> { { "leaderboardShortCode", shortCode }, { "data", ranked.Skip(offset).Take(count).Cast<object>().ToList() } };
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

		/// <summary>GetTeamRequest: the team in "teams", its data in scriptData.extraData[teamId].</summary>
		private Dictionary<string, object> GetTeam(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null)
			{
				return Error("teamId", "INVALID");
			}
			Dictionary<string, object> teamData = new Dictionary<string, object>(team.Data);
			teamData["memberCount"] = (long)team.Members.Count;
			Dictionary<string, object> answer = TeamData(team);
			answer["teams"] = new List<object> { TeamData(team) };
			answer["scriptData"] = new Dictionary<string, object> { { "extraData", new Dictionary<string, object> { { team.Id, teamData } } } };
			return answer;
		}

		private Dictionary<string, object> JoinTeam(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null)
			{
				return Error("teamId", "INVALID");
			}
			if (!team.Members.Contains(session.Player))
			{
				team.Members.Add(session.Player);
			}
			return TeamData(team);
		}

		private Dictionary<string, object> LeaveTeam(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null || !team.Members.Remove(session.Player))
			{
				return Error("teamId", "NOT_MEMBER");
			}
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
			Teams.Remove(team.Id);
			return null;
		}

		/// <summary>SendTeamChatMessageRequest: kept in the team's chat and pushed to the members as a TeamChatMessage.</summary>
		private Dictionary<string, object> SendTeamChatMessage(Session session, GSData request)
		{
			Team team = FindTeam(request);
			if (team == null || !team.Members.Contains(session.Player))
			{
				return Error("teamId", "NOT_MEMBER");
			}
			Dictionary<string, object> chat = new Dictionary<string, object>
			{
				{ "id", NewId("chat") },
				{ "fromId", session.Player.Id },
				{ "who", session.Player.DisplayName },
				{ "message", request.GetString("message") },
				{ "when", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds }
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
			return null;
		}

		/// <summary>ListTeamChatRequest: the latest entryCount messages, most recent first.</summary>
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

		private Dictionary<string, object> GetProperty(Session session, GSData request)
		{
			Dictionary<string, object> property;
			if (!Properties.TryGetValue(request.GetString("propertyShortCode") ?? string.Empty, out property))
			{
				return Error("propertyShortCode", "INVALID");
			}
			return new Dictionary<string, object> { { "property", property } };
		}
	}
}

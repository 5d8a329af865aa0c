// Stand-in for the game's GameSparks backend (the hosted server and the game's cloud-code scripts on
// it): a plain in-process server. This file is its core: the connection, the dispatch of requests and
// events, the sessions, the server's clock and the file its data is kept in. The other files of the
// server serve the areas (each says what it serves in its header):
//   GameSparksServer.Accounts.cs  authentication (players and admins), the login's script data, user info, files;
//   GameSparksServer.Clans.cs     teams and clans, clan chat, join requests, orbs;
//   GameSparksServer.Messages.cs  the players' inboxes (online messages, gifts, orb donations), push flags;
//   GameSparksServer.PvP.cs       leaderboards, matchmaking, shields, matches and their results, league seasons, shards;
//   GameSparksServer.ClanWars.cs  clan wars: matchmaking, arenas, attacks, orders, results;
//   GameSparksServer.Admin.cs     bans, maintenance, forced updates, collections, offers and events, snapshots,
//                                 localization, player files and deletes, logs, debug and test events.
//
// The SDK stand-in reaches the server through GameSparksWebSocket: Connect when the socket opens, Receive for
// each JSON text the client sends; the server answers at once through the connection's send callback, and GS
// hands the answer to the game in the next frame (see GameSparks.Core.GS). The connection starts with a
// handshake (a nonce, answered with its HMAC-SHA256 under GameSparksSettings.ApiSecret).
//
// Every request type is served from Requests (keyed by the request type without the dot), every LogEventRequest
// and LogChallengeEventRequest from Events (keyed by its eventKey). Any request type or event key it does not
// serve is answered with an error ({"error": {...}}), so the game's error path runs. Every answer carries a
// "scriptData" object (empty when there is nothing to say) unless its handler says null. The events in
// AdminEvents are served only to a session signed in with AuthenticateAsAdmin (GameSparksServer.Accounts.cs).
//
// Its data (players, user info, uploads, clans, messages, leaderboards, seasons, shards, clan wars,
// collections, bans...) is kept in GameSparksServer.json, and each uploaded file in uploads/, in the folder
// named by the setting GAMESPARKS_SERVER_DATA_PATH; without it, in GameSparksServer/ under the engine
// stand-in's Application.persistentDataPath (where the game's own saves go). The file is read when the server
// is made and written after each request that changed something, so what one run posts the next run reads;
// a new folder starts empty. Logs the game sends (DEVICE_LOG, DEBUG_LOG) are appended to log.txt there.
//
// Time is the server's clock (Clock, UTC now); before each request the server ends what its time has passed
// (a league season, a clan war; a shard season is over once its end has passed).
//
// To serve one more event: add a handler to Events, keyed by the eventKey, e.g.
//   GameSparksServer.Instance.Events["GET_SERVER_TIME"] = (session, request) =>
//       GameSparksServer.ScriptData(new Dictionary<string, object> { { "serverTime", 0L } });
// A handler gets the caller's session (session.Player is the signed-in player) and the request's data
// (its attributes by name) and returns the answer's fields (null for an empty success, Error(...) for an
// error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Server
{
	[JsonObject(MemberSerialization.OptIn)]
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
			/// <summary>Signed in with AuthenticateAsAdmin as an account the admin setting names.</summary>
			public bool IsAdmin;
		}

		/// <summary>A player account and what the game and the operators have stored for it.</summary>
		[JsonObject(IsReference = true)]
		public class Player
		{
			public string Id;
			public string UserName;
			public string Password;
			public string DisplayName;
			public string FacebookToken;
			public string DeviceId;
			/// <summary>When the account was made and when it last sent a request (ms since 1970, UTC).</summary>
			public long Created;
			public long LastSeen;
			public readonly Dictionary<string, object> UserInfo = new Dictionary<string, object>();
			public readonly List<string> Devices = new List<string>();
			/// <summary>The last league season this player was told about (CHECK_SEASON_END, SAVE_MATCH_RESULT).</summary>
			public int SeasonIndex = -1;
			public bool Maintenance;
			/// <summary>The ban set with SET_USER_BAN: reason, type, minutes (0 for no end) and its start.</summary>
			public bool Banned;
			public int BanMinutes;
			public string BanReasonKey;
			public string BanTypeKey;
			public long BanStart;
			public int Elo;
			public readonly Dictionary<string, bool> PushFlags = new Dictionary<string, bool>();
		}

		/// <summary>A file the game uploaded; its bytes are kept in uploads/ beside the data file.</summary>
		public class Upload
		{
			public string Id;
			public string FileName;
			public string PlayerId;
			public long Time;
			[JsonIgnore]
			public byte[] Data;
			public bool Complete;
			public Dictionary<string, object> ScriptData;
			public Dictionary<string, object> UploadData;
			[JsonIgnore]
			public Session Session;
		}

		/// <summary>A team (clan) with its members (owner first) and chat, newest message last.</summary>
		[JsonObject(IsReference = true)]
		public class Team
		{
			public string Id;
			public string Name;
			public string Type;
			public Player Owner;
			public readonly List<Player> Members = new List<Player>();
			public readonly List<Dictionary<string, object>> Chat = new List<Dictionary<string, object>>();
			public Dictionary<string, object> Data = new Dictionary<string, object>();
			/// <summary>The roles given with SET_CLAN_ROLE, by player id.</summary>
			public readonly Dictionary<string, string> Roles = new Dictionary<string, string>();
		}

		public static GameSparksServer Instance { get; set; } = new GameSparksServer();

		/// <summary>The setting naming the folder the server's data is kept in.</summary>
		public const string DataPathVariable = "GAMESPARKS_SERVER_DATA_PATH";
		private const string DataFileName = "GameSparksServer.json";

		private const string UrlPrefix = "gamesparks-standin://files/";
		/// <summary>The file InternetConnectionChecker fetches to tell whether the game is online.</summary>
		public const string ConnectivityUrl = "http://cdn.example/connectivity/smallTxt.txt";

		public readonly Dictionary<string, Handler> Requests = new Dictionary<string, Handler>();
		public readonly Dictionary<string, Handler> Events = new Dictionary<string, Handler>();
		/// <summary>The event keys served only to an admin session.</summary>
		public readonly HashSet<string> AdminEvents = new HashSet<string>();
		/// <summary>The server's clock (UTC).</summary>
		public Func<DateTime> Clock = () => DateTime.UtcNow;
		/// <summary>The folder the data is kept in.</summary>
		public readonly string Folder;

		[JsonProperty] public readonly List<Player> Players = new List<Player>();
		[JsonProperty] public readonly Dictionary<string, Upload> Uploads = new Dictionary<string, Upload>();
		[JsonProperty] public readonly Dictionary<string, Team> Teams = new Dictionary<string, Team>();
		/// <summary>Leaderboards by short code: each player's latest posted entry.</summary>
		[JsonProperty] public readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> Leaderboards = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
		/// <summary>Game properties by short code (GetPropertyRequest).</summary>
		[JsonProperty] public readonly Dictionary<string, Dictionary<string, object>> Properties = new Dictionary<string, Dictionary<string, object>>();

		private readonly List<Session> _sessions = new List<Session>();
		[JsonProperty] private int _nextId;
		private string _saved;

		public GameSparksServer() : this(DefaultFolder())
		{
		}

		/// <summary>A server whose data is kept in the folder given (read now if it holds any).</summary>
		public GameSparksServer(string folder)
		{
			Folder = folder;
			Requests["RegistrationRequest"] = Register;
			Requests["AuthenticationRequest"] = Authenticate;
			Requests["FacebookConnectRequest"] = FacebookConnect;
			Requests["DeviceAuthenticationRequest"] = DeviceAuthenticate;
			Requests["LogEventRequest"] = LogEvent;
			Requests["LogChallengeEventRequest"] = LogEvent;
			Requests["GetUploadUrlRequest"] = GetUploadUrl;
			Requests["GetUploadedRequest"] = GetUploaded;
			Requests["GetPropertyRequest"] = GetProperty;
			Requests["DismissMessageRequest"] = (session, request) => null;
			Requests["PushRegistrationRequest"] = (session, request) => null;
			Requests["SocialDisconnectRequest"] = SocialDisconnect;

			RegisterAccountHandlers();
			RegisterClanHandlers();
			RegisterMessageHandlers();
			RegisterPvPHandlers();
			RegisterClanWarHandlers();
			RegisterAdminHandlers();
			Load();
		}

		private static string DefaultFolder()
		{
			string folder = Environment.GetEnvironmentVariable(DataPathVariable);
			return string.IsNullOrEmpty(folder) ? Path.Combine(UnityEngine.Application.persistentDataPath, "GameSparksServer") : folder;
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
			Tick();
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
			if (session.Player != null)
			{
				session.Player.LastSeen = Now();
			}
			answer["@class"] = "." + (type.EndsWith("Request") ? type.Substring(0, type.Length - "Request".Length) : type) + "Response";
			answer["requestId"] = request.GetString("requestId");
			if (!answer.ContainsKey("scriptData"))
			{
				answer["scriptData"] = new Dictionary<string, object>();
			}
			Save();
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

		private bool IsOnline(Player player)
		{
			return _sessions.Any(s => s.Player == player);
		}

		/// <summary>A ScriptMessage with the extCode the game's ScriptMessage_XXX class listens to.</summary>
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

		private Dictionary<string, object> LogEvent(Session session, GSData request)
		{
			string eventKey = request.GetString("eventKey");
			Handler handler;
			if (eventKey == null || !Events.TryGetValue(eventKey, out handler))
			{
				return Error("eventKey", "UNKNOWN_EVENT " + eventKey);
			}
			if (AdminEvents.Contains(eventKey) && !session.IsAdmin)
			{
				return Error("authentication", "NOT_ADMIN");
			}
			return handler(session, request);
		}

		/// <summary>Ends what the server's clock has passed: the league season and the clan wars whose time is up.</summary>
		private void Tick()
		{
			TickSeason();
			TickClanWars();
		}

		#endregion

		#region Data file

		/// <summary>Reads the values of "object" type as GSJson does (dictionaries, lists, long, double, string).</summary>
		private class PlainObjectConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(object);
			}

			public override bool CanWrite
			{
				get { return false; }
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return GSJson.FromToken(JToken.Load(reader));
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		private static readonly JsonSerializerSettings FileSettings = new JsonSerializerSettings
		{
			Converters = { new PlainObjectConverter() },
			DateParseHandling = DateParseHandling.None,
			ObjectCreationHandling = ObjectCreationHandling.Auto
		};

		private string DataFile
		{
			get { return Path.Combine(Folder, DataFileName); }
		}

		private string UploadFile(string uploadId)
		{
			return Path.Combine(Folder, "uploads", uploadId);
		}

		private void Load()
		{
			if (!File.Exists(DataFile))
			{
				return;
			}
			_saved = File.ReadAllText(DataFile);
			JsonConvert.PopulateObject(_saved, this, FileSettings);
			foreach (Upload upload in Uploads.Values)
			{
				if (upload.Complete && File.Exists(UploadFile(upload.Id)))
				{
					upload.Data = File.ReadAllBytes(UploadFile(upload.Id));
				}
			}
		}

		/// <summary>Writes the data file when something changed since it was last written.</summary>
		public void Save()
		{
			string json = JsonConvert.SerializeObject(this, Formatting.Indented, FileSettings);
			if (json == _saved)
			{
				return;
			}
			Directory.CreateDirectory(Folder);
			string temporary = DataFile + ".tmp";
			File.WriteAllText(temporary, json);
			File.Move(temporary, DataFile, true);
			_saved = json;
		}

		private void SaveUploadBytes(Upload upload)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(UploadFile(upload.Id)));
			File.WriteAllBytes(UploadFile(upload.Id), upload.Data);
		}

		/// <summary>Drops an upload and its bytes.</summary>
		public bool DeleteUploadById(string uploadId)
		{
			if (uploadId == null || !Uploads.Remove(uploadId))
			{
				return false;
			}
			if (File.Exists(UploadFile(uploadId)))
			{
				File.Delete(UploadFile(uploadId));
			}
			return true;
		}

		/// <summary>Appends a line to log.txt in the data folder.</summary>
		private void AppendLog(string line)
		{
			Directory.CreateDirectory(Folder);
			File.AppendAllText(Path.Combine(Folder, "log.txt"), DateTime.UtcNow.ToString("o") + " " + line + Environment.NewLine);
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

		/// <summary>The server's time in ms since 1970 (UTC).</summary>
		public long Now()
		{
			return ToMillis(Clock());
		}

		private static long ToMillis(DateTime time)
		{
			return (long)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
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
				if (pair.Key != "@class" && pair.Key != "requestId" && pair.Key != "eventKey" && pair.Key != "scriptData" && pair.Key != "challengeInstanceId")
				{
					attributes[pair.Key] = pair.Value;
				}
			}
			return attributes;
		}

		/// <summary>A number sent as a number or as text (the game sends some as float.ToString()).</summary>
		private static double Number(GSData data, string key)
		{
			double? number = data.GetDouble(key);
			if (number == null && data.GetString(key) != null)
			{
				double parsed;
				if (double.TryParse(data.GetString(key).Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed))
				{
					return parsed;
				}
			}
			return number ?? 0;
		}

		/// <summary>The entries of a GameSparks object id ({"$oid": id}).</summary>
		private static Dictionary<string, object> ObjectId(string id)
		{
			return new Dictionary<string, object> { { "$oid", id } };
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

// Stand-in for the GameSparks SDK's client core (GameSparks.Core): GS, the static connection the
// game sends requests through; GSRequest and GSTypedRequest, the requests; GSTypedResponse, the
// answers; GSMessage, the messages the server pushes; GameSparksUtil (HMAC-SHA256).
//
// The path of a request: GSTypedRequest.Send -> GS.Send -> JSON text over the platform's socket
// (PlatformBase.GetSocket, i.e. GameSparksWebSocket) -> the in-process server stand-in
// (GameSparks.Server.GameSparksServer), which answers at once on the socket.
//
// When answers arrive (the one rule): everything the socket receives is queued and handed to the
// game on the main thread by GameSparksUnity.Update, in the first frame of the engine's frame loop
// whose Time.frameCount is greater than the frameCount at which it was received. So the answer to a
// request sent in frame N reaches the game's callback in frame N+1 (the GameSparksUnity object must
// be in the scene and updating; without a frame loop nothing is delivered). Connecting takes the
// same way: GS.Initialise opens the socket, the server's nonce arrives in the next frame, the
// client's HMAC answer is accepted in the frame after that, and then GS.Available turns true and
// GameSparksAvailable(true) is raised.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GameSparks.Core
{
	public static class GS
	{
		private static PlatformBase _platform;
		private static IGameSparksWebSocket _socket;
		private static readonly Dictionary<string, GSRequest> _pending = new Dictionary<string, GSRequest>();
		private static readonly Queue<KeyValuePair<int, string>> _inbox = new Queue<KeyValuePair<int, string>>();
		private static int _nextRequestId;

		public static event Action<bool> GameSparksAvailable;
		public static event Action<string> GameSparksAuthenticated;

		public static bool Available { get; private set; }

		public static bool Authenticated
		{
			get { return _platform != null && !string.IsNullOrEmpty(_platform.AuthToken); }
		}

		public static PlatformBase GSPlatform
		{
			get { return _platform; }
		}

		/// <summary>Keeps the platform and opens the connection to the server (closing any earlier one).</summary>
		public static void Initialise(PlatformBase platform)
		{
			Close();
			_platform = platform;
			Connect();
		}

		/// <summary>Forgets the player (logs out) and opens a fresh connection.</summary>
		public static void Reset()
		{
			if (_platform != null)
			{
				_platform.AuthToken = null;
				_platform.UserId = null;
			}
			Close();
			if (_platform != null)
			{
				Connect();
			}
		}

		/// <summary>Closes the connection; requests sent from now on get an error answer.</summary>
		public static void Disconnect()
		{
			Close();
		}

		public static void Send(GSRequest request)
		{
			string requestId = "gs-" + (++_nextRequestId);
			request.AddString("requestId", requestId);
			_pending[requestId] = request;
			if (Available)
			{
				_socket.Send(request.JSON);
			}
			else
			{
				Dictionary<string, object> error = new Dictionary<string, object>();
				error["@class"] = request.Type.Replace("Request", "Response");
				error["requestId"] = requestId;
				error["error"] = new Dictionary<string, object> { { "gateway", "NOT_CONNECTED" } };
				Receive(GSJson.To(error));
			}
		}

		private static void Connect()
		{
			string url = "gamesparks-standin://" + (GameSparksSettings.PreviewBuild ? "preview/" : "live/") + GameSparksSettings.ApiKey;
			_socket = _platform.GetSocket(url, Receive, OnClosed, null, OnError);
			_socket.Open();
		}

		private static void Close()
		{
			if (_socket != null)
			{
				IGameSparksWebSocket socket = _socket;
				_socket = null;
				socket.Close();
			}
			if (Available)
			{
				Available = false;
				if (GameSparksAvailable != null)
				{
					GameSparksAvailable(false);
				}
			}
		}

		private static void OnClosed()
		{
			_socket = null;
		}

		private static void OnError(string error)
		{
			Close();
		}

		/// <summary>The socket's receive callback: queues the text for a later frame.</summary>
		private static void Receive(string json)
		{
			_inbox.Enqueue(new KeyValuePair<int, string>(UnityEngine.Time.frameCount, json));
		}

		/// <summary>Run by GameSparksUnity.Update: hands over what arrived in earlier frames.</summary>
		internal static void DeliverPending()
		{
			int frame = UnityEngine.Time.frameCount;
			// "Not this frame" rather than "an earlier frame", so a frame loop reset to 0 (tests) still gets what was left.
			while (_inbox.Count > 0 && _inbox.Peek().Key != frame)
			{
				Handle(GSJson.From(_inbox.Dequeue().Value));
			}
		}

		private static void Handle(Dictionary<string, object> data)
		{
			GSObject message = new GSObject(data);
			string type = message.Type;
			if (type == ".AuthenticatedConnectResponse")
			{
				HandleConnect(message);
				return;
			}
			string requestId = message.GetString("requestId");
			GSRequest request;
			if (requestId != null && _pending.TryGetValue(requestId, out request))
			{
				_pending.Remove(requestId);
				string authToken = message.GetString("authToken");
				if (authToken != null && _platform != null)
				{
					_platform.AuthToken = authToken;
					_platform.UserId = message.GetString("userId");
					if (GameSparksAuthenticated != null)
					{
						GameSparksAuthenticated(_platform.UserId);
					}
				}
				request.Complete(message);
				return;
			}
			GSMessage.Dispatch(message);
		}

		/// <summary>First the server's nonce (answered with the HMAC of it), then its welcome.</summary>
		private static void HandleConnect(GSObject message)
		{
			if (_socket == null)
			{
				return;
			}
			string nonce = message.GetString("nonce");
			if (nonce != null)
			{
				Dictionary<string, object> answer = new Dictionary<string, object>();
				answer["@class"] = ".AuthenticatedConnectRequest";
				answer["hmac"] = _platform.MakeHmac(nonce, GameSparksSettings.ApiSecret);
				answer["authToken"] = _platform.AuthToken;
				_socket.Send(GSJson.To(answer));
				return;
			}
			if (message.ContainsKey("error"))
			{
				Close();
				return;
			}
			Available = true;
			if (GameSparksAvailable != null)
			{
				GameSparksAvailable(true);
			}
		}
	}

	/// <summary>An untyped request: the data (with its "@class") and the callback for the answer.</summary>
	public class GSRequest : GSRequestData
	{
		private Action<GSObject> _callback;

		public GSRequest(IDictionary<string, object> data) : base(data)
		{
		}

		public GSRequest(string requestType)
		{
			_data["@class"] = "." + requestType;
		}

		public string Type
		{
			get { return GetString("@class"); }
		}

		public void SetCallback(Action<GSObject> callback)
		{
			_callback = callback;
		}

		internal void Complete(GSObject response)
		{
			if (_callback != null)
			{
				_callback(response);
			}
		}
	}

	/// <summary>
	/// Base of the typed requests (the game's generated ones and the SDK's): the request data in the
	/// field <c>request</c>, chained setters, and Send with callbacks taking the typed response.
	/// </summary>
	public abstract class GSTypedRequest<TSelf, TResp> where TSelf : GSTypedRequest<TSelf, TResp> where TResp : GSTypedResponse
	{
		protected GSRequest request;

		protected GSTypedRequest(string requestType)
		{
			request = new GSRequest(requestType);
		}

		protected abstract GSTypedResponse BuildResponse(GSObject response);

		public TSelf SetScriptData(GSRequestData scriptData)
		{
			request.AddObject("scriptData", scriptData);
			return (TSelf)this;
		}

		/// <summary>The callback gets every answer, with or without errors.</summary>
		public void Send(Action<TResp> callback)
		{
			Send(callback, callback);
		}

		/// <summary>The first callback gets answers without errors, the second those with errors.</summary>
		public void Send(Action<TResp> successCallback, Action<TResp> errorCallback)
		{
			request.SetCallback(response =>
			{
				TResp typed = (TResp)BuildResponse(response);
				Action<TResp> callback = typed.HasErrors ? errorCallback : successCallback;
				if (callback != null)
				{
					callback(typed);
				}
			});
			GS.Send(request);
		}
	}

	/// <summary>Base of the typed responses (and messages): reads the answer kept in <c>response</c>.</summary>
	public class GSTypedResponse
	{
		protected GSData response;

		public GSTypedResponse(GSData response)
		{
			this.response = response;
		}

		public GSData BaseData
		{
			get { return response; }
		}

		public bool HasErrors
		{
			get { return response.ContainsKey("error"); }
		}

		public GSData Errors
		{
			get { return response.GetGSData("error"); }
		}

		public GSData ScriptData
		{
			get { return response.GetGSData("scriptData"); }
		}

		public string JSONString
		{
			get { return response.JSON; }
		}
	}

	/// <summary>
	/// A message the server pushes. Each message class registers a factory in <c>handlers</c> under
	/// its "@class" (with "_" and the extCode for script messages); the created message then calls
	/// its own static Listener.
	/// </summary>
	public abstract class GSMessage : GSTypedResponse
	{
		public static readonly Dictionary<string, Func<GSData, GSMessage>> handlers = new Dictionary<string, Func<GSData, GSMessage>>();

		protected GSMessage(GSData data) : base(data)
		{
		}

		public string MessageId
		{
			get { return response.GetString("messageId"); }
		}

		public abstract void NotifyListeners();

		internal static void Dispatch(GSObject data)
		{
			string type = data.Type;
			string extCode = data.GetString("extCode");
			Func<GSData, GSMessage> create;
			if (type == null)
			{
				return;
			}
			if ((extCode != null && handlers.TryGetValue(type + "_" + extCode, out create)) || handlers.TryGetValue(type, out create))
			{
				create(data).NotifyListeners();
			}
		}
	}

	public static class GameSparksUtil
	{
		/// <summary>HMAC-SHA256 of the UTF-8 text with the UTF-8 secret, in Base64.</summary>
		public static string MakeHmac(string stringToHmac, string secret)
		{
			using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret ?? string.Empty)))
			{
				return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToHmac ?? string.Empty)));
			}
		}
	}

	/// <summary>A timer the platform hands out (the stand-in's timings come from the frame loop).</summary>
	public interface IGameSparksTimer
	{
	}

	/// <summary>The connection the platform hands out for GS to talk to the server on.</summary>
	public interface IGameSparksWebSocket
	{
		void Open();
		void Close();
		void Send(string message);
	}
}

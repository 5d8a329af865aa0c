// Stand-in for the Unity engine's UnityEngine.Networking (UnityWebRequest, UnityWebRequestAsyncOperation,
// DownloadHandler, DownloadHandlerBuffer, UploadHandler, UploadHandlerRaw): requests hand on to HttpClient on a task;
// the frame loop completes the operation in the next frame. Without a network the
// request ends with its error text set (isNetworkError), as on a device offline. The frame after a request is sent
// waits for it to end, so runs repeat exactly. The file URLs the GameSparks stand-in's server hands out are answered
// by that server in-process.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] m_Data;
		public byte[] data { get { return m_Data; } }
		/// <summary>
		/// Always decodes as UTF-8 here, while Unity takes the charset from the response's
		/// Content-Type when one is given.
		/// </summary>
		public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
		public bool isDone { get; internal set; }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler
	{
		internal byte[] m_Data;
		public string contentType { get; set; }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly Task<WebResult> m_Task;
		public UnityWebRequest webRequest { get; private set; }

		internal UnityWebRequestAsyncOperation(UnityWebRequest request, Task<WebResult> task)
		{
			webRequest = request;
			m_Task = task;
		}

		internal override bool Poll()
		{
			m_Task.Wait();
			webRequest.Complete(m_Task.Result);
			Finish();
			return true;
		}
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";
		public const string kHttpVerbHEAD = "HEAD";

		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		Dictionary<string, string> m_ResponseHeaders;

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return responseCode >= 400; } }
		public long responseCode { get; private set; }

		public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

		/// <summary>
		/// A request can be sent again here, each time as a new exchange, while Unity throws
		/// InvalidOperationException when a request is sent a second time.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			UploadHandler up = uploadHandler;
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation(this,
				WebTransport.Send(method, url, new Dictionary<string, string>(m_Headers), up != null ? up.m_Data : null, up != null ? up.contentType : null, timeout));
			EngineLoop.s_Operations.Add(op);
			return op;
		}

		internal void Complete(WebResult r)
		{
			responseCode = r.m_Code;
			error = r.m_Error;
			isNetworkError = r.m_Code == 0;
			m_ResponseHeaders = r.m_Headers;
			if (downloadHandler != null)
			{
				downloadHandler.m_Data = r.m_Data ?? new byte[0];
				downloadHandler.isDone = true;
			}
			isDone = true;
		}

		/// <summary>
		/// Does nothing here, while Unity frees the native request and, by default, its download
		/// and upload handlers.
		/// </summary>
		public void Dispose() { }
	}

	/// <summary>What came back from one HTTP exchange: a status code 0 means no response (a network error).</summary>
	internal sealed class WebResult
	{
		internal long m_Code;
		internal byte[] m_Data;
		internal string m_Error;
		internal Dictionary<string, string> m_Headers = new Dictionary<string, string>();
	}

	internal static class WebTransport
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		internal static async Task<WebResult> Send(string method, string url, Dictionary<string, string> headers, byte[] body, string contentType, int timeoutSeconds)
		{
			WebResult r = new WebResult();
			byte[] local = GameSparks.Server.GameSparksServer.Instance.HandleHttp(url, body);
			if (local != null)
			{
				r.m_Code = 200;
				r.m_Data = local;
				return r;
			}
			try
			{
				// A timeout of 0 or less falls back to 100 seconds here, while in Unity a timeout
				// of 0 means the request never times out.
				using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 100)))
				using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), new Uri(url)))
				{
					if (body != null)
					{
						req.Content = new ByteArrayContent(body);
						if (contentType != null)
							req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					foreach (KeyValuePair<string, string> h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (HttpResponseMessage resp = await s_Client.SendAsync(req, cts.Token).ConfigureAwait(false))
					{
						r.m_Code = (long)resp.StatusCode;
						r.m_Data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers)
							r.m_Headers[h.Key] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers)
							r.m_Headers[h.Key] = string.Join(", ", h.Value);
						if (r.m_Code >= 400)
							r.m_Error = "HTTP/1.1 " + r.m_Code + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (OperationCanceledException)
			{
				r.m_Error = "Request timeout";
			}
			catch (HttpRequestException e)
			{
				SocketException s = e.InnerException as SocketException;
				r.m_Error = s != null && (s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.TryAgain || s.SocketErrorCode == SocketError.NoData)
					? "Cannot resolve destination host" : "Cannot connect to destination host";
			}
			catch (UriFormatException)
			{
				r.m_Error = "Malformed URL";
			}
			catch (Exception e)
			{
				r.m_Error = e.Message;
			}
			return r;
		}
	}
}

// Stand-in for the Unity engine's WWW and WWWForm (UnityEngine): the old download class, handing on to UnityWebRequest
// (a GET, or a POST of the form). A coroutine can yield it until it is done; error stays null on success.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest m_Request;

		public WWW(string url) : this(url, null, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, object unused)
		{
			m_Request = postData == null ? UnityWebRequest.Get(url)
				: new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(postData));
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					m_Request.SetRequestHeader(h.Key, h.Value);
			m_Request.SendWebRequest();
		}

		public override bool keepWaiting { get { return !isDone; } }
		public bool isDone { get { return m_Request.isDone; } }
		public string error { get { return string.IsNullOrEmpty(m_Request.error) ? null : m_Request.error; } }
		public byte[] bytes { get { return m_Request.downloadHandler.data ?? new byte[0]; } }

		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (bytes.Length > 0)
				texture.LoadImage(bytes);
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		public void Dispose() { m_Request.Dispose(); }
	}

	public class WWWForm
	{
		readonly string m_Boundary = "form-" + Guid.NewGuid().ToString("N");
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			m_Files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		/// <summary>Form fields url-encoded, or the whole form as multipart when it carries binary data.</summary>
		HttpContent Content
		{
			get
			{
				if (m_Files.Count == 0)
					return new FormUrlEncodedContent(m_Fields);
				MultipartFormDataContent all = new MultipartFormDataContent(m_Boundary);
				foreach (KeyValuePair<string, string> f in m_Fields)
					all.Add(new StringContent(f.Value), f.Key);
				foreach (Tuple<string, byte[], string, string> f in m_Files)
				{
					ByteArrayContent part = new ByteArrayContent(f.Item2);
					part.Headers.TryAddWithoutValidation("Content-Type", f.Item4);
					all.Add(part, f.Item1, f.Item3);
				}
				return all;
			}
		}

		public byte[] data { get { return Content.ReadAsByteArrayAsync().Result; } }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", Content.Headers.ContentType.ToString() } }; }
		}
	}
}

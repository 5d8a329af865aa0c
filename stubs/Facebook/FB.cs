// Stand-in for the Facebook SDK (Facebook.Unity): initialises at once, but nobody is ever logged in; a login attempt
// reports back as cancelled with no access token.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		/// <summary>The token of the logged-in user: none, as nobody logs in here.</summary>
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return false; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (callback != null)
			{
				callback(new LoginResult());
			}
		}

		sealed class LoginResult : ILoginResult
		{
			public string Error
			{
				get { return null; }
			}

			public bool Cancelled
			{
				get { return true; }
			}

			public string RawResult
			{
				get { return "{\"cancelled\":true}"; }
			}

			public AccessToken AccessToken
			{
				get { return null; }
			}
		}
	}
}

// Stand-in for Firebase (Firebase, Firebase.Messaging): the dependency check answers Available at once; messaging keeps
// its handlers and settings, but no token or message ever arrives (there is no push service here).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableDisabled,
		UnavailableInvalid,
		UnavilableMissing,
		UnavailablePermission,
		UnavailableUpdaterequired,
		UnavailableUpdating,
		UnavailableOther
	}

	public sealed class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}

namespace Firebase.Messaging
{
	public sealed class FirebaseMessage
	{
		public IDictionary<string, string> Data { get; private set; }

		internal FirebaseMessage()
		{
			Data = new Dictionary<string, string>();
		}
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; private set; }
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }
	}

	public static class FirebaseMessaging
	{
		public static bool TokenRegistrationOnInitEnabled { get; set; }

		// Never raised: no push service.
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

		public static Task RequestPermissionAsync()
		{
			return Task.CompletedTask;
		}
	}
}

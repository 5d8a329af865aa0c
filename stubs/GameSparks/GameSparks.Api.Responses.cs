// Stand-in for the GameSparks SDK's standard responses (GameSparks.Api.Responses): typed reads of
// the server's answer (kept in the base class's field "response").
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	/// <summary>
	/// Wraps each server answer in a typed class: the constructor hands its GSData to the
	/// GSTypedResponse base, and each property reads one key through GSData's getters on every
	/// access, so a missing key gives null. Leaderboard rows are read lazily through GSEnumerable,
	/// which builds a _LeaderboardData for each list item as it is enumerated and yields nothing
	/// when "data" is absent. The around-me answer reuses that same row class.
	/// </summary>
	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data) : base(data)
		{
		}

		public string UserId
		{
			get { return response.GetString("userId"); }
		}

		public bool? NewPlayer
		{
			get { return response.GetBoolean("newPlayer"); }
		}
	}

	public class RegistrationResponse : GSTypedResponse
	{
		public RegistrationResponse(GSData data) : base(data)
		{
		}

		public string UserId
		{
			get { return response.GetString("userId"); }
		}
	}

	public class SocialDisconnectResponse : GSTypedResponse
	{
		public SocialDisconnectResponse(GSData data) : base(data)
		{
		}
	}

	public class PushRegistrationResponse : GSTypedResponse
	{
		public PushRegistrationResponse(GSData data) : base(data)
		{
		}
	}

	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data) : base(data)
		{
		}
	}

	public class LogChallengeEventResponse : GSTypedResponse
	{
		public LogChallengeEventResponse(GSData data) : base(data)
		{
		}
	}

	public class LeaderboardDataResponse : GSTypedResponse
	{
		public LeaderboardDataResponse(GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardData> Data
		{
			get { return new GSEnumerable<_LeaderboardData>(response.GetObjectList("data"), data => new _LeaderboardData(data)); }
		}

		/// <summary>One row of a leaderboard.</summary>
		public class _LeaderboardData : GSTypedResponse
		{
			public _LeaderboardData(GSData data) : base(data)
			{
			}

			public string UserId
			{
				get { return response.GetString("userId"); }
			}

			public string UserName
			{
				get { return response.GetString("userName"); }
			}

			public long? Rank
			{
				get { return response.GetLong("rank"); }
			}

			public GSData ExternalIds
			{
				get { return response.GetGSData("externalIds"); }
			}

			public long? GetNumberValue(string name)
			{
				return response.GetNumber(name);
			}
		}
	}

	public class AroundMeLeaderboardResponse : GSTypedResponse
	{
		public AroundMeLeaderboardResponse(GSData data) : base(data)
		{
		}

		public GSEnumerable<LeaderboardDataResponse._LeaderboardData> Data
		{
			get { return new GSEnumerable<LeaderboardDataResponse._LeaderboardData>(response.GetObjectList("data"), data => new LeaderboardDataResponse._LeaderboardData(data)); }
		}
	}

	public class GetPropertyResponse : GSTypedResponse
	{
		public GetPropertyResponse(GSData data) : base(data)
		{
		}

		public GSData Property
		{
			get { return response.GetGSData("property"); }
		}
	}

	public class CreateTeamResponse : GSTypedResponse
	{
		public CreateTeamResponse(GSData data) : base(data)
		{
		}

		public string TeamId
		{
			get { return response.GetString("teamId"); }
		}
	}

	public class GetTeamResponse : GSTypedResponse
	{
		public GetTeamResponse(GSData data) : base(data)
		{
		}
	}

	public class JoinTeamResponse : GSTypedResponse
	{
		public JoinTeamResponse(GSData data) : base(data)
		{
		}
	}

	public class LeaveTeamResponse : GSTypedResponse
	{
		public LeaveTeamResponse(GSData data) : base(data)
		{
		}
	}

	public class DropTeamResponse : GSTypedResponse
	{
		public DropTeamResponse(GSData data) : base(data)
		{
		}
	}

	public class SendTeamChatMessageResponse : GSTypedResponse
	{
		public SendTeamChatMessageResponse(GSData data) : base(data)
		{
		}
	}

	public class ListTeamChatResponse : GSTypedResponse
	{
		public ListTeamChatResponse(GSData data) : base(data)
		{
		}
	}

	public class DismissMessageResponse : GSTypedResponse
	{
		public DismissMessageResponse(GSData data) : base(data)
		{
		}
	}

	public class GetUploadUrlResponse : GSTypedResponse
	{
		public GetUploadUrlResponse(GSData data) : base(data)
		{
		}

		public string Url
		{
			get { return response.GetString("url"); }
		}
	}

	public class GetUploadedResponse : GSTypedResponse
	{
		public GetUploadedResponse(GSData data) : base(data)
		{
		}

		public string Url
		{
			get { return response.GetString("url"); }
		}
	}
}

// Stand-in for the GameSparks SDK's standard requests (GameSparks.Api.Requests) that the game sends
// beside its own generated ones: each names its request type, writes what its setters are given into
// the request data, and builds its typed response from the server's answer.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest() : base("AuthenticationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}

		public AuthenticationRequest SetUserName(string userName)
		{
			request.AddString("userName", userName);
			return this;
		}

		public AuthenticationRequest SetPassword(string password)
		{
			request.AddString("password", password);
			return this;
		}
	}

	public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
	{
		public RegistrationRequest() : base("RegistrationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new RegistrationResponse(response);
		}

		public RegistrationRequest SetUserName(string userName)
		{
			request.AddString("userName", userName);
			return this;
		}

		public RegistrationRequest SetDisplayName(string displayName)
		{
			request.AddString("displayName", displayName);
			return this;
		}

		public RegistrationRequest SetPassword(string password)
		{
			request.AddString("password", password);
			return this;
		}
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : base("FacebookConnectRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}

		public FacebookConnectRequest SetAccessToken(string accessToken)
		{
			request.AddString("accessToken", accessToken);
			return this;
		}

		public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible)
		{
			request.AddBoolean("switchIfPossible", switchIfPossible);
			return this;
		}

		public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
		{
			request.AddBoolean("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
			return this;
		}
	}

	public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
	{
		public SocialDisconnectRequest() : base("SocialDisconnectRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new SocialDisconnectResponse(response);
		}

		public SocialDisconnectRequest SetSystemId(string systemId)
		{
			request.AddString("systemId", systemId);
			return this;
		}
	}

	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest() : base("PushRegistrationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new PushRegistrationResponse(response);
		}

		public PushRegistrationRequest SetPushId(string pushId)
		{
			request.AddString("pushId", pushId);
			return this;
		}

		public PushRegistrationRequest SetDeviceOS(string deviceOS)
		{
			request.AddString("deviceOS", deviceOS);
			return this;
		}
	}

	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest() : base("LogEventRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}

		public LogEventRequest SetEventKey(string eventKey)
		{
			request.AddString("eventKey", eventKey);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attributeName, string value)
		{
			request.AddString(attributeName, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attributeName, long value)
		{
			request.AddNumber(attributeName, value);
			return this;
		}
	}

	public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
	{
		public LeaderboardDataRequest() : base("LeaderboardDataRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse(response);
		}

		public LeaderboardDataRequest SetLeaderboardShortCode(string leaderboardShortCode)
		{
			request.AddString("leaderboardShortCode", leaderboardShortCode);
			return this;
		}

		public LeaderboardDataRequest SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		public LeaderboardDataRequest SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
	}

	public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
	{
		public AroundMeLeaderboardRequest() : base("AroundMeLeaderboardRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse(response);
		}

		public AroundMeLeaderboardRequest SetLeaderboardShortCode(string leaderboardShortCode)
		{
			request.AddString("leaderboardShortCode", leaderboardShortCode);
			return this;
		}

		public AroundMeLeaderboardRequest SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
	}

	public class GetPropertyRequest : GSTypedRequest<GetPropertyRequest, GetPropertyResponse>
	{
		public GetPropertyRequest() : base("GetPropertyRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new GetPropertyResponse(response);
		}

		public GetPropertyRequest SetPropertyShortCode(string propertyShortCode)
		{
			request.AddString("propertyShortCode", propertyShortCode);
			return this;
		}
	}

	public class CreateTeamRequest : GSTypedRequest<CreateTeamRequest, CreateTeamResponse>
	{
		public CreateTeamRequest() : base("CreateTeamRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new CreateTeamResponse(response);
		}

		public CreateTeamRequest SetTeamName(string teamName)
		{
			request.AddString("teamName", teamName);
			return this;
		}

		public CreateTeamRequest SetTeamType(string teamType)
		{
			request.AddString("teamType", teamType);
			return this;
		}
	}

	public class GetTeamRequest : GSTypedRequest<GetTeamRequest, GetTeamResponse>
	{
		public GetTeamRequest() : base("GetTeamRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new GetTeamResponse(response);
		}

		public GetTeamRequest SetTeamId(string teamId)
		{
			request.AddString("teamId", teamId);
			return this;
		}

		public GetTeamRequest SetTeamType(string teamType)
		{
			request.AddString("teamType", teamType);
			return this;
		}
	}

	public class JoinTeamRequest : GSTypedRequest<JoinTeamRequest, JoinTeamResponse>
	{
		public JoinTeamRequest() : base("JoinTeamRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new JoinTeamResponse(response);
		}

		public JoinTeamRequest SetTeamId(string teamId)
		{
			request.AddString("teamId", teamId);
			return this;
		}

		public JoinTeamRequest SetTeamType(string teamType)
		{
			request.AddString("teamType", teamType);
			return this;
		}
	}

	public class LeaveTeamRequest : GSTypedRequest<LeaveTeamRequest, LeaveTeamResponse>
	{
		public LeaveTeamRequest() : base("LeaveTeamRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaveTeamResponse(response);
		}

		public LeaveTeamRequest SetTeamId(string teamId)
		{
			request.AddString("teamId", teamId);
			return this;
		}

		public LeaveTeamRequest SetTeamType(string teamType)
		{
			request.AddString("teamType", teamType);
			return this;
		}
	}

	public class DropTeamRequest : GSTypedRequest<DropTeamRequest, DropTeamResponse>
	{
		public DropTeamRequest() : base("DropTeamRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new DropTeamResponse(response);
		}

		public DropTeamRequest SetTeamId(string teamId)
		{
			request.AddString("teamId", teamId);
			return this;
		}

		public DropTeamRequest SetTeamType(string teamType)
		{
			request.AddString("teamType", teamType);
			return this;
		}
	}

	public class SendTeamChatMessageRequest : GSTypedRequest<SendTeamChatMessageRequest, SendTeamChatMessageResponse>
	{
		public SendTeamChatMessageRequest() : base("SendTeamChatMessageRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new SendTeamChatMessageResponse(response);
		}

		public SendTeamChatMessageRequest SetTeamId(string teamId)
		{
			request.AddString("teamId", teamId);
			return this;
		}

		public SendTeamChatMessageRequest SetTeamType(string teamType)
		{
			request.AddString("teamType", teamType);
			return this;
		}

		public SendTeamChatMessageRequest SetMessage(string message)
		{
			request.AddString("message", message);
			return this;
		}
	}

	public class ListTeamChatRequest : GSTypedRequest<ListTeamChatRequest, ListTeamChatResponse>
	{
		public ListTeamChatRequest() : base("ListTeamChatRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new ListTeamChatResponse(response);
		}

		public ListTeamChatRequest SetTeamId(string teamId)
		{
			request.AddString("teamId", teamId);
			return this;
		}

		public ListTeamChatRequest SetTeamType(string teamType)
		{
			request.AddString("teamType", teamType);
			return this;
		}

		public ListTeamChatRequest SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
	}

	public class DismissMessageRequest : GSTypedRequest<DismissMessageRequest, DismissMessageResponse>
	{
		public DismissMessageRequest() : base("DismissMessageRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new DismissMessageResponse(response);
		}

		public DismissMessageRequest SetMessageId(string messageId)
		{
			request.AddString("messageId", messageId);
			return this;
		}
	}

	public class GetUploadUrlRequest : GSTypedRequest<GetUploadUrlRequest, GetUploadUrlResponse>
	{
		public GetUploadUrlRequest() : base("GetUploadUrlRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new GetUploadUrlResponse(response);
		}

		public GetUploadUrlRequest SetUploadData(GSRequestData uploadData)
		{
			request.AddObject("uploadData", uploadData);
			return this;
		}
	}

	public class GetUploadedRequest : GSTypedRequest<GetUploadedRequest, GetUploadedResponse>
	{
		public GetUploadedRequest() : base("GetUploadedRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new GetUploadedResponse(response);
		}

		public GetUploadedRequest SetUploadId(string uploadId)
		{
			request.AddString("uploadId", uploadId);
			return this;
		}
	}
}

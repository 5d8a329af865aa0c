/*
 * Builds typed requests that ask the backend to run named script events. Each class writes one
 * fixed eventKey into the inherited request data in its constructor, and its setters then add
 * named string or number attributes to that same data. Classes whose base type name is
 * "LogEventRequest" turn replies into LogEventResponse. Their "LogChallengeEventRequest" twins
 * turn replies into LogChallengeEventResponse and add SetChallengeInstanceId to name the
 * challenge. Every class passes itself as the first type argument of GSTypedRequest, so each
 * setter can return the concrete type and calls chain, while the classes declare no fields of
 * their own.
 */
using GameSparks.Api;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge-form builder for the FILL_LEADERBOARD event key; apart from the challenge instance
	/// id it offers no setters, so the key and that id are the only entries it can add.
	/// </summary>
	public class LogChallengeEventRequest_FILL_LEADERBOARD : GSTypedRequest<LogChallengeEventRequest_FILL_LEADERBOARD, LogChallengeEventResponse>
	{
		/// <summary>
		/// The string handed to the base constructor selects the challenge form of the event, and
		/// the eventKey is written here so that every instance carries its key before any setter
		/// adds attributes.
		/// </summary>
		public LogChallengeEventRequest_FILL_LEADERBOARD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FILL_LEADERBOARD");
		}

		/// <summary>
		/// Casts the raw reply to GSData and wraps it in a LogChallengeEventResponse, which matches
		/// the response type given as the second type argument of the base class.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds the challenge instance id as a string attribute and returns this same builder, so
		/// it can be chained with the constructor call and with further setters.
		/// </summary>
		public LogChallengeEventRequest_FILL_LEADERBOARD SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Plain-form builder for FIND_SHARD; it has no attribute setters, so the event key set in the
	/// constructor is the whole payload it adds.
	/// </summary>
	public class LogEventRequest_FIND_SHARD : GSTypedRequest<LogEventRequest_FIND_SHARD, LogEventResponse>
	{
		/// <summary>
		/// The base type name "LogEventRequest" is the plain form, and it pairs with the
		/// LogEventResponse that BuildResponse produces below.
		/// </summary>
		public LogEventRequest_FIND_SHARD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "FIND_SHARD");
		}

		/// <summary>
		/// Wraps the reply as a LogEventResponse; the plain and challenge forms differ only in this
		/// type, the base type name and the challenge id setter.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of the FIND_SHARD builder: same event key, but sent under the challenge
	/// request type so that a challenge instance id can go with it.
	/// </summary>
	public class LogChallengeEventRequest_FIND_SHARD : GSTypedRequest<LogChallengeEventRequest_FIND_SHARD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FIND_SHARD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FIND_SHARD");
		}

		/// <summary>
		/// Produces the challenge response type, unlike the plain FIND_SHARD builder above, which
		/// produces LogEventResponse.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Returns this, so a caller can write new
		/// LogChallengeEventRequest_FIND_SHARD().SetChallengeInstanceId(id) in one expression.
		/// </summary>
		public LogChallengeEventRequest_FIND_SHARD SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for FIND_DEATHMATCH with two numeric score attributes and one string attribute; the
	/// constructor requires none of them, so a caller chooses which setters to call.
	/// </summary>
	public class LogEventRequest_FIND_DEATHMATCH : GSTypedRequest<LogEventRequest_FIND_DEATHMATCH, LogEventResponse>
	{
		public LogEventRequest_FIND_DEATHMATCH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "FIND_DEATHMATCH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Stores the value under SCORE1 through AddNumber; the long parameter accepts the full
		/// 64-bit range the caller passes.
		/// </summary>
		public LogEventRequest_FIND_DEATHMATCH Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}

		/// <summary>
		/// Same as SCORE1 but under the key SCORE2, so the two scores stay separate entries in the
		/// request data.
		/// </summary>
		public LogEventRequest_FIND_DEATHMATCH Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}

		/// <summary>
		/// SETUP takes a string rather than a number, so it goes through AddString while the two
		/// scores go through AddNumber.
		/// </summary>
		public LogEventRequest_FIND_DEATHMATCH Set_SETUP( string value )
		{
			request.AddString("SETUP", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of the FIND_DEATHMATCH builder, with the same three attributes plus the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_FIND_DEATHMATCH : GSTypedRequest<LogChallengeEventRequest_FIND_DEATHMATCH, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FIND_DEATHMATCH() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FIND_DEATHMATCH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Names the challenge instance this event belongs to; the other setters of this class add
		/// the same attributes as the plain FIND_DEATHMATCH builder.
		/// </summary>
		public LogChallengeEventRequest_FIND_DEATHMATCH SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Numeric SCORE1 attribute, added exactly as in the plain builder.
		/// </summary>
		public LogChallengeEventRequest_FIND_DEATHMATCH Set_SCORE1( long value )
		{
			request.AddNumber("SCORE1", value);
			return this;
		}

		public LogChallengeEventRequest_FIND_DEATHMATCH Set_SCORE2( long value )
		{
			request.AddNumber("SCORE2", value);
			return this;
		}

		/// <summary>
		/// String SETUP attribute, matching the plain builder's Set_SETUP.
		/// </summary>
		public LogChallengeEventRequest_FIND_DEATHMATCH Set_SETUP( string value )
		{
			request.AddString("SETUP", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for the FIX_USERS_FB_ key; the trailing underscore belongs to the literal key string
	/// written in the constructor, which does not depend on the class name.
	/// </summary>
	public class LogEventRequest_FIX_USERS_FB_ : GSTypedRequest<LogEventRequest_FIX_USERS_FB_, LogEventResponse>
	{
		public LogEventRequest_FIX_USERS_FB_() : base("LogEventRequest")
		{
			request.AddString("eventKey", "FIX_USERS_FB_");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Here areYouSure is sent as a number, while the FIX_USERS_WITHOUT_PASSWORD builders send
		/// an attribute of the same name as a string; the parameter type of each setter decides
		/// which form goes out.
		/// </summary>
		public LogEventRequest_FIX_USERS_FB_ Set_areYouSure( long value )
		{
			request.AddNumber("areYouSure", value);
			return this;
		}

		/// <summary>
		/// Adds the target player id as a string attribute under the key targetPlayerID.
		/// </summary>
		public LogEventRequest_FIX_USERS_FB_ Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of FIX_USERS_FB_, with the same numeric areYouSure and string targetPlayerID
	/// plus the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_FIX_USERS_FB_ : GSTypedRequest<LogChallengeEventRequest_FIX_USERS_FB_, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FIX_USERS_FB_() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FIX_USERS_FB_");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_FIX_USERS_FB_ SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Numeric areYouSure, the same form as the plain FIX_USERS_FB_ builder.
		/// </summary>
		public LogChallengeEventRequest_FIX_USERS_FB_ Set_areYouSure( long value )
		{
			request.AddNumber("areYouSure", value);
			return this;
		}

		public LogChallengeEventRequest_FIX_USERS_FB_ Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for FIX_USERS_WITHOUT_PASSWORD, whose only attribute is a string areYouSure.
	/// </summary>
	public class LogEventRequest_FIX_USERS_WITHOUT_PASSWORD : GSTypedRequest<LogEventRequest_FIX_USERS_WITHOUT_PASSWORD, LogEventResponse>
	{
		public LogEventRequest_FIX_USERS_WITHOUT_PASSWORD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "FIX_USERS_WITHOUT_PASSWORD");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Unlike the FIX_USERS_FB_ builders, areYouSure is passed as a string through AddString
		/// here, so the two events receive the same attribute name with different value types.
		/// </summary>
		public LogEventRequest_FIX_USERS_WITHOUT_PASSWORD Set_areYouSure( string value )
		{
			request.AddString("areYouSure", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of FIX_USERS_WITHOUT_PASSWORD, with the string areYouSure attribute plus the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_FIX_USERS_WITHOUT_PASSWORD : GSTypedRequest<LogChallengeEventRequest_FIX_USERS_WITHOUT_PASSWORD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FIX_USERS_WITHOUT_PASSWORD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FIX_USERS_WITHOUT_PASSWORD");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_FIX_USERS_WITHOUT_PASSWORD SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// String form of areYouSure, matching the plain builder of the same event.
		/// </summary>
		public LogChallengeEventRequest_FIX_USERS_WITHOUT_PASSWORD Set_areYouSure( string value )
		{
			request.AddString("areYouSure", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_CLAN_LIST with two numeric paging attributes and a string name filter.
	/// </summary>
	public class LogEventRequest_GET_CLAN_LIST : GSTypedRequest<LogEventRequest_GET_CLAN_LIST, LogEventResponse>
	{
		public LogEventRequest_GET_CLAN_LIST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_CLAN_LIST");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds entryCount as a number; for example Set_entryCount(20).Set_offset(40) puts
		/// entryCount 20 and offset 40 into the same request data.
		/// </summary>
		public LogEventRequest_GET_CLAN_LIST Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}

		/// <summary>
		/// Numeric offset, usually set together with entryCount as shown above.
		/// </summary>
		public LogEventRequest_GET_CLAN_LIST Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}

		/// <summary>
		/// The name filter is a string attribute; leaving this setter uncalled simply adds no
		/// nameFilter entry.
		/// </summary>
		public LogEventRequest_GET_CLAN_LIST Set_nameFilter( string value )
		{
			request.AddString("nameFilter", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_CLAN_LIST, with the same paging and filter attributes plus the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GET_CLAN_LIST : GSTypedRequest<LogChallengeEventRequest_GET_CLAN_LIST, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_CLAN_LIST() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_CLAN_LIST");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Names the challenge instance; the order of this call relative to the paging setters does
		/// not matter here, since each call adds its own key.
		/// </summary>
		public LogChallengeEventRequest_GET_CLAN_LIST SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_CLAN_LIST Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}

		public LogChallengeEventRequest_GET_CLAN_LIST Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}

		public LogChallengeEventRequest_GET_CLAN_LIST Set_nameFilter( string value )
		{
			request.AddString("nameFilter", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_COLLECTION, whose one attribute is the collection name.
	/// </summary>
	public class LogEventRequest_GET_COLLECTION : GSTypedRequest<LogEventRequest_GET_COLLECTION, LogEventResponse>
	{
		public LogEventRequest_GET_COLLECTION() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_COLLECTION");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds the collection name as a string under collectionName.
		/// </summary>
		public LogEventRequest_GET_COLLECTION Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_COLLECTION, adding the challenge instance id alongside collectionName.
	/// </summary>
	public class LogChallengeEventRequest_GET_COLLECTION : GSTypedRequest<LogChallengeEventRequest_GET_COLLECTION, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_COLLECTION() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_COLLECTION");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_COLLECTION SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_COLLECTION Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_COLLECTION_ENTRY: two string attributes that identify the entry, and a
	/// numeric version.
	/// </summary>
	public class LogEventRequest_GET_COLLECTION_ENTRY : GSTypedRequest<LogEventRequest_GET_COLLECTION_ENTRY, LogEventResponse>
	{
		public LogEventRequest_GET_COLLECTION_ENTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_COLLECTION_ENTRY");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds collectionName as a string, the same key the GET_COLLECTION builders use.
		/// </summary>
		public LogEventRequest_GET_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}

		/// <summary>
		/// Adds entryId as a string under the key entryId.
		/// </summary>
		public LogEventRequest_GET_COLLECTION_ENTRY Set_entryId( string value )
		{
			request.AddString("entryId", value);
			return this;
		}

		/// <summary>
		/// version is the only numeric attribute of this event, so it goes through AddNumber.
		/// </summary>
		public LogEventRequest_GET_COLLECTION_ENTRY Set_version( long value )
		{
			request.AddNumber("version", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_COLLECTION_ENTRY, with collectionName, entryId and version plus the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GET_COLLECTION_ENTRY : GSTypedRequest<LogChallengeEventRequest_GET_COLLECTION_ENTRY, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_COLLECTION_ENTRY() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_COLLECTION_ENTRY");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_COLLECTION_ENTRY SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}

		public LogChallengeEventRequest_GET_COLLECTION_ENTRY Set_entryId( string value )
		{
			request.AddString("entryId", value);
			return this;
		}

		/// <summary>
		/// Numeric version, added the same way as in the plain builder.
		/// </summary>
		public LogChallengeEventRequest_GET_COLLECTION_ENTRY Set_version( long value )
		{
			request.AddNumber("version", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_CREATION_DATE; it has no attribute setters, so the key alone makes up what
	/// it adds.
	/// </summary>
	public class LogEventRequest_GET_CREATION_DATE : GSTypedRequest<LogEventRequest_GET_CREATION_DATE, LogEventResponse>
	{
		public LogEventRequest_GET_CREATION_DATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_CREATION_DATE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_CREATION_DATE, whose only setter is the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GET_CREATION_DATE : GSTypedRequest<LogChallengeEventRequest_GET_CREATION_DATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_CREATION_DATE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_CREATION_DATE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_CREATION_DATE SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_EVENT_OFFER with one numeric attribute, tier.
	/// </summary>
	public class LogEventRequest_GET_EVENT_OFFER : GSTypedRequest<LogEventRequest_GET_EVENT_OFFER, LogEventResponse>
	{
		public LogEventRequest_GET_EVENT_OFFER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_EVENT_OFFER");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds tier through AddNumber, taking any long value the caller passes.
		/// </summary>
		public LogEventRequest_GET_EVENT_OFFER Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_EVENT_OFFER, adding the challenge instance id alongside tier.
	/// </summary>
	public class LogChallengeEventRequest_GET_EVENT_OFFER : GSTypedRequest<LogChallengeEventRequest_GET_EVENT_OFFER, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_EVENT_OFFER() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_EVENT_OFFER");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_EVENT_OFFER SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_EVENT_OFFER Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_UPLOAD_ID with two string attributes, a file name and a target user id.
	/// </summary>
	public class LogEventRequest_GET_UPLOAD_ID : GSTypedRequest<LogEventRequest_GET_UPLOAD_ID, LogEventResponse>
	{
		public LogEventRequest_GET_UPLOAD_ID() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_UPLOAD_ID");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds the file name as a string under the key filename.
		/// </summary>
		public LogEventRequest_GET_UPLOAD_ID Set_filename( string value )
		{
			request.AddString("filename", value);
			return this;
		}

		/// <summary>
		/// The key is targetUserId, not the targetPlayerID used by other builders in this file, and
		/// this literal is exactly what goes into the request data.
		/// </summary>
		public LogEventRequest_GET_UPLOAD_ID Set_targetUserId( string value )
		{
			request.AddString("targetUserId", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_UPLOAD_ID, with filename and targetUserId plus the challenge instance
	/// id.
	/// </summary>
	public class LogChallengeEventRequest_GET_UPLOAD_ID : GSTypedRequest<LogChallengeEventRequest_GET_UPLOAD_ID, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_UPLOAD_ID() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_UPLOAD_ID");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_UPLOAD_ID SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_UPLOAD_ID Set_filename( string value )
		{
			request.AddString("filename", value);
			return this;
		}

		/// <summary>
		/// Same targetUserId key as the plain builder, so the two forms stay in step.
		/// </summary>
		public LogChallengeEventRequest_GET_UPLOAD_ID Set_targetUserId( string value )
		{
			request.AddString("targetUserId", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_FINAL_SHARD_RANKING; it has no attribute setters, so only the event key is
	/// added.
	/// </summary>
	public class LogEventRequest_GET_FINAL_SHARD_RANKING : GSTypedRequest<LogEventRequest_GET_FINAL_SHARD_RANKING, LogEventResponse>
	{
		public LogEventRequest_GET_FINAL_SHARD_RANKING() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_FINAL_SHARD_RANKING");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_FINAL_SHARD_RANKING, whose only setter is the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GET_FINAL_SHARD_RANKING : GSTypedRequest<LogChallengeEventRequest_GET_FINAL_SHARD_RANKING, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_FINAL_SHARD_RANKING() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_FINAL_SHARD_RANKING");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_FINAL_SHARD_RANKING SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_FORCE_UPDATE; it adds only its event key, since it has no setters.
	/// </summary>
	public class LogEventRequest_GET_FORCE_UPDATE : GSTypedRequest<LogEventRequest_GET_FORCE_UPDATE, LogEventResponse>
	{
		public LogEventRequest_GET_FORCE_UPDATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_FORCE_UPDATE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_FORCE_UPDATE, whose only setter is the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GET_FORCE_UPDATE : GSTypedRequest<LogChallengeEventRequest_GET_FORCE_UPDATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_FORCE_UPDATE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_FORCE_UPDATE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_FORCE_UPDATE SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_IMPORTANT_MESSAGES with numeric paging, a string type and a numeric
	/// includeConsumed attribute.
	/// </summary>
	public class LogEventRequest_GET_IMPORTANT_MESSAGES : GSTypedRequest<LogEventRequest_GET_IMPORTANT_MESSAGES, LogEventResponse>
	{
		public LogEventRequest_GET_IMPORTANT_MESSAGES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_IMPORTANT_MESSAGES");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Numeric entryCount, the same key name the GET_CLAN_LIST builders use for their paging.
		/// </summary>
		public LogEventRequest_GET_IMPORTANT_MESSAGES Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}

		public LogEventRequest_GET_IMPORTANT_MESSAGES Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}

		/// <summary>
		/// The type attribute is a string, added under the literal key "type".
		/// </summary>
		public LogEventRequest_GET_IMPORTANT_MESSAGES Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}

		/// <summary>
		/// includeConsumed takes a long and goes through AddNumber, so a caller passes a number
		/// here and not a bool.
		/// </summary>
		public LogEventRequest_GET_IMPORTANT_MESSAGES Set_includeConsumed( long value )
		{
			request.AddNumber("includeConsumed", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_IMPORTANT_MESSAGES, with all four attributes plus the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_GET_IMPORTANT_MESSAGES : GSTypedRequest<LogChallengeEventRequest_GET_IMPORTANT_MESSAGES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_IMPORTANT_MESSAGES() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_IMPORTANT_MESSAGES");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_IMPORTANT_MESSAGES SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_IMPORTANT_MESSAGES Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}

		public LogChallengeEventRequest_GET_IMPORTANT_MESSAGES Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}

		public LogChallengeEventRequest_GET_IMPORTANT_MESSAGES Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}

		/// <summary>
		/// Numeric includeConsumed, the same form as in the plain builder.
		/// </summary>
		public LogChallengeEventRequest_GET_IMPORTANT_MESSAGES Set_includeConsumed( long value )
		{
			request.AddNumber("includeConsumed", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_LAST_LEADERBOARD with two string attributes, shortCode and countryCode.
	/// </summary>
	public class LogEventRequest_GET_LAST_LEADERBOARD : GSTypedRequest<LogEventRequest_GET_LAST_LEADERBOARD, LogEventResponse>
	{
		public LogEventRequest_GET_LAST_LEADERBOARD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_LAST_LEADERBOARD");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds shortCode as a string attribute.
		/// </summary>
		public LogEventRequest_GET_LAST_LEADERBOARD Set_shortCode( string value )
		{
			request.AddString("shortCode", value);
			return this;
		}

		/// <summary>
		/// Adds countryCode as a string; neither of this class's setters depends on the other being
		/// called.
		/// </summary>
		public LogEventRequest_GET_LAST_LEADERBOARD Set_countryCode( string value )
		{
			request.AddString("countryCode", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_LAST_LEADERBOARD, adding the challenge instance id alongside shortCode
	/// and countryCode.
	/// </summary>
	public class LogChallengeEventRequest_GET_LAST_LEADERBOARD : GSTypedRequest<LogChallengeEventRequest_GET_LAST_LEADERBOARD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_LAST_LEADERBOARD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_LAST_LEADERBOARD");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_LAST_LEADERBOARD SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_LAST_LEADERBOARD Set_shortCode( string value )
		{
			request.AddString("shortCode", value);
			return this;
		}

		public LogChallengeEventRequest_GET_LAST_LEADERBOARD Set_countryCode( string value )
		{
			request.AddString("countryCode", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_LAST_SEEN with a single string attribute, playerID.
	/// </summary>
	public class LogEventRequest_GET_LAST_SEEN : GSTypedRequest<LogEventRequest_GET_LAST_SEEN, LogEventResponse>
	{
		public LogEventRequest_GET_LAST_SEEN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_LAST_SEEN");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// The key here is playerID, not the targetPlayerID used by the maintenance and
		/// FIX_USERS_FB_ builders.
		/// </summary>
		public LogEventRequest_GET_LAST_SEEN Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_LAST_SEEN, adding the challenge instance id alongside playerID.
	/// </summary>
	public class LogChallengeEventRequest_GET_LAST_SEEN : GSTypedRequest<LogChallengeEventRequest_GET_LAST_SEEN, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_LAST_SEEN() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_LAST_SEEN");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_LAST_SEEN SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GET_LAST_SEEN Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builder for GET_MAINTENANCE_MODE with one string attribute, targetPlayerID.
	/// </summary>
	public class LogEventRequest_GET_MAINTENANCE_MODE : GSTypedRequest<LogEventRequest_GET_MAINTENANCE_MODE, LogEventResponse>
	{
		public LogEventRequest_GET_MAINTENANCE_MODE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MAINTENANCE_MODE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds targetPlayerID as a string, the same key the FIX_USERS_FB_ builders use.
		/// </summary>
		public LogEventRequest_GET_MAINTENANCE_MODE Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Challenge twin of GET_MAINTENANCE_MODE, adding the challenge instance id alongside
	/// targetPlayerID.
	/// </summary>
	public class LogChallengeEventRequest_GET_MAINTENANCE_MODE : GSTypedRequest<LogChallengeEventRequest_GET_MAINTENANCE_MODE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_MAINTENANCE_MODE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_MAINTENANCE_MODE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GET_MAINTENANCE_MODE SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Returns this, like every setter in these builders, so the challenge id and target player
		/// can be set in one chained expression.
		/// </summary>
		public LogChallengeEventRequest_GET_MAINTENANCE_MODE Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}
}

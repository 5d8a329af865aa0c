/*
 * Typed request and response wrappers for leaderboard queries, one group per fixed leaderboard
 * short code. Each request class sends a named request type to its base with a short code already
 * set, and its chainable setters add further fields to the inherited `request` object. When a
 * reply arrives, the base calls the overridden BuildResponse, which wraps the raw GSObject in the
 * matching typed response. Each response property reads the "data", "first" or "last" object list
 * from the inherited `response` and maps every element to a per-board entry type. Entry types read
 * numeric columns by their hyphenated keys.
 */
namespace GameSparks.Api.Responses
{
	/// <summary>
	/// Typed view of a LeaderboardDataRequest reply for the CLAN_MATCHMAKING board; it only adds
	/// typed accessors on top of the base response.
	/// </summary>
	public class LeaderboardDataResponse_CLAN_MATCHMAKING : LeaderboardDataResponse
	{
		/// <summary>
		/// The raw reply goes to the base constructor, which stores it; every accessor below reads
		/// that stored `response`.
		/// </summary>
		public LeaderboardDataResponse_CLAN_MATCHMAKING(global::GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// Each read builds a new GSEnumerable over the "data" object list, turning each element
		/// into a CLAN_MATCHMAKING entry through the lambda.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING> Data_CLAN_MATCHMAKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING>((response.GetObjectList("data")), data => new _LeaderboardEntry_CLAN_MATCHMAKING(data));
		}}
		/// <summary>
		/// Same mapping over the "first" list, which holds the leading rows requested through
		/// includeFirst.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING> First_CLAN_MATCHMAKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING>((response.GetObjectList("first")), data => new _LeaderboardEntry_CLAN_MATCHMAKING(data));
		}}
		/// <summary>
		/// Same mapping over the "last" list, filled when includeLast was set on the request.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING> Last_CLAN_MATCHMAKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING>((response.GetObjectList("last")), data => new _LeaderboardEntry_CLAN_MATCHMAKING(data));
		}}
	}

	/// <summary>
	/// Same three typed accessors as the data response above, but built on
	/// AroundMeLeaderboardResponse for around-me queries on CLAN_MATCHMAKING.
	/// </summary>
	public class AroundMeLeaderboardResponse_CLAN_MATCHMAKING : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_CLAN_MATCHMAKING(global::GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// The list keys match the data response, so one entry type serves both reply kinds.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING> Data_CLAN_MATCHMAKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING>((response.GetObjectList("data")), data => new _LeaderboardEntry_CLAN_MATCHMAKING(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING> First_CLAN_MATCHMAKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING>((response.GetObjectList("first")), data => new _LeaderboardEntry_CLAN_MATCHMAKING(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING> Last_CLAN_MATCHMAKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_MATCHMAKING>((response.GetObjectList("last")), data => new _LeaderboardEntry_CLAN_MATCHMAKING(data));
		}}
	}

}

namespace GameSparks.Api.Requests
{
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// The generic arguments tie this request to LeaderboardDataResponse_CLAN_RANKING, so a send
	/// through the base yields that typed response.
	/// </summary>
	public class LeaderboardDataRequest_CLAN_RANKING : GSTypedRequest<LeaderboardDataRequest_CLAN_RANKING, LeaderboardDataResponse_CLAN_RANKING>
	{
		/// <summary>
		/// "LeaderboardDataRequest" is the request type passed to the base; the board itself is
		/// chosen by the short code below.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING() : base("LeaderboardDataRequest")
		{
			// The short code is set once here and has no setter, so an instance can only query
			// CLAN_RANKING.
			request.AddString("leaderboardShortCode", "CLAN_RANKING");
		}
		/// <summary>
		/// Called with the raw reply; a typed response needs the matching class here, or the
		/// CLAN_RANKING accessors are unavailable.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_CLAN_RANKING(response);
		}
		
		/// <summary>
		/// Adds the id under "challengeInstanceId" and returns this so setters can be chained, for
		/// example new LeaderboardDataRequest_CLAN_RANKING().SetEntryCount(10).SetOffset(20).
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// Adds the count as a number field named "entryCount".
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		/// <summary>
		/// Adds the list under "friendIds" as a string list; what the list holds is decided by the
		/// caller.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		/// <summary>
		/// The value goes under "includeFirst"; the rows it asks for come back in the reply's
		/// "first" list, read through First_CLAN_RANKING.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		/// <summary>
		/// The value goes under "includeLast"; its rows come back in the "last" list, read through
		/// Last_CLAN_RANKING.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		/// <summary>
		/// Adds "offset" as a number; only the data request has this setter, the around-me request
		/// below does not.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		
		/// <summary>
		/// Sent as a boolean field named "social".
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		/// <summary>
		/// Adds the ids under "teamIds" as a string list.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		/// <summary>
		/// Adds the types under "teamTypes" as a string list.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

	/// <summary>
	/// Around-me variant for CLAN_RANKING; it has the same setters as the data request except
	/// SetChallengeInstanceId and SetOffset.
	/// </summary>
	public class AroundMeLeaderboardRequest_CLAN_RANKING : GSTypedRequest<AroundMeLeaderboardRequest_CLAN_RANKING, AroundMeLeaderboardResponse_CLAN_RANKING>
	{
		/// <summary>
		/// The base gets "AroundMeLeaderboardRequest" as request type, while the short code still
		/// selects CLAN_RANKING.
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_RANKING() : base("AroundMeLeaderboardRequest")
		{
			request.AddString("leaderboardShortCode", "CLAN_RANKING");
		}
		/// <summary>
		/// Wraps the reply in the around-me response type named in the generic arguments.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_CLAN_RANKING(response);
		}
		
		/// <summary>
		/// Each setter adds one field and returns this, as in the data request.
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_RANKING SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		/// <summary>
		/// The value goes under "includeFirst", and the rows it asks for are read back through
		/// First_CLAN_RANKING.
		/// </summary>
		public AroundMeLeaderboardRequest_CLAN_RANKING SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

}
namespace GameSparks.Api.Responses
{
	/// <summary>
	/// One CLAN_RANKING row, inheriting the common leaderboard row fields from the nested
	/// _LeaderboardData base and adding two board-specific numbers.
	/// </summary>
	public class _LeaderboardEntry_CLAN_RANKING : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_CLAN_RANKING(global::GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// Keys use a hyphen, which C# identifiers cannot contain, so the property replaces it with
		/// an underscore; the value is whatever GetNumber returns for "LAST-totalFame", as a
		/// nullable long.
		/// </summary>
		public long? LAST_totalFame{ get{return response.GetNumber("LAST-totalFame");}}
		/// <summary>
		/// Reads "LAST-xp" the same way.
		/// </summary>
		public long? LAST_xp{ get{return response.GetNumber("LAST-xp");}}
	}
	/// <summary>
	/// Data response for CLAN_RANKING; its accessors map rows to _LeaderboardEntry_CLAN_RANKING so
	/// the two extra columns can be read.
	/// </summary>
	public class LeaderboardDataResponse_CLAN_RANKING : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_CLAN_RANKING(global::GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// Rebuilds the enumerable on every read over the "data" list.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING> Data_CLAN_RANKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING>((response.GetObjectList("data")), data => new _LeaderboardEntry_CLAN_RANKING(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING> First_CLAN_RANKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING>((response.GetObjectList("first")), data => new _LeaderboardEntry_CLAN_RANKING(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING> Last_CLAN_RANKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING>((response.GetObjectList("last")), data => new _LeaderboardEntry_CLAN_RANKING(data));
		}}
	}

	/// <summary>
	/// Around-me counterpart, reading the same three list keys with the same entry type.
	/// </summary>
	public class AroundMeLeaderboardResponse_CLAN_RANKING : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_CLAN_RANKING(global::GameSparks.Core.GSData data) : base(data){}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING> Data_CLAN_RANKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING>((response.GetObjectList("data")), data => new _LeaderboardEntry_CLAN_RANKING(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING> First_CLAN_RANKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING>((response.GetObjectList("first")), data => new _LeaderboardEntry_CLAN_RANKING(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING> Last_CLAN_RANKING{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING>((response.GetObjectList("last")), data => new _LeaderboardEntry_CLAN_RANKING(data));
		}}
	}

}

namespace GameSparks.Api.Requests
{
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Same shape as the CLAN_RANKING data request, bound to its own response type and short code.
	/// </summary>
	public class LeaderboardDataRequest_CLAN_RANKING_QUARANTINE : GSTypedRequest<LeaderboardDataRequest_CLAN_RANKING_QUARANTINE, LeaderboardDataResponse_CLAN_RANKING_QUARANTINE>
	{
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE() : base("LeaderboardDataRequest")
		{
			// Only this string and the bound types set it apart from the CLAN_RANKING request.
			request.AddString("leaderboardShortCode", "CLAN_RANKING_QUARANTINE");
		}
		/// <summary>
		/// Returns the CLAN_RANKING_QUARANTINE data response, so rows map to that board's entry
		/// type.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_CLAN_RANKING_QUARANTINE(response);
		}
		
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		/// <summary>
		/// Adds "offset" as a number; the around-me variant of this board has no such setter.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_RANKING_QUARANTINE SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

	/// <summary>
	/// Around-me variant for CLAN_RANKING_QUARANTINE, without SetChallengeInstanceId or SetOffset.
	/// </summary>
	public class AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE : GSTypedRequest<AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE, AroundMeLeaderboardResponse_CLAN_RANKING_QUARANTINE>
	{
		public AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE() : base("AroundMeLeaderboardRequest")
		{
			// Fixes the board for this instance; there is no setter to change it.
			request.AddString("leaderboardShortCode", "CLAN_RANKING_QUARANTINE");
		}
		/// <summary>
		/// Wraps the reply in the around-me response for this board.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_CLAN_RANKING_QUARANTINE(response);
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_RANKING_QUARANTINE SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

}
namespace GameSparks.Api.Responses
{
	/// <summary>
	/// Row type for CLAN_RANKING_QUARANTINE; it reads the same two keys as the CLAN_RANKING entry
	/// but is a separate class.
	/// </summary>
	public class _LeaderboardEntry_CLAN_RANKING_QUARANTINE : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_CLAN_RANKING_QUARANTINE(global::GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// Reads "LAST-totalFame" as a nullable long, the hyphen becoming an underscore in the
		/// property name.
		/// </summary>
		public long? LAST_totalFame{ get{return response.GetNumber("LAST-totalFame");}}
		public long? LAST_xp{ get{return response.GetNumber("LAST-xp");}}
	}
	/// <summary>
	/// Data response whose accessors yield CLAN_RANKING_QUARANTINE entries.
	/// </summary>
	public class LeaderboardDataResponse_CLAN_RANKING_QUARANTINE : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_CLAN_RANKING_QUARANTINE(global::GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// Each read wraps the "data" list anew and maps every element through the lambda.
		/// </summary>
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE> Data_CLAN_RANKING_QUARANTINE{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE>((response.GetObjectList("data")), data => new _LeaderboardEntry_CLAN_RANKING_QUARANTINE(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE> First_CLAN_RANKING_QUARANTINE{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE>((response.GetObjectList("first")), data => new _LeaderboardEntry_CLAN_RANKING_QUARANTINE(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE> Last_CLAN_RANKING_QUARANTINE{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE>((response.GetObjectList("last")), data => new _LeaderboardEntry_CLAN_RANKING_QUARANTINE(data));
		}}
	}

	/// <summary>
	/// Around-me response for the same board, reading the same three lists.
	/// </summary>
	public class AroundMeLeaderboardResponse_CLAN_RANKING_QUARANTINE : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_CLAN_RANKING_QUARANTINE(global::GameSparks.Core.GSData data) : base(data){}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE> Data_CLAN_RANKING_QUARANTINE{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE>((response.GetObjectList("data")), data => new _LeaderboardEntry_CLAN_RANKING_QUARANTINE(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE> First_CLAN_RANKING_QUARANTINE{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE>((response.GetObjectList("first")), data => new _LeaderboardEntry_CLAN_RANKING_QUARANTINE(data));
		}}
		public GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE> Last_CLAN_RANKING_QUARANTINE{ get {
			return new GameSparks.Core.GSEnumerable<_LeaderboardEntry_CLAN_RANKING_QUARANTINE>((response.GetObjectList("last")), data => new _LeaderboardEntry_CLAN_RANKING_QUARANTINE(data));
		}}
	}

}

namespace GameSparks.Api.Requests
{
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Data request for CLAN_WARS_QUARANTINE, bound to that board's data response type.
	/// </summary>
	public class LeaderboardDataRequest_CLAN_WARS_QUARANTINE : GSTypedRequest<LeaderboardDataRequest_CLAN_WARS_QUARANTINE, LeaderboardDataResponse_CLAN_WARS_QUARANTINE>
	{
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE() : base("LeaderboardDataRequest")
		{
			// Fixed short code for the CLAN_WARS_QUARANTINE board.
			request.AddString("leaderboardShortCode", "CLAN_WARS_QUARANTINE");
		}
		/// <summary>
		/// Wraps the reply in LeaderboardDataResponse_CLAN_WARS_QUARANTINE.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_CLAN_WARS_QUARANTINE(response);
		}
		
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		/// <summary>
		/// Adds "offset" as a number and returns this for chaining.
		/// </summary>
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public LeaderboardDataRequest_CLAN_WARS_QUARANTINE SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

	/// <summary>
	/// Around-me request for CLAN_WARS_QUARANTINE, again without SetChallengeInstanceId and
	/// SetOffset.
	/// </summary>
	public class AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE : GSTypedRequest<AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE, AroundMeLeaderboardResponse_CLAN_WARS_QUARANTINE>
	{
		public AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE() : base("AroundMeLeaderboardRequest")
		{
			// The short code stays fixed for the lifetime of the instance.
			request.AddString("leaderboardShortCode", "CLAN_WARS_QUARANTINE");
		}
		/// <summary>
		/// Wraps the reply in the around-me response for this board.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_CLAN_WARS_QUARANTINE(response);
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_CLAN_WARS_QUARANTINE SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

}
namespace GameSparks.Api.Responses
{
	/// <summary>
	/// Row type for CLAN_WARS_QUARANTINE, exposing five numbered score columns on top of the common
	/// row fields.
	/// </summary>
	public class _LeaderboardEntry_CLAN_WARS_QUARANTINE : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_CLAN_WARS_QUARANTINE(global::GameSparks.Core.GSData data) : base(data){}
		/// <summary>
		/// Each property reads one hyphenated key as a nullable long; the prefix is part of the
		/// key, so SCORE2 is read from "MAX-SCORE2" while the other scores use "LAST-".
		/// </summary>
		public long? LAST_SCORE1{ get{return response.GetNumber("LAST-SCORE1");}}
		public long? MAX_SCORE2{ get{return response.GetNumber("MAX-SCORE2");}}
		public long? LAST_SCORE3{ get{return response.GetNumber("LAST-SCORE3");}}
		public long? LAST_SCORE4{ get{return response.GetNumber("LAST-SCORE4");}}
		public long? LAST_SCORE5{ get{return response.GetNumber("LAST-SCORE5");}}
	}
}

/*
 * Reads an around-me reply as QuarantineMatchmaking entries, which carry SCORE1 and SCORE2. Each
 * getter takes the object list stored under "data", "first" or "last" in the inherited response
 * and maps each element through the entry constructor.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class AroundMeLeaderboardResponse_QuarantineMatchmaking : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_QuarantineMatchmaking (GSData data) : base(data){}
		public GSEnumerable<_LeaderboardEntry_QuarantineMatchmaking> Data_QuarantineMatchmaking
		{
			// Each read builds a new enumerable over the list, so a caller that loops more than
			// once can keep the result instead of reading the property again.
			get{return new GSEnumerable<_LeaderboardEntry_QuarantineMatchmaking>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_QuarantineMatchmaking(data); });}
		}

				public GSEnumerable<_LeaderboardEntry_QuarantineMatchmaking> First_QuarantineMatchmaking 
		{
			get{return new GSEnumerable<_LeaderboardEntry_QuarantineMatchmaking>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_QuarantineMatchmaking(data); }); }
		}

		public GSEnumerable<_LeaderboardEntry_QuarantineMatchmaking> Last_QuarantineMatchmaking 
		{
			get{return new GSEnumerable<_LeaderboardEntry_QuarantineMatchmaking>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_QuarantineMatchmaking(data); }); }
		}
	}
}

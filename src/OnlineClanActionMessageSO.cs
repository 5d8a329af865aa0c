/*
 * Serializes its clan action message to JSON through GFFSerializator, without Newtonsoft type-name
 * metadata.
 */
using UnityEngine;
using RebornGFF;

public class OnlineClanActionMessageSO : OnlineMessagesSO
{
	public OnlineMessageClanAction clanMessage;

	public override string GenerateJson()
    {
		return GFFSerializator<OnlineMessageClanAction>.Serialize(clanMessage, Newtonsoft.Json.TypeNameHandling.None);
    }
}

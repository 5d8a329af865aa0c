/*
 * Holds an OnlineMessageEndClanSeason and serializes it to JSON without embedding type names.
 */
using Newtonsoft.Json;

public class OnlineMessageEndSeasonClan : OnlineMessagesSO
{
    public OnlineMessageEndClanSeason message;

    public override string GenerateJson()
    {
        return GFFSerializator<OnlineMessageEndClanSeason>.Serialize(message, TypeNameHandling.None);
    }
}

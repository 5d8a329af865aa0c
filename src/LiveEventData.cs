using System.Collections.Generic;
using Selsavel;

/// <summary>
/// Saved per-player progress for one live event.
/// </summary>
public class LiveEventData
{
    // ID DEL EVENTO
    public string eventId;

    // LIVE EVENT COMPLETED
    public bool isCompleted;

    // PARTIDOS GENERADOS
    public MatchsFactory.GenerationDataForSnapshots generationDataForSnapshots;

    // INFO SOBRE SI EL EVENTO ES NUEVO
    public bool isNew;

    // INFO SOBRE SI EL PLAYER HA DADO EN JOIN AL EVENTO
    public bool joined;

    // NIVEL DE HQ DEL PLAYER CUANDO ENTRA AL EVENTO
    public int playerHqLevelWhenJoined;

    // LIVE EVENT STAGE
    public int stageIndex = -1;

    // PATH ID DEL EVENTO
    public string pathTransformId;

    //CITY ID DEL EVENTO
    public string cityTransformId;

    // HAS REWARD TO BE CLAIMED
    public bool hasRewardToBeClaimed;

    // REWARD CLAIMED
    public bool isClaimed;

    //REWARD OBTAINED
    public RewardsRegistry.SaveableRegistry eventReward;

    // EXTRA DATA
    public Dictionary<string, string> extraData = new Dictionary<string, string>();

    public string GetPathId()
    {
        return pathTransformId;
    }

    public string GetCityId()
    {
        return cityTransformId;
    }

    public void SetPathAndCityTrasnformId(string _path, string _city)
    {
        pathTransformId = _path;
        cityTransformId = _city;
    }

    public void SetHqLevelForThisEvent(int _hqLevel)
    {
        playerHqLevelWhenJoined = _hqLevel;
    }

    // EXTRA DATA
    public bool HasExtraData(string _key)
    {
        return extraData.ContainsKey(_key);
    }

    /// <summary>
    /// Inserts or overwrites, so repeated keys never throw.
    /// </summary>
    public void RegisterExtraData(string _key, string _value)
    {
        if (!extraData.ContainsKey(_key))
        {
            extraData.Add(_key, null);
        }
        extraData[_key] = _value;
    }

    /// <summary>
    /// Returns null when the key is missing.
    /// </summary>
    public string GetExtraData(string _key)
    {
        string originalValue = null;
        extraData.TryGetValue(_key, out originalValue);
        return originalValue;
    }

    /// <summary>
    /// Changes only existing keys; unknown keys are silently ignored.
    /// </summary>
    public void UpdateExtraData(string _key, string _value)
    {
        if (extraData.ContainsKey(_key))
        {
            extraData[_key] = _value;
        }
    }
}

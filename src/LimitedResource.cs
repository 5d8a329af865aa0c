/*
 * Turns the quantity of one resource type, counted per time window, into a 0..1 fill value against
 * m_limit. Window state lives in a saved per-type dictionary entry, which is created on first use.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Limiter Behabiours/new Limited Resource", fileName ="new Limited Resource")]
public class LimiterResource : AbstractLimiterBehaviour
{

    [SerializeField]
    private ResourceTypes m_key;
    [SerializeField]
    private int m_limit = 1;
    [SerializeField]
    private double m_timeToResetInMinutes = 60 * 24;

    public override float GetNormalizedValue()
    {
        // Must run before the dictionary lookup below, because it adds the entry for m_key when
        // that entry is missing.
        CheckTimerReset();
        int amountSincetReset = GameFSM.gameData.tokensOnLimit[m_key].quantity;
        float normalizedValue = 0;

        // With m_limit 4, a quantity of 2 gives 0.5. With the default limit of 1, any quantity of
        // 1 or more clamps to 1.
        normalizedValue = (float) amountSincetReset / (float)m_limit;

        normalizedValue = Mathf.Clamp01(normalizedValue);
        return normalizedValue;
    }

    private void CheckTimerReset()
    {
        // A missing entry or a null start time both mean no window exists yet.
        if (!GameFSM.gameData.tokensOnLimit.ContainsKey(m_key) ||
            GameFSM.gameData.tokensOnLimit[m_key].timeToInitLimier == null){
            ResetData();
            return;
        }

        TimeSpan timeToReset = TimeSpan.FromMinutes(m_timeToResetInMinutes);
        if (TimeManager.Instance.GetUTCNow() - GameFSM.gameData.tokensOnLimit[m_key].timeToInitLimier  > timeToReset)
        {
            ResetData();
        }
    }

    /// <summary>
    /// An existing entry is reused and zeroed. A new entry starts with quantity 0 from the field
    /// default and only needs its start time set.
    /// </summary>
    private void ResetData()
    {
        if (GameFSM.gameData.tokensOnLimit.ContainsKey(m_key)){
            GameFSM.gameData.tokensOnLimit[m_key].timeToInitLimier = TimeManager.Instance.GetUTCNow();
            GameFSM.gameData.tokensOnLimit[m_key].quantity = 0;
        }else
        {
            LimiterResourceData resourceData = new LimiterResourceData();
            resourceData.timeToInitLimier = TimeManager.Instance.GetUTCNow();
            GameFSM.gameData.tokensOnLimit.Add(m_key, resourceData);
        }
        
        SaveGameManager.Instance.SaveGame();
    }
}

/// <summary>
/// Per-resource window state stored in the saved game data. A null timeToInitLimier marks a window
/// that has not started.
/// </summary>
[Serializable]
public class LimiterResourceData
{
    public int quantity;
    public DateTime? timeToInitLimier;
}

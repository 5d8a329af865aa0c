/*
 * Turns hard coin earned in the current time window into a 0..1 fill value. The window restarts
 * once m_timeToResetInMinutes has passed since its start, which clears the counter and saves.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Limiter Behabiours/new Limited HardCoin", fileName ="new Limited HardCoin")]
public class LimitedHardCoin : AbstractLimiterBehaviour
{

    [SerializeField]
    private int m_rangeMin = 40;
    [SerializeField]
    private int m_rangeMax = 80;
    [SerializeField]
    private double m_timeToResetInMinutes = 60 * 24;

    public override float GetNormalizedValue()
    {
        // Runs first so that an expired window is zeroed before the counter is read.
        CheckTimerReset();
        int amountSincetReset = GameFSM.gameData.hardCoinEarnedSinceLimiterReset - m_rangeMin;
        int range = m_rangeMax - m_rangeMin;
        float normalizedValue = 0;
        // With min 40 and max 80, earning 60 gives 20/40 = 0.5. Earning 40 or less stays at 0, and
        // 80 or more clamps to 1.
        if (amountSincetReset > 0)
        {
            normalizedValue = (float)amountSincetReset / (float)range;
        }
        normalizedValue = Mathf.Clamp01(normalizedValue);
        return normalizedValue;
    }

    private void CheckTimerReset()
    {
        // A default DateTime means no window has started yet, so one is opened now.
        if (GameFSM.gameData.timeToInitHardCoinsLimier == default(DateTime)){
            ResetData();
            return;
        }

        TimeSpan timeToReset = TimeSpan.FromMinutes(m_timeToResetInMinutes);
        if (TimeManager.Instance.GetUTCNow() - GameFSM.gameData.timeToInitHardCoinsLimier > timeToReset)
        {
            ResetData();
        }
    }

    /// <summary>
    /// Stamps the window start with the current UTC time, zeroes the counter and persists both at
    /// once.
    /// </summary>
    private static void ResetData()
    {
        GameFSM.gameData.timeToInitHardCoinsLimier = TimeManager.Instance.GetUTCNow();
        GameFSM.gameData.hardCoinEarnedSinceLimiterReset = 0;
        SaveGameManager.Instance.SaveGame();
    }
}

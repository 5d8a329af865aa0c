/*
 * Holds serializable tuning values for an Elo-style score: per-stat weights in 0..1, score changes
 * for wins, losses, purchases and returns, a min/max range and a curve from score to difficulty.
 */
using UnityEngine;

[System.Serializable]
public class EloConfiguration
{
    [System.Serializable]
    public class EloStatWeight
    {
        [HideInInspector] public string m_name = "Armor";
        public StatType m_statType = StatType.ARMOR;
        [Range(0, 1)] public float m_weight = 1f;
    }

    public EloStatWeight[] m_statWeights;

    public int m_eloForWinWhenInPositiveElo = 1;
    public int m_eloForWinWhenInNegativeElo = 1;
    public int m_eloForLossWhenPositiveElo = -1;
    public int m_eloForLossWhenNegativeElo = -1;
    public int m_eloForPurchase = -8;
    public int m_eloForReturn = -2;
    public float m_timeAwayDays = 7;

    public int m_minElo = -10;
    public int m_maxElo = 10;

    /// <summary>
    /// By default the curve runs linearly from (-10, -0.5) to (10, 0.5), so a score of 0 maps to 0.
    /// </summary>
    public AnimationCurve m_eloDifficultyCurve = AnimationCurve.Linear(-10, -0.5f, 10, 0.5f);
}

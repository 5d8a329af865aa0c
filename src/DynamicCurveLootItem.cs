/// <summary>
/// Per-item settings for a curve-driven chance: the curve, its centre level, a limiter and a cap.
/// </summary>
[System.Serializable]
public class DynamicCurveLootItem : GenericLootInfo
{
    public CurveScriptableObject chanceCurve;
    public float lvlForCurveCenter;
    public float metaLevelLimit;
    public LimiterLoot limiterLoot;
    public float maxChance = 1;
}

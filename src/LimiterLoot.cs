using UnityEngine;

public class LimiterLoot: MonoBehaviour
{
    /// <summary>
    /// The first check maybe a AbstractPermissionLoot was defined.
    /// </summary>
    [SerializeField]
    private AbstractPermissionLoot m_permissionLoot;
    [SerializeField]
    private AnimationCurve m_curve;
    [SerializeField]
    private AbstractLimiterBehaviour m_limiterBehabiour;

    /// <summary>
    /// Return the probability normalized [0 .. 1]
    /// </summary>
    /// <returns></returns>
    public float GetLimiterChance()
    {
        // A permission that is set and refused gives zero chance without the limiter being
        // consulted.
        if (m_permissionLoot != null && !m_permissionLoot.HasPermission())
        {
            return 0.0f;
        }
        // The curve maps how much of the limit is used onto a chance. The curve decides whether
        // more use lowers the odds.
        return m_curve.Evaluate(m_limiterBehabiour.GetNormalizedValue());

    }

}

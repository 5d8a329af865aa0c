/*
 * Replaces the factor with one that grows with how many more fighters the opposing side has than
 * the executer's side: 5 against 2 with a value of 0.1 gives 1.3, while an equal or smaller
 * opposing side gives 1.
 */
using UnityEngine;

public class IAmAloneBoostAction : CompanayBoostAction
{

    protected override float GetFinalValue()
    {
        float finalValue = 0;

        AbstractFighter[] fightersA = CombatManager.Instance.GetFighters(Executer.IsPlayer);
        AbstractFighter[] fightersB = CombatManager.Instance.GetFighters(!Executer.IsPlayer);

        int diff = fightersB.Length - fightersA.Length;
        // A negative difference, when the executer's side is larger, is clamped to 0.
        diff = Mathf.Clamp(diff, 0, Mathf.Abs(diff));

        if (diff != 0)
        {
            finalValue = 1 + Action.value * diff;
        }
        else
        {
            finalValue = 1;
        }

        return finalValue;
    }
}

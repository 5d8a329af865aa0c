/*
 * Base asset for combat modes; the by-reference result hook does nothing unless overridden.
 */
using UnityEngine;

public abstract class CombatModeSO : ScriptableObject
{
    public virtual void DoCustomOperationsBeforeProccesingMatch(ref MatchResult _result)
    {

    }
}

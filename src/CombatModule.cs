/*
 * Base component that keeps the CombatManager passed to Initialize, for subclasses to use.
 */
using UnityEngine;

public class CombatModule : MonoBehaviour
{
    protected CombatManager combatManager;

    public virtual void Initialize(CombatManager _combatManager)
    {
        combatManager = _combatManager;
    }
}

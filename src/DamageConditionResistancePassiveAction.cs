/*
 * Registers each serialized damage reduction modifier on the executer's stats at start, after
 * setting its baseChanceMultiplier to Action.value, or to 0 when ignoreActionValue is set;
 * EndAction sets the multiplier again and unregisters the same instances. Registration and
 * unregistration both pass 0 as the second argument.
 */
using UnityEngine;
using System;

public class DamageConditionResistancePassiveAction : PassiveActionController
{

    public DamageReductionModifierSO.DamageReductionModifierSV[] damageReductions;
    public bool ignoreActionValue;
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        foreach (var item in damageReductions)
        {
            if (ignoreActionValue)
            {
                item.baseChanceMultiplier = 0.0f;
            }
            else
            {
                item.baseChanceMultiplier = Action.value;
            }
            Executer.MyStats.RegisterDamageReductionModifier(item, 0);
        }
    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);
    }

    /// <summary>
    /// Public entry point so other code can end the action, which is protected.
    /// </summary>
    public void End()
    {
        EndAction();
    }

    protected override void EndAction()
    {
        // The modifiers are unregistered only while the action has not finished.
        if (!HasFinished())
        {
            foreach (var item in damageReductions)
            {
                if (ignoreActionValue)
                {
                    item.baseChanceMultiplier = 1;
                }
                else
                {
                    item.baseChanceMultiplier = Action.value;
                }
                Executer.MyStats.UnregisterDamageReductionModifier(item, 0);
            }
        }

        base.EndAction();
    }
}

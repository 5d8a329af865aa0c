/*
 * Applies a stat boost to the target fighter while it stays within the skill's hex range of the
 * executer, and ends or removes the action when either fighter is killed, leaves combat or moves
 * out of range. Starting subscribes to kill and removal events and applies 1 + GetEffect(true)
 * through ModifyStat; RemoveAction drops those subscriptions. Update checks the distance only on a
 * turn step of the executer or the target. GetEffect combines every instance of the same passive
 * skill on the target, sorted by strength and scaled by a per-position stack multiplicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AreaBoostAction : PassiveActionController
{
    public StatType statTypeToModify;

    public StackSkillMultiplicatorTable stackMultiplicator;


    /// <summary>
    /// Cached turn manager; Update fetches it again while it is still null.
    /// </summary>
    TurnsManager turnManager;


    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        Executer.MyLifeModule.OnKill += Executer_MyLifeModule_OnKill;
        Target.MyLifeModule.OnKill += Target_MyLifeModule_OnKill;
        CombatManager.Instance.OnFighterRemoved += CombatManager_Instance_OnFighterRemoved;
        turnManager = CombatManager.Instance.TurnsManager;

        // The effect is stored as a delta and passed as a factor, so an effect of 0.2 applies 1.2.
        float value = 1 + GetEffect(true);
        Target.MyStats.ModifyStat(statTypeToModify, value, false, true);
    }



    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);
        Executer.MyLifeModule.OnKill -= Executer_MyLifeModule_OnKill;
        Target.MyLifeModule.OnKill -= Target_MyLifeModule_OnKill;
        CombatManager.Instance.OnFighterRemoved -= CombatManager_Instance_OnFighterRemoved;
    }


    protected override void Update()
    {
        base.Update();
        if (HasFinished())
            return;

        // The turn manager may not exist yet when the action starts, so it is retried every frame
        // until one is found.
        if (turnManager == null)
            turnManager = CombatManager.Instance.TurnsManager;
        if (turnManager == null)
            return;
        if (Executer == null)
        {
            EndAction();
            return;
        }

        // Range is checked only when the fighter currently stepping is the executer or the target.
        AbstractFighter current = turnManager.StepTarget as AbstractFighter;
        if (current != null)
        {
            if (current == Executer || current == Target)
            {
                int dis = Zalrinix.Hexagons.HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());
                int level = GetLevel();
                float area = PassiveSkillSO.GetArea(level);
                // The range comes from the skill level; with an area of 2, a distance of 3 ends
                // the action.
                if (dis > area)
                {
                    EndAction();
                }
            }
        }
    }


    /// <summary>
    /// The executer's death ends the action, but the target's death removes it manually.
    /// </summary>
    void Executer_MyLifeModule_OnKill(GameObject _who)
    {
        EndAction();
    }

    void Target_MyLifeModule_OnKill(GameObject _who)
    {
        RemoveAction(true);
    }

    void CombatManager_Instance_OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        if (_fighter == Executer || _fighter == Target)
        {
            RemoveAction(false);
        }
    }



    public override string GetReadableEffect(bool _positive)
    {
        return GetEffect(_positive).ToString();
    }

    float GetEffect(bool _positive)
    {
        // Gathers every instance of this passive skill on the target, including this one.
        List<AreaBoostAction> allActions = CombatManager.Instance.SkillsManager.GetAllPassiveSkills(Target, PassiveSkillSO).Cast<AreaBoostAction>().ToList();
        // Sorting by absolute value gives the strongest instance index 0 and so the first stack
        // multiplicator.
        allActions = allActions.OrderByDescending(x => Mathf.Abs(x.GetValue())).ToList();


        float lerp = 1;
        float local = GetValue();
        // Other instances are multiplied into lerp and this instance's factor is kept in local.
        // Example: this 0.3 and another 0.2, multiplicators 1 and 0.5: local 1.3, lerp 1.1,
        // positive result 1.43 - 1 = 0.43, negative result 0.1.
        for (int i = 0; i < allActions.Count; i++)
        {
            float multiplicator = stackMultiplicator.GetMultiplicator(i);
            if (allActions[i] == this)
            {

                local = 1 + allActions[i].GetValue() * multiplicator;
                continue;
            }

            lerp *= 1 + allActions[i].GetValue() * multiplicator;
        }
        float finalValue = 0;
        if (_positive)
        {
            finalValue = lerp * local;
        }
        else
        {
            finalValue = lerp;
        }
        finalValue -= 1;
        return finalValue;
    }

    float GetValue()
    {

        // The action value is stored as a factor, so 1.2 becomes a delta of 0.2.
        int level = GetLevel();
        var action = PassiveSkillSO.GetAcion(level);
        return action.value - 1;
    }

    int GetLevel()
    {
        return this.Level;
    }

}

/*
 * A jump attack that, after the base hit, damages the target only if the executer landed within
 * one hex of it. The generated damage is scaled by Action.value, so 30 × 1.5 = 45.
 */
using Zalrinix.Hexagons;
using UnityEngine;
using UnityEngine.Events;

public class AttackWithJumpNormal : JumpBaseAction
{

    protected override void HitAction()
    {
        base.HitAction();
        int distance = HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());
        if (distance <= 1)
        {
            AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);
            Target.ApplyDamage(Executer, result.attackType, result.damage * Action.value, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
        }
    }
}

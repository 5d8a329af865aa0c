/*
 * Modifies the next attack on the target and, while active, stops the target from resetting the
 * attacker's attack points when it blocks. The original flag is saved at start and restored at
 * end.
 */
using UnityEngine;
using UnityEngine.Events;

public class BlockNextAttackAction : ModifyNextAttackReceivedAction
{
    private bool originalResetAttackPointsValue;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        this.originalResetAttackPointsValue = this.Target.resetAttackerAttackPointsWhenBlock;
        this.Target.resetAttackerAttackPointsWhenBlock = false;
    }

    protected override void EndAction()
    {
        base.EndAction();

        this.Target.resetAttackerAttackPointsWhenBlock = this.originalResetAttackPointsValue;
    }
}

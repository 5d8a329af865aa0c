/*
 * Softens attacks on player-side targets: below 30% life push is cancelled, damage is scaled by a
 * curve evaluated at the life percentage, and damage that would reach the target's current life is
 * zeroed. It is hooked into the executer's OnPreAttack and into OnCounterReceived of each fighter
 * added on the opposing side.
 */
using UnityEngine;

public class CantLoseAction : PassiveActionController
{
    public AnimationCurve damageReductionbyLifePercentage;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Executer.OnPreAttack += HandleOnPreAttack;
        CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
    }

    void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        if (_isPlayer != Executer.IsPlayer)
        {
            _fighter.OnCounterReceived += HandleOnPreAttack;
        }
    }

    AbstractFighter.AttackResult HandleOnPreAttack(AbstractFighter.AttackResult _attackResult)
    {
        if (_attackResult.target.IsPlayer)
        {
            float currentPercentage = _attackResult.target.MyLifeModule.GetPercentage();
            // At 25% life push is cancelled; at 30% or more it is kept.
            if (currentPercentage < 0.30f)
            {
                _attackResult.pushedCells = 0;
            }

            float percentage = _attackResult.target.MyLifeModule.GetPercentage();
            float reduction = damageReductionbyLifePercentage.Evaluate(percentage);
            // The curve result is clamped to 0..1; a value of 0.5 turns 20 damage into 10.
            _attackResult.damage *= Mathf.Clamp01(reduction);
            // Damage equal to or above current life becomes 0, so 10 damage against 8 life deals
            // nothing.
            if (_attackResult.target.MyLifeModule.GetCurrentLife() <= _attackResult.damage)
            {
                _attackResult.damage = 0;
            }
        }
        return _attackResult;
    }
}

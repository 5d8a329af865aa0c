/*
 * Turns the executer toward the target, plays the skill animation and sends dust particles toward
 * the target. On the animation's skill-hit event it damages every enemy within attackRadius of the
 * target's cell, then ends 0.3 s later. An attack on the executer ends the action early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zalrinix.Hexagons;
using System;

public class SandAttackAction : ActionController {
    public string dustParticlesResourcesFolder;
    public int attackRadius = 1;

    public override void StartExecutingAction(Action _callback) {
        base.StartExecutingAction(_callback);

        PlayActionAnim();

        var notifier = Executer.GetComponent<AnimationNotifier>();

        Executer.FighterMovementRotation.LookAtPoint(Target.MyTransform.position, true);

        // The field is a path under a Resources folder.
        var dustParticles = Resources.Load<GameObject>(dustParticlesResourcesFolder);
        ParticleSystemManager.Instance.Play(dustParticles, Executer.transform.position, Target.transform.position - Executer.transform.position, true);
        // The attack is counted as soon as the action starts, before any hit.
        Executer.MyCombatStatistics.attacksDone++;
        Executer.OnAttackReceived += Executer_OnAttackReceived;

        notifier.RegistreSkillHitCallback(() => {
            if (this == null) {
                return;
            }

            // The area is centred on the target's cell, not on the executer's.
            AbstractFighter[] targets = Executer.fightingState.GetEnemiesInAttackArea(attackRadius, 1, 1, true, Target.GetPoint(), false);

            foreach (var enemy in targets) {

                // Damage is worked out separately for each enemy from Action.value.
                var totalDamage = enemy.CalculateDamage(Executer, AttackTypes.SKILL, false, Action.value);
                enemy.ApplyDamage(Executer, AttackTypes.SKILL, totalDamage);
            }

            StartCoroutine(DelayedEnd(0.3f));
        }
        );

    }

    protected override void Interrupt() {
        base.Interrupt();
        Executer.AnimationNotifier.RemoveSkillHitCallbacks();
    }

    void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage) {
        EndAction();
    }

    IEnumerator DelayedEnd(float _delay) {
        yield return new WaitForSeconds(_delay);
        EndAction();
    }

    protected override void EndAction() {
        // Unsubscribes on every call, but the base end runs only once.
        Executer.OnAttackReceived -= Executer_OnAttackReceived;

        if (!HasFinished()) {
            base.EndAction();
        }
    }

    public override bool CanBeInterrupted() {
        return true;
    }


}

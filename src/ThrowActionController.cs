/*
 * Throws a prefab loaded from Resources at the target. The object sits in the right-hand anchor in
 * place of the hidden weapon and is released on the animation's skill-hit event. On collision it
 * deals skill damage to the target and may make it skip its next turn. Until release, any attack
 * received ends the action; the executer's death ends it at any time. EndAction restores the
 * weapon, destroys a throwable that was never released and removes the handlers, but only on its
 * first call.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class ThrowActionController : ActionController
{
    /// <summary>
    /// Combined with throwablePrefabName as "Weapons/Throwable/&lt;name&gt;".
    /// </summary>
    private static readonly string throwablesPath = "Weapons/Throwable";
    public string throwablePrefabName;
    public bool interruptEnemyStep;
    private ThrowableObject newThrowable;
    private Transform weaponAnchor;
    private bool canBeInterrupted = true;

    public float healthUmbralForAIWeightWheninterruptEnemyStep = 0.25f;

    public override void StartExecutingAction(System.Action _callback)
    {
        // The animation starts before base.StartExecutingAction, which runs in both branches
        // below.
        PlayActionAnim();
        Executer.FighterMovementRotation.LookAtPoint(Target.MyTransform.position);
        FighterEquipment fighterEquipment = Executer.GetComponent<FighterEquipment>();
        weaponAnchor = fighterEquipment.GetItemAnchor(SlotType.RightWeapon);
        ThrowableObject originalWeaponPrefab = Resources.Load<ThrowableObject>(string.Format("{0}/{1}", throwablesPath, throwablePrefabName));
        if (originalWeaponPrefab != null)
        {
            newThrowable = Instantiate(originalWeaponPrefab, Executer.MyTransform.position, Quaternion.identity);
            Renderer weaponRenderer = weaponAnchor.GetChild(0).GetComponent<Renderer>();
            if (weaponRenderer != null)
            {
                weaponRenderer.enabled = false;
            }
            newThrowable.transform.SetParent(weaponAnchor, false);
            newThrowable.transform.localPosition = Vector3.zero;
            newThrowable.transform.localRotation = Quaternion.identity;
            newThrowable.transform.forward = -weaponAnchor.up;

            Executer.OnAttackReceived += Executer_OnAttackReceived;
            Executer.MyLifeModule.OnKill += Executer_MyLifeModule_OnKill;

            AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
            notifier.RegistreSkillHitCallback(() =>
            {
                // Skips the release if the component was destroyed, the throwable is gone or the
                // action already finished, for instance after an interruption.
                if (this == null || newThrowable == null || HasFinished())
                {
                    return;
                }

                newThrowable.transform.parent = null;
                newThrowable.Throw(Executer, Target);
                newThrowable.OnCollision += HandleOnCollision;
                // From here on, attacks received no longer end the action.
                canBeInterrupted = false;
            });

            notifier.OnSkillTickIncrease += AnimationNotifier_OnSkillTickIncrease;

            base.StartExecutingAction(_callback);
        }
        else
        {
            // Without a prefab at the path the action starts and ends immediately.
            base.StartExecutingAction(_callback);
            EndAction();
        }

    }

    private void AnimationNotifier_OnSkillTickIncrease()
    {
        string logLine = null;
        // Advances the replay tick count on each skill tick from the animation, with no log line.
        CombatManager.Instance.ReplayManager.IncrementTickCount(logLine);
    }

    private void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        if (canBeInterrupted)
        {
            EndAction();
        }
    }

    private void Executer_MyLifeModule_OnKill(GameObject _who)
    {
        EndAction();
    }

    private void HandleOnCollision(AbstractFighter _target)
    {
        float damage = Target.CalculateDamage(Executer, AttackTypes.SKILL, false, Action.value);
        bool executerCanInterrupt = Target.CanBeInterrupted();
        Target.ApplyDamage(Executer, AttackTypes.SKILL, damage, false, executerCanInterrupt, AbstractFighter.HIT_ANIMATIONS.Front);

        // The turn skip happens only when interruptEnemyStep is set and the target is the next to
        // act in the turn order.
        if (CombatManager.Instance.TurnsManager.IAmTheNext(Target) && interruptEnemyStep)
        {
            Target.SkipNextTurn();
            GFFLabelManager.Instance.ShowInterrumptedLabel(Target.MyTransform);
        }

        EndAction();
    }

    protected override void EndAction()
    {
        // Guards the cleanup so a second call does nothing twice; base.EndAction still runs every
        // time.
        if (!HasFinished())
        {
            if (weaponAnchor != null)
            {
                Renderer weaponRenderer = weaponAnchor.GetChild(0).GetComponent<Renderer>();
                if (weaponRenderer != null)
                {
                    weaponRenderer.enabled = true;
                }

                if (newThrowable != null)
                {
                    newThrowable.OnCollision -= HandleOnCollision;
                    // A throwable already released is left alone.
                    if (!newThrowable.IsThrowed && newThrowable.gameObject != null)
                    {
                        Destroy(newThrowable.gameObject);
                    }
                }
            }

            Executer.OnAttackReceived -= Executer_OnAttackReceived;
            Executer.MyLifeModule.OnKill -= Executer_MyLifeModule_OnKill;

            AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
            notifier.OnSkillTickIncrease -= AnimationNotifier_OnSkillTickIncrease;
        }

        base.EndAction();
    }

    protected override void Interrupt()
    {
        base.Interrupt();
        // Drops pending skill-hit callbacks so the throw cannot fire after an interruption.
        Executer.AnimationNotifier.RemoveSkillHitCallbacks();
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        // With interruptEnemyStep, a target that is acting or whose turn it is scores
        // PERPETUAL_THROW; an idle target at or under the threshold, such as 20% against 0.25,
        // scores THROW_WHEN_WEAK; any other gets int.MinValue. Without it the weight stays 0
        // unless the target already has the skill's first damage condition type active, which
        // gives int.MinValue.
        int value = 0;
        if (interruptEnemyStep)
        {
            if(_target.IsIdle() == false || _target.IsMyTurn())
            {
                value = (int)HandUseWeigths.PERPETUAL_THROW;
            }
            else if(_target.MyLifeModule.GetPercentage() <= healthUmbralForAIWeightWheninterruptEnemyStep)
            {
                value = (int)HandUseWeigths.THROW_WHEN_WEAK;
            }
            else
            {
                value = int.MinValue;
            }
        }
        else
        {
            DamageCondition.DamageConditionSerializable[] damageConditions = _activeSkill.GetDamageModifiers();
            if(!(damageConditions == null) && damageConditions.Length > 0)
            {
                DamageTypes damageType = damageConditions[0].damageCondition.damageType;
                if (_target.IsConditionActive(damageType))
                {
                    value = int.MinValue;
                }
            }
        }

        return value;
    }

    public override bool CanBeInterrupted()
    {
        // Becomes false once the object is released.
        return canBeInterrupted;
    }
}

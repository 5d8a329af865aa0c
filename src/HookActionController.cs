/*
 * Runs a hook skill: the executer throws a hook at the target's cell, snags and pulls the target
 * toward itself, and, when hasFinalHit is set, strikes the target once it is adjacent.
 * StartExecutingAction creates a HookController and subscribes to its events and to the executer's
 * animation hits. The first animation hit throws the hook; the controller then reports grab, pull
 * and return in that order, driving HookGrab, Pull and the restore of the hand items. Update ends
 * the action once the hook is back, or after the final hit. EvaluateWeightForAI separately scores
 * whether an AI fighter should pick the skill.
 */
using Zalrinix.Hexagons;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HookActionController : ActionController
{
    /// <summary>
    /// With a value of zero, Update ends the action on the first frame after the hook returns.
    /// </summary>
    private const float TIME_BEFORE_END = 0f;
    private const float ALLY_LOW_HEALTH_UMBRAL = 0.35f;
    private const float EXECUTER_HEALTH_UMBRAL = 0.5f;
    private const float ENEMY_HEALTH_UMBRAL_1 = 0.15f;
    private const float ENEMY_HEALTH_UMBRAL_2 = 0.05f;

    [SerializeField]
    private HookController hookControllerPrefab;
    [SerializeField]
    private bool hasFinalHit;
  
    [SerializeField]
    private AudioClip launchHookSound;
    [SerializeField]
    private AudioClip pullHoookSound;

    private HookController hookController;
    private GameObject leftHandItem;
    private GameObject rightHandItem;
    private bool hasHookReturned;
    private float timeCounter;
    private int skillHitCounter;
    private bool hitDone;
    private bool itemsRestored;

    /// <summary>
    /// When a target fighter is given, its current transform position replaces any passed target
    /// position, so the hook is always thrown at the fighter itself.
    /// </summary>
    public override void InitializeAction(SerializableAction _action, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        if (_target != null)
        {
            _targetPosition = _target.transform.position;
        }
        base.InitializeAction(_action, level, _executer, _target, _targetPosition);
    }

    /// <summary>
    /// Returns a localized error when the target is in the same or an adjacent hex (distance below
    /// 2); a null result means the skill can be applied.
    /// </summary>
    public override string DoErrorsCheckBeforeApply()
    {
        int distanceToTarget = HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());
        string message = null;
        if (distanceToTarget < 2)
        {
            message = RebornLocalization.Get("SKILL_POSITION_ERROR");
        }

        return message;
    }
    /// <summary>
    /// The hook must be instantiated before PlaceAnchorInExecuterHands, which parents it to the
    /// left-hand anchor.
    /// </summary>
    public override void StartExecutingAction(Action _callback)
    {
        base.StartExecutingAction(_callback);

        TryPlayAnimHelper(this, false);

        hookController = Instantiate(hookControllerPrefab);
        PlaceAnchorInExecuterHands();

        // Each subscription here is undone in EndAction; the executer being hit ends the action,
        // and the target being hit by someone else frees the hook.
        Executer.AnimationNotifier.OnSkillHit += Executer_AnimationNotifier_OnSkillHit;
        hookController.ReturnPositionReached += HookController_ReturnPositionReached;
        hookController.OnPull += HookController_TargetPositionReached;
        hookController.GrabPositionReached += this.HookController_GrabPositionReached;

        Executer.OnAttackReceived += Executer_OnAttackReceived;
        Target.OnAttackReceived += Target_OnAttackReceived;
    }

    /// <summary>
    /// Restores hidden hand items only if they were not already restored, then unsubscribes every
    /// handler added in StartExecutingAction; the hook handlers are skipped when the hook object is
    /// already gone.
    /// </summary>
    protected override void EndAction()
    {
        base.EndAction();
        if (!itemsRestored)
        {
            RestoreOriginalItemsInHands();
        }

        Executer.AnimationNotifier.OnSkillHit -= Executer_AnimationNotifier_OnSkillHit;
        Executer.OnAttackReceived -= Executer_OnAttackReceived;
        Target.OnAttackReceived -= Target_OnAttackReceived;

        if (hookController != null)
        {
            hookController.ReturnPositionReached -= HookController_ReturnPositionReached;
            hookController.OnPull -= HookController_TargetPositionReached;
            hookController.GrabPositionReached -= HookController_GrabPositionReached;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (HasFinished())
        {
            return;
        }

        // Without a final hit, the action ends as soon as the hook is back; with one, it waits for
        // hitDone and keeps the executer facing the target meanwhile.
        if(hasHookReturned && !hasFinalHit)
        {
            if (timeCounter >= TIME_BEFORE_END)
            {
                EndAction();
                return;
            }
            timeCounter += Time.deltaTime;
        }
        else if (hasHookReturned && hasFinalHit)
        {
            if (hitDone)
            {
                EndAction();
            }
            else
            {
                Executer.FighterMovementRotation.LookAtPoint(Target.transform.position);
            }
        }
    }

    /// <summary>
    /// Hides the first child of the left weapon anchor, and of the right one unless hasFinalHit is
    /// set, so the right-hand item stays visible for the final strike. The hook is then placed on
    /// the left anchor.
    /// </summary>
    private void PlaceAnchorInExecuterHands()
    {
        Transform leftHandAnchor = Executer.Equipment.GetItemAnchor(SlotType.LeftWeapon);
        Transform leftHand = leftHandAnchor.childCount > 0 ? leftHandAnchor.GetChild(0) : null;
        if(leftHand != null)
        {
            leftHandItem = leftHand.gameObject;
            leftHandItem.gameObject.SetActive(false);
        }

        if (!hasFinalHit)
        {
            Transform rightHandAnchor = Executer.Equipment.GetItemAnchor(SlotType.RightWeapon);
            Transform rightHand = rightHandAnchor.childCount > 0 ? rightHandAnchor.GetChild(0) : null;
            if (rightHand != null)
            {
                rightHandItem = rightHand.gameObject;
                rightHandItem.gameObject.SetActive(false);
            }
        }

        hookController.PlaceInHand(leftHandAnchor, leftHandAnchor);
    }

    /// <summary>
    /// Re-enables any items hidden by PlaceAnchorInExecuterHands and destroys the hook object;
    /// Unity defers Destroy to the end of the frame, so the hook's current Update still completes.
    /// </summary>
    private void RestoreOriginalItemsInHands()
    {
        if (leftHandItem != null)
        {
            leftHandItem.gameObject.SetActive(true);
        }
        if (rightHandItem != null)
        {
            rightHandItem.gameObject.SetActive(true);
        }
        if (hookController != null)
        {
            Destroy(hookController.gameObject);
        }
    }

    private void LaunchHook()
    {
        int distanceToTarget = HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());
        // Aims one unit above the target position.
        hookController.Throw(TargetPosition + Vector3.up * 1f);
        SoundManager.Instance.Play3DSound(launchHookSound, Executer.transform.position, SoundManager.SoundMangerAudiomixers.FXSounds);

    }

    /// <summary>
    /// Runs when the hook reaches its target point: the hook attaches to the target's hips only if
    /// the target is alive and in the same hex as the hook, and a zero-damage skill hit is applied
    /// for the reaction.
    /// </summary>
    private void HookGrab()
    {
        if (!Target.IsDead() && HexCoord.AtPosition(Target.transform.position) == HexCoord.AtPosition(hookController.transform.position))
        {
            Target.Fx.OnHitBlocked(true);
            hookController.AttachToTarget(Target.GetHips());
            Target.ApplyDamage(Executer, AttackTypes.SKILL, 0, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
        }
    }


    /// <summary>
    /// Runs after the wait at the grab point. The push distance is the hex gap minus one, so the
    /// target lands next to the executer: at distance 4 it is pushed 3 cells.
    /// </summary>
    private void Pull()
    {
        SoundManager.Instance.Play3DSound(pullHoookSound, Executer.transform.position, SoundManager.SoundMangerAudiomixers.FXSounds);
        if (!Target.IsDead() && HexCoord.AtPosition(Target.transform.position) == HexCoord.AtPosition(hookController.transform.position))
        {
            Target.Fx.DodgeParticles(0.1f);

            AbstractFighter.AttackResult attackResult = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);
            attackResult.affectsGrounded = true;
            int pushDistance = HexCoord.Distance(Target.GetPoint(), Executer.GetPoint())-1;

            attackResult.pushedCells = pushDistance;

            // The attack-result table can change pushedCells; if nothing remains to push, the hook
            // lets go and returns empty.
            Executer.CheckAttackResultTable(ref attackResult);



            if (attackResult.pushedCells > 0)
            {
                hookController.AttachToTarget(Target.GetHips());
                Target.ApplyDamage(Executer, attackResult.attackType, 0, false, true, Target.GetHitAnimation(Target, AttackTypes.SKILL, -pushDistance));
                // The push uses the executer's forward hex with a 180 degree angle, moving the
                // target toward the executer.
                Target.ChangeStateToPush(attackResult, GFFGrid.GetHexForwardPoint(Executer.transform, Executer.GetPoint(), 0.0f, 1.0f), 180.0f);
            }
            else
            {               
                hookController.DettachFromCurrentTarget();
            }
        }
    }

    /// <summary>
    /// Sets hitDone before the checks, so Update ends the action even when the target is dead or
    /// not adjacent and no damage is dealt.
    /// </summary>
    private void FinalHitWithDamage()
    {
        hitDone = true;
        int distanceToTarget = HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());
        if (!Target.IsDead() && distanceToTarget == 1)
        {
            Target.FighterMovementRotation.LookAtPoint(Executer.transform.position);

            AbstractFighter.AttackResult attackResult = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);

            Executer.CheckAttackResultTable(ref attackResult);
            // Damage scales the generated attack damage by the action value, e.g. 40 damage at a
            // value of 1.5 deals 60.
            float fixedDamageValue = attackResult.damage * Action.value;
            Target.ApplyDamage(Executer, attackResult.attackType, fixedDamageValue, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
        }
    }
    /// <summary>
    /// Returns the side of targetDir relative to fwd around up: 1, -1 or 0. For fwd (0,0,1),
    /// targetDir (1,0,0) and up (0,1,0), the cross product is (0,1,0) and the dot is 1, so it
    /// returns 1. The 0.1 dead zone applies to unnormalized vectors, so it depends on their
    /// lengths.
    /// </summary>
    float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        Vector3 perp = Vector3.Cross(fwd, targetDir);
        float dir = Vector3.Dot(perp, up);

        if (Mathf.Abs(dir) < 0.1)
            return 0f;

        if (dir > 0.0f)
            return 1f;
        else
            return -1f;
    }

    /// <summary>
    /// Returns Int32.MinValue to reject the skill, 1 for a fallback use and 2 for a preferred one.
    /// A trap on the executer-target line sets 2 without a final hit, which skips the trigger
    /// checks; otherwise the checks can only raise the score.
    /// </summary>
    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        // No valoramos que se use esta skill, si_
        // (1) el objetivo es inmune a empujones (ej: enemies bonus stage 3)
        int value = Int32.MinValue;

        // A push multiplier of 0.01 or less counts as immune to pushing, and the skill is rejected
        // at once.
        bool isPushable = _target.MyStats.GetStat(StatType.PUSH_MULTIPLIER).GetTotalValue() > 0.01f;
        if (!isPushable)
        {
            return value;
        }

        // (1) si el direccion al contrario hay una trampa y no tenemos el final hit equipado
        bool thereIsATrapOnTrajectory = false;
        GFFGrid grid = CombatManager.Instance.Grid;
        // The line includes both end hexes, so a trap on the executer's or the target's own cell
        // also counts.
        IEnumerable<HexCoord> lineBetweenTargets = HexKit.Line(_executer.GetPoint(), _target.GetPoint(), true);
        foreach (HexCoord lineHex in lineBetweenTargets)
        {
            GFFGridCell lineCell = grid.GetCell(lineHex);
            if (lineCell.AssignedTrap != null)
            {
                thereIsATrapOnTrajectory = true;
                break;
            }
        }

        // (2) si hay una trampa debajo del target y usamos siempre el final ...
        if (thereIsATrapOnTrajectory && !hasFinalHit)
        {
            // ... ponemos directamente
            value = 2;
        }
        else if (thereIsATrapOnTrajectory && hasFinalHit)
        {
            value = 1;
        }

        // (3) si no hay una trampa por debajo del target al que queremos aplicar el HOOK
        // evaluaremos dependiendo del evento en el que estamos
        if (value != 2 && _trigger == SkillAIEvaluationTrigger.OnEnemyPreAttack)
        {
            // (4.a) si el ataque es sobre nosotros mismos pasamos de usar el hook
            if (_triggerTarget == _executer)
            {
                return value;
            }

            // (4.b) que el ejecutor del HOOK tenga al menos el 50%
            if (_executer.MyLifeModule.GetPercentage() >= EXECUTER_HEALTH_UMBRAL)
            {
                // The hex one step behind the attacked ally (180 degrees from its facing); if the
                // target stands there, it is the fighter attacking the ally.
                HexCoord triggerTargetBackPos = GFFGrid.GetHexForwardPoint(_triggerTarget.transform, _triggerTarget.GetPoint(), 180.0f, 1.0f);
                if (grid.IsInsideGrid(triggerTargetBackPos) && triggerTargetBackPos == _target.GetPoint())
                {
                    value = 2;
                }
                // (4.c) ally low health
                else if (_triggerTarget.MyLifeModule.GetPercentage() <= ALLY_LOW_HEALTH_UMBRAL)
                {
                    // Mathf.Max keeps an earlier trap score of 1 while raising Int32.MinValue to
                    // 1.
                    value = Mathf.Max(value, 1);
                }
                // (4.d) if final hit i will use hook as last resort
                else if (hasFinalHit)
                {
                    // (5.a) enemy low health
                    if (_target.MyLifeModule.GetPercentage() < ENEMY_HEALTH_UMBRAL_1)
                    {
                        value = Mathf.Max(value, 1);
                    }
                    else if (_target.MyLifeModule.GetPercentage() < ENEMY_HEALTH_UMBRAL_2)
                    {
                        value = 2;
                    }
                }
            }
        }
        else if (value != 2 && _trigger == SkillAIEvaluationTrigger.OnMovementEnd)
        {
            // No valoramos moverse para atacar al enemigo con points si
            // (4.a) El ejecutor de la habilidad no es el que ha llamado a la valoracion
            if (_triggerTarget != _executer)
            {
                return value;
            }

            // Only when the executer still has attack points but no enemy in range is the hook
            // worth using to pull an enemy closer.
            bool hasAvailableAttackPoints = _executer.GetConsumableStatPoints(StatType.ATTACK_POINTS) > 0;
            AbstractFighter[] enemiesInRange = _executer.GetEnemiesInRange(includeBanners: false);
            bool haveEnemiesAtRange = enemiesInRange != null && enemiesInRange.Length > 0;
            if (hasAvailableAttackPoints && !haveEnemiesAtRange)
            {
                if (hasFinalHit)
                {
                    value = Mathf.Max(value, 1);
                }
                // (5.a) no queremos gastar el puntito si el ejecutor tiene poca vida
                else if (!hasFinalHit && _executer.MyLifeModule.GetPercentage() >= EXECUTER_HEALTH_UMBRAL)
                {
                    // Without the final hit, the executer must have at least half its health left.
                    value = Mathf.Max(value, 1);
                }
            }
        }

        return value;
    }

    #region Animation events
    private void HookController_TargetPositionReached()
    {
        Pull();
    }
    private void HookController_GrabPositionReached()
    {
        HookGrab();
    }
    /// <summary>
    /// Snaps the hook back onto the left anchor, restores the hidden items (destroying the hook),
    /// and sets the flag that Update waits for.
    /// </summary>
    private void HookController_ReturnPositionReached()
    {
        Transform leftHandAnchor = Executer.Equipment.GetItemAnchor(SlotType.LeftWeapon);
        hookController.PlaceInHand(leftHandAnchor, leftHandAnchor);
        RestoreOriginalItemsInHands();
        hasHookReturned = true;
    }
    /// <summary>
    /// The first animation hit throws the hook; the second deals the final hit only when
    /// hasFinalHit is set. Later hits only advance the counter.
    /// </summary>
    private void Executer_AnimationNotifier_OnSkillHit()
    {
        if(skillHitCounter == 0)
        {
            LaunchHook();
        }else if(skillHitCounter == 1 && hasFinalHit)
        {
            FinalHitWithDamage();
        }
        skillHitCounter++;
    }
    #endregion

    #region Fighter events
    /// <summary>
    /// Any attack on the executer interrupts the skill immediately.
    /// </summary>
    private void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        EndAction();
    }
    private void Target_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        // The hook releases the target when a fighter other than the executer hits it; hits from
        // the executer keep it attached.
        if (hookController != null && _other != Executer)
        {
            hookController.DettachFromCurrentTarget();
        }
    }
    #endregion
}

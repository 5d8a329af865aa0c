/*
 * Runs a dash-and-shove skill: the executer charges the target, strikes it on the first skill-hit
 * animation event and throws it on the second. After the throw, the target flies along a curve
 * from its starting position to the executer's starting position. Meanwhile the executer slides,
 * driven by an animator curve, into the target's starting position, so the two swap places. Update
 * runs one phase per frame, chosen by a set of flags: the throw flight, the executer slide, or the
 * base dash while still moving. The action ends when the slide completes, optionally after turning
 * toward an enemy, or early if the target leaves its cell or dies.
 */
using UnityEngine;

public class DashShovePutBackAction : DashActionWithShove
{
    private const string HIT_TRIGGER = "hit";
    /// <summary>
    /// World-unit distance at which the slide counts as arrived; for example, within 0.2 units of
    /// the target's starting position the executer snaps onto it.
    /// </summary>
    private const float DISTANCE_UMBRAL_TO_STOP = 0.2f;
    /// <summary>
    /// Multiplier for the target's hit move-through speed during the flight; the previous value is
    /// saved in ThrowEnemy and restored in EnemyThrowEnds.
    /// </summary>
    private const float TARGET_ANIMATOR_SPEED = 2f;

    /// <summary>
    /// Hashed once so ThrowEnemy and EnemyThrowEnds can read and write this animator float without
    /// hashing the name on each call.
    /// </summary>
    int hit_moveThroughSpeedMod = Animator.StringToHash("hitMoveThroughSpeedMod");

    [SerializeField]
    private AnimationCurve flyMovementCurve;
    [SerializeField]
    private float enemyThrowTime = 1f;
    [SerializeField]
    private bool rotateAtTheEnd;
    /// <summary>
    /// Counts skill-hit events: the event at 0 strikes, the event at 1 throws, and later events
    /// only increment the count.
    /// </summary>
    private int hitsCounter;

    /// <summary>
    /// These flags pick Update's branch: moving lasts until the strike, placingToThrowEnemy from
    /// the strike on, throwingEnemy during the flight, enemyThrowed after landing, and rotating
    /// once the final turn starts.
    /// </summary>
    private bool throwingEnemy;
    private bool enemyThrowed;
    /// <summary>
    /// Captured at start; this is where the thrown target lands.
    /// </summary>
    private Vector3 originalExecuterPosition = Vector3.zero;
    private Vector3 executerMovementFinalPosition = Vector3.zero;
    private Vector3 originalTargetPosition = Vector3.zero;
    private bool moving;
    private bool placingToThrowEnemy;
    private bool rotating;
    private float timeCounter;
    private float originalTargetAnimatorSpeed;
    private Zalrinix.Hexagons.HexCoord originalTargetPoint;

    public override string DoErrorsCheckBeforeApply()
    {
        // The base check runs first, and each later check runs only while no error is set, so the
        // first failure message is the one returned.
        var error = base.DoErrorsCheckBeforeApply();

        if (string.IsNullOrEmpty(error))
        {
            var distanceToEnemy = Zalrinix.Hexagons.HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());

            // Targets on the same or an adjacent hex are rejected; the target must be at least 2
            // hexes away.
            if (distanceToEnemy < 2)
            {
                error = RebornLocalization.Get("SKILL_POSITION_ERROR");
            }
        }

        if (string.IsNullOrEmpty(error))
        {
            var attackPositionOk = false;
            AbstractFighter enemyInPosition = null;
            // enemyInPosition is the fighter found at the attack position derived from
            // TargetPosition; the skill is valid only if that fighter is the target itself.
            GetValidAttackPosition(Executer, Target, TargetPosition, out attackPositionOk, out enemyInPosition);

            if (enemyInPosition != Target)
            {
                error = RebornLocalization.Get("SKILL_POSITION_ERROR");
            }
        }

        return error;
    }

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        // Strikes and throws on its own skill-hit events, so the base's strike is dropped.
        Executer.AnimationNotifier.RemoveSkillHitCallbacks();

        // This class ends the action itself from HitAction, ThrowEnemy, Update or the rotation
        // callback.
        endActionWhenReturnToPosition = false;

        // Start positions and the target's cell are captured before anything moves; they anchor
        // the slide, the flight, and the moved-or-dead checks.
        originalExecuterPosition = Executer.GetPoint().Position3D();
        originalTargetPosition = Target.GetPoint().Position3D();
        originalTargetPoint = Target.GetPoint();

        Target.TargetOfSkillLock = true;
        Executer.AnimationNotifier.OnSkillHit += Executer_AnimationNotifier_OnSkillHit;

        // Resets every phase flag so the action starts in the dash phase, with only moving set.
        hitsCounter = 0;
        timeCounter = 0f;
        throwingEnemy = false;
        enemyThrowed = false;
        placingToThrowEnemy = false;
        rotating = false;
        moving = true;
    }

    protected override void EndAction()
    {
        Executer.AnimationNotifier.OnSkillHit -= Executer_AnimationNotifier_OnSkillHit;

        Target.TargetOfSkillLock = false;
        // Restores the target's normal idle animation, replacing the FLYING idle set by
        // ThrowEnemy.
        Target.MyAnimator.SetInteger(Target.animationSelectionIdleParamater, (int)Target.GetIdleAnimation(true));

        base.EndAction();
    }

    void Executer_AnimationNotifier_OnSkillHit()
    {
        if (hitsCounter == 0)
        {
            HitAction();
        }
        else if (hitsCounter == 1)
        {
            ThrowEnemy();
        }

        hitsCounter++;
    }

    private void HitAction()
    {
        // Clearing moving stops the base dash in Update, and setting placingToThrowEnemy starts
        // the slide from the executer's current position.
        moving = false;
        placingToThrowEnemy = true;

        executerMovementFinalPosition = Executer.transform.position;
        Executer.MyCombatStatistics.attacksDone++;

        // Damage is applied only when the base's validTargetPoint is adjacent to the target;
        // otherwise only the phase changes.
        var distanceToEnemy = Zalrinix.Hexagons.HexCoord.Distance(validTargetPoint, Target.GetPoint());

        if (distanceToEnemy == 1)
        {
            if (this == null)
                return;

            AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, Target, 1,
                                                                                               AttackTypes.SKILL);

            result.pushedCells = pushedCells;

            Executer.CheckAttackResultTable(ref result);

            // Rolled damage is scaled by Action.value; for example, 10 damage with a value of 1.5
            // deals 15.
            Target.ApplyDamage(Executer, result.attackType, result.damage * Action.value, false, true,
                               Target.GetHitAnimation(result));
        }

        // If the target has moved off its original cell or died, the action ends here instead of
        // waiting for the throw.
        if (originalTargetPoint != Target.GetPoint() || Target.IsDead())
        {
            EndAction();
        }
    }

    private void ThrowEnemy()
    {
        if (originalTargetPoint != Target.GetPoint() || Target.IsDead())
        {
            EndAction();
            return;
        }

        var distanceToEnemy = Zalrinix.Hexagons.HexCoord.Distance(validTargetPoint, Target.GetPoint());

        // The throw happens only from an adjacent valid point; otherwise throwingEnemy stays false
        // and the executer's slide goes on without a flight.
        if (distanceToEnemy == 1)
        {
            Target.MyAnimator.SetInteger(Target.animationSelectionIdleParamater, (int)AbstractFighter.IDLE_ANIMATIONS.FLYING);
            Target.MyAnimator.SetInteger(Target.animationSelectorParameter, (int)AbstractFighter.HIT_ANIMATIONS.Dash);
            Target.MyAnimator.SetTrigger(HIT_TRIGGER);
            originalTargetAnimatorSpeed = Target.MyAnimator.GetFloat(hit_moveThroughSpeedMod);
            Target.MyAnimator.SetFloat(hit_moveThroughSpeedMod, TARGET_ANIMATOR_SPEED);
            Target.Fx.OnHitBlocked(true);
            // Snapping is turned off so Update can place the target's transform directly along the
            // flight.
            Target.ToggleSnapToDesiredPosition(false, Vector3.zero);

            throwingEnemy = true;
        }
    }

    private void EnemyThrowEnds()
    {
        // Snapping is re-enabled at the landing spot, so the target stays where the flight put it.
        Target.ToggleSnapToDesiredPosition(true, Target.transform.position);
        throwingEnemy = false;
        enemyThrowed = true;
        Target.MyAnimator.SetFloat(hit_moveThroughSpeedMod, originalTargetAnimatorSpeed);
    }

    protected override void Update()
    {
        // Once finished, only the base update runs.
        if (HasFinished())
        {
            base.Update();
            return;
        }

        if (throwingEnemy)
        {
            // With enemyThrowTime 1 and 0.5 s elapsed, the curve is sampled at 0.5; the counter
            // advances after sampling, so the first frame samples at 0.
            var time = timeCounter / enemyThrowTime;
            var flyCurvePoint = flyMovementCurve.Evaluate(time);
            var newPos = Vector3.Lerp(originalTargetPosition, originalExecuterPosition, flyCurvePoint);

            Target.transform.position = newPos;

            timeCounter += Time.deltaTime;

            // The flight ends when the curve's value reaches 1, not when a fixed time has passed.
            if (flyCurvePoint >= 1f)
            {
                EnemyThrowEnds();
            }
        }
        else if (!throwingEnemy && !rotating && (enemyThrowed || placingToThrowEnemy))
        {
            // Slide progress comes from an animator float, clamped to 0..1, and lerps the executer
            // from where it stood at the strike to the target's starting position.
            var controlledTime = Executer.MyAnimator.GetFloat("movementCurveControlled");
            controlledTime = Mathf.Clamp01(controlledTime);
            Executer.MyTransform.position = Vector3.Lerp(executerMovementFinalPosition, originalTargetPosition, controlledTime);

            var posDiff = Executer.transform.position - originalTargetPosition;
            var distance = posDiff.magnitude;

            // Arrival is either being within the threshold or progress reaching 1; in both cases
            // the executer snaps exactly onto the spot.
            if (distance <= DISTANCE_UMBRAL_TO_STOP || controlledTime >= 1f)
            {
                Executer.MyTransform.position = originalTargetPosition;

                if (!rotateAtTheEnd)
                {
                    EndAction();
                }
                else if (rotateAtTheEnd && !rotating)
                {
                    rotating = true;
                    LookAtNearestenemyBeforeEnd();
                }
            }
        }
        else if (moving)
        {
            base.Update();
        }
    }

    private void LookAtNearestenemyBeforeEnd()
    {
        // A priority enemy set on the AI wins; otherwise the nearest non-ignored fighter on the
        // opposite side is chosen.
        var priorityTarget = Executer.MyAI.GetPriorityEnemyIfSet();
        AbstractFighter target = null;

        if (priorityTarget != null)
        {
            target = priorityTarget;
        }
        else
        {
            target = Executer.MyAI.GetNearestEnemyExludingIgnoredOnes(CombatManager.Instance.GetFighters(!Executer.IsPlayer));
        }

        if (target != null)
        {
            var point = target.GetPoint();
            Executer.FighterMovementRotation.LookAtPoint(point.Position3D(), false,
                () => 
                {
                    // The callback ends the action only if this controller still exists and has
                    // not already finished.
                    if (this == null)
                        return;
                    
                    if (HasFinished())
                        return;
                    
                    EndAction();
                });
        }
        else
        {
            // With no enemy to face, the action ends at once.
            EndAction();
        }
    }
}

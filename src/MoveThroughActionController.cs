/*
 * Slides the executer straight across its target to a hex point on a timer and turns it half round
 * on the way, with an optional hit that grounds the target. InitializeAction fixes the destination
 * hex and the start and end rotations. StartExecutingAction records the start cell, turns the move
 * animation on, registers animation callbacks and charges movement points. Update waits for the
 * animator's movement state, then drives position and rotation from a curve and counts a replay
 * tick for each cell change. Ending or interrupting snaps the executer to TargetHextPoint through
 * ToggleMove(false), and an attack on the executer interrupts the action.
 */
using UnityEngine;
using Zalrinix.Hexagons;
using System;

public class MoveThroughActionController : ActionController {

    /// <summary>
    /// Maps normalized time (timeCounter, from 0 to 1 over totalTime seconds) to the factor used
    /// for both the position lerp and the rotation lerp.
    /// </summary>
    public AnimationCurve traslationCurve;
    public string animatorMoveBoolName = "move";
    public AbstractFighter.MOVE_ANIMATIONS moveThroughSelectorValue = AbstractFighter.MOVE_ANIMATIONS.MoveThrough;
    /// <summary>
    /// Length of the slide in seconds; Update divides the frame time by it.
    /// </summary>
    public float totalTime = 1f;
    /// <summary>
    /// When false, no hit or hit-ground callbacks are registered, so enemyHitGround stays false and
    /// only the start-cell rule governs interruption.
    /// </summary>
    public bool withHit = true;
    HexCoord originalPoint;
    HexCoord currentPoint;
    HexCoord previousPoint;
    float timeCounter;
    Quaternion originalRotation;
    Quaternion targetRotation;
    /// <summary>
    /// Start cell kept apart from originalPoint so that CanBeInterrupted can tell whether the
    /// executer has left it.
    /// </summary>
    HexCoord originalExecuterPoint;

    public HexCoord TargetHextPoint {
        get;
        set;
    }
    public bool EnoughtMovementPoints {
        get;
        private set;
    }
    public bool ThereIsPath {
        get;
        private set;
    }
    /// <summary>
    /// Set by the target's hit-ground callback; once true, the action can be interrupted even after
    /// the executer has left its start cell.
    /// </summary>
    bool enemyHitGround;
    /// <summary>
    /// Starts true so that Update moves nothing until the animator reaches movement or
    /// MovementStateReached is called.
    /// </summary>
    bool waitingMoving = true;
    int movementTagHash = Animator.StringToHash("MovementTag");
    int movementTransitionHash = Animator.StringToHash("ToMovement");

    public override void InitializeAction(ActionController.SerializableAction _serializable, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3)) {
        base.InitializeAction(_serializable, level, _executer, _target, _targetPosition);

        // The destination is the hex holding _targetPosition, not the target fighter's own cell.
        TargetHextPoint = HexCoord.AtPosition(_targetPosition);
        // The executer is turned to the target first so that originalRotation is that facing and
        // targetRotation is a half turn about the up axis from it.
        Executer.FighterMovementRotation.LookAtPoint(_target.MyTransform.position,true);
        originalRotation = Executer.MyTransform.rotation;
        targetRotation = Executer.MyTransform.rotation * Quaternion.AngleAxis(180, Vector3.up);
    }

    public override void StartExecutingAction(Action _callback) {
        base.StartExecutingAction(_callback);

        // Unsubscribed in EndAction, and only while the action has not finished yet.
        Executer.OnAttackReceived += Executer_OnAttackReceived;

        currentPoint = Executer.GetPoint();
        originalPoint = currentPoint;
        previousPoint = currentPoint;

        originalExecuterPoint = currentPoint;

        ToggleMove(true);
        if(withHit) {
            // Unity's overloaded null check makes the callback do nothing if this controller has
            // been destroyed before the animation event fires.
            Executer.GetComponent<AnimationNotifier>().RegistreHitCallback(() => {
                if(this == null) {
                    return;
                }
                Executer.Fx.OnHitBlocked(true);
                Target.ChangeStatusToGround();
            });

            Target.GetComponent<AnimationNotifier>().RegistreHitGroundCallback(() => {
                if (this == null) {
                    return;
                }
                enemyHitGround = true;
                Target.Fx.OnFallOrJump(false);
            });

        }
        // A flat charge of 3 points, whatever the distance to TargetHextPoint.
        Executer.ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, -3);

    }

    protected override void Update() {
        base.Update();

        if (HasFinished()) {
            return;
        }


        AnimatorStateInfo stateInfo = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);
        AnimatorTransitionInfo transitionInfo = Executer.MyAnimator.GetAnimatorTransitionInfo(0);

        // Either a state carrying the movement tag or the named transition into it releases the
        // wait for the rest of the action.
        if (stateInfo.tagHash == movementTagHash || transitionInfo.userNameHash == movementTransitionHash) {
            waitingMoving = false;
        }

        if (waitingMoving) {
            return;
        }
      
        // For example, with totalTime 1 at 60 frames per second each frame adds about 0.0167.
        timeCounter += Time.deltaTime / totalTime;

        var factor = traslationCurve.Evaluate(timeCounter);

        // Vector3.Lerp and Quaternion.Lerp clamp the factor to 0..1, so curve values outside that
        // range hold the executer at one end.
        Executer.MyTransform.position = Vector3.Lerp(originalPoint.Position3D(), TargetHextPoint.Position3D(), factor);
        Executer.MyTransform.rotation = Quaternion.Lerp(originalRotation, targetRotation, factor);

        currentPoint = Executer.GetPoint();

        //if I'm on another cell
        if (currentPoint != previousPoint) {
            CombatManager.Instance.ReplayManager.IncrementTickCount();
            previousPoint = currentPoint;
        }

        // timeCounter times totalTime is elapsed seconds, so with totalTime 1 the action ends at
        // 0.8 s, and ToggleMove(false) snaps the remaining distance.
        if (timeCounter * totalTime >= totalTime - 0.2f) {
            EndAction();
        }
    }

    protected override void Interrupt() {
        Executer.AnimationNotifier.RemoveHitCallbacks();
        Target.AnimationNotifier.RemoveHitGroundCallbacks();

        // Keeps the executer where it stands if that cell is accessible; otherwise it plays
        // DodgeBack and returns to the start cell. TargetHextPoint must be set before
        // ToggleMove(false), which moves the executer there.
        var currentPoint = Executer.GetPoint();
        var cell = CombatManager.Instance.Grid.GetCell(currentPoint);

        if (cell.IsAccessible(Executer)) {
            TargetHextPoint = currentPoint;
        } else {
            Executer.MyAnimator.Play("DodgeBack");
            TargetHextPoint = originalPoint;
        }
        ToggleMove(false);
        base.Interrupt();
    }

    protected override void EndAction() {
        // The guard keeps the unsubscribe and the final snap from running twice when EndAction is
        // called again.
        if (!HasFinished()) {
            Executer.OnAttackReceived -= Executer_OnAttackReceived;
            ToggleMove(false);
        }

        base.EndAction();
    }

    /// <summary>
    /// Turning on only sets the animator parameters; turning off also disables root motion, places
    /// the executer on TargetHextPoint and faces it toward the target.
    /// </summary>
    void ToggleMove(bool _toggle) {
        Executer.MyAnimator.SetBool(animatorMoveBoolName, _toggle);

        if (_toggle) {
            Executer.MyAnimator.SetInteger(animationSelectorParameter, (int)moveThroughSelectorValue);
        } else {
            Executer.MyAnimator.applyRootMotion = false;
            this.Executer.MyTransform.position = TargetHextPoint.Position3D();
            Executer.FighterMovementRotation.LookAtPoint(this.Target.MyTransform.position, true);
        }

    }

    public void MovementStateReached() {
        waitingMoving = false;
    }

    public override bool CanBeInterrupted() {
        // Interruption is allowed only before the executer leaves its start cell or after the
        // target has hit the ground.
        return originalExecuterPoint == Executer.GetPoint() || enemyHitGround;
    }

    private void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage) {
        Interrupt();
    }

}

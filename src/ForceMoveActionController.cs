/*
 * Walks the executer straight to TargetPosition, normally forwards but backwards for short moves
 * to a point behind it. Start picks the direction and raises the move bool. Update waits for a
 * movement-tagged animator state, then moves at a fixed speed, damps the movementForward parameter
 * toward ±1, turns along the motion, and ends within the threshold.
 */
using System;
using UnityEngine;

public class ForceMoveActionController : ActionController
{
	static readonly float DEFAULT_TARGET_UMBRAL = 0.1f;
    /// <summary>
    /// Backward walking is only considered when the target is closer than 4 world units.
    /// </summary>
    static readonly float UMBRAL_TO_WALK_BACKWARDS = 4f;

    public string animatorMoveBoolName = "move";
    public float movementSpeed = 5.5f;
    public string movementAnimatorTag = "MovementTag";

    bool waitingMoving = true;
    int movementTagHash = -1;
    bool walkForwards = true;

    public override void InitializeAction(SerializableAction _serializable, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        base.InitializeAction(_serializable, level, _executer, _target, _targetPosition);

        movementTagHash = Animator.StringToHash(movementAnimatorTag);
    }

    public override void StartExecutingAction(Action _callback)
    {
        base.StartExecutingAction(_callback);

        var diff = TargetPosition - Executer.MyTransform.position;
        var dist = diff.magnitude;

        if (dist < UMBRAL_TO_WALK_BACKWARDS) //If is too near.
        {
            var dot = Vector3.Dot(Executer.MyTransform.forward, diff.normalized);

            // The move is backwards when |dot| exceeds 0.7, meaning the target lies within about
            // 45 degrees of straight behind; for example, a target 2 units directly behind gives a
            // dot of -1.
            if (dot < 0 && (1 - Mathf.Abs(dot)) < 0.3f)
            {//Is backwards
                walkForwards = false;
            }
        }

        ToggleMove(true);
    }

    protected override void Update()
    {
        base.Update();

        if (HasFinished()) return;

        var stateinfo = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);
        if (stateinfo.tagHash == movementTagHash)
        {
            waitingMoving = false;
        }

        if (hasFinished || waitingMoving)
            return;

        var posExecuter = Executer.MyTransform.position;
        var posDiff = TargetPosition - posExecuter;
        var dist = posDiff.sqrMagnitude;

        // When walking backwards, -1 makes the look rotation point away from the target, so the
        // fighter faces away from it and backs in.
        var movementForward = walkForwards ? 1 : -1;

        Executer.MyAnimator.SetFloat("movementForward", movementForward, 0.3f, Time.deltaTime);
        Executer.MyTransform.position = Vector3.MoveTowards(Executer.MyTransform.position, TargetPosition, movementSpeed * Time.deltaTime);

        Quaternion desiredDirection = Quaternion.LookRotation(posDiff * movementForward);
        Executer.MyTransform.rotation = Quaternion.Lerp(Executer.MyTransform.rotation, desiredDirection, Time.deltaTime * 20f);

        var umbral = DEFAULT_TARGET_UMBRAL;

        // Squared distance, so the move ends within about 0.316 units of TargetPosition.
        if (dist < umbral)
        {
            EndAction();
        }
    }

    protected override void Interrupt()
    {
        base.Interrupt();
        ToggleMove(false);
    }

    protected override void EndAction()
    {
        // Movement is toggled off on every call, but the base end runs only once.
        ToggleMove(false);

        if (!HasFinished()) base.EndAction();
    }

    void ToggleMove(bool _toggle)
    {
        Executer.MyAnimator.SetBool(animatorMoveBoolName, _toggle);

        if (_toggle)
            Executer.MyAnimator.SetInteger(animationSelectorParameter, 0);

        // On stop, the movement blend parameters are damped toward 0 with a damping time of 0.3 s.
        if (!_toggle)
        {
            Executer.MyAnimator.SetFloat("movementForward", 0, 0.3f, Time.deltaTime);
            Executer.MyAnimator.SetFloat("movementSide", 0, 0.3f, Time.deltaTime);
        }
    }

    public void MovementStateReached()
    {
        waitingMoving = false;
    }

}

/*
 * Moves the executer node by node along an A* path on the combat grid to a target hex.
 * Initialization converts the target position to a hex. Start requests the path, ends at once if
 * it is empty, and otherwise takes the path's last node as the destination and triggers movement.
 * Update waits until the animator reaches a movement-tagged state or transition. It then steps
 * toward each node while facing the selected enemy or the last reached cell, and on each arrival
 * it advances the index and the replay tick count.
 */
using Zalrinix.Hexagons;
using UnityEngine;

public class DodgeActionController : ActionController {

    public float movementSpeed = 1.2f;
    /// <summary>
    /// Compared against a squared distance, so 0.1 means within about 0.316 world units of a node.
    /// </summary>
    static readonly float DEFAULT_TARGET_UMBRAL = 0.1f;

    private HexCoord currentPoint;
    private GFFGrid grid;

    private HexPathNode[] path;
    private int pathIndex;
    /// <summary>
    /// Cleared by Update once the animator reaches movement, or by MovementStateReached; no
    /// stepping happens while it is set.
    /// </summary>
    private bool waitingMoving = true;
    private int movementTagHash = Animator.StringToHash("MovementTag");
    private int movementTransitionHash = Animator.StringToHash("ToMovement");
    /// <summary>
    /// Starts as the hex at the requested position, then is overwritten with the path's last node,
    /// or with the executer's own cell when there is no path.
    /// </summary>
    public HexCoord TargetHextPoint { get; set; }
    /// <summary>
    /// Set to true only when a non-empty path was found.
    /// </summary>
    public bool DodgeValid { get; set; }

    public override void InitializeAction(SerializableAction _serializable, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3)) {
        base.InitializeAction(_serializable, level, _executer, _target, _targetPosition);

        grid = CombatManager.Instance.Grid;
        TargetHextPoint = HexCoord.AtPosition(_targetPosition);
    }

    public override void StartExecutingAction(System.Action _callback){
        base.StartExecutingAction(_callback);

        currentPoint = Executer.GetPoint();
        path = grid.GetAStarPath(Executer, TargetHextPoint, Color.blue,group_id:1);

        if (path == null || path.Length == 0)
        {
		    // With no path, the destination becomes the current cell and the action ends without
		    // moving.
		    TargetHextPoint = Executer.GetPoint();
            EndAction();
        }
        else 
        {
            TargetHextPoint = path[path.Length - 1].Location;
            pathIndex = 0;
            DodgeValid = true;
            ToggleMove(true);
        }
	}

    protected override void Update() {
        base.Update();

        if (HasFinished()) return;

        // Movement may begin either in a layer-0 state tagged MovementTag or during a transition
        // named ToMovement.
        var stateInfo = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);
        if (stateInfo.tagHash == movementTagHash) {            
            waitingMoving = false;
        } else {
            var transitionInfo = Executer.MyAnimator.GetAnimatorTransitionInfo(0);
            if (transitionInfo.userNameHash == movementTransitionHash) {
                waitingMoving = false;
            }    
        }

        if (hasFinished || waitingMoving)
            return;

        var p = PathEndsReached(pathIndex) ? currentPoint : path[pathIndex].Location;

        var posPath = grid.GetPosition(p);

        var posExecuter = Executer.MyTransform.position;
        var posDiff = posPath - posExecuter;
        var dist = posDiff.sqrMagnitude;

        //Moving the player
        Executer.MyTransform.position = Vector3.MoveTowards(Executer.MyTransform.position, posPath, movementSpeed * Time.deltaTime);

        Vector3 direction;
        if (Executer.SelectedEnemy != null)
            direction = Executer.SelectedEnemy.MyTransform.position;
        else
            direction = currentPoint.Position3D();

        // When the selected enemy is set, the executer keeps facing it while moving, turning at
        // most 400 degrees per second.
        Quaternion desiredDirection = Quaternion.LookRotation(direction - posExecuter);
        Executer.MyTransform.rotation = Quaternion.RotateTowards(Executer.MyTransform.rotation, desiredDirection, Time.deltaTime * 400f);

        var umbral = DEFAULT_TARGET_UMBRAL;

        // On arrival the node becomes currentPoint and one replay tick is counted; with a 3-node
        // path, the action ends on the third arrival, when pathIndex reaches 3.
        if (dist < umbral) {
            currentPoint = p;
            pathIndex++;
            // True while nodes remain; the action ends when it is false.
            var nodesRemain = !PathEndsReached(pathIndex);

            string textMessage = null;
            CombatManager.Instance.ReplayManager.IncrementTickCount(textMessage);
            
            if (!nodesRemain) EndAction();
        }
    }

    protected override void Interrupt() {
        base.Interrupt();
        ToggleMove(false);
    }

    protected override void EndAction()
    {
        // Movement is stopped only on the first end, which re-enables snapping at the executer's
        // grid point.
        if (!HasFinished())
        {
            ToggleMove(false);
        }

        base.EndAction();
    }

    void ToggleMove(bool _toggle){
		if (_toggle) {
		    Executer.ToggleSnapToDesiredPosition(false, Vector3.zero);
		}

        // The same trigger fires both when starting and when stopping; on stop, it is then reset
        // so it does not stay pending in the animator.
        Executer.MyAnimator.SetTrigger(triggerName);

		if (!_toggle){
            Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());
            Executer.MyAnimator.ResetTrigger(triggerName);
        }
	}

	bool PathEndsReached(int _index) {
		return _index >= path.Length || path.Length == 0;
	}

    public void MovementStateReached() {
        waitingMoving = false;
    }

    public override bool CanBeInterrupted() {
        return true;
    }

}

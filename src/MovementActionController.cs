/*
 * Walks the executer cell by cell along an A* path to a hex target, charging movement points for
 * each step and reserving the cell it stands on and the next one. StartExecutingAction builds the
 * path and ends at once if there is none. Update waits for the animator's movement state, moves
 * toward the next path cell at a speed taken from animator velocity, and advances pathIndex on
 * arrival within a squared-distance threshold. Next to the selected enemy, a step to the side or
 * back is played as a dodge, up to maxDodges. The action ends when points run out or the path is
 * used up; ending and interruption both release reservations and stop the move animation.
 */
using UnityEngine;
using Zalrinix.Hexagons;
using System;

public class MovementActionController : ActionController {
    [System.Serializable]
    public class SerializableMovementAction : ActionController.SerializableAction {

        /// <summary>
        /// When true, the NEAR_ENEMY_MOVEMENT_COST stat is passed to path finding and step costs;
        /// when false, 1 is passed.
        /// </summary>
        public bool affectedByEnemyRange;
        /// <summary>
        /// When false, ConsumePoints reports success without spending points.
        /// </summary>
        public bool consumeMovementPoints;
        /// <summary>
        /// Enables the run-attack flag and the wider arrival threshold on the last step.
        /// </summary>
        public bool jumpAttack = true;
    }

    /// <summary>
    /// Last cell the executer arrived at; reservations are held on it and on nextPoint.
    /// </summary>
    HexCoord currentPathPoint;
    GFFGrid grid;
    HexPathNode[] path;
    /// <summary>
    /// Index of the path node being walked to; it is 0 from the start, so path[0] is the first cell
    /// entered.
    /// </summary>
    int pathIndex;
    /// <summary>
    /// Dodges done in this action; it is never reset here, and any dodge disables the jump attack.
    /// </summary>
    int dodgeCounter;

    bool dodging;
    public string animatorMoveBoolName = "move";
    public string dodgeTriggerName = "dodge";
    HexCoord nextPoint;
    HexCoord previousPoint;

    SerializableMovementAction castedAction;

    public int cellDistanceToStrafe = 10;
    int nearEnemyMovementCost;
    /// <summary>
    /// Multiplies the animator's velocity magnitude on normal steps; dodgeSpeedModifier replaces it
    /// while dodging.
    /// </summary>
    public float movementSpeed = 1.2f;
    public int maxDodges = 1;
    public float dodgeSpeedModifier = 0.8f;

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
    private bool waitingMoving = true;
    private int movementTagHash = Animator.StringToHash("MovementTag");
    private int movementTransitionHash = Animator.StringToHash("ToMovement");
    /// <summary>
    /// Thresholds are compared with squared distances: 0.1 is about 0.32 units and 1.45 is about
    /// 1.2 units.
    /// </summary>
    static readonly float DEFAULT_TARGET_UMBRAL = 0.1f;
    static readonly float ATTACK_WITH_JUMP_UMBRAL = 1.45f;

    public override void InitializeAction(ActionController.SerializableAction _serializable, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3)) {
        base.InitializeAction(_serializable, level, _executer, _target, _targetPosition);

        castedAction = _serializable as SerializableMovementAction;

        grid = CombatManager.Instance.Grid;

        TargetHextPoint = HexCoord.AtPosition(_targetPosition);
    }

    public override void StartExecutingAction(Action _callback) {
        base.StartExecutingAction(_callback);

        currentPathPoint = Executer.GetPoint();
        previousPoint = Executer.GetPoint();
        nextPoint = currentPathPoint;

        // Cost passed to the path search and to GetCellCost for cells near enemies.
        nearEnemyMovementCost = castedAction.affectedByEnemyRange ? (int)Executer.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST) : 1;

        // A true "Flee" context entry overrides the cost to 1.
        if (context.ContainsKey("Flee") && (bool)context["Flee"]) {
            nearEnemyMovementCost = 1;
        }

        path = grid.GetAStarPath(Executer, Executer.GetPoint(), TargetHextPoint, Executer.IsPlayer, Color.blue, nearEnemyMovementCost);

        // With no path, the target becomes the current cell, consumable movement points are reset
        // and the action ends. ReserveCells still runs afterwards; here nextPoint equals
        // currentPathPoint, so only the current cell is reserved.
        if (path == null || path.Length == 0) {
            TargetHextPoint = Executer.GetPoint();

            Executer.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);

            EndAction();
        } else {
            // The destination becomes the last path node, which may differ from the requested hex.
            TargetHextPoint = path[path.Length - 1].Location;
            pathIndex = 0;

            nextPoint = path[pathIndex].Location;

            ToggleMove(true);
            // Checks the first step for a dodge before any movement happens.
            CheckDodgeMovement(path[pathIndex].Location);
        }

        ReserveCells();
    }

    protected override void Update() {
        base.Update();

        if (HasFinished()) {
            return;
        }

        AnimatorStateInfo stateInfo = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);
        AnimatorTransitionInfo transitionInfo = Executer.MyAnimator.GetAnimatorTransitionInfo(0);

        if (stateInfo.tagHash == movementTagHash || transitionInfo.userNameHash == movementTransitionHash) {
            waitingMoving = false;
        }

        if (hasFinished || waitingMoving) {
            return;
        }

        var grid = this.grid;

        // Past the end of the path the executer aims at the last cell it reached.
        if (PathEndsReached(pathIndex)) {
            nextPoint = currentPathPoint;
        } else {
            nextPoint = path[pathIndex].Location;

        }
        var nextPosition = grid.GetPosition(nextPoint);
        var executerPosition = Executer.MyTransform.position;


        if (!dodging) {
            CheckDodgeMovement(nextPoint);
        }

        // Speed comes from the animator's velocity, so no animator motion means no progress.
        float speed = this.Executer.MyAnimator.velocity.magnitude;

        if (dodging) {
            speed *= this.dodgeSpeedModifier;
        }
        else {
            speed *= this.movementSpeed;
        }

        // Measured from the position before this frame's move.
        var destinationsqrMagnitude = (nextPosition - executerPosition).sqrMagnitude;

        Executer.MyAnimator.SetFloat("movementForward", 1, 0.3f, Time.deltaTime);

        Vector3 lookPosition = Vector3.zero;
        // While dodging with a selected enemy the executer keeps facing that enemy; otherwise it
        // faces the cell ahead.
        if (Executer.SelectedEnemy != null && dodging) {
            lookPosition = this.Executer.SelectedEnemy.MyTransform.position;
        }
        else {
            lookPosition = nextPosition;
        }
        this.Executer.MyTransform.position = Vector3.MoveTowards(this.Executer.MyTransform.position, nextPosition, speed * Time.deltaTime);

        var targetRotation = Quaternion.LookRotation(lookPosition - executerPosition);
        // Turns at most 400 degrees per second.
        this.Executer.MyTransform.rotation = Quaternion.RotateTowards(Executer.MyTransform.rotation, targetRotation, Time.deltaTime * 400);

        var umbral = DEFAULT_TARGET_UMBRAL;

        // True only on the last step of a path of at least three nodes with no dodge: with four
        // nodes, pathIndex 3 passes because index 4 is past the end.
        if (castedAction.jumpAttack && PathEndsReached(pathIndex + 1) && pathIndex > 1 && dodgeCounter == 0) {
            HitActionController.SetRunAttackFlag();
            umbral = ATTACK_WITH_JUMP_UMBRAL;
        }

        // deteccion de cuando llega
        if (destinationsqrMagnitude < umbral) {
            // Points are charged for the node just reached before pathIndex advances, and the
            // reservations then move forward one cell.
            EnoughtMovementPoints = ConsumePoints();
            CancelReserve();
            currentPathPoint = nextPoint;

            pathIndex++;
            if (PathEndsReached(pathIndex)) {
                nextPoint = currentPathPoint;
            } else {
                nextPoint = path[pathIndex].Location;

            }
            

            ReserveCells();
            CombatManager.Instance.ReplayManager.IncrementTickCount();
            // Becomes false once pathIndex passes the last node, which ends the action.
            ThereIsPath = !PathEndsReached(pathIndex);

            if (!EnoughtMovementPoints || !ThereIsPath) {
                EndAction();
            }
            // A dodge lasts one step; the next frame may start another if maxDodges allows.
            dodging = false;
        }

        var currentPosition = Executer.GetPoint();

        //if I'm on another cell
        if (currentPosition != previousPoint) {
            // In addition to the arrival tick, every change of occupied cell counts one replay
            // tick.
            CombatManager.Instance.ReplayManager.IncrementTickCount();
            previousPoint = currentPosition;
        }
    }

    protected override void Interrupt() {
        base.Interrupt();

        //Consume puntos solo si llege al destino de nextPoint y llegue a ese punto como si fuese el target
        if (nextPoint == Executer.GetPoint()) {
            ConsumePoints();

        }

        // Snaps the executer to the centre of the cell it stands on.
        Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());
        ToggleMove(false);
        CancelReserve();
    }

    protected override void EndAction() {
        // The guard keeps the animation stop and the reservation release from running twice.
        if (!HasFinished()) {
            ToggleMove(false);
            CancelReserve();
        }

        base.EndAction();
    }

    /// <summary>
    /// Starting selects move animation 0; stopping clears the dodge trigger and damps both blend
    /// parameters toward 0.
    /// </summary>
    void ToggleMove(bool _toggle) {
        Executer.MyAnimator.SetBool(animatorMoveBoolName, _toggle);

        if (_toggle) {
            Executer.MyAnimator.SetInteger(animationSelectorParameter, 0);
        }

        if (!_toggle) {
            Executer.MyAnimator.ResetTrigger(dodgeTriggerName);
            Executer.MyAnimator.SetFloat("movementForward", 0f, 0.3f, Time.deltaTime);
            Executer.MyAnimator.SetFloat("movementSide", 0f, 0.3f, Time.deltaTime);
        }

    }

    /// <summary>
    /// Dodges only when the selected enemy is exactly one hex away and maxDodges is not used up.
    /// The next cell is compared with the neighbours at 60 and 120 degrees (SideStepF), at -60 and
    /// -120 (SideStepB) and at -180 (MoveBack) from the current facing; a cell straight ahead gives
    /// no dodge.
    /// </summary>
    void CheckDodgeMovement(HexCoord _nextPoint) {
        if (Executer.SelectedEnemy != null) {
            var distanceBetweenMe = HexCoord.Distance(Executer.SelectedEnemy.GetPoint(), Executer.GetPoint());

            if (distanceBetweenMe == 1) {
               if (dodgeCounter < maxDodges) {

                    var rotation = Executer.transform.rotation;
                    var agentPosition = Executer.GetPoint();
                    var closePointFront = GFFGrid.GetHexForwardPoint(Executer.MyTransform, agentPosition, 60, 1);
                    var farPointFront = GFFGrid.GetHexForwardPoint(Executer.MyTransform, agentPosition, 120, 1);
                    var closePointBack = GFFGrid.GetHexForwardPoint(Executer.MyTransform, agentPosition, -60, 1);
                    var farPointBack = GFFGrid.GetHexForwardPoint(Executer.MyTransform, agentPosition, -120, 1);
                    var backPoint = GFFGrid.GetHexForwardPoint(Executer.MyTransform, agentPosition, -180, 1);

                    int dodgeAnim = -1;

                    if(_nextPoint == closePointFront || _nextPoint == farPointFront) {
                        dodgeAnim = (int)AbstractFighter.MOVE_ANIMATIONS.SideStepF;
                    } else if(_nextPoint == closePointBack || _nextPoint == farPointBack) {
                        dodgeAnim = (int)AbstractFighter.MOVE_ANIMATIONS.SideStepB;
                    } else if(_nextPoint == backPoint) {
                        dodgeAnim = (int)AbstractFighter.MOVE_ANIMATIONS.MoveBack;
                    }
                    
                    if (dodgeAnim != -1) {
                        dodging = true;
                        Executer.MyAnimator.SetInteger(animationSelectorParameter, dodgeAnim);

                        Executer.MyAnimator.SetTrigger(dodgeTriggerName);
                        dodgeCounter++;
                    } else {
                        // Writes back the rotation read before the neighbour lookups.
                        Executer.transform.rotation = rotation;
                    }
                }

            }
        }
    }

    bool PathEndsReached(int _index) {
        // True at or past the end of the path, and for an empty path.
        return _index >= path.Length || path.Length == 0;
    }

    public void MovementStateReached() {
        waitingMoving = false;
    }

    /// <summary>
    /// Returns false past the end of the path. Otherwise it charges the step cost and succeeds only
    /// if points remain above zero: 3 points minus a cost of 1 leaves 2 and continues, but 1 minus
    /// 1 leaves 0 and ends the action.
    /// </summary>
    bool ConsumePoints() {
        bool ret = false;
        var totalPoints = Executer.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
        if(!PathEndsReached(pathIndex)) {
            var cost = (int)grid.GetCellCost(false, Executer.IsPlayer, nearEnemyMovementCost, path[pathIndex], nextPoint, Executer, 99);
            if (castedAction.consumeMovementPoints) {
                totalPoints = Executer.ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, -cost);
                ret = totalPoints > 0;
            }
            else {
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Reserves the current cell, and also the next cell when it differs.
    /// </summary>
    void ReserveCells() {
        var currrentCell = grid.GetCell(currentPathPoint);
        currrentCell.Reserve(Executer);
        if (nextPoint != currentPathPoint) {
            var nextCell = grid.GetCell(nextPoint);
            nextCell.Reserve(Executer);
        }
    }

    /// <summary>
    /// Releases both cells unconditionally, so it must run before currentPathPoint or nextPoint
    /// change.
    /// </summary>
    void CancelReserve() {
        var currrentCell = grid.GetCell(currentPathPoint);
        currrentCell.CancelReserve(Executer);
        var nextCell = grid.GetCell(nextPoint);
        nextCell.CancelReserve(Executer);
    }

    public override bool CanBeInterrupted() {
        // Movement can be interrupted at any point.
        return true;
    }
}

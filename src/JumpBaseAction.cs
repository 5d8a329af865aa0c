using System.Collections.Generic;
using UnityEngine;
using Zalrinix.Hexagons;
using GeneraUtils;

/// <summary>
/// A generic implementation for "jump" actions.
/// </summary>
public class JumpBaseAction : ActionController {

    /// <summary>
    /// We can decide if the hits ends the jump or not. If it's not set, the character will land once animation comes to the end.
    /// </summary>
    public bool endsWithAttack;

    /// <summary>
    /// Hex cell the jump lands on; set both by the error check and by the start of the action, so
    /// the later call wins.
    /// </summary>
    protected HexCoord validTargetPoint;
    private GFFGridCell validTargetCell;
    private bool goToCord;
    private float timeCounter;
    private Vector3 originalPosition;
    private HexCoord previousPoint;
    private AbstractFighter enemyToLookAt;
    private static readonly float IN_AIR_ROTATION_SPEED = 40f;
    private float movementTime;

    /// <summary>
    /// This should be set depending on the amount of enemies and distance between enemy and jumper.
    /// If it's the case, the shifting will ignore the distance since it's not relevant for the skill.
    /// </summary>
    protected bool isAreaAttack;
    /// <summary>
    /// Sideways offset perpendicular to the jump direction, 1.10 units long, so mid-flight cell
    /// sampling does not fall exactly on a border between two hexes.
    /// </summary>
    private Vector3 offsetToAvoidIndeterministicBehaviour;
   
    /// <summary>
    /// Minimum distance to perform a displacement.
    /// </summary>
    public int minDistanceForDisplacement = 1;

    /// <summary>
    /// Latches true once the animation curve goes positive, so a later drop back to zero or below
    /// can be read as the landing moment.
    /// </summary>
    private bool speedModifierPositive;

    public override void StartExecutingAction(System.Action _callback) {
        base.StartExecutingAction(_callback);

        //check we can hit target: we choose a new position to go from the executer's point to the target.
        bool validPositionExist;
        // Recomputed here rather than reusing the error check result, because the fighters may
        // have moved since the check.
        validTargetPoint = GetValidAttackPosition(Executer, Target, TargetPosition, out validPositionExist);

        if(!validPositionExist) {
            EndAction();
            return;
        }

        // From here on TargetPosition is the landing cell centre, not the position originally
        // picked.
        TargetPosition = validTargetPoint.Position3D();
        GFFGrid grid = CombatManager.Instance.Grid;
        validTargetCell = grid.GetCell(validTargetPoint);
        // Reserving the cell stops other fighters from claiming it mid-jump; every path through
        // EndAction cancels the reservation.
        validTargetCell.Reserve(Executer);
        // Example: a jump along +X gives a cross product of (0,0,-1), so the offset is (0,0,-1.1).
        offsetToAvoidIndeterministicBehaviour = Vector3.Cross((TargetPosition - Executer.transform.position).normalized, Vector3.up) * 1.10f;

        if (endsWithAttack) {
            WaitForHit();
        }

        int distance = HexCoord.Distance(Executer.GetPoint(), validTargetPoint);
        // A distance of zero means the executer attacks in place, so snapping stays on.
        if (distance > 0) {
            //fighter should not be snapped to anyplace until jump is over
            Executer.ToggleSnapToDesiredPosition(false, new Vector3());
        }
        
        // Both handlers are removed in EndAction; keep the two lists in step or a finished action
        // will still react to hits and deaths.
        Executer.OnAttackReceived += Executer_OnAttackReceived;
        Executer.MyLifeModule.OnKill += Executer_MyLifeModule_OnKill;
        previousPoint = Executer.GetPoint();
        enemyToLookAt = Target;

        AnimationNotifier animationNotifier = Executer.GetComponent<AnimationNotifier>();
        animationNotifier.OnSkillTickIncrease += AnimationNotifier_OnSkillTickIncrease;

        // The tick handler must be subscribed before the animation starts, or ticks fired on its
        // first frames are missed by the replay.
        StartJumpAttack();
    }

    private void StartJumpAttack() {

        PlayActionAnim(false);

        AnimationNotifier animationNotifier = Executer.GetComponent<AnimationNotifier>();
        // Displacement only starts once the animation signals movement start; the measured time
        // between the two events becomes the flight duration used in Update.
        animationNotifier.RegisterMovementStartCallback(() => {
            float duration = animationNotifier.MeasureTimeBetweenTwoEventsInCurrentState("MovementStartEvent", "MovementEndEvent");
            movementTime = duration;
            // A landing cell closer than minDistanceForDisplacement leaves the fighter in place
            // for the whole animation.
            goToCord = HexCoord.Distance(Executer.GetPoint(), validTargetPoint) >= minDistanceForDisplacement;
        });
    }

    //log to the replay that a new tick count has been met when skill ticks.
    private void AnimationNotifier_OnSkillTickIncrease() {
        CombatManager.Instance.ReplayManager.IncrementTickCount();
    }

    //jump attack interrupts the action if the damage has be doing while jumping.
    private void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage) {
        // Hits taken while airborne do not end the jump, because CanBeInterrupted is false while
        // goToCord is set.
        if (CanBeInterrupted()) {
            EndAction();
        }
    }

    //jump is interrupted if executer has been killed while jumping.
    private void Executer_MyLifeModule_OnKill(GameObject _who) {
        EndAction();
    }

    private void WaitForHit() {
        AnimationNotifier animationNotifier = Executer.GetComponent<AnimationNotifier>();
        animationNotifier.RegistreSkillHitCallback(() => {
            // The callback can outlive this component; Unity's overloaded == makes a destroyed
            // component compare equal to null.
            if (this == null) {
                return;
            }
            HitAction();
        });
    }

    /// <summary>
    /// Calculates and apply damages corresponding to an attack.
    /// </summary>
    protected virtual void HitAction() {
        Executer.MyCombatStatistics.attacksDone++;
        
        EndAction();
    }

    /// <summary>
    /// The HasFinished guard keeps unsubscribe, cancelling the reservation and re-snapping to a
    /// single run when EndAction is reached from several paths, such as a hit, a kill, landing or
    /// an animation hit.
    /// </summary>
    protected override void EndAction() {
        
        if (!HasFinished()) {
            Executer.OnAttackReceived -= Executer_OnAttackReceived;
            Executer.MyLifeModule.OnKill -= Executer_MyLifeModule_OnKill;

            if (validTargetCell != null) {
                validTargetCell.CancelReserve(Executer);
            }

            //once jumping is over, we can snap to the fighter to a proper position in the grid.
            Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());

            AnimationNotifier animationNotifier = Executer.GetComponent<AnimationNotifier>();
            animationNotifier.OnSkillTickIncrease -= AnimationNotifier_OnSkillTickIncrease;
        }

        base.EndAction();
    }

    /// <summary>
    /// Move character according to animation curve until goal is reached.
    /// </summary>
    protected override void Update() {
        base.Update();

        if (goToCord) {
            if (!HasFinished()) {

                Vector3 targetWorldSpace = validTargetPoint.Position3D();
                Vector3 fixLook = Vector3.zero;
               
                if(enemyToLookAt == null) {
                    fixLook = targetWorldSpace - Executer.transform.position;
                } else {
                    fixLook = enemyToLookAt.transform.position - Executer.transform.position;
                }

                fixLook.y = 0;

                if (fixLook != Vector3.zero) {
                    Executer.transform.rotation = Quaternion.Lerp(
                           Executer.transform.rotation,
                           Quaternion.LookRotation(fixLook),
                           Time.deltaTime * IN_AIR_ROTATION_SPEED);
                }

                float curveValue = Executer.MyAnimator.GetFloat("movementCurveControlled");
                if(curveValue > 0) {
                    speedModifierPositive = true;
                }
                // timeCounter is the 0..1 interpolation factor from the take-off point to the
                // landing cell; the curve value scales its speed each frame.
                Vector3 linearPosition = Vector3.Lerp(originalPosition, targetWorldSpace, timeCounter);
                if (timeCounter < 1) {
                    // Example: movementTime 0.5 s, deltaTime 0.02 s and a curve value of 1 add
                    // 0.04 per frame, so the fighter lands after about 25 frames.
                    timeCounter += Time.deltaTime / movementTime * curveValue;
                }

                float distanceToTarget = (Executer.MyTransform.position - targetWorldSpace).magnitude;
                // Landing happens either within a quarter unit of the target or when the curve
                // falls back to zero or below after having been positive, whichever comes first.
                if(distanceToTarget < .25f || (speedModifierPositive && curveValue <= 0)) {
                    Executer.MyTransform.position = targetWorldSpace;
                    goToCord = false;

                    //once fighter has land, he has to be correctly placed in the grid.
                    if (enemyToLookAt != null) {
                        // Faces the original target rather than the last in-air look direction.
                        Executer.GetComponent<FighterRotationMovement>().FixRotation(Target.transform.position - Executer.transform.position);
                    } else {
                        Executer.GetComponent<FighterRotationMovement>().FixRotation(fixLook);
                    }

                    //if there isn't any attack at he ends, we can end the actions after the displacement.
                    if (!endsWithAttack) {
                        Executer.MyTransform.position = targetWorldSpace;
                        EndAction();
                    }

                } else {
                    Executer.MyTransform.position = linearPosition;

                    //we need to log executer position in the replay in each point.
                    HexCoord currentPoint = Executer.GetPoint(offsetToAvoidIndeterministicBehaviour);
                    if (currentPoint != previousPoint) {
                        CombatManager.Instance.ReplayManager.IncrementTickCount();
                        previousPoint = currentPoint;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Has a side effect: it overwrites validTargetPoint and originalPosition.
    /// </summary>
    public override string DoErrorsCheckBeforeApply() {
        string error = null;

        bool validPositionExist;
        validTargetPoint = GetValidAttackPosition(Executer, Target, TargetPosition, out validPositionExist);

        if (!validPositionExist) {
            error = RebornLocalization.Get("NO_SPACE_TO_JUMP_ERROR");         
        }
        return error;
    }

    /// <summary>
    /// Returns the executer's own cell when the target is closer than minDistanceForDisplacement;
    /// otherwise returns the target cell if it is free, or a free neighbour of it.
    /// _validPositionExist is false only when no neighbour qualifies.
    /// </summary>
    protected HexCoord GetValidAttackPosition(AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition, out bool _validPositionExist) {
        GFFGrid grid = CombatManager.Instance.Grid;

        //get the position of the target in the grid
        HexCoord targetPointInGrid = HexCoord.AtPosition(_targetPosition);
        HexCoord validAttackPosition = targetPointInGrid;

        HexCoord executerPoint = _executer.GetPoint();
        float distance = HexCoord.Distance(executerPoint, targetPointInGrid);

        //for jumpers displacements are important for the attack animation since they does not move, just the scalable jump.
        originalPosition = _executer.MyTransform.position;

        //no displacement since target is nearby or executer point has been calculated previously.
        if (distance > 0 && distance >= minDistanceForDisplacement) {
            // The target cell is tested with a null fighter, while neighbours are tested against
            // the executer.
            bool isValidPos = grid.IsInsideGrid(targetPointInGrid) && grid.GetCell(targetPointInGrid).IsAccessible(null)
                                && grid.GetCell(targetPointInGrid).CanStay && !grid.GetCell(targetPointInGrid).IsATrap();
            IEnumerable<HexCoord> neighbours = targetPointInGrid.Neighbors();

            //Target is not a valid position...so we need to search the nearest one.
            if (!isValidPos) {
                HexCoord validTargetCord = validAttackPosition;

                if (!isAreaAttack)
                    SearchNearestValidPosition(out validTargetCord, out _validPositionExist, _executer, neighbours);
                else
                    //Search the valid position that will hit more enemies.
                    SearchValidPositionWithMoreEnemies(out validTargetCord, out _validPositionExist, _executer, neighbours);

                //we don't know if a valid position has been found.
                if (_validPositionExist) {
                    validAttackPosition = validTargetCord;
                }
            } else {
                //Target is a valid position...so the valid position don't change.
                validAttackPosition = targetPointInGrid;
                _validPositionExist = true;
            }
        } else {
            //There is an enemy in the cell     
            validAttackPosition = executerPoint;
            _validPositionExist = true;
        }
        return validAttackPosition;
    }

    /// <summary>
    /// Picks the usable neighbour closest to the executer; ties keep the first one in enumeration
    /// order. If every neighbour is outside the grid, blocked, unstayable or a trap, no position
    /// exists.
    /// </summary>
    public void SearchNearestValidPosition(out HexCoord _validPosition, out bool _validPositionExist, AbstractFighter _executer, IEnumerable<HexCoord> _neighbours) {
        GFFGrid grid = CombatManager.Instance.Grid;
        int minDistance = int.MaxValue;
        _validPosition = default(HexCoord);
        _validPositionExist = false;

        foreach (HexCoord neighbour in _neighbours) {
            if (!grid.IsInsideGrid(neighbour)) {
                continue;
            }

            GFFGridCell cell = grid.GetCell(neighbour);

            if (!cell.IsAccessible(_executer) || !cell.CanStay || cell.IsATrap()) {
                continue;
            }

            int executerDistance = HexCoord.Distance(_executer.GetPoint(), neighbour);
            if (executerDistance < minDistance) {
                minDistance = executerDistance;
                _validPosition = neighbour;
            }
        }

        if (minDistance == int.MaxValue) {
            _validPositionExist = false;
        } else {
            _validPositionExist = true;
        }
    }

    public void SearchValidPositionWithMoreEnemies(out HexCoord _validPosition, out bool _validPositionExist, AbstractFighter _executer, IEnumerable<HexCoord> _neighbours) {
        // With zero enemies the search below still runs and takes the neighbour nearest the
        // executer; only exactly one enemy short-cuts to the nearest search.
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer, null, false, true);

        // If there is only one enemy, search the nearest position.
        if (enemies.Length == 1) {
            SearchNearestValidPosition(out _validPosition, out _validPositionExist, _executer, _neighbours);
            return;
        }

        GFFGrid grid = CombatManager.Instance.Grid;
        // Despite its name, this holds the highest count of adjacent enemies seen so far.
        int maxDistance = int.MinValue;
        _validPosition = default(HexCoord);
        _validPositionExist = false;

        List<HexCoord> newNeighbours = new List<HexCoord>();

        foreach (HexCoord neighbour in _neighbours) {
            if (!grid.IsInsideGrid(neighbour)) {
                continue;
            }

            GFFGridCell cell = grid.GetCell(neighbour);

            if (!cell.IsAccessible(_executer) || !cell.CanStay || cell.IsATrap()) {
                continue;
            }

            int enemiesNeighbourIn = 0;

            foreach (AbstractFighter enemy in enemies) {
                int distance = HexCoord.Distance(neighbour, enemy.GetPoint());

                if (distance == 1) {
                    enemiesNeighbourIn++;
                }
            }

            if (enemiesNeighbourIn > maxDistance) {
                newNeighbours.Clear();
                maxDistance = enemiesNeighbourIn;

                newNeighbours.Add(neighbour);
                _validPositionExist = true;
            } else if (enemiesNeighbourIn == maxDistance) {
                newNeighbours.Add(neighbour);
            }
        }

        // Among the cells tied for most adjacent enemies, the one closest to the executer wins.
        int minDistance = int.MaxValue;

        for (int i = 0; i < newNeighbours.Count; i++) {
            HexCoord newNeighbour = newNeighbours[i];
            int executerDistance = HexCoord.Distance(Executer.GetPoint(), newNeighbour);

            if (executerDistance < minDistance) {
                minDistance = executerDistance;
                _validPosition = newNeighbour;
            }
        }
    }

    public override bool CanBeInterrupted() {
        return !this.goToCord;
    }
}

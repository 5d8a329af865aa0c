/*
 * Jump-based skill that moves the executer to a chosen hex, rejects a target equal to its current
 * hex, and turns the executer to face the nearest enemy when the action first ends. For the AI,
 * GetAISkillPositionForFloorSkills decides whether the teleport is an escape or an approach, picks
 * a hex behind an enemy or asks the executer's AI for a target cell, and reports refusals through
 * _error. EvaluateWeightForAI then rules out only the executer's own hex.
 */
using Zalrinix.Hexagons;

public class TeleportAction : JumpBaseAction
{
    #region Methods

    /// <summary>
    /// Check if the movement has valid targets to move to
    /// </summary>
    /// <param name="_target">Target.</param>
    /// <returns></returns>
    public override string DoErrorsCheckBeforeApply()
    {
        string error = base.DoErrorsCheckBeforeApply();
        if (string.IsNullOrEmpty(error))
        {
            // This check runs only after the base check passes: a target equal to the current hex
            // means there is no cell to jump to.
            if (this.Executer.GetPoint() == this.validTargetPoint)
            {
                error = RebornLocalization.Get("NO_SPACE_TO_JUMP_ERROR");
            }
        }

        return error;
    }

    protected override void EndAction()
    {
        // When an skill is interrupted, three consecutive calls to EndAction are made.
        // This causes an exception because finishCallback is called three times
        if (!HasFinished())
        {
            AbstractFighter nearestEnemy = null;
            // The executer faces the nearest enemy, or its own point when no enemy is found.
            nearestEnemy = CombatManager.Instance.Grid.GetNearestEnemy(Executer);
            Zalrinix.Hexagons.HexCoord pointToLook;
            if (nearestEnemy != null)
            {
                pointToLook = nearestEnemy.GetPoint();
            }
            else
            {
                pointToLook = Executer.GetPoint();
            }
            Executer.FighterMovementRotation.LookAtPoint(pointToLook.Position3D());
        }

        base.EndAction();
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, UnityEngine.Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        int weight = 0;
        Zalrinix.Hexagons.HexCoord hex = Zalrinix.Hexagons.HexCoord.AtPosition(_position);
        // Every other position scores 0, so the choice of hex rests on
        // GetAISkillPositionForFloorSkills.
        if (hex == _executer.GetPoint())
        {
            weight = int.MinValue;
        }

        return weight;
    }

    public override UnityEngine.Vector3 GetAISkillPositionForFloorSkills(AbstractFighter _executer, AbstractFighter _triggerTarget, ActiveSkillSO _skill, SkillAIEvaluationTrigger _trigger, out string _error)
    {
        UnityEngine.Vector3 teleportPosition = UnityEngine.Vector3.zero;
        TurnsManager turnsManager = CombatManager.Instance.TurnsManager;
        GFFGrid grid = CombatManager.Instance.Grid;
        bool fleeSkill = false;

        // Opposing fighters, scanned for a landing hex behind them.
        AbstractFighter[] playerTeam = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
        _error = null;
        int attackPoints = _executer.GetConsumableStatPoints(StatType.ATTACK_POINTS);
        // On its own turn the executer flees when it is in the flee state with a flee-table
        // distanceToEnemy of 0 or less, or when it has no attack points left.
        if (_executer.IsMyTurn())
        {
            if (_executer.Fsm.GetCurrentState() == _executer.fleeState)
            {
                fleeSkill = _executer.MyAI.fleeWeightsTable.distanceToEnemy <= 0;
            }
            else if (attackPoints == 0)
            {
                fleeSkill = true;
            }
        }
        else
        {
            // On an opposing fighter's step, the nearest enemy's destination is predicted with
            // that enemy's AI and movement stats. The executer flees only if it lies within that
            // enemy's attack range from there; otherwise the method refuses.
            if (turnsManager.StepTarget.IsPlayer != _executer.IsPlayer)
            {
                AbstractFighter closestEnemy = CombatManager.Instance.Grid.GetNearestEnemy(_executer);
                if (closestEnemy != null)
                {
                    int enemyMovementPoints = (int)closestEnemy.GetStatValue(StatType.MOVEMENT_POINTS);
                    int enemyNearCost = (int)closestEnemy.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST);
                    int enemyAttackRange = (int)closestEnemy.GetStatValue(StatType.ATTACK_RANGE);

                    HexCoord targetTile = default(HexCoord);
                    AbstractFighter fighterToEmbestOrAttack = null;
                    bool attackFoundedTarget = false;
                    bool hasFoundAnyExecuterFloorMovementCell = closestEnemy.MyAI.GetTargetCell(enemyMovementPoints, enemyNearCost, false, false, ref targetTile, ref fighterToEmbestOrAttack, ref attackFoundedTarget, null);
                    AbstractFighter[] tilesInAttackAreaFromEnemyExecuterPosition = grid.InAttackRange(targetTile, enemyAttackRange, closestEnemy.IsPlayer);
                    foreach (AbstractFighter fighter in tilesInAttackAreaFromEnemyExecuterPosition)
                    {
                        if (fighter == _executer)
                        {
                            fleeSkill = true;
                            break;
                        }
                    }
                }

                if (!fleeSkill)
                {
                    _error = "No enemy can reach this _executer, no need to use tis skill to flee.";
                    return teleportPosition;
                }
            }
            else if (!_executer.IsMyTurn() && turnsManager.StepTarget.IsPlayer == _executer.IsPlayer)
            {
                // The method refuses during a teammate's step.
                _error = "We don't want to use Teleport skill in an ally turn";
                return teleportPosition;
            }
        }

        int skillLevel = _executer.HasData() ? _executer.Data.GetSkillLevel(_skill.ID()) : 0;
        // For example, an area of 5 at this level allows landing up to 4 hexes away.
        int maximumMovementPoints = (int)_skill.GetArea(skillLevel) - 1; //-1 because only after this amount of points the fighter can get some favorable advantage
        if (fleeSkill)
        {
            HexCoord targetTile = default(HexCoord);
            AbstractFighter fighterToFlee = null;
            bool attackFleeingTarget = false;
            // The executer's AI picks a flee cell within teleport range. The tile is used even
            // when none is found, with _error set.
            bool hasFoundAnyExecuterFloorMovementCell = _executer.MyAI.GetTargetCell(maximumMovementPoints, 1, true, true, ref targetTile, ref fighterToFlee, ref attackFleeingTarget, null);
            if (!hasFoundAnyExecuterFloorMovementCell)
            {
                _error = "No cell found when flee";
            }

            teleportPosition = targetTile.Position3D();
        }
        else
        {
            // An approach is refused without attack points.
            if (attackPoints == 0)
            {
                _error = "Conditions aren't good to do a flee, but the executer doesn't have attack points, Teleport shouldn't be used.";
                return teleportPosition;
            }
            bool backPositionFound = false;

            //First we get and enemy, and sees if we can jump to the straight direction from this enemy
            foreach (AbstractFighter enemy in playerTeam)
            {
                // The target is the hex one step behind the enemy, 180 degrees from its facing.
                // The first such hex that is inside the grid, accessible, NORMAL and within
                // teleport range wins.
                HexCoord hexEnemyBehind = GFFGrid.GetHexForwardPoint(enemy.transform, enemy.GetPoint(), 180.0f, 1.0f);
                if (!grid.IsInsideGrid(hexEnemyBehind))
                {
                    continue;
                }
                GFFGridCell cell = grid.GetCell(hexEnemyBehind);
                if (cell.IsAccessible() && cell.celltype == GFFGridCell.CellTypes.NORMAL)
                {
                    int distance = HexCoord.Distance(hexEnemyBehind, _executer.GetPoint());
                    if (distance <= maximumMovementPoints)
                    {
                        teleportPosition = hexEnemyBehind.Position3D();
                        backPositionFound = true;
                        break;
                    }
                }
            }

            if (!backPositionFound)
            {
                HexCoord hexTargetBannerPosition = default(HexCoord);
                AbstractFighter enemyForHexCoord = null;
                bool isThereAnyFleeFound = false;
                int maximumMovementPointsCell = _executer.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
                // Fallback: the executer's AI picks a cell within teleport range, using its
                // remaining movement points.
                bool hasFoundAnyCell = _executer.MyAI.GetTargetCell(maximumMovementPoints, maximumMovementPointsCell, false, false, ref hexTargetBannerPosition, ref enemyForHexCoord, ref isThereAnyFleeFound, null);
                if (!hasFoundAnyCell)
                {
                    _error = string.Format("No cell found to jump when backPositionFound:{0}", backPositionFound);
                }
                else
                {
                    int _attackRange = (int)_executer.GetStatValue(StatType.ATTACK_RANGE);
                    AbstractFighter[] fightersInAttackRange = CombatManager.Instance.Grid.InAttackRange(hexTargetBannerPosition, _attackRange, _executer.IsPlayer);
                    // When fighters are in attack range of the found cell, an error is set and the
                    // position stays unchanged.
                    if (fightersInAttackRange != null && fightersInAttackRange.Length > 0)
                    {
                        _error = string.Format("No need to use this skills because i can reach an enemy by walk");
                    }
                    else
                    {
                        teleportPosition = hexTargetBannerPosition.Position3D();
                    }
                }
            }
        }

        // This check covers every branch, including the Vector3.zero default. A landing hex 0 or 1
        // hex away sets an error: for example, distance 1 is discarded and distance 2 passes.
        int teleportPositionDistanceFromMe = HexCoord.Distance(_executer.GetPoint(), HexCoord.AtPosition(teleportPosition));
        if (teleportPositionDistanceFromMe < 2)
        {
            _error = string.Format("Discarting this skill because the position is very near");
        }


        return teleportPosition;
    }

    #endregion Methods
}

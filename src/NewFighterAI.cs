using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zalrinix.Hexagons;

public class NewFighterAI : MonoBehaviour {

    #region Constants
    /// <summary>
    /// Cap on path length when scoring distance; a missing path also counts as this value. Scores
    /// use the factor 1 - length / 15, so a 5-cell path gives 0.667 and a 15-cell or missing path
    /// gives 0.
    /// </summary>
    private const float MAX_PATH_DISTANCE = 15;
    #endregion 

    /// <summary>
    /// Stream id passed to CombatRandom, so this class draws its tie-breaking numbers from its own
    /// named sequence.
    /// </summary>
    public static string seedID = "NewFighterAI";

    [Tooltip("Weights for attacking behaviour")]
    public AIWeightsTableSO attackWeightsTable;
    [Tooltip("Weights for flee behaviours. In some fighters, it can be the same as attackWeights")]
    public AIWeightsTableSO fleeWeightsTable;

    //Related to the fighter
    protected AbstractFighter myAbstractFighter;
    //Related to the grid
    protected GFFGrid myGrid;
    //Priority enemy
    protected List<AbstractFighter> m_priorityEnemies = new List<AbstractFighter>();
    //Priority position
    protected HexCoord priorityPosition = new HexCoord(-999, -999);
    /// <summary>
    /// Sentinel meaning "no priority position". Any cell other than (-999, -999) counts as set.
    /// </summary>
    private HexCoord defaultPriorityPosition = new HexCoord(-999, -999);

    /// <summary>
    /// Candidate cells from the last GetTargetCell call. After that call they include the fighter's
    /// own cell as the last element.
    /// </summary>
    private HexPathNode[] m_selectTargetCandidatePoints;

    public HexPathNode[] SelectTargetCandidatePoints
    {
        get
        {
            return m_selectTargetCandidatePoints;
        }

        set
        {
            m_selectTargetCandidatePoints = value;
        }
    }

    /// <summary>
    /// This method is called from grideffects. Initialize the fighter and set the grid
    /// </summary>
    /// <param name="_grid">The grid</param>
    public void Initialize(GFFGrid _grid)
    {
        myAbstractFighter = GetComponent<AbstractFighter>();
        myGrid = _grid;
    }


    /// <summary>
    /// Estimates the location this fighter should move to. This works by assigning weights to each cell (based on grid context) and using the
    /// weights to nudge the movement in a given direction.
    /// </summary>
    /// <param name="_movementPoints">This fighter movement ammount.</param>
    /// <param name="_nearEnemyMovementCost">This fighter's near enemy movement cost</param>
    /// <param name="_flee">Weather the fighter has to flee or not</param>
    /// <param name="_forceFlee">Force the fighter to flee no matter the situation</param>
    /// <param name="_selectedPoint">The point the fighter selects to move to</param>
    /// <param name="_favouriteEnemy">The enemy that would interest me most to kill from this point</param>
    /// <param name="_perfectLocation">if the fighter is in a perfect location</param>
    /// <returns>false if there is no grid or no candidate cell to move to</returns>
    public bool GetTargetCell(int _movementPoints, int _nearEnemyMovementCost, bool _flee, bool _forceFlee,ref HexCoord _selectedPoint, ref AbstractFighter _favouriteEnemy, ref bool _perfectLocation, AIWeightsTableSO customWeightsTable = null) {

		// Without a grid no cell can be chosen, and the out values stay as the caller passed them.
		if (myGrid == null)
			return false;

        // if I have a priority position I always take it
        if (priorityPosition != defaultPriorityPosition) {
            _selectedPoint = priorityPosition;
            if (myAbstractFighter.GetPoint() == _selectedPoint)
                _perfectLocation = true;
        } else {
            // The fighter cache is switched on for the weighting pass. Every exit from this branch
            // must switch it off again, including the early return below.
            CombatManager.Instance.ToggleCachePlayerAndEnemyFighters(true);
			
			//If we are in combat we try to find an emplacement to move to.
			m_selectTargetCandidatePoints = null;
            m_selectTargetCandidatePoints = myGrid.StartSelectingCell(myAbstractFighter, _movementPoints, Color.green * 0.5f, _nearEnemyMovementCost, false);
            if (m_selectTargetCandidatePoints == null || (m_selectTargetCandidatePoints != null && m_selectTargetCandidatePoints.Length == 0)) {
                CombatManager.Instance.ToggleCachePlayerAndEnemyFighters(false);
				
                return false;
			}
            // The current cell is appended last, so staying put is always a candidate even if cell
            // selection left it out.
            m_selectTargetCandidatePoints = IncludeFighterPoint(m_selectTargetCandidatePoints);

            AIWeightsTableSO weightsTableToUse = null;
            if (customWeightsTable != null) {
                weightsTableToUse = customWeightsTable;
            } else {
                int attackPoints = myAbstractFighter.GetConsumableStatPoints(StatType.ATTACK_POINTS);
                bool isMyTurn = !myAbstractFighter.IsMyTurn();
                bool isTheNext = CombatManager.Instance.TurnsManager.IAmTheNext(myAbstractFighter);
                // Flee is forced, or requested when there are no attack points left and both turn
                // checks come out false. Otherwise the attack table is used.
                bool flee = _forceFlee || (_flee && attackPoints == 0 && !isMyTurn && !isTheNext);
                weightsTableToUse = !flee ? attackWeightsTable : fleeWeightsTable;
            }

            AbstractFighter[] enemiesInScene = CombatManager.Instance.GetFighters(!myAbstractFighter.IsPlayer, null, false, true);
			List<AbstractFighter> availableFighters = new List<AbstractFighter>(enemiesInScene.Where(x => !x.Ignore()));
            // Ignored enemies are kept apart and only used below as a last resort target set.
            List<AbstractFighter> ignoredFighters = new List<AbstractFighter>(enemiesInScene.Where(x => x.Ignore()));

            bool showGrid = false;
            bool pathFound = false;
            // First pass respects other fighters as obstacles.
            List<float> positiveWeights = GetPositiveWeights(m_selectTargetCandidatePoints, weightsTableToUse, availableFighters, false, out showGrid, out pathFound);
            // If no enemy could be reached, retry while letting paths pass through fighters.
            if (!pathFound && availableFighters.Count > 0)
                positiveWeights = GetPositiveWeights(m_selectTargetCandidatePoints, weightsTableToUse, availableFighters, true, out showGrid, out pathFound);
            // When no visible enemy is attackable from any candidate, ignored enemies are scored
            // instead. They pass through fighters only if the earlier passes found no path.
            if (!showGrid && ignoredFighters.Count > 0) {
                bool passThroughFighters = !pathFound;
                positiveWeights = GetPositiveWeights(m_selectTargetCandidatePoints, weightsTableToUse, ignoredFighters, passThroughFighters, out showGrid, out pathFound);
            }
            // Left empty when nothing is attackable. GetCellFromWeights then treats every negative
            // weight as 0.
            List<float> negativeWeights = new List<float>(positiveWeights.Count);
            if (showGrid)
                negativeWeights = GetNegativeWeights(m_selectTargetCandidatePoints, weightsTableToUse);

            _selectedPoint = GetCellFromWeights(m_selectTargetCandidatePoints, positiveWeights, negativeWeights, ref _perfectLocation);

	        CombatManager.Instance.ToggleCachePlayerAndEnemyFighters(false);
		}


		// Runs for both the priority-position branch and the weighted branch, so a target is
		// chosen for whichever cell was picked.
		_favouriteEnemy = GetFavouriteEnemy(_selectedPoint, myAbstractFighter.IsPlayer);

		return true;

	}

    /// <summary>
    /// Determines the cell with most weight.
    /// </summary>
    /// <returns>Position of the target cell.</returns>
    /// <param name="_pointsToEvaluate">Points to evaluate.</param>
    /// <param name="_positiveWeights">Positive weights for each target point.</param>
    /// <param name="_negativeWeights">Negative weights for each target point.</param>
    /// <param name="_perfectLocation">If set to <c>true</c> perfect location.</param>
    public HexCoord GetCellFromWeights(HexPathNode[] _pointsToEvaluate, List<float> _positiveWeights, List<float> _negativeWeights, ref bool _perfectLocation) {

        HexCoord targetCellPos = myAbstractFighter.GetPoint();

        //I add the weights that each point has
        List<float> finalWeights = new List<float>(_pointsToEvaluate.Length);
        int negativeWeightsCount = _negativeWeights.Count;
        for (int i = 0; i < _pointsToEvaluate.Length; i++) {
            float positiveWeight = _positiveWeights[i];
            // The negative list must either be empty or match the candidate count index for index.
            float negativeWeight = negativeWeightsCount <= 0 ? 0 : _negativeWeights[i];
            finalWeights.Add(positiveWeight + negativeWeight);
        }

        //Get the biggest weight
        float maxWeightValue = float.MinValue;
        for (int i = 0; i < finalWeights.Count; i++) {
            if (finalWeights[i] > maxWeightValue) {
                maxWeightValue = finalWeights[i];
            }
        }

        //Get all the locations that have that weight
        List<HexCoord> possibleTargets = new List<HexCoord>();
        bool isTargetMyFighterLocation = false;
        float minDistance = float.MaxValue;
        for (int i = 0; i < finalWeights.Count; i++) {
            if (finalWeights[i] == maxWeightValue) {
                HexCoord potentialPosition = _pointsToEvaluate[i].Location;
                float distanceToMyFighter = HexCoord.Distance(myAbstractFighter.GetPoint(), potentialPosition);
                //if the candidate cell is my current location then we have a winner!
                if (myAbstractFighter.GetPoint() == potentialPosition) {
                    isTargetMyFighterLocation = true;
                    _perfectLocation = true;
                    targetCellPos = potentialPosition;
                    break;
                } else {
                    possibleTargets.Add(potentialPosition);
                    // I want the locations with the shortest path
                    if (distanceToMyFighter <= minDistance) 
                        minDistance = distanceToMyFighter;                    
                }
            }    
        }
        DrawCellsWeights(finalWeights, _pointsToEvaluate);

		// Reaching here means at least one non-current cell had the top score, so possibleTargets
		// is non-empty for the random pick.
		if (isTargetMyFighterLocation == false) {
            // we clear all locations that areg not near the shortest path
            for (int i = 0; i < possibleTargets.Count; i++) {
                float distanceToMyFighter = HexCoord.Distance(myAbstractFighter.GetPoint(), possibleTargets[i]);
                if (distanceToMyFighter > minDistance) {
                    // Removing in place, so the index is stepped back to avoid skipping the
                    // shifted element.
                    possibleTargets.RemoveAt(i);
                    i--;                    
                }
            }
            //if I have various candidates I take one randomly to avoid the case where two of us are searching identical patterns and trying ot acces the same locations
            int randomIndex = CombatRandom.Range(seedID, 0, possibleTargets.Count, name + " GetCellFromWeights");
            targetCellPos = possibleTargets[randomIndex];		
        }

        myGrid.GetCell(targetCellPos).Color = Color.magenta;
        return targetCellPos;

    }
		
    /// <summary>
    /// Determines the cell with most weight.
    /// </summary>
    /// <returns>Position of the target cell.</returns>
    /// <param name="_attackRadius">Attack radius</param>
    /// <param name="_attackDistance">Attack distance from self</param>
    /// <param name="_attackRange">Attack base range</param>
    public HexCoord SelectBestPointToAttack(int _attackRadius, int _attackDistance, int _attackRange, AbstractFighter[] _enemiesInRange, bool _canIgnoreSomeEnemies = true) {
        //Distance I can move

        //Habrá qué analizar todas las distancias, de dónde?
        //Del rango máximo de ataque que tenia medido (medido desde la localización actual del fighter)

        float maxWeight = 0;
        HexCoord posWeighted = myAbstractFighter.GetPoint();
        // Only counted while ignoring is allowed, so the retry below, which passes false, can
        // recurse at most once.
        int ignoredEnemies = 0;
        //Comprobamos todos los puntos según el rango de ataque máximo
        foreach (HexCoord point in HexKit.Ring(myAbstractFighter.GetPoint(), _attackRange, 0)) {
            //Aquí tengo la posición de todos los puntos alrededor del fighter calculados por los puntos necesarios para llegar a él.
            //Al menos, al máximo rango posible.
            //Si no es válida no seguimos
            if (!myGrid.IsInsideGrid(point))
                continue;

            float pointWeight = 0f;
            AbstractFighter[] fightersToAttackFromThisPoint = myGrid.GetEnemiesInAttackArea(_attackRadius, _attackDistance, point, myAbstractFighter);
            if (fightersToAttackFromThisPoint != null && fightersToAttackFromThisPoint.Length > 0) {
                foreach (AbstractFighter fighterToAttack in fightersToAttackFromThisPoint) {
                    if (fighterToAttack == null)
                        continue;

                    AbstractFighter priorityEnemy = GetPriorityEnemyIfSet();
                    //If we are going to ignore him just ignore him!
                    if (_canIgnoreSomeEnemies && fighterToAttack.Ignore() && fighterToAttack != priorityEnemy) {
                        ignoredEnemies++;
                        continue;
                    }

                    // Base score of 50 per hittable enemy, plus 9999 for the priority enemy and
                    // 100 for a backstab on a non-banner.
                    pointWeight += 50;

                    if (priorityEnemy != null && priorityEnemy == fighterToAttack)
                        pointWeight += 9999;

                    if (!fighterToAttack.IsBanner && fighterToAttack.IsBack(myAbstractFighter)) {
                        pointWeight += 100;
                    }
                        
                    //I check all possible points I can attack and I take into account who will receive more damage (the weakest)
                    pointWeight += GetEnemyQualityWeight(point, fighterToAttack, attackWeightsTable);
                }
            }

            // maxWeight starts at 0, so cells where nothing scores never replace the current cell.
            if (pointWeight > maxWeight) {
                maxWeight = pointWeight;
                posWeighted = point;
            }


            // UI

            GFFGridCell cell = myGrid.GetCell(point);
            cell.cellText.text = pointWeight.ToString();

        }



        // Nothing worth attacking around: retry counting ignored enemies, or else head for the
        // nearest non-ignored enemy's cell.
        if (posWeighted == myAbstractFighter.GetPoint()) {
            if (ignoredEnemies > 0) {
                posWeighted = SelectBestPointToAttack(_attackRadius, _attackDistance, _attackRange, _enemiesInRange, false);           
            } else {
                AbstractFighter fighter = GetNearestEnemyExludingIgnoredOnes(_enemiesInRange);
                if (fighter != null)
                    posWeighted = fighter.GetPoint();
            }
        }



        return posWeighted;
    }

    #region Priority enemy & point methods
    /// <summary>
    /// Set the priority enemy for this fighter
    /// </summary>
    /// <param name="_enemy">Prioriraty enemy</param>    
    public void SetPriorityEnemy(AbstractFighter _enemy, bool isSkill = true) {
        if (isSkill)
        {
            if (m_priorityEnemies.Contains(_enemy))
            {
                m_priorityEnemies.Remove(_enemy);
            }
            m_priorityEnemies.Add(_enemy);
        }
        else if (!m_priorityEnemies.Contains(_enemy))
        {
            m_priorityEnemies.Insert(0, _enemy);
        }

        if (_enemy != null)
            _enemy.MyLifeModule.OnKill -= HandlePriorityEnemyKilled;
    }

    public void RemoveEnemyPriority(AbstractFighter enemy)
    {
        if (m_priorityEnemies.Contains(enemy))
        {
            m_priorityEnemies.Remove(enemy);
        }
    }

    void HandlePriorityEnemyKilled(GameObject _who) {
        RemoveEnemyPriority(_who.GetComponent<AbstractFighter>());
    }

    /// <summary>
    /// Set the priority position for this point. This is a position where
    /// this fighter wants to be.
    /// </summary>
    /// <param name="_priorityPosition">Priority Position</param>
    [System.Obsolete("No skill is using this feature now. Can be unssuported")]
    public void SetPriorityPosition(HexCoord _priorityPosition) {
        priorityPosition = _priorityPosition;
    }

    /// <summary>
    /// Remove the priority position.
    /// </summary>
    [System.Obsolete("No skill is using this feature now. Can be unssuported")]
    public void UnselectPriorityPosition() {
        priorityPosition = defaultPriorityPosition;
    }

    /// <summary>
    /// Returns if there is or not a priority position set
    /// </summary>
    [System.Obsolete("No skill is using this feature now. Can be unssuported")]
    public bool HasPriorityPointSelected() {
        return priorityPosition != defaultPriorityPosition;
    }

    /// <summary>
    /// Returns the enemy at the end of the list. A null or dead entry there is removed and null is
    /// returned for this call, so the next entry becomes active only on the following call.
    /// </summary>
    public AbstractFighter GetPriorityEnemyIfSet() 
    {
        AbstractFighter actualPriorityEnemy = null;

        if (m_priorityEnemies.Count > 0)
        {
            int lastPossitionInArray =  m_priorityEnemies.Count - 1;
            actualPriorityEnemy = m_priorityEnemies[lastPossitionInArray];

            if (actualPriorityEnemy == null || actualPriorityEnemy.IsDead()) 
            {
                m_priorityEnemies.RemoveAt(lastPossitionInArray);
                actualPriorityEnemy = null;
            }
        }

        return actualPriorityEnemy;
    }
    #endregion

    #region Positive weights
    /// <summary>
    /// Returns one score per candidate, in the same order. It also reports whether any enemy is
    /// attackable from some candidate and whether a path to any enemy exists.
    /// </summary>
    public List<float> GetPositiveWeights(HexPathNode[] _pointsToEvaluate, AIWeightsTableSO _weightsTable, List<AbstractFighter> _enemies,
                                  bool _passThroughFighters, out bool _enemiesCanBeAttacked, out bool _pathFoundToEnemy)
    {
        List<float> weights = new List<float>(_pointsToEvaluate.Length);
        Dictionary<AbstractFighter, HexPathNode[]> paths = new Dictionary<AbstractFighter, HexPathNode[]>();
        _enemiesCanBeAttacked = false;
        _pathFoundToEnemy = false;

        HexPathNode[] path;

        int minPath = int.MaxValue;
        AbstractFighter nearestEnemy = null;

        for (int i = 0; i < _enemies.Count; i++) {
            AbstractFighter enemy = _enemies[i];
            path = null;
            if (!paths.ContainsKey(enemy)) {
                int distance = HexCoord.Distance(myAbstractFighter.GetPoint(), enemy.GetPoint());
                int pathLength = 0;
                bool pathFound = false;

                // Adjacent enemies count as reached with length 1 and skip A*. Their stored path
                // stays null.
                if (distance == 1) {
                    pathFound = true;
                    pathLength = 1;
                } else {
                    path = myGrid.GetAStarPath(myAbstractFighter, myAbstractFighter.GetPoint(), enemy.GetPoint(), myAbstractFighter.IsPlayer, Color.cyan,
                                                          (int)myAbstractFighter.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST), _passThroughFighters,
                                                          _passThroughFighters, false, true);
                }

                if (path != null) {
                    pathLength = path.Length;
                    pathFound = true;
                    _pathFoundToEnemy = true;
                }

                paths.Add(enemy, path);

                // nearestEnemy is set whenever any enemy was reached, so it is non-null whenever
                // some stored path is non-null.
                if (pathFound && pathLength < minPath) {
                    minPath = pathLength;
                    nearestEnemy = enemy;
                }
            } else
                path = paths[enemy];
        }

        float[] weightsForEnemy = new float[_enemies.Count];
        float[] weightsIfIGoToEnemy = new float[_enemies.Count];
        float[] weightsForAttackThisEnemy = new float[_enemies.Count];
        float[] weightsForBackstab = new float[_enemies.Count];

        int attackRadius = (int)myAbstractFighter.GetStatValue(StatType.ATTACK_RADIUS);

        for (int i = 0; i < _pointsToEvaluate.Length; i++) {
            HexCoord position = _pointsToEvaluate[i].Location;
            GFFGridCell cell = myGrid.GetCell(position);

            int finalSelectedEnemyIndex = -1;
			float bestWeight = float.MinValue;
            for (int j = 0; j < _enemies.Count; j++) {
                AbstractFighter enemy = _enemies[j];

                HexPathNode[] otherPath = paths[enemy];
                int minimumPathLengthToAvoidPathCheck = 6;
                // Enemies more than 6 path cells away are scored as if they were the nearest
                // reachable enemy, so far targets do not pull the fighter away from close ones.
                if (otherPath != null && otherPath.Length > minimumPathLengthToAvoidPathCheck)
                    enemy = nearestEnemy;

                weightsIfIGoToEnemy[j] = GetWeightForDistanceToEnemy(position, enemy, _weightsTable, _passThroughFighters);
                weightsForAttackThisEnemy[j] = GetWeightsForAttackToEnemy(position, enemy, _weightsTable);
                if (!_enemiesCanBeAttacked && weightsForAttackThisEnemy[j] > 0)
                    _enemiesCanBeAttacked = true;

                float _weightsForBackstab = GetWeightsForBackstab(position, enemy, (weightsForAttackThisEnemy[j] > 0), _weightsTable);
                weightsForBackstab[j] = _weightsForBackstab;
                //I add all the weights resulting from trying to attack this enemy from this point
                float addedWeights = (weightsIfIGoToEnemy[j] + weightsForAttackThisEnemy[j] + weightsForBackstab[j]);

                weightsForEnemy[j] = addedWeights;

				if(bestWeight < addedWeights)
				{
					bestWeight = addedWeights;
					finalSelectedEnemyIndex = j;
				}
            }
			

			// Area attackers sum the scores for all enemies, favouring cells near groups.
			// Single-target attackers keep only the best enemy's score.
			if(attackRadius > 0) {
				float finalWeight = 0;
				for(int drawNum = 0; drawNum < weightsForEnemy.Length; drawNum++) {
					float weight = weightsForEnemy[drawNum];
					finalWeight += weight;
				}
				weights.Add(finalWeight);
			} else {
				weights.Add(bestWeight);
			}
        }

        return weights;
    }

    public float GetWeightForDistanceToEnemy(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weightsTable, bool _passThroughFighters) {
        float distanceWeight = 0f;
        //Go to the nearest enemy
        float distance = 0f;
        // Adjacency counts as distance 0, giving the full factor of 1.
        if (HexCoord.Distance(_pointToEvaluate, _enemy.GetPoint()) == 1) {
            distance = 0;
        } else {
            var path = myGrid.GetAStarPath(myAbstractFighter, _pointToEvaluate, _enemy.GetPoint(), myAbstractFighter.IsPlayer, Color.cyan,
                                                      (int)myAbstractFighter.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST), _passThroughFighters,
                                                      _passThroughFighters, false, true);
            distance = path == null ? MAX_PATH_DISTANCE : path.Length;
        }
        float distanceWeightFactor = 1 - distance / MAX_PATH_DISTANCE;
        // Blends from 50 at the cap toward distanceToEnemy when adjacent; the enemy quality bonus
        // is scaled by the same factor.
        distanceWeight = Mathf.Lerp(50, _weightsTable.distanceToEnemy, distanceWeightFactor);

        float canAttackPointWeight = GetEnemyQualityWeight(_pointToEvaluate, _enemy, _weightsTable);
        distanceWeight += distanceWeightFactor * canAttackPointWeight;

        return distanceWeight;
    }

    /// <summary>
    /// With a priority enemy set, that enemy scores canBackstab and others score only by missing
    /// life. Without one, missing life, stun and being grounded all add.
    /// </summary>
    public float GetEnemyQualityWeight(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weightsTable) {
        float weight = 0;
        AbstractFighter priorityEnemy = GetPriorityEnemyIfSet();
        if (priorityEnemy != null && priorityEnemy == _enemy) {
            weight = _weightsTable.canBackstab;
        } else if (priorityEnemy != null && priorityEnemy != _enemy) {
            // Missing life fraction times enemyLife; a GetPercentage of 0.3 gives 0.7 * enemyLife.
            float enemyLifeWeight = (1 - _enemy.MyLifeModule.GetPercentage()) * _weightsTable.enemyLife;
            weight = enemyLifeWeight;
        } else {
            //Get the number of fighters in the enemy's team
            int enemiesInMyTeam = CombatManager.Instance.GetFighters(_enemy.IsPlayer).Length;
            float enemyLifeWeight = (1 - _enemy.MyLifeModule.GetPercentage()) * _weightsTable.enemyLife;
            //When the enemy is the last one of his team we don't care if he's stunned.
            float stunnedWeight = _enemy.IsConditionActive(DamageTypes.STUN) && enemiesInMyTeam > 1 ? _weightsTable.stunned : 0;
            float floorWeight = _enemy.IsGrounded() ? _weightsTable.ground : 0;

            weight = enemyLifeWeight + stunnedWeight + floorWeight;
        }

        return weight;
    }

    public float GetWeightsForAttackToEnemy(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weightsTable) {
        float weight = 0;
        int attackRange = (int)myAbstractFighter.GetStatValue(StatType.ATTACK_RANGE);
        int dstToMyFighter = HexCoord.Distance(_pointToEvaluate, _enemy.GetPoint());
        //If I can attack him, add the weight of this.
        if (dstToMyFighter != 0 && dstToMyFighter <= attackRange) {
            AbstractFighter priorityEnemy = GetPriorityEnemyIfSet();
            if (priorityEnemy != null && priorityEnemy == _enemy) {
                weight += _weightsTable.canBackstab;
            } else if (priorityEnemy != null && priorityEnemy != _enemy) {
                // Non-priority enemies are worth a quarter of the normal attack weight while a
                // priority enemy exists.
                weight += _weightsTable.canAttack / 4;
            } else {
                weight += _weightsTable.canAttack;
            }
        }
        return weight;
    }

    /// <summary>
    /// Scores standing directly behind the enemy, within attack range, along its facing. Nearer a
    /// backstab cell gets a smaller bonus by path length.
    /// </summary>
    public float GetWeightsForBackstab(HexCoord _pointToEvaluate, AbstractFighter _enemy, bool _iCanAttackEnemy, AIWeightsTableSO _weightsTable) {
        float weight = 0;
        //Get the enemy forward as HexCoord
        Vector2 forwardHex;
        Vector3 localEulerAngles = _enemy.MyTransform.localEulerAngles;
        forwardHex = GFFGrid.GetHexForwardDirection(localEulerAngles.y, 0);
        HexCoord enemyForward = new HexCoord((int)forwardHex.x, (int)forwardHex.y);
        int potentialAttackRange = (int)myAbstractFighter.GetStatValue(StatType.ATTACK_RANGE);
        //Comprobamos la mejor posición para hacer un backstap a este fighter
        for (int forward = potentialAttackRange; forward > 0; forward--) {
            HexCoord backstabPosition = _enemy.GetPoint() - (enemyForward.Scale(forward));
            bool insideGrid = myGrid.IsInsideGrid(backstabPosition);
            bool accesible = insideGrid && myGrid.GetCell(backstabPosition).IsAccessible(myAbstractFighter);
            if (!insideGrid || !accesible)
                continue;
            if (_pointToEvaluate == backstabPosition) {
                // Scales with how far back the cell is: range 3 at 2 cells gives 2/3 of
                // canBackstab.
                weight = (_weightsTable.canBackstab) * ((float)forward / (float)potentialAttackRange);
                break;
            } else if (_pointToEvaluate != backstabPosition) {
                // Only the first accessible backstab cell is pathed to, then the loop stops. With
                // range 3 and path length 4, the weight is nearBackstap / 4.
                if (_iCanAttackEnemy && _weightsTable.nearBackstap > 0) {
                    var path = myGrid.GetAStarPath(myAbstractFighter, _pointToEvaluate, backstabPosition, myAbstractFighter.IsPlayer, Color.clear, 1, false, false, false, false);
                    if (path == null)
                        weight = 0;
                    else if (path.Length == 0)
                        weight = 0;
                    else
                        weight = (1 / (float)path.Length) * _weightsTable.nearBackstap;
                    break;
                }
            }
        }

        AbstractFighter priorityEnemy = GetPriorityEnemyIfSet();
        if (priorityEnemy != null && _enemy == priorityEnemy) {
            // Priority enemy doubles the backstab score; other enemies are quartered.
            weight *= 2;
        } else if (priorityEnemy != null && _enemy != priorityEnemy) {
            weight /= 4;
        }
        return weight;
    }
    #endregion

    #region Negative weights

    /// <summary>
    /// Penalty score per candidate, same order as _pointsToEvaluate: exposure to enemy attacks,
    /// being closer than the fighter's own range, distance from the centre, and nearby walls or
    /// traps.
    /// </summary>
    public List<float> GetNegativeWeights(HexPathNode[] _pointsToEvaluate, AIWeightsTableSO _weightsTable) {
        //This list is going to have the same length as  _pointsToEvaluate
        List<float> weights = new List<float>(_pointsToEvaluate.Length);
        //Let's go weight by weight
        AbstractFighter[] enemiesInCombat = CombatManager.Instance.GetFighters(!myAbstractFighter.IsPlayer);
        for (int i = 0; i < _pointsToEvaluate.Length; i++) {
            HexCoord possiblePos = _pointsToEvaluate[i].Location;
            float totalWeightAsNegative = 0;
            float weightToReturn = 0;
            float weightNotBeingInPerfectRange = 0;
            float distanceFromCenterWeight = 0;

            for (int j = 0; j < enemiesInCombat.Length; j++) {
                AbstractFighter enemy = enemiesInCombat[j];
                if (enemy.Ignore())
                    continue;
                //Get the weight of being attacked from this point
                var weightIfAttacked = GetWeightIfAttacked(possiblePos, enemy, _weightsTable);
                // Danger and range penalties share one accumulator; both add to the total the same
                // way.
                weightNotBeingInPerfectRange += weightIfAttacked;

                var notInPerfectRangeWeight = GetNonInPerfectRangeWeight(possiblePos, enemy, _weightsTable);
                weightNotBeingInPerfectRange += notInPerfectRangeWeight;
            }

            distanceFromCenterWeight = GetDistanceFromCenterWeight(possiblePos, _weightsTable);
            float wightTraps = GetWeightForTraps(possiblePos, _weightsTable);

            weightToReturn = totalWeightAsNegative + weightNotBeingInPerfectRange + distanceFromCenterWeight + wightTraps;
            weights.Add(weightToReturn);
        }

        return weights;
    }

    private float GetNonInPerfectRangeWeight(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weightsTable) {
        int attackRange = (int)myAbstractFighter.GetStatValue(StatType.ATTACK_RANGE);
        int dstToMyFighter = HexCoord.Distance(_pointToEvaluate, _enemy.GetPoint());
        float weight = 0;
        //If I don't attack the player in this point, I don't want to be in range to get attacked by that fighter.
        if (dstToMyFighter != 0 && dstToMyFighter < attackRange) {
            weight = _weightsTable.notInPerfectRange;
        }
        return weight;
    }

    /// <summary>
    /// Scales distanceToCenter by how far the cell is from the origin relative to the grid's
    /// maximum; 3 of 6 gives half.
    /// </summary>
    private float GetDistanceFromCenterWeight(HexCoord _pointToEvaluate, AIWeightsTableSO _weights) {
        //Get the number of casilas in this range
        float maxDistance = myGrid.GetMaxDistance();
        float myDist = HexCoord.Distance(_pointToEvaluate, HexCoord.origin);
        float posPercentage = myDist / maxDistance;
        float weight = 0;
        // The origin itself always scores 0.
        if (myDist == 0) {
            weight = 0;
        } else {
            weight = posPercentage * _weights.distanceToCenter;
        }
        return weight;
    }

	private float GetWeightIfAttacked(HexCoord _pointToEvaluate, AbstractFighter _enemy, AIWeightsTableSO _weights) {
		float weight = 0;
		int myDistanceToEnemy = HexCoord.Distance(_pointToEvaluate, _enemy.GetPoint());
		int enemyAttackRange = (int)_enemy.GetStatValue(StatType.ATTACK_RANGE);
		if (myDistanceToEnemy > 0 && myDistanceToEnemy <= enemyAttackRange) {
			weight = _weights.canBeAttacked;

			// Facing exposure is only checked for the fighter's current cell, since that is the
			// only position whose facing is known.
			if (_pointToEvaluate == myAbstractFighter.GetPoint()) {
				HexCoord forwardCoord = GFFGrid.GetHexForwardPoint(myAbstractFighter.MyTransform, myAbstractFighter.GetPoint(), 180f, enemyAttackRange);
				if (forwardCoord == _enemy.GetPoint()) {
					weight += _weights.canBeBackstabed;
				}
			}

		}

		return weight;
	}

    public float GetWeightForTraps(HexCoord _pointToEvaluate, AIWeightsTableSO _weights) {
        float weight = 0f;
        IEnumerable<HexCoord> neighbors = _pointToEvaluate.Neighbors();

        // Each neighbouring wall or trap adds its weight again, so cells touching several score
        // more.
        foreach (HexCoord neighbor in neighbors) {
            if (!myGrid.IsInsideGrid(neighbor))
                continue;

            GFFGridCell cell = myGrid.GetCell(neighbor);

            if (cell.celltype == GFFGridCell.CellTypes.WALL) {
				weight += _weights.nearAWall;
			}
			else if (cell.celltype == GFFGridCell.CellTypes.TRAP_CANT_STAY || cell.celltype == GFFGridCell.CellTypes.TRAP_STAY || cell.celltype == GFFGridCell.CellTypes.CLIFF) {
				weight += _weights.nearATrap;
			}
		}

		return weight;
	}
    #endregion

	private HexPathNode[] IncludeFighterPoint(HexPathNode[] _source) {
		HexPathNode[] targetPointsIncludingMyPoint = new HexPathNode[_source.Length + 1];
		System.Array.Copy(_source, targetPointsIncludingMyPoint, _source.Length);
        // Cost 0 node for the fighter's own cell, appended after all selected cells.
        HexPathNode point = new HexBRPQNode(myAbstractFighter.GetPoint(), 0, 1, null);
		targetPointsIncludingMyPoint[_source.Length] = point;
		return targetPointsIncludingMyPoint;
	}

    #region Utils
    public void DrawCellsWeights(List<float> _weights, HexPathNode[] _candidateHexPoints) {
        if (!myGrid.showGrid)
            return;
        for (int i = 0; i < _candidateHexPoints.Length; i++) {
            GFFGridCell cell = myGrid.GetCell(_candidateHexPoints[i]);
            cell.DrawWeight(_weights[i]);
        }
    }

    private AbstractFighter GetFavouriteEnemy(HexCoord _bestPoint, bool _isPlayer) {
        float maxWeightToAttack = float.MinValue;
        AbstractFighter favouritePlayerToAttackFromThisPoint = null;
        var allEnemies = CombatManager.Instance.GetFighters(!_isPlayer);
        foreach (AbstractFighter enemy in allEnemies) {
            if (enemy.Ignore())
                continue;

            float weightAttackingThisEnemy = GetWeightsForAttackToEnemy(_bestPoint, enemy, attackWeightsTable);
            // Only enemies attackable from the chosen cell compete. If none are, the nearest
            // non-ignored enemy is returned, which may be null.
            if (weightAttackingThisEnemy == 0)
                continue;
            
            float weightAttackingThisEnemyByQuality = GetEnemyQualityWeight(_bestPoint, enemy, attackWeightsTable);
            weightAttackingThisEnemyByQuality += weightAttackingThisEnemy;
            if (weightAttackingThisEnemyByQuality > maxWeightToAttack) {
                maxWeightToAttack = weightAttackingThisEnemyByQuality;
                favouritePlayerToAttackFromThisPoint = enemy;
            }
        }

        if (favouritePlayerToAttackFromThisPoint == null) {          
            favouritePlayerToAttackFromThisPoint = GetNearestEnemyExludingIgnoredOnes(allEnemies);           
        }
        return favouritePlayerToAttackFromThisPoint;
    }

    public AbstractFighter GetNearestEnemyExludingIgnoredOnes(AbstractFighter[] _enemies)
    {
        // Filters a copy, so the caller's array is left unchanged.
        _enemies = System.Array.FindAll(_enemies, x => { return !x.Ignore(); });
        return myGrid.GetNearestEnemy(myAbstractFighter, _enemies);
    }

    #endregion
}

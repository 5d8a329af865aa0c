/*
 * Plants a banner on a target hex, and every opposing AI treats the banner's fighter as its
 * priority enemy until the action ends; it also scores hexes so the AI can choose where to plant
 * it. StartExecutingAction spawns the banner, sets the priorities and subscribes to banner, death,
 * combat and skill events, and most of those handlers end the action. EndAction clears the
 * priorities and removes the banner unless an attack already destroyed it.
 * GetAISkillPositionForFloorSkills picks a cell and EvaluateWeightForAI scores one, and both use
 * GetPositionWeight, which counts allies inside the banner area and enemies able to reach the
 * cell.
 */
using DG.Tweening;
using Zalrinix.Hexagons;
using UnityEngine;

public class TargetBannerAction : ActionController
{
    #region Constants

    /// <summary>
    /// Health threshold compared with GetPercentage(): an ally below it near a moving enemy's
    /// destination counts as in danger, which switches the AI into the flee-placement branch.
    /// </summary>
    private const float AI_HEALTH_UMBRAL = 0.25f;
    /// <summary>
    /// Sentinel returned when no position is chosen; EvaluateWeightForAI maps it straight to
    /// int.MinValue.
    /// </summary>
    private static readonly Vector3 AI_INVALID_POSITION = new Vector3(-999.0f, -999.0f, -999.0f);
    private const string POSITION_ERROR_KEY = "SKILL_POSITION_ERROR";
    /// <summary>
    /// EvaluateWeightForAI rejects a placement once the executer's team already holds this many
    /// banners.
    /// </summary>
    private const int MAX_BANNERS = 1;

    #endregion Constants

    #region Exposed Attributes

    [SerializeField] TargetBanner m_targetBannerPrefab;
    /// <summary>
    /// Weights passed to the moving enemy's GetTargetCell when the AI places the banner in
    /// avoid-attack mode.
    /// </summary>
    [SerializeField] AIWeightsTableSO m_fleeWeightTable;

    #endregion Exposed Attributes

    #region Private Attributes

    /// <summary>
    /// Banner spawned by this action; its Fighter is given to enemies as priority target and later
    /// removed from them.
    /// </summary>
    private TargetBanner m_targetBannerInstance;
    /// <summary>
    /// Set when the banner is destroyed from outside, so that EndAction does not destroy it again.
    /// </summary>
    private bool m_destroyBecauseOfAttack;

    #endregion Private Attributes

    #region Methods

    /// <summary>
    /// Unsubscribes from the events this action listens to.
    /// </summary>
    void OnDestroy()
    {
        // Subscriptions are made in StartExecutingAction and released only here, so the handlers
        // that check HasFinished ignore events that arrive after the action has ended.
        TargetBanner.Destroyed -= BannerDestroyed;
        if (Executer != null)
        {
            Executer.MyLifeModule.OnKill -= MyLifeModuleOnOnKill;
        }

        CombatManager.OnCombatStarted -= CombatManager_CombatStarted;
        // Instance events are detached only while a manager instance exists.
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnLastDeathState -= OnOnLastDeathState;
            CombatManager.Instance.SkillsManager.OnSkillApplied -= CombatManager_Instance_SkillsManager_OnSkillApplied;
        }
    }

    /// <summary>
    /// Starts the executing action.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public override void StartExecutingAction(System.Action callback = null)
    {
        base.StartExecutingAction(callback);

        // The banner must exist before priorities are set, because the enemies are given its
        // Fighter.
        TargetBanner targetBannerInstance = InstantiateBanner();

        SetPriorityTargetOnEnemies(targetBannerInstance);

        PlayActionAnim(false);

        Executer.MyLifeModule.OnKill += MyLifeModuleOnOnKill;

        TargetBanner.Destroyed += BannerDestroyed;
        CombatManager.OnCombatStarted += CombatManager_CombatStarted;
        CombatManager.Instance.OnLastDeathState += OnOnLastDeathState;
        CombatManager.Instance.SkillsManager.OnSkillApplied += CombatManager_Instance_SkillsManager_OnSkillApplied;
    }

    /// <summary>
    /// This one is the one I should override, to handle the finishing of the action
    /// </summary>
    protected override void EndAction()
    {
        base.EndAction();

        if (m_targetBannerInstance != null)
        {
            // Each opposing fighter drops the banner's fighter as its priority target, which
            // undoes SetPriorityTargetOnEnemies.
            AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
            foreach (AbstractFighter enemy in enemies)
            {
                enemy.MyAI.RemoveEnemyPriority(m_targetBannerInstance.Fighter);
            }

            // When BannerDestroyed caused this end, the flag is set and the banner is left alone;
            // otherwise it is destroyed here.
            if (m_targetBannerInstance != null && !m_destroyBecauseOfAttack)
            {
                Object.Destroy(m_targetBannerInstance.gameObject);
            }
        }
    }

    public override string DoErrorsCheckBeforeApply()
    {
        string error = null;
        // Returns null when the placement is valid. Returns a localized error when the hex already
        // holds a banner or is occupied by the opposing side.
        HexCoord hex = HexCoord.AtPosition(TargetPosition);
        bool isBannerCell = TargetBanner.IsPositionOccupied(hex);
        GFFGridCell gridcell = CombatManager.Instance.Grid.GetCell(hex);
        bool isEnemyCell = gridcell.OccupiedBy(!Executer.IsPlayer, null);
        if (isBannerCell || isEnemyCell)
        {
            error = RebornLocalization.Get(POSITION_ERROR_KEY);
        }

        return error;
    }

    private void SetPriorityTargetOnEnemies(TargetBanner targetBanner)
    {
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
        foreach (AbstractFighter enemy in enemies)
        {
            // Runs at start and again on each combat start, so the enemies present at that point
            // also get the banner as their priority.
            enemy.MyAI.SetPriorityEnemy(targetBanner.Fighter);
        }
    }

    /// <summary>
    /// Uses one of two strategies. If an enemy has just started moving toward a spot within attack
    /// range of an ally below AI_HEALTH_UMBRAL, the banner goes to the cell that the moving enemy's
    /// AI selects with the flee weights. In every other case each grid cell is scored with
    /// GetPositionWeight and the best one wins.
    /// </summary>
    public override Vector3 GetAISkillPositionForFloorSkills(AbstractFighter _executer, AbstractFighter _triggerTarget, ActiveSkillSO _skill, SkillAIEvaluationTrigger _trigger, out string _error)
    {
        _error = null;
        Vector3 position = AI_INVALID_POSITION;
        bool avoidAttackMode = false;
        if (_trigger == SkillAIEvaluationTrigger.OnEnemyMovementStarted && _triggerTarget != null)
        {
            bool isEnemy = _triggerTarget.IsPlayer != _executer.IsPlayer;
            if (isEnemy)
            {
                MovementActionController movement = _triggerTarget.movingState.MovingActionController as MovementActionController;
                if (movement != null && movement.HasFinished() == false)
                {
                    // This position is provisional. The flee branch replaces it on success and
                    // keeps it, with an error, on failure; without an endangered ally the grid
                    // scan below overwrites it.
                    position = movement.TargetHextPoint.Position3D();
                    int _enemysAttackRange = (int)_triggerTarget.GetStatValue(StatType.ATTACK_RANGE);
                    AbstractFighter[] fightersInAttackRange = CombatManager.Instance.Grid.InAttackRange(movement.TargetHextPoint, _enemysAttackRange, !_executer.IsPlayer);
                    bool ally_in_danger = fightersInAttackRange != null ? System.Array.Exists(fightersInAttackRange, ally => ally.MyLifeModule.GetPercentage() < AI_HEALTH_UMBRAL) : false;
                    if (ally_in_danger)
                    {
                        avoidAttackMode = true;
                    }
                }
            }
        }

        if (avoidAttackMode && _triggerTarget != null)
        {
            //I should place it on afar to my target
            HexCoord hexTargetBannerPosition = HexCoord.origin;
            AbstractFighter enemyForHexCoord = null;
            bool isThereAnyFleeFound = false;
            // The moving enemy's own AI searches for the cell, with fixed arguments 3 and 2 and
            // the flee weights table.
            bool hasFoundAnyCell = _triggerTarget.MyAI.GetTargetCell(3, 2, true, true, ref hexTargetBannerPosition, ref enemyForHexCoord, ref isThereAnyFleeFound, m_fleeWeightTable);
            if (hasFoundAnyCell)
            {
                position = hexTargetBannerPosition.Position3D();
            }
            else
            {
                _error = "No flee point found to place the banner in avoidAttackMode";
            }
        }
        else
        {
            System.Collections.Generic.List<GFFGridCell> gridCells = CombatManager.Instance.Grid.listOfCells;

            TargetBanner targetBanner = m_targetBannerPrefab;
            // Skill level is 0 when the executer has no data. The level sets the banner area: for
            // example, an area of 2 lets allies up to 2 hexes away count.
            int skillLevel = _executer.HasData() ? _executer.Data.GetSkillLevel(_skill.ID()) : 0;
            int area = (int)targetBanner.GetBannerAreaBoostSkill().GetArea(skillLevel);

            AbstractFighter[] allies = CombatManager.Instance.GetFighters(_executer.IsPlayer);
            AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
            // Starting at the lowest values lets the first cell that scores above int.MinValue
            // become the best.
            int maximumWeight = int.MinValue;
            float minimumDistance = float.MaxValue;
            for (int i = 0; i < gridCells.Count; i++)
            {
                GFFGridCell cell = gridCells[i];
                float bestDistance = float.MaxValue;
                int positionWeight = GetPositionWeight(cell, _executer, area, allies, enemies, out bestDistance);

                // A cell replaces the current best if it scores higher, or scores the same and is
                // strictly closer on average.
                if (positionWeight > maximumWeight || (positionWeight == maximumWeight && bestDistance < minimumDistance))
                {
                    minimumDistance = bestDistance;
                    position = cell.hexCoord.Position3D();
                    maximumWeight = positionWeight;
                }
            }

            // If the value is still int.MinValue, no cell scored, for example when every cell is a
            // trap, a wall or fails the ally/enemy rules.
            if (maximumWeight == int.MinValue)
            {
                _error = "No valid position to place the banner";
            }
        }

        return position;
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        // This sentinel from GetAISkillPositionForFloorSkills means no placement was found.
        if (_position == AI_INVALID_POSITION)
        {
            return int.MinValue;
        }

        int weight = int.MinValue;
        // In the moving-enemy case the score is 2 only when an ally near the destination is below
        // AI_HEALTH_UMBRAL; otherwise it stays int.MinValue, and the banner count is not checked
        // here.
        if (_trigger == SkillAIEvaluationTrigger.OnEnemyMovementStarted && _triggerTarget != null)
        {
            bool isEnemy = _triggerTarget.IsPlayer != _executer.IsPlayer;
            if (isEnemy)
            {
                MovementActionController movement = _triggerTarget.movingState.MovingActionController as MovementActionController;
                if (movement != null && movement.HasFinished() == false)
                {
                    int _enemysAttackRange = (int)_triggerTarget.GetStatValue(StatType.ATTACK_RANGE);
                    AbstractFighter[] fightersInAttackRange = CombatManager.Instance.Grid.InAttackRange(movement.TargetHextPoint, _enemysAttackRange, !_executer.IsPlayer);
                    bool ally_in_danger = fightersInAttackRange != null ? System.Array.Exists(fightersInAttackRange, ally => ally.MyLifeModule.GetPercentage() < AI_HEALTH_UMBRAL) : false;
                    if (ally_in_danger)
                    {
                        weight = 2;
                    }
                }
            }
        }
        else
        {
            GFFGridCell goal_cell = CombatManager.Instance.Grid.GetCell(HexCoord.AtPosition(_position));
            int skillLevel = _executer.HasData() ? _executer.Data.GetSkillLevel(_activeSkill.ID()) : 0;
            int area = (int)m_targetBannerPrefab.GetBannerAreaBoostSkill().GetArea(skillLevel);
            AbstractFighter[] allies = CombatManager.Instance.GetFighters(_executer.IsPlayer);
            AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
            float distance = 0.0f;
            // Uses the same cell scoring as the placement search, then vetoes the cell if the team
            // already has MAX_BANNERS banners.
            weight = GetPositionWeight(goal_cell, _executer, area, allies, enemies, out distance);
            System.Collections.Generic.List<TargetBanner> banners = TargetBanner.GetBanners(_executer.IsPlayer);
            if (banners != null && banners.Count == MAX_BANNERS)
            {
                weight = int.MinValue;
            }
        }

        return weight;
    }

    /// <summary>
    /// Fires for any banner destroyed; the flag is set and the action ends only for its own banner.
    /// </summary>
    private void BannerDestroyed(TargetBanner destroyedBanner)
    {
        if (HasFinished())
        {
            return;
        }

        if (destroyedBanner == m_targetBannerInstance)
        {
            // The flag is set before EndAction so that EndAction skips destroying this banner.
            m_destroyBecauseOfAttack = true;
            EndAction();
        }
    }

    private void MyLifeModuleOnOnKill(GameObject who)
    {
        if (HasFinished())
        {
            return;
        }

        // A kill reported by the executer's life module ends the action, which clears the
        // priorities and destroys the banner.
        EndAction();
    }

    private void OnOnLastDeathState(bool _gameover, bool _surrender, bool _therearemorerounds)
    {
        if (HasFinished())
        {
            return;
        }

        // The last death state ends the action only when no further rounds follow.
        if (!_therearemorerounds)
        {
            EndAction();
        }
    }

    private void CombatManager_Instance_SkillsManager_OnSkillApplied(SkillScriptableObject _skill
                                                                           , ActionController _action
                                                                           , bool _isDuplicated
                                                                           , bool _interrupted
                                                                           , bool _inmediate)
    {
        // Another action of this same type from the same team ends this one, so the newer banner
        // takes over.
        if (_action.Executer.IsPlayer == Executer.IsPlayer
          && _action.GetType() == GetType() && _action != this)
        {
            EndAction();
        }
    }

    private void CombatManager_CombatStarted(CombatManager _manager)
    {
        if (HasFinished())
        {
            return;
        }

        // Priorities are re-applied for the fighters present when combat starts.
        SetPriorityTargetOnEnemies(m_targetBannerInstance);
    }

    private TargetBanner InstantiateBanner()
    {
        m_targetBannerInstance = Instantiate(m_targetBannerPrefab);

        HexCoord hex = HexCoord.AtPosition(TargetPosition);
        // The banner sits on corner 0 of the target hex at ground height, with the hex's 2D corner
        // x/y mapped to world x/z.
        Vector2 corner = hex.Corner(0);
        Vector3 cornerPosition = new Vector3(corner.x, 0, corner.y);

        m_targetBannerInstance.transform.position = cornerPosition;

        // The skill is read from the action context under the key "Skill". Its level (0 without
        // data) and the team are used to initialize the banner.
        ActiveSkillSO _skill = this.GetContextEntry<ActiveSkillSO>("Skill");
        int skillLevel = Executer.HasData() ? Executer.Data.GetSkillLevel(_skill.ID()) : 0;
        m_targetBannerInstance.Initialize(skillLevel, Executer.IsPlayer);

        return m_targetBannerInstance;
    }

    /// <summary>
    /// Scores a cell. Traps, walls, cells holding an enemy and unhelpful spots get int.MinValue;
    /// other cells get 0 or 1. Allies count when they are within bannerArea, and enemies count when
    /// their movement points reach the cell.
    /// </summary>
    private int GetPositionWeight(GFFGridCell cell, AbstractFighter executer, int bannerArea, AbstractFighter[] allies, AbstractFighter[] enemies, out float averageDistance)
    {
        // The value stays this large for rejected trap or wall cells, so those cells lose distance
        // ties.
        averageDistance = int.MaxValue;

        if (cell.IsATrap() || cell.celltype == GFFGridCell.CellTypes.WALL)
        {
            return int.MinValue;
        }

        int goalCellWeight = int.MinValue;
        float distanceSum = 0.0f;
        int count = 0;

        int i;
        AbstractFighter ally;

        // Allies
        for (i = 0; i < allies.Length; i++)
        {
            ally = allies[i];

            int distance = HexCoord.Distance(cell.hexCoord, ally.GetPoint());
            // Every ally's distance is added to the sum, including allies outside the area.
            distanceSum += distance;

            if (distance <= bannerArea)
            {
                count++;
            }
        }

        // Enemies
        int canEnemyAttack = 0;
        for (int j = 0; j < enemies.Length; j++)
        {
            AbstractFighter enemy = enemies[j];
            // An enemy standing on the cell zeroes both counts and stops the loop, which forces
            // int.MinValue below.
            if (enemy.GetPoint() == cell.hexCoord)
            {
                //It is in the same position than an enemy, we can't place the banner here
                count = 0;
                canEnemyAttack = 0;
                break;
            }

            int enemyMovementPoints = (int)enemy.GetStatValue(StatType.MOVEMENT_POINTS);
            int distanceToEnemy = HexCoord.Distance(cell.hexCoord, enemy.GetPoint());
            distanceSum += distanceToEnemy;
            if (distanceToEnemy <= enemyMovementPoints)
            {
                canEnemyAttack++;
            }
        }

        // Worked example with area 2: allies at 1 and 2 hexes give count 2. Enemies at 3 and 5
        // hexes, both within their movement points, give canEnemyAttack 2. The sum of 11 divided
        // by 4 gives 2.75.
        averageDistance = distanceSum / (count + canEnemyAttack);

        // Two or more allies in the area score 1 when two or more enemies can reach the cell, 0
        // when exactly one can, and stay int.MinValue when none can. No allies in the area with
        // two or more enemies reaching scores 0. Everything else is int.MinValue. The example
        // above scores 1.
        if (count >= 2)
        {
            if (canEnemyAttack == 1)
            {
                goalCellWeight = 0;
            }
            else if (canEnemyAttack >= 2)
            {
                goalCellWeight = 1;
            }
        }
        else if (count == 0 && canEnemyAttack >= 2)
        {
            goalCellWeight = 0;
        }

        return goalCellWeight;
    }

    #endregion Methods
}

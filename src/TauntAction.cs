/*
 * Makes the executer the priority enemy for every opposing fighter's AI while the action runs, and
 * tells the AI when taunting is worthwhile. StartExecutingAction sets the priorities and
 * subscribes to combat start, results, skill application and the executer's kill; results and the
 * kill end the action. RemoveAction clears the priorities and releases the subscriptions.
 * EvaluateWeightForAI vetoes taunting when the executer is weak, alone or already focused, and
 * otherwise rates it by how much healthier the executer is than its teammates.
 */
using UnityEngine;

public class TauntAction : StatsBoostAction
{
    #region Private Attributes

    private GameObject enemySelectedMarkerInstance;

    #endregion Private Attributes

    #region Exposed Attributes

    /// <summary>
    /// Prefab cloned by MarkEnemy and attached under the marked fighter.
    /// </summary>
    public GameObject enemySelectedMarker;

    /// <summary>
    /// The AI skips the skill when the executer's GetPercentage value is at or below this.
    /// </summary>
    public float healthToDiscardThisSkillForAI = 0.5f;
    /// <summary>
    /// Minimum lead of the executer's GetPercentage value over the opposing team's priority target;
    /// a smaller lead makes the AI skip the skill.
    /// </summary>
    public float nornalizedHealthDiffToIgnoreThisSkillForAI = 0.4f;

    #endregion Exposed Attributes

    #region Methods

    /// <summary>
    /// Starts the executing action.
    /// </summary>
    /// <param name="_callback">Callback.</param>
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        SetPriorityTargetOnEnemies();
        CombatManager.OnCombatStarted += CombatManager_CombatStarted;
        CombatManager.Instance.OnShowingResults += CombatManager_Instance_OnShowingResults;
        CombatManager.Instance.SkillsManager.OnSkillApplied += CombatManager_Instance_SkillsManager_OnSkillApplied;
        Executer.MyLifeModule.OnKill += OnExecuterKilled;
    }

    /// <summary>
    /// This one is the one I should override to handle the finishing of the action.
    /// </summary>
    protected override void RemoveAction(bool _manual = false, bool _destroyAuto = true)
    {
        base.RemoveAction(_manual, _destroyAuto);

        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
        foreach (AbstractFighter enemy in enemies)
        {
            // Undoes SetPriorityTargetOnEnemies for each opposing fighter.
            enemy.MyAI.RemoveEnemyPriority(Executer);
        }

        CombatManager.OnCombatStarted -= CombatManager_CombatStarted;
        CombatManager.Instance.OnShowingResults -= CombatManager_Instance_OnShowingResults;
        CombatManager.Instance.SkillsManager.OnSkillApplied -= CombatManager_Instance_SkillsManager_OnSkillApplied;
        Executer.MyLifeModule.OnKill -= OnExecuterKilled;
    }

    private void SetPriorityTargetOnEnemies()
    {
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
        foreach (AbstractFighter enemy in enemies)
        {
            enemy.MyAI.SetPriorityEnemy(Executer);
        }
    }

    public void MarkEnemy(AbstractFighter _enemy)
    {
        enemySelectedMarkerInstance = Instantiate<GameObject>(enemySelectedMarker);
        // The marker is parented without keeping its world position and reset to local zero, so it
        // sits on the enemy's origin.
        enemySelectedMarkerInstance.transform.SetParent(_enemy.MyTransform, false);
        enemySelectedMarkerInstance.transform.localPosition = Vector3.zero;
        enemySelectedMarkerInstance.SetActive(true);
    }

    private void CombatManager_Instance_OnShowingResults(MatchResult _matchResult, float _animationTime)
    {
        EndAction();
    }

    private void CombatManager_Instance_SkillsManager_OnSkillApplied(SkillScriptableObject _skill
                                                                   , ActionController _action
                                                                   , bool _isDuplicated
                                                                   , bool _interrupted
                                                                   , bool _inmediate)
    {
        if (_action.Executer.IsPlayer == Executer.IsPlayer
         && _action.Executer != Executer
         && _action.GetType() == GetType())
        {
        }
    }

    private void CombatManager_CombatStarted(CombatManager _manager)
    {
        // Re-applied on each combat start so the opposing fighters present at that point target
        // the executer.
        SetPriorityTargetOnEnemies();
    }

    private void OnExecuterKilled(GameObject _who)
    {
        EndAction();
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        if (_executer.MyLifeModule.GetPercentage() <= healthToDiscardThisSkillForAI)
        {
            return int.MinValue;
        }

        AbstractFighter[] allies = CombatManager.Instance.GetFighters(_executer.IsPlayer);

        int weight = 0;

        // A team of one has nobody else to protect.
        if (allies.Length == 1)
        {
            return int.MinValue;
        }

        // Skips when this fighter's AI already has a priority enemy set.
        AbstractFighter fighterWithPriority = _executer.MyAI.GetPriorityEnemyIfSet();
        if (fighterWithPriority != null)
        {
            return int.MinValue;
        }

        AbstractFighter[] mostThreateningEnemyList = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
        AbstractFighter mostThreateningEnemy;
        float enemyCurrentLifeNormalized;
        if (mostThreateningEnemyList.Length > 0)
        {
            // Only the first opposing fighter's priority target is checked. With the executer at
            // 0.9 and that target at 0.6, the lead of 0.3 is below 0.4, so the skill is skipped.
            mostThreateningEnemy = mostThreateningEnemyList[0].MyAI.GetPriorityEnemyIfSet();
            //If the enemy this fighter has prioritized is lower or at the same health that the enemy which is most threatening for enemyteam
            //skill us it.
            if (mostThreateningEnemy != null)
            {
                enemyCurrentLifeNormalized = _executer.MyLifeModule.GetPercentage() - mostThreateningEnemy.MyLifeModule.GetPercentage();
                if (enemyCurrentLifeNormalized < nornalizedHealthDiffToIgnoreThisSkillForAI)
                {
                    return int.MinValue;
                }
            }
        }

        int totalDistance = 0;
        //We calculate a value based on how much life the allies have compared to the executer.
        foreach (AbstractFighter enemy in allies)
        {
            if (enemy == _executer)
            {
                continue;
            }

            // Each other teammate adds 2 when the executer's current life exceeds 1.5 times
            // theirs, otherwise 1 when the executer's percentage is higher. Example: an executer
            // with 300 life against teammates at 150 (+2) and 250 at a lower percentage (+1) gives
            // 3.
            if (_executer.MyLifeModule.GetCurrentLife() > enemy.MyLifeModule.GetCurrentLife() * 1.5f)
            {
                totalDistance = totalDistance + 2;
            }
            else if (_executer.MyLifeModule.GetPercentage() > enemy.MyLifeModule.GetPercentage())
            {
                totalDistance = totalDistance + 1;
            }
        }

        // A total of 4 or more scores 2, 2 or 3 scores 1, and anything less stays 0; the example's
        // total of 3 yields 1.
        if (totalDistance >= 4)
        {
            weight = 2; //high priority
        }
        else if (totalDistance >= 2)
        {
            weight = 1; //medium priority
        }

        return weight;
    }

    #endregion Methods
}

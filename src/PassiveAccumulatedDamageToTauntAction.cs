/*
 * Stores part of the damage its executer receives while a taunt skill is active, then adds a
 * percentage of the stored amount (the taunt skill's value) to the executer's next non-block
 * attack. The store is cleared after the turn step in which that bonus attack happened, or when an
 * enemy attack on the executer is blocked or countered. If the taunt skill is gone at that point,
 * the action ends. SubscribeToAttacks wires the executer's and the enemies' attack events; they
 * are dropped at the last death state and restored when a combat starts.
 */
using UnityEngine;

public class PassiveAccumulatedDamageToTauntAction : PassiveActionController
{
    private float m_totalDamageToAdded;

    [SerializeField]
    private ActiveSkillSO m_tauntSkill;

    /// <summary>
    /// Taunt skill value, read once at start and truncated to int, used as a percent: 40 means 40%.
    /// </summary>
    private int percentajeToApply;

    private bool m_attackApplied = false;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        m_attackApplied = false;
        SubscribeToAttacks(true);
        // Removing before adding keeps the static event from holding this handler twice.
        CombatManager.OnCombatStarted -= OnCombatStarted;
        CombatManager.OnCombatStarted += OnCombatStarted;
        CombatManager.Instance.OnLastDeathState += OnLastDeathState;

        ActionController _action = CombatManager.Instance.SkillsManager.GetActiveSkillIfExist(Executer, Executer, m_tauntSkill);
        percentajeToApply = (int)_action.Action.value;
    }

    private void OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        ActionController _action = CombatManager.Instance.SkillsManager.GetActiveSkillIfExist(Executer, Executer, m_tauntSkill);

        // Without an active taunt nothing is stored; the action ends only when nothing is pending,
        // so stored damage can still be spent.
        if (_action == null)
        {
            if (m_totalDamageToAdded == 0f)
            {
                CombatManager.OnCombatStarted -= OnCombatStarted;
                EndAction();
            }
            return;
        }

        // Environmental hits and damage-condition hits do not count toward the stored damage.
        if ((_attackType != AttackTypes.TRAP) &&
            (_attackType != AttackTypes.WALL) &&
            (_attackType != AttackTypes.DAMAGE_CONDITION) &&
            (_attackType != AttackTypes.CLIFF))
        {
            if (_attackType == AttackTypes.COUNTER)
                RestartCounterAndDestroyIfNecessary();

            FighterStats.StatEntry _statEntry = Executer.MyStats.GetStat(StatType.HEALTH);
            int MaxHealth = _statEntry.GetTotalIntValue();

            // Integer percent of max health that the bonus from this hit would give; below 1% the
            // stored amount is raised to a floor. With max health 250, value 40 and 5 damage, the
            // bonus is 2 and 2*100/250 is 0, so the hit is stored as (250/100)*100/40 = 5.
            int percent = CalculateDamageToAdd(_totalDamage) * 100 / MaxHealth;

            if (percent < 1)
            {
                _totalDamage = MaxHealth / 100;
                _totalDamage = Mathf.CeilToInt(_totalDamage * 100) / percentajeToApply;
            }

            m_totalDamageToAdded += _totalDamage;

            if (_totalDamage > 0)
            {
                Refresh(true);
            }
        }
    }
    public void OnCombatStarted(CombatManager combatManager)
    {
        SubscribeToAttacks(true);
    }

    private void OnLastDeathState(bool _gameOver, bool _surrender, bool _thereAreMoreRounds)
    {
        SubscribeToAttacks(false);
    }
    private void OnDestroy()
    {
        m_totalDamageToAdded = 0;
        CombatManager.OnCombatStarted -= OnCombatStarted;
        SubscribeToAttacks(false);
    }
    private AbstractFighter.AttackResult HandleExecuterAttack(AbstractFighter.AttackResult _attackResult)
    {
        if (_attackResult.attacker == Executer && _attackResult.attackType != AttackTypes.BLOCK)
        {
            // The executer's attack carries the bonus; m_attackApplied defers clearing the store
            // to the end of the turn step.
            float damageToAdded = CalculateDamageToAdd(m_totalDamageToAdded);

            _attackResult.damage += damageToAdded;
            m_attackApplied = true;
        }
        else if(_attackResult.attackType == AttackTypes.COUNTER)
        {
            RestartCounterAndDestroyIfNecessary();
        }

        return _attackResult;
    }

    private AbstractFighter.AttackResult HandleEnemyAttack(AbstractFighter.AttackResult _attackResult)
    {
        if (_attackResult.target == Executer)
        {
            if (_attackResult.attackType == AttackTypes.BLOCK || _attackResult.attackType == AttackTypes.COUNTER)
            {
                RestartCounterAndDestroyIfNecessary();
            }
        }

        return _attackResult;
    }

    private void SubscribeToAttacks(bool _subscribe)
    {
        if (Executer == null)
        {
            return;
        }

        // Every handler is removed first, so repeated subscribing does not register twice and
        // passing false only unsubscribes.
        Executer.OnAttack -= HandleExecuterAttack;
        Executer.OnAttackReceived -= OnAttackReceived;
        TurnsManager.OnTurnStepEnds -= ExecuterOnOnMovementEnded;

        if (_subscribe)
        {
            Executer.OnAttack += HandleExecuterAttack;
            Executer.OnAttackReceived += OnAttackReceived;
            TurnsManager.OnTurnStepEnds += ExecuterOnOnMovementEnded;
        }

        if (CombatManager.Instance != null)
        {
            // Enemies are watched so a block or counter against the executer clears the store.
            AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
            foreach (AbstractFighter enemy in enemies)
            {
                if (enemy == null)
                {
                    continue;
                }

                enemy.OnAttack -= HandleEnemyAttack;
                if (_subscribe)
                {
                    enemy.OnAttack += HandleEnemyAttack;
                }
            }
        }
    }

    private void ExecuterOnOnMovementEnded(ITurnTarget target)
    {
        // This runs at every turn step end, but clears only after a step in which the bonus was
        // used.
        if (m_attackApplied)
        {
            RestartCounterAndDestroyIfNecessary();
            m_attackApplied = false;
        }
    }

    protected override void Refresh(bool _positiveChange)
    {
        base.Refresh(_positiveChange);

        if (this.m_assignedUIFeedback != null)
        {
            m_assignedUIFeedback.valueText.text = GetText();
        }
    }

    private void RestartCounterAndDestroyIfNecessary()
    {
        ActionController _action = CombatManager.Instance.SkillsManager.GetActiveSkillIfExist(Executer, Executer, m_tauntSkill);

        // The store is cleared either way; the action also ends once the taunt skill is no longer
        // active.
        if (_action == null)
        {
            m_totalDamageToAdded = 0;
            Refresh(false);
            CombatManager.OnCombatStarted -= OnCombatStarted;
            EndAction();
        }
        else
        {
            m_totalDamageToAdded = 0;
            Refresh(false);
        }
    }

    public override string GetReadableEffect(bool _positive)
    {
        FighterStats.StatEntry _statEntry = Executer.MyStats.GetStat(StatType.HEALTH);
        int MaxHealth = _statEntry.GetTotalIntValue();

        // Percent of max health that the pending bonus represents: stored 100, value 40 and max
        // health 500 give 40*100/500 = 8.
        int percent = Mathf.CeilToInt(CalculateDamageToAdd(m_totalDamageToAdded) * 100 / (MaxHealth));
        return string.Format("{0}", percent.ToString());
    }

    public string GetText()
    {
        return string.Format("{0}%", GetReadableEffect(true));
    }

    public int CalculateDamageToAdd(float damageAccumulated)
    {
        if (percentajeToApply == 0)
            return 0;

        // Rounded up: stored 37 at 40% gives 14.8, returned as 15.
        return Mathf.CeilToInt(damageAccumulated * percentajeToApply / 100) ;
    }
}

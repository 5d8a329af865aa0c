/*
 * Applies a configured damage condition to the opponent whenever the executer is involved in an
 * attack of a filtered type, or when the executer's own auto-block passive fires on a BLOCK.
 * Starting the action caches the particles, copies the condition with its duration taken from the
 * action value, and subscribes to combat start and results. Each combat start hooks the executer's
 * OnAttack, and showing results unhooks it. The auto-block event is hooked from Awake, before the
 * action starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApplyConditionOnAttackReceivedPassiveAction : PassiveActionController
{
    [SerializeField] private List<AttackTypes> m_attackTypesFilter = new List<AttackTypes>();
    [SerializeField] private DamageCondition.DamageConditionSerializable m_damageConditionToApply;
    [SerializeField] SlotType m_slotToSpawnParticles = SlotType.RightWeapon;
    [SerializeField] GameObject m_particles;

    private DamageCondition.DamageConditionSerializable  m_modifiedDamageCondition;
    private AbstractFighter.AttackResult lastAttackedResult;

    void Awake()
    {
        AutoBlockOrDodgeNextAttackPassiveAction.AutoBlockTriggered += OnAutoBlockSkillTriggered;
    }

    private void OnDestroy()
    {
        CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
        AutoBlockOrDodgeNextAttackPassiveAction.AutoBlockTriggered -= OnAutoBlockSkillTriggered;
    }

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        ParticleSystemManager.Instance.CacheParticleSystem(m_particles, false);
        
        CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
        CombatManager.Instance.OnShowingResults += OnShowingResults;

        // Works on a copy so the serialized condition keeps its own time; the (int) cast
        // truncates, so a value of 2.7 gives a duration of 2.
        m_modifiedDamageCondition = m_damageConditionToApply.Copy();
        m_modifiedDamageCondition.time = (int)Action.value;
    }

    private void CombatManager_OnCombatStarted(CombatManager combatManager)
    {
        Executer.OnAttack += OnEnemyAttack;
    }

    private AbstractFighter.AttackResult OnEnemyAttack(AbstractFighter.AttackResult attackResult)
    {
        bool isCurrentFighterTarget = false;
        AbstractFighter enemy = null;
        // With successes above zero the executer must be the one hit and the enemy is the
        // attacker; otherwise the executer must be the attacker and the enemy is the target.
        if(attackResult.successes > 0)
        {
            isCurrentFighterTarget = attackResult.target == Executer;
            enemy = attackResult.attacker;
        }
        else
        {
            isCurrentFighterTarget = attackResult.attacker == Executer;
            enemy = attackResult.target;
        }

        if (isCurrentFighterTarget && m_attackTypesFilter.Contains(attackResult.attackType))
        {
            ApplyCondition(enemy, attackResult);
        }

        return attackResult;
    }

    private void OnAutoBlockSkillTriggered(AutoBlockOrDodgeNextAttackPassiveAction action, AbstractFighter.AttackResult attackResult)
    {
        if (action.Executer == Executer && attackResult.attackType == AttackTypes.BLOCK)
        {
            AbstractFighter enemy = attackResult.attacker == Executer ? attackResult.target : attackResult.attacker;
            ApplyCondition(enemy, attackResult);
        }
    }

    private void ApplyCondition(AbstractFighter enemy, AbstractFighter.AttackResult attackResult)
    {
        // Skips a result equal to the last one handled, so one attack seen by both OnAttack and
        // the auto-block event applies the condition only once.
        if (lastAttackedResult != attackResult)
        {
            lastAttackedResult = attackResult;

            Sprite icon = PassiveSkillSO.spriteIcon;
            GFFLabelManager.Instance.SetNextImageForLabel(Executer.transform, icon, GFFLabelManager.NextLabelImageType.DAMAGE);

            Transform itemAnchor = Executer.Equipment.GetItemAnchor(m_slotToSpawnParticles);
            ParticleSystemManager.Instance.Emit(m_particles, itemAnchor.position);

            // Zero damage is dealt; the call only carries the condition to the enemy.
            enemy.ApplyDamage(Executer, AttackTypes.SKILL, 0f, false, false, AbstractFighter.HIT_ANIMATIONS.Front, DamageTypes.NONE, m_modifiedDamageCondition);
        }
    }

    private void OnShowingResults(MatchResult _matchResult, float _animationTime)
    {
        Executer.OnAttack -= OnEnemyAttack;
    }
}

/*
 * Counts the skills its executer applies to opposing fighters and, on the third, waits for that
 * skill's action to finish before hitting the same target with an extra skill attack plus particle
 * and sound. StartExecutingAction subscribes to the skills manager's OnSkillApplied and EndAction
 * unsubscribes. m_skillsUsedCount is shared by the handler, the finish callback and the UI
 * refresh.
 */
using DRAVOLIN;
using UnityEngine;

public class LeirsPowerPassiveAction : PassiveActionController
{
    /// <summary>
    /// Skill count that triggers the extra hit; the UI countdown and the readable effect both count
    /// down from it.
    /// </summary>
    private const int SKILLS_TO_APPLY_EXTRA_ATTACK = 3;

    [SerializeField]
    private GameObject m_lightningParticle;

    [SerializeField]
    private AudioClip m_lightningSound;

    [SerializeField]
    private Sprite m_skillReadyIcon;

    private int m_skillsUsedCount = 0;
    private AbstractFighter targetToDamageWhenSkillEnds = null;

    public override void StartExecutingAction(System.Action _callback)
    {
        ParticleSystemManager.Instance.CacheParticleSystem(m_lightningParticle, false);
        CombatManager.Instance.SkillsManager.OnSkillApplied += OnSkillApplied;

        Refresh(true);
    }

    protected override void EndAction()
    {
        CombatManager.Instance.SkillsManager.OnSkillApplied -= OnSkillApplied;
    }

    public override string GetReadableEffect(bool _positive)
    {
        float skillsNeeded = 0.0f;
        if (_positive)
        {
            skillsNeeded = SKILLS_TO_APPLY_EXTRA_ATTACK - m_skillsUsedCount;
        }
        else
        {
            skillsNeeded = 0.0f;
        }
        return skillsNeeded.ToString();
    }

    private void DoExtraDamage(AbstractFighter enemy)
    {
        GFFLabelManager.Instance.SetNextImageForLabel(enemy.transform, m_skillReadyIcon, GFFLabelManager.NextLabelImageType.DAMAGE);

        float _value = Action.value;
        // The damage is computed by the target itself from Action.value, as a skill attack.
        float totalDamage = enemy.CalculateDamage(Executer, AttackTypes.SKILL, false, _value);

        bool canBeInterrupted = enemy.CanBeInterrupted();
        enemy.ApplyDamage(Executer, AttackTypes.SKILL, totalDamage, false, canBeInterrupted);

        ParticleSystemManager.Instance.Emit(m_lightningParticle, enemy.transform.position);

        SoundManager.Instance.Play3DSound(m_lightningSound, this.transform.position, SoundManager.SoundMangerAudiomixers.Other);
    }

    private void OnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate)
    {
        // Only skills cast by this executer on a fighter of the other side count.
        if (_action.Executer == this.Executer && _action.Target.IsPlayer != Executer.IsPlayer)
        {
            m_skillsUsedCount++;

            // The extra hit is deferred to the triggering skill's OnActionFinishes, so it lands
            // after that skill resolves; below the threshold only the countdown is redrawn.
            if (m_skillsUsedCount >= SKILLS_TO_APPLY_EXTRA_ATTACK)
            {
                _action.OnActionFinishes += SkillActionFinishes;
            }
            else
            {
                Refresh(true);
            }
        }
    }

    private void SkillActionFinishes(ActionController _skillConctroller)
    {
        // Detaches from the finished skill, deals the extra hit, then resets the count so a new
        // cycle of three begins.
        _skillConctroller.OnActionFinishes -= SkillActionFinishes;
        DoExtraDamage(_skillConctroller.Target);

        m_skillsUsedCount = 0;
        Refresh(true);
    }
    protected override void Refresh(bool _positiveChange)
    {
        base.Refresh(_positiveChange);

        if (this.m_assignedUIFeedback != null)
        {
            float readyText = (float)SKILLS_TO_APPLY_EXTRA_ATTACK - (float)m_skillsUsedCount;
            // readyText 1 means the count is 2 and the next skill triggers, so the ready icon is
            // shown with no text; otherwise the text is readyText - 1, so count 0 shows 2 and
            // count 1 shows 1.
            if (readyText == 1)
            {
                this.m_assignedUIFeedback.icon.sprite = m_skillReadyIcon;
                this.m_assignedUIFeedback.valueText.text = string.Empty;
            }
            else
            {
                Sprite icon = this.PassiveSkillSO.spriteIcon;
                this.m_assignedUIFeedback.icon.sprite = icon;
                this.m_assignedUIFeedback.valueText.text = (readyText - 1).ToString();
            }
        }
    }
}

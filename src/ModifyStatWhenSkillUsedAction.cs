/*
 * Grows a stat of its executer each time a fighter on a chosen side applies a skill. With
 * m_useWithAllies that side is the executer's own, which includes the executer; otherwise it is
 * the enemy side. Each qualifying skill bumps skillsCounter, cancels the previous multiplier with
 * its reciprocal and applies a new one from GetNewValue, so the latest multiplier replaces the one
 * before it.
 */
using UnityEngine;

public class ModifyStatWhenSkillUsedAction : PassiveActionController
{
    [SerializeField]
    private float m_clampMaxValue = 3;

    [SerializeField]
    private FighterStatSO m_stat;

    [SerializeField]
    private bool m_useWithAllies;

    private int skillsCounter;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        CombatManager.Instance.SkillsManager.OnSkillApplied += OnSkillApplied;
    }

    protected override void EndAction()
    {
        base.EndAction();
        CombatManager.Instance.SkillsManager.OnSkillApplied -= OnSkillApplied;
    }

    private void OnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate)
    {
        if (m_useWithAllies)
        {
            AbstractFighter[] targets = CombatManager.Instance.GetFighters(Executer.IsPlayer);
            for (int i = 0; i < targets.Length; i++)
            {
                if (_action.Executer == targets[i])
                {
                    ModifyStat();
                    Refresh(true);
                    break;
                }
            }
        }
        else
        {
            AbstractFighter[] targets = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
            for (int i = 0; i < targets.Length; i++)
            {
                if (_action.Executer == targets[i])
                {
                    ModifyStat();
                    Refresh(true);
                    break;
                }
            }
        }
    }

    private void ModifyStat()
    {
        skillsCounter++;

        if (skillsCounter > 1)
        {
            // Passing the reciprocal of the previous step's value cancels it; with value 0.5,
            // counter 2 cancels 1.5 and then applies 2.0.
            float lastValue = GetNewValue(-1);
            Executer.MyStats.ModifyStat(m_stat.statType, 1f / lastValue, false);
        }

        float newValue = GetNewValue(0);

        // A multiplier of exactly 1, for example when Action.value is 0, is not applied.
        if (newValue > 1f)
        {
            Executer.MyStats.ModifyStat(m_stat.statType, newValue, false);
        }
    }

    private float GetNewValue(int _offset)
    {
        int currentSkillValue = 0;
        currentSkillValue = skillsCounter;

        if (currentSkillValue == 0 && _offset == -1)
        {
            _offset = 0;
        }

        // The bonus grows linearly with the count and is clamped: value 0.5, max 3 and counter 7
        // give 3.5, clamped to 3, returning 4.
        float skillValue = Mathf.Clamp((currentSkillValue + _offset) * Action.value, 0f, m_clampMaxValue);
        return 1f + skillValue;
    }

    public override string GetReadableEffect(bool _positive)
    {
        float actualValue = GetNewValue(0);
        float increment = 0f;

        if (actualValue > 0f)
        {
            increment = (actualValue) - 1f;
        }
        return increment.ToString();
    }
}

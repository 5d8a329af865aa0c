/*
 * Tallies skill use during a combat: IncreaseSkillUses adds one both to the count for that skill
 * and to the overall counter. Two flags record whether the auto and speed modes were used.
 */
using System.Collections.Generic;

public class CombatStats
{
    public int skillUsesCounter;

    public Dictionary<ActiveSkillSO, int> activeSkillsUses;

    public bool autoModeUsed;

    public bool speedModeUsed;

    public CombatStats()
    {
        activeSkillsUses = new Dictionary<ActiveSkillSO, int>();
    }

    public void IncreaseSkillUses(ActiveSkillSO _skill)
    {
        // A skill seen for the first time starts at 0, so the increment below takes it to 1.
        if (!activeSkillsUses.ContainsKey(_skill))
        {
            activeSkillsUses.Add(_skill, 0);
        }

        activeSkillsUses[_skill]++;

        skillUsesCounter++;
    }
}

/*
 * Builds the skill list for one fighter by cloning a template SkillCombatInfo under the template's
 * own parent. Initialize hides the panel and returns false when the fighter has no active skills.
 * Otherwise it creates at least MIN_SKILLS entries, puts one skill in each until the skills run
 * out, and then hides the template. StopAll forwards to every clone it created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterSkillsInfo : MonoBehaviour
{
    private static readonly int MIN_SKILLS = 2;

    public Text fighterName;
    public SkillCombatInfo skillCombatInfo;
    private List<SkillCombatInfo> skillCombatInfoCopies = new List<SkillCombatInfo>();

    public bool Initialize(AbstractFighter _fighter)
    {
        if (_fighter.activeSkills.Count == 0)
        {
            // We deactivate the GO that has this component.
            gameObject.SetActive(false);

            return false;
        }

        // This pads the list up to MIN_SKILLS. One active skill gives two entries, the second
        // initialized without a skill; three skills give three entries.
        int skillsCount = _fighter.activeSkills.Count >= MIN_SKILLS ? _fighter.activeSkills.Count : MIN_SKILLS;


        for (int i = 0; i < skillsCount; i++)
        {
            ActiveSkillSO activeSkillSO = null;

            if (i < _fighter.activeSkills.Count)
            {
                activeSkillSO = _fighter.activeSkills[i];
            }

            SkillCombatInfo skillCombatInfoCopy = Instantiate<SkillCombatInfo>(this.skillCombatInfo);
            // Passing false keeps the clone's local layout values instead of its world position
            // when it moves under the shared parent.
            skillCombatInfoCopy.transform.SetParent(this.skillCombatInfo.transform.parent, false);

            if (activeSkillSO != null)
            {
                skillCombatInfoCopy.Initialize(activeSkillSO, _fighter);
            }
            else
            {
                skillCombatInfoCopy.Initialize(_fighter);
            }

            skillCombatInfoCopies.Add(skillCombatInfoCopy);
        }

        // The template is hidden only after cloning, so the clones copy its active state and only
        // the clones remain visible.
        this.skillCombatInfo.gameObject.SetActive(false);

        this.fighterName.text = _fighter.GetFighterName();
        this.fighterName.ArabicFix();

        return true;
    }

    // This stops and informs stop to all skills when the combat is finished and the hud disappears
    public void StopAll()
    {
        // Only clones are stopped; the hidden template is not in this list.
        for (int i = 0; i < skillCombatInfoCopies.Count; i++)
        {
            skillCombatInfoCopies[i].StopAll();
        }
    }
}

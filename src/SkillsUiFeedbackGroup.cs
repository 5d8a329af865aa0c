using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Groups different skills status by a skill uniqueId
/// </summary>
public class SkillsUiFeedbackGroup : FighterFloatingWidget
{
    /// <summary>
    /// The prefab for a given fighter and skillId. Might be customized
    /// </summary>
    public SkillUiFeedback skillUiFeedbackPrefab;
    /// <summary>
    /// The instantiated children of this class. One per skill
    /// </summary>
    private List<SkillUiFeedback> skills = new List<SkillUiFeedback>();

    /// <summary>
    /// If no entry matches and _createIfNotExist is true, a new one is created and added. The new
    /// entry's Id stays unset until its Initialize is called.
    /// </summary>
    public SkillUiFeedback GetExistingSkillUiFeedback(string _id, bool _createIfNotExist = true)
    {
        SkillUiFeedback skill = skills.Find(x => x.Id == _id);

        if (skill == null && _createIfNotExist)
        {
            skill = Instantiate(skillUiFeedbackPrefab);
            skill.transform.SetParent(transform, false);
            skills.Add(skill);
        }

        return skill;
    }
}

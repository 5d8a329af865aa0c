/*
 * Stores the skill and level that SkillTooltip reads, and shows them on the optional icon and
 * level text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillTooltipButton : GFFTooltipButton {

    public SkillScriptableObject skill;
    public int skillLvl;

    public Image skillImg;
    public Text levelTxt;

    public void Initialize(SkillScriptableObject _skill, int _skillLvl)
    {
        if(skillImg != null)
            skillImg.sprite = _skill.spriteIcon;

        if (levelTxt != null)
            levelTxt.text = (_skillLvl + 1).ToString();

        skill = _skill;
        skillLvl = _skillLvl;
    }
}

/*
 * Shows a skill's localized name and its description at the target button's level, followed by an
 * active or passive label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SkillTooltip : GFFTooltip {

    public Text title;
    public Text descr;

    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, System.Action _doAnimation)
    {
        SkillTooltipButton btn = _target.GetComponent<SkillTooltipButton>();
        // Returns null for a button without a skill, before the base Show opens the tooltip, so
        // nothing is shown.
        if (btn != null && btn.skill == null)
            return null;

        var r = base.Show(_target, _offset, _toolTipPosition, _doAnimation);

        // Without a SkillTooltipButton the tooltip opens with the texts it had before.
        if(btn != null)
        {
            title.text = RebornLocalization.Get(btn.skill.nameKey);
            title.ArabicFix();

            // The text the skill builds for btn.skillLvl is itself passed to
            // RebornLocalization.Get before the type label is appended.
            descr.text = RebornLocalization.Get(btn.skill.GetLocalizedDescriptionWithValues(btn.skillLvl));

            string skillType = (btn.skill.IsActive()) ? RebornLocalization.Get("ACTIVE_SKILL_TOOLTIP") : RebornLocalization.Get("PASSIVE_SKILL_TOOLTIP");            
            descr.text = descr.text + skillType;

            descr.ArabicFix();
        }
            
        return r;
    }

    IEnumerator DelayedShow()
    {
        yield return new WaitForEndOfFrame();
        descr.ArabicFix();
    }
}

/*
 * Shows the base tooltip, then fills up to two skill slots from the active skills in the target
 * button's fighter data. Unused slots are hidden, and a "no skills" text replaces both slots when
 * none load. If the target has no TwoSkillTooltipButton, the base result is returned unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TwoSkillTooltip : GFFTooltip
{
	public Image skill1;

	public Text descr1;

	public Image skill2;

	public Text descr2;

	public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
	{
		Tooltip result = base.Show(_target, _offset, _toolTipPosition, _doAnimation);
		TwoSkillTooltipButton component = _target.GetComponent<TwoSkillTooltipButton>();
		if (component != null)
		{
			int skillCount = 0;
			// Slots follow the dictionary's iteration order. Skills that fail to load are skipped
			// without using a slot, and any skill after the second is ignored.
			foreach (KeyValuePair<string, int> activeSkill in component.fighterData.activeSkills)
			{
				SkillScriptableObject skillScriptableObject = FighterManager.Instance.LoadSkill(activeSkill.Key, false);
				if (!(skillScriptableObject == null))
				{
					if (skillCount == 0)
					{
						skill1.sprite = skillScriptableObject.spriteIcon;
						// Each description is built from the skill level value, with the localized
						// active-skill suffix appended.
						descr1.text = skillScriptableObject.GetLocalizedDescriptionWithValues(activeSkill.Value);
						descr1.text += RebornLocalization.Get("ACTIVE_SKILL_TOOLTIP");
						RebornLocalizationExt.ArabicFix(descr1);
						skillCount++;
					}
					else if (skillCount == 1)
					{
						skill2.sprite = skillScriptableObject.spriteIcon;
						descr2.text = skillScriptableObject.GetLocalizedDescriptionWithValues(activeSkill.Value);
						descr2.text += RebornLocalization.Get("ACTIVE_SKILL_TOOLTIP");
						RebornLocalizationExt.ArabicFix(descr2);
						skillCount++;
					}
				}
			}
			// With no loaded skills, descr1 shows the "no skills" text while both icons and descr2
			// are hidden.
			if (skillCount == 0)
			{
				descr1.gameObject.SetActive(true);
				descr1.text = RebornLocalization.Get("NO_SKILLS_YET_TOOLTIP");
				RebornLocalizationExt.ArabicFix(descr1);
				skill1.gameObject.SetActive(false);
				skill2.gameObject.SetActive(false);
				descr2.gameObject.SetActive(false);
			}
			else if (skillCount == 1)
			{
				skill1.gameObject.SetActive(true);
				descr1.gameObject.SetActive(true);
				skill2.gameObject.SetActive(false);
				descr2.gameObject.SetActive(false);
			}
			else
			{
				skill1.gameObject.SetActive(true);
				descr1.gameObject.SetActive(true);
				skill2.gameObject.SetActive(true);
				descr2.gameObject.SetActive(true);
			}
		}
		return result;
	}
}

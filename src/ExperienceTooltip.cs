/*
 * Player level tooltip. After the base Show, it reads the city user's xp through the city
 * experience module and shows the displayed level and the progress toward the next level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ExperienceTooltip : GFFTooltip
{
	//------------------------------------------------------------------------
    public Text levelTxt;
	public Text experienceTxt;

	ExperienceModuleGeneric expModule;

	//------------------------------------------------------------------------
	public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition
		, Action _doAnimation)
	{
		Tooltip result = base.Show(_target, _offset, _toolTipPosition, _doAnimation);

		// The module is looked up once, on the first Show, and reused after that.
		if(expModule == null) {
			expModule = GameFSM.Instance.prefabs.cityExperienceModule;
		}

		UserInfo userInfo = GameFSM.Instance.cityState.UserInfo;
		// GetLevel is shifted by one for display, and that shifted value is also passed to
		// GetNeededExpToLevelUp.
		int level = expModule.GetLevel(userInfo.GetXp(false), false)+ 1;
		levelTxt.text = level.ToString();
		// Both numbers are rounded up. For example, 12.2 current and 100 needed show as "13/100".
		experienceTxt.text = Mathf.CeilToInt(expModule.GetCurrentLevelExp(userInfo.GetXp(false))) +"/"+ Mathf.CeilToInt(expModule.GetNeededExpToLevelUp(level));

		return result;
	}
	//------------------------------------------------------------------------
}

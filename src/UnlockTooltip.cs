/*
 * After showing the base tooltip, fills an optional title and a description from the target's
 * BuildingTooltipButton building keys.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnlockTooltip : GFFTooltip
{
	public Text infoTitle;

	public Text infoDesc;

	public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
	{
		Tooltip result = base.Show(_target, _offset, _toolTipPosition, _doAnimation);
		BuildingTooltipButton component = _target.GetComponent<BuildingTooltipButton>();
		Building building = component.building;
		// The title is optional, while infoDesc is written unconditionally.
		if (infoTitle != null)
		{
			infoTitle.text = RebornLocalization.Get(building.nameKey);
			RebornLocalizationExt.ArabicFix(infoTitle);
		}
		infoDesc.text = RebornLocalization.Get(building.descriptionKey);
		RebornLocalizationExt.ArabicFix(infoDesc);
		return result;
	}
}

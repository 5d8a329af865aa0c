/*
 * Tooltip that first lets the base Show place it, then reads the building from the target's
 * BuildingTooltipButton and shows that building's localized description.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class BuildingTooltip : GFFTooltip
{
    public Text infoDesc;


    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition
	    , Action _doAnimation)
    {
		Tooltip result = base.Show (_target, _offset, _toolTipPosition, _doAnimation);
		
		// The target must carry a BuildingTooltipButton with building set, because the result is
		// used without a null check.
		BuildingTooltipButton buildingButton = _target.GetComponent<BuildingTooltipButton> ();
        infoDesc.text = RebornLocalization.Get(buildingButton.building.descriptionKey);
        infoDesc.ArabicFix();

        return result;
    }

}

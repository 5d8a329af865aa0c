/*
 * Shows as GFFTooltip does, then sets its text from the tooltip key of the BuildingPropertyRow on
 * the target or its nearest parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropertyTooltip : GFFTooltip {

    public Text infoDesc;
    
    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, System.Action _doAnimation)
    {
        var r = base.Show(_target, _offset, _toolTipPosition, _doAnimation);

        infoDesc.text = RebornLocalization.Get(_target.GetComponentInParent<BuildingPropertyRow>().tooltipKey);
        infoDesc.ArabicFix();

        return r;
    }
}

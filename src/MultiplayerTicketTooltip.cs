/*
 * Shows a resource's localized name as the title, and a description that embeds that name, both
 * taken from the target's SpecialResourceTooltipButton.
 */
using UnityEngine.UI;
using System;

public class MultiplayerTicketTooltip : GFFTooltip
{
    public Text resouerceTitle;
    public Text descriptionLabel;

    public override Tooltip Show(UnityEngine.RectTransform _target, UnityEngine.Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, System.Action _doAnimation)
    {
        SpecialResourceTooltipButton btn =  _target.gameObject.GetComponent<SpecialResourceTooltipButton>();

        if (btn != null)
        {
            ResourceTypes rType = btn.resourceType;
            // The key is the enum name after an underscore, so a type X looks up "_X"; the
            // localized result is also passed into the description.
            string rTypeString = String.Format("_{0}", rType);
            string rText = RebornLocalization.Get(rTypeString);
            resouerceTitle.text = rText;
            resouerceTitle.ArabicFix();

            descriptionLabel.text = RebornLocalization.Get(btn.descriptionKey, rText);
            descriptionLabel.ArabicFix();
        }
            
        return base.Show(_target, _offset, _toolTipPosition, _doAnimation);
    }
}

/*
 * Fills the tooltip from the SpecialResourceTooltipButton on the target before showing it. The
 * title takes its color from the resource icon and its text from the enum name with a leading
 * underscore. The description comes from the button's key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpecialResouerceTooltip : GFFTooltip
{
	public Text resouerceTitle;

	public Text descriptionLabel;

	public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
	{
		SpecialResourceTooltipButton component = _target.gameObject.GetComponent<SpecialResourceTooltipButton>();
		// Without that component the tooltip still shows, keeping the texts from its previous use.
		if (component != null)
		{
			ResourceTypes resourceType = component.resourceType;
			GFFResourcesIcons resourceIcon = GFFResourcesManager.Instance.GetResourceIcon(resourceType);
			resouerceTitle.color = resourceIcon.color;
			string key = $"_{resourceType}";
			resouerceTitle.text = RebornLocalization.Get(key);
			RebornLocalizationExt.ArabicFix(resouerceTitle);
			descriptionLabel.text = RebornLocalization.Get(component.descriptionKey);
			RebornLocalizationExt.ArabicFix(descriptionLabel);
		}
		return base.Show(_target, _offset, _toolTipPosition, _doAnimation);
	}
}

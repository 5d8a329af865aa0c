/*
 * Sets the shield image from the sprite on the target's HeroesTokensTooltipButton, then shows the
 * title and description as GeneralDescriptionTooltip does.
 */
using UnityEngine;

public class HeroesTokensTooltip : GeneralDescriptionTooltip
{
	public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition,
		System.Action _doAnimation)
	{
        HeroesTokensTooltipButton htBtn = _target.GetComponent<HeroesTokensTooltipButton>();
        shield.sprite = htBtn.tokenSprite;

        return base.Show(_target, _offset, _toolTipPosition, _doAnimation);
	}
}

/*
 * Shows as GFFTooltip does, then fills the bonus label from keySpecial when that key is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ItemTooltip : GFFTooltip {

	public Text bonusLbl;
	public string keySpecial;

	public override Tooltip Show (RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
	{

		Tooltip result = base.Show (_target, _offset, _toolTipPosition, _doAnimation);
		// With no key the label keeps whatever text it already had.
		if (!string.IsNullOrEmpty (keySpecial)) {
			bonusLbl.text = RebornLocalization.Get (keySpecial);
			bonusLbl.ArabicFix ();
		}
		return result;
	}


}

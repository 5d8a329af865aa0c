/*
 * Adds nothing to GFFTooltipButton; its hold-to-show behavior is used as it is.
 */
using UnityEngine;

public class ItemTooltipButton : GFFTooltipButton {
	
}

/*
 * Lets a UI element open its tooltip through the current ToolTipManager, passing its own
 * RectTransform as the target together with its offset and anchor position.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ToolTipAnchor : MonoBehaviour {

	public Tooltip tooltip;

	public Vector2 offset;

    public ToolTipManager.TOOLTIP_POSITION tooltipAnchor;

    public Tooltip ShowToolTip() {

        // No HUD manager found means no tooltip.
        if (ToolTipManager.Instance == null) return null;

        var rectTransform = GetComponent<RectTransform>();
        return ToolTipManager.Instance.ShowToolTip(tooltip, rectTransform, offset, tooltipAnchor);
    }
}

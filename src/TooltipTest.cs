/*
 * Opens the tooltip of the ToolTipAnchor on this same object.
 */
using UnityEngine;

public class TooltipTest : MonoBehaviour
{
    public void ShowTip()
    {
        ToolTipAnchor tip = GetComponent<ToolTipAnchor>();
        tip.ShowToolTip();
    }
}

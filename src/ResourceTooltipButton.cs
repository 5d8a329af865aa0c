/*
 * Holds the resource type that ResourceTooltip reads from the target when it is shown.
 */
using UnityEngine;

public class ResourceTooltipButton : GFFTooltipButton
{
    public ResourceTypes type;
}

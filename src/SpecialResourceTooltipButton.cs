/*
 * Tooltip trigger carrying a resource type and a description key.
 */
using UnityEngine;

public class SpecialResourceTooltipButton : GFFTooltipButton
{
	public ResourceTypes resourceType;

	public string descriptionKey;
}

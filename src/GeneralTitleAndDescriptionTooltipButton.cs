/*
 * Holds the localization keys that GeneralDescriptionTooltip reads when it is shown.
 */
using UnityEngine;

public class GeneralTitleAndDescriptionTooltipButton : GFFTooltipButton
{
    public string titleKey;
    public string descriptionKey;
}

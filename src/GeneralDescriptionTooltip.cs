/*
 * Shows a title and a description from the localization keys on the target's
 * GeneralTitleAndDescriptionTooltipButton, filling both before the base opening runs.
 */
using UnityEngine.UI;

public class GeneralDescriptionTooltip : GFFTooltip
{
    public Text resouerceTitle;
    public Text descriptionLabel;
    /// <summary>
    /// Not set here; HeroesTokensTooltip sets its sprite.
    /// </summary>
    public Image shield;

    public override Tooltip Show(UnityEngine.RectTransform _target, UnityEngine.Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, System.Action _doAnimation)
    {
        // The target must carry this component, because the key checks below read it without a
        // null test.
        GeneralTitleAndDescriptionTooltipButton generalTooltipButton = _target.GetComponent<GeneralTitleAndDescriptionTooltipButton>();
        // A null or empty key hides its label instead of leaving an empty line.
        if (!string.IsNullOrEmpty(generalTooltipButton.titleKey))
        {
            resouerceTitle.gameObject.SetActive(true);
            resouerceTitle.text = RebornLocalization.Get(generalTooltipButton.titleKey);
            resouerceTitle.ArabicFix();
        }
        else
        {
            resouerceTitle.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(generalTooltipButton.descriptionKey))
        {
            descriptionLabel.gameObject.SetActive(true);
            descriptionLabel.text = RebornLocalization.Get(generalTooltipButton.descriptionKey);
            descriptionLabel.ArabicFix();
        }
        else
        {
            descriptionLabel.gameObject.SetActive(false);
        }

        return base.Show(_target, _offset, _toolTipPosition, _doAnimation);
    }
}

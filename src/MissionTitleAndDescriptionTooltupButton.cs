/// <summary>
/// Picks, by mission mode, which GeneralDescriptionTooltip the inherited tooltip field opens and
/// which title and description keys it shows. The MatchMode overload takes both keys from this
/// component's fields: DEFAULT and RANDOM share the random set, and ROUNDS, ROUNDS_HORDE,
/// ROUNDS_SURVIVAL and CHAINED each have their own. The ChainedType overload picks the horde,
/// survival, chained or season tooltip and takes the keys from its caller. A mode not listed leaves
/// the tooltip unchanged, and in the MatchMode overload the keys as well; the ChainedType overload
/// always sets the keys.
/// </summary>
public class MissionTitleAndDescriptionTooltupButton : GeneralTitleAndDescriptionTooltipButton
{
    public GeneralDescriptionTooltip chainedTooltip;
    public GeneralDescriptionTooltip randomTooltip;
    public GeneralDescriptionTooltip roundTooltip;
    public GeneralDescriptionTooltip hordeTooltip;
    public GeneralDescriptionTooltip survivalTooltip;
    public GeneralDescriptionTooltip seasonTooltip;

    public string randomTitle;
    public string randomDesc;
    public string roundsTitle;
    public string roundsDesc;
    public string survivalTitle;
    public string survivalDesc;
    public string hordeTitle;
    public string hordeDesc;
    public string chainedTitle;
    public string chainedDesc;

    public void Initialize(MatchMode _mode)
    {
        switch (_mode)
        {
            case MatchMode.DEFAULT:
            case MatchMode.RANDOM:
                tooltip = randomTooltip;
                titleKey = randomTitle;
                descriptionKey = randomDesc;
                break;

            case MatchMode.ROUNDS:
                tooltip = roundTooltip;
                titleKey = roundsTitle;
                descriptionKey = roundsDesc;
                break;

            case MatchMode.ROUNDS_HORDE:
                tooltip = hordeTooltip;
                titleKey = hordeTitle;
                descriptionKey = hordeDesc;
                break;

            case MatchMode.ROUNDS_SURVIVAL:
                tooltip = survivalTooltip;
                titleKey = survivalTitle;
                descriptionKey = survivalDesc;
                break;

            case MatchMode.CHAINED:
                tooltip = chainedTooltip;
                titleKey = chainedTitle;
                descriptionKey = chainedDesc;
                break;
        }
    }

    public void Initialize(ChainedType _mode, string _titleKey, string _infoKey)
    {
        switch (_mode)
        {
            case ChainedType.HORDE:
                tooltip = hordeTooltip;
                break;

            case ChainedType.SURVIVAL:
                tooltip = survivalTooltip;
                break;

            case ChainedType.CHAINED:
                tooltip = chainedTooltip;
                break;

            case ChainedType.SEASON:
                tooltip = seasonTooltip;
                break;
        }

        titleKey = _titleKey;
        descriptionKey = _infoKey;
    }
}

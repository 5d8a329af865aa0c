/// <summary>
/// Tooltip trigger carrying the fighter data whose skills are shown.
/// </summary>
public class TwoSkillTooltipButton : GFFTooltipButton
{
	public FighterData fighterData;
}

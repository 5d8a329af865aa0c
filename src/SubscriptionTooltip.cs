/// <summary>
/// Tooltip button type that adds nothing to GFFTooltipButton.
/// </summary>
public class SubscriptionTooltip : GFFTooltipButton
{
}

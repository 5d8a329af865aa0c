/// <summary>
/// Opens exactly as GFFTooltip does, passing every argument to the base Show unchanged.
/// </summary>
public class ForgeStoneTooltip : GFFTooltip
{
    public override Tooltip Show(UnityEngine.RectTransform _target, UnityEngine.Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, System.Action _doAnimation)
    {
        return base.Show(_target, _offset, _toolTipPosition, _doAnimation);
    }
}

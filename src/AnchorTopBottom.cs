/// <summary>
/// Vertical side a thumbnail is anchored to.
/// </summary>
public enum AnchorTopBottom
{
	TOP,
	BOTTOM
}

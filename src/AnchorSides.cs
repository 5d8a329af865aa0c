/// <summary>
/// Horizontal side a thumbnail is anchored to.
/// </summary>
public enum AnchorSides
{
	LEFT,
	RIGHT
}

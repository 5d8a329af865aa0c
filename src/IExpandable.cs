/// <summary>
/// Marks a UI element that can be expanded to show more detail.
/// </summary>
public interface IExpandable
{
}

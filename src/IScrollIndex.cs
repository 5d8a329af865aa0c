/// <summary>
/// A window told by its snapping scroll which page is now centred.
/// </summary>
public interface IScrollIndex
{
	void OnScrollChangeIndex(int _index);
}

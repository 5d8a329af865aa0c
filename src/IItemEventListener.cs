/// <summary>
/// A list item that reports its index and selection and reacts to being toggled selected or
/// expanded.
/// </summary>
public interface IItemEventListener
{
	int Index { get; }
	bool IsSelected { get; }

	void ToggleSelected();
	void ToggleExpanded();
}

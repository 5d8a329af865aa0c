/// <summary>
/// A UI element that redraws itself from a data object (a clan, a member, a message...).
/// </summary>
public interface IRefreshContent
{
	void RefreshContent(object payload);
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inbox window: one entry per online message, newest first, beside the social links. Opening it
/// marks every message as read.
/// </summary>
public class OnlineMessagesAndSocialWindow : GFFWindow
{
	public OnlineMessageAbstract messageTemplate;
	public SocialWindowContent socialContent;

	private List<OnlineMessageAbstract> entries = new List<OnlineMessageAbstract>();

	public override void Open()
	{
		base.Open();

		Refresh(null);
	}

	/// <summary>
	/// Opens with the given message at the top of the list.
	/// </summary>
	public void Open(OnlineMessage _message)
	{
		base.Open();

		Refresh(_message);
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);

		ClearEntries();
	}

	private void Refresh(OnlineMessage _first)
	{
		ClearEntries();

		if (socialContent != null)
		{
			socialContent.gameObject.SetActive(true);
		}

		if (OnlineMessagesController.Instance == null)
			return;

		List<OnlineMessage> messages = new List<OnlineMessage>(OnlineMessagesController.Instance.Messages);
		messages.Sort((a, b) => b.deliveryDate.CompareTo(a.deliveryDate));
		if (_first != null)
		{
			messages.Remove(_first);
			messages.Insert(0, _first);
		}

		// The template is kept active while cloning so the clones start active, then hidden again.
		messageTemplate.gameObject.SetActive(true);
		foreach (OnlineMessage message in messages)
		{
			OnlineMessageAbstract entry = Instantiate(messageTemplate);
			entry.name = message.id;
			entry.transform.SetParent(messageTemplate.transform.parent, false);
			entry.Initialize(message);
			entries.Add(entry);
		}
		messageTemplate.gameObject.SetActive(false);

		OnlineMessagesController.Instance.MarkAllMessagesAsRead();
	}

	private void ClearEntries()
	{
		foreach (OnlineMessageAbstract entry in entries)
		{
			if (entry != null)
			{
				Destroy(entry.gameObject);
			}
		}

		entries.Clear();
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inbox window: one entry per online message, newest first, beside the social links; each entry is
/// a copy of the template for its message's kind (information, gift, clan action, restore). Opening
/// it marks every message as read.
/// </summary>
public class OnlineMessagesAndSocialWindow : GFFWindow
{
	public OnlineMessageAbstract infoTemplate;
	public OnlineMessageAbstract giftTemplate;
	public OnlineMessageAbstract clanTemplate;
	public OnlineMessageAbstract restoreTemplate;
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

		foreach (OnlineMessage message in messages)
		{
			// The template is kept active while cloning so the clone starts active, then hidden again.
			OnlineMessageAbstract template = TemplateFor(message.messageType);
			template.gameObject.SetActive(true);
			OnlineMessageAbstract entry = Instantiate(template);
			template.gameObject.SetActive(false);
			entry.name = message.id;
			entry.transform.SetParent(template.transform.parent, false);
			entry.Initialize(message);
			entries.Add(entry);
		}

		OnlineMessagesController.Instance.MarkAllMessagesAsRead();
	}

	/// <summary>
	/// Season-end and clan war results arrive as gifts; a URL message is shown as information.
	/// </summary>
	private OnlineMessageAbstract TemplateFor(OnlineMessageType _type)
	{
		switch (_type)
		{
			case OnlineMessageType.TYPE_GIFT:
				return giftTemplate;
			case OnlineMessageType.TYPE_CLAN_ACTION:
				return clanTemplate;
			case OnlineMessageType.TYPE_RECOVERY_DATA:
				return restoreTemplate;
			default:
				return infoTemplate;
		}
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

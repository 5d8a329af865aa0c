using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clan chat panel: the clan's messages shown through a pooled scroller, fetched from the server
/// the first time the chat opens and kept up by the messages pushed to the clan, the message field that sends one,
/// plus the orb donation panel opened from orb requests.
/// </summary>
public class UIClanChat : MonoBehaviour
{
	private const int HISTORY_PAGE_SIZE = 100;
	private const char JOIN_REQUESTS_DELIMITER = ',';

	public UIScrollRect scroller;
	public UIDonateOrbs donatePanel;
	public RebornButton closeButton;
	public InputField messageInput;
	public RebornButton sendButton;

	private List<ClanMessage> scrollerMessages = new List<ClanMessage>();

	/// <summary>
	/// Messages the scroller shows, oldest first.
	/// </summary>
	public List<ClanMessage> ScrollerMessages { get { return scrollerMessages; } }

	/// <summary>
	/// Padding entries counted in ScrollerMessages that are not real messages.
	/// </summary>
	public int DummyMessageCount { get; private set; }

	public bool IsOpen { get; private set; }

	/// <summary>
	/// True once the history has been fetched from the server.
	/// </summary>
	public bool HasHistory { get; private set; }

	private void Awake()
	{
		GFFOnlineManager.Instance.AddClanChatCallback(OnClanMessage);
	}

	private void OnDestroy()
	{
		if (GFFOnlineManager.Instance != null)
		{
			GFFOnlineManager.Instance.RemoveClanChatCallback(OnClanMessage);
		}
	}

	private void OnEnable()
	{
		if (closeButton != null)
		{
			closeButton.OnClickEvent += OnCloseClicked;
		}
		if (sendButton != null)
		{
			sendButton.OnClickEvent += OnSendClicked;
		}
	}

	private void OnDisable()
	{
		if (closeButton != null)
		{
			closeButton.OnClickEvent -= OnCloseClicked;
		}
		if (sendButton != null)
		{
			sendButton.OnClickEvent -= OnSendClicked;
		}
	}

	public void Open()
	{
		IsOpen = true;
		gameObject.SetActive(true);

		if (!HasHistory && Clan.HasClan)
		{
			GFFOnlineManager.Instance.GetClanChat(Clan.Current.teamId, HISTORY_PAGE_SIZE, (List<ClanMessage> _history, bool _success) =>
			{
				if (_success && _history != null)
				{
					scrollerMessages = _history;
					HasHistory = true;
					RefreshScroller();
				}
			});
		}
		else
		{
			RefreshScroller();
		}
	}

	public void Close()
	{
		IsOpen = false;

		if (donatePanel != null && donatePanel.gameObject.activeSelf)
		{
			donatePanel.gameObject.SetActive(false);
		}

		gameObject.SetActive(false);
	}

	public void DeleteMessageWithId(string _messageId)
	{
		if (scrollerMessages.RemoveAll(x => x.MessageId == _messageId) > 0)
		{
			RefreshScroller();
		}
	}

	/// <summary>
	/// Ids of the player's other join requests in the chat, comma separated, so they are answered
	/// together with the given one; null when there are none.
	/// </summary>
	public string GetDelimitedListOfJoinRequestsForPlayerID(string _playerId, string _messageId)
	{
		List<string> ids = new List<string>();
		foreach (ClanMessage message in scrollerMessages)
		{
			if (message.Type == ClanMessage.MessageType.JoinRequest && message.PlayerId == _playerId && message.MessageId != _messageId)
			{
				ids.Add(message.MessageId);
			}
		}

		return ids.Count > 0 ? string.Join(JOIN_REQUESTS_DELIMITER.ToString(), ids.ToArray()) : null;
	}

	/// <summary>
	/// Opens the donation panel for the orb request whose donate button was pressed.
	/// </summary>
	public void OnDonateButton(UIOrbRequest _request)
	{
		if (donatePanel == null)
			return;

		donatePanel.gameObject.SetActive(true);
		donatePanel.Initialize(_request);
	}

	private void RefreshScroller()
	{
		if (scroller != null && IsOpen)
		{
			scroller.ItemCount = scrollerMessages.Count;
			scroller.RefreshContent();
		}
	}

	/// <summary>
	/// A message pushed to the clan (one this player sent too) joins the history once it has been read.
	/// </summary>
	private void OnClanMessage(ClanMessage _message)
	{
		if (HasHistory && !scrollerMessages.Exists(x => x.MessageId == _message.MessageId))
		{
			scrollerMessages.Add(_message);
			RefreshScroller();
		}
	}

	/// <summary>
	/// Sends the typed message to the clan's chat; an empty one is not sent.
	/// </summary>
	private void OnSendClicked(GameObject _source)
	{
		if (!Clan.HasClan || string.IsNullOrEmpty(messageInput.text))
			return;

		GFFOnlineManager.Instance.SendClanChat(Clan.Current.teamId, messageInput.text, (bool _success) =>
		{
			if (_success && this != null)
			{
				messageInput.text = string.Empty;
			}
		});
	}

	private void OnCloseClicked(GameObject _source)
	{
		Close();
	}
}

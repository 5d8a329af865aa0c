using UnityEngine;

/// <summary>
/// HUD button that opens and closes the clan chat, with a badge while there are unseen messages.
/// </summary>
public class UIClanChatButton : MonoBehaviour
{
	/// <summary>
	/// Set by the online manager whenever the chat is reloaded.
	/// </summary>
	public static bool unseenMessages;

	public RebornButton button;
	public GameObject unseenBadge;

	private UIClanChat clanChat;

	public void SetClanChat(UIClanChat _clanChat)
	{
		clanChat = _clanChat;
	}

	private void OnEnable()
	{
		if (button != null)
		{
			button.OnClickEvent += OnButtonClicked;
		}
	}

	private void OnDisable()
	{
		if (button != null)
		{
			button.OnClickEvent -= OnButtonClicked;
		}
	}

	private void Update()
	{
		if (unseenBadge != null && unseenBadge.activeSelf != unseenMessages)
		{
			unseenBadge.SetActive(unseenMessages);
		}
	}

	private void OnButtonClicked(GameObject _source)
	{
		if (clanChat == null)
			return;

		if (clanChat.IsOpen)
		{
			clanChat.Close();
		}
		else
		{
			// Opening the chat shows every message, so nothing is left unseen.
			unseenMessages = false;
			clanChat.Open();
		}
	}
}

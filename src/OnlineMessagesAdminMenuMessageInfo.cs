/*
 * Shows a read-only summary of one OnlineMessagesSO: Start hides the panel, and Initialize shows
 * it again and fills its texts and toggles from the asset.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineMessagesAdminMenuMessageInfo : MonoBehaviour
{
	public Text title;
	public Text source;
	public Text message;
	public Text type;
	public Text target;

	public Toggle push;
	public Toggle auto;

	public void Start()
	{
		Hide();
	}

	public void Initialize(OnlineMessagesSO _onlineMessage)
	{
		gameObject.SetActive(true);

		title.text = _onlineMessage.titleKey;
		message.text = _onlineMessage.messageKey;
		source.text = _onlineMessage.sourceKey;

		// A type or target missing from these cases leaves the text from the previously shown
		// message in place.
		switch(_onlineMessage.messageType)
		{
			case OnlineMessageType.TYPE_INFO:
			{
				type.text = "INFO";
				break;
			}
			case OnlineMessageType.TYPE_GIFT:
			{
				type.text = "GIFT";
				break;
			}
			case OnlineMessageType.TYPE_URL:
			{
				type.text = "URL";
				break;
			}
		}

		switch (_onlineMessage.messageTarget)
		{
			case OnlineMessageTarget.TARGET_BROADCAST:
			{
				target.text = "BROADCAST";
				break;
			}
			case OnlineMessageTarget.TARGET_INDIVIDUAL:
			{
				target.text = "INDIVIDUAL";
				break;
			}
			case OnlineMessageTarget.TARGET_GROUP:
			{
				target.text = "GROUP";
				break;
			}
			case OnlineMessageTarget.TARGET_CUSTOM:
			{
				target.text = "CUSTOM";
				break;
			}
		}

		push.isOn = _onlineMessage.hasToPushNotifications;
		auto.isOn = _onlineMessage.hasToShowAuto;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}

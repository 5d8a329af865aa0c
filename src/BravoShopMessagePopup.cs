/*
 * Base for shop message popups: Open shows the object and sets its text, while subclasses decide
 * how Close hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BravoShopMessagePopup : MonoBehaviour
{
	public Text messageText;

	public virtual void Open(string _message)
	{
		base.gameObject.SetActive(true);
		LocalizeMessage(_message);
	}

	public abstract void Close(string _message, float _delay);

	protected void Hide()
	{
		base.gameObject.SetActive(false);
	}

	protected void LocalizeMessage(string _message)
	{
		// A null or empty message keeps the previous text.
		if (!string.IsNullOrEmpty(_message))
		{
			messageText.text = RebornLocalization.Get(_message);
			RebornLocalizationExt.ArabicFix(messageText);
		}
	}
}

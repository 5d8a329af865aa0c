/*
 * Yes/no popup. Open shows it, and either button raises OnClick with true for yes or false for no
 * and then hides the window. The button handlers are hooked only while the window is enabled, and
 * the window closes even when OnClick has no listeners.
 */
using UnityEngine;

public class OfferConfiguratorAskWindow : MonoBehaviour
{
	public delegate void ClickYes(bool _response);

	public RebornButton noButton;

	public RebornButton yesButton;

	public event ClickYes OnClick;

	public void OnEnable()
	{
		noButton.OnClickEvent += OnNoButtonClicked;
		yesButton.OnClickEvent += OnYesButtonClicked;
	}

	public void OnDisable()
	{
		noButton.OnClickEvent -= OnNoButtonClicked;
		yesButton.OnClickEvent -= OnYesButtonClicked;
	}

	public void Open()
	{
		base.gameObject.SetActive(true);
	}

	private void Close()
	{
		base.gameObject.SetActive(false);
	}

	private void OnYesButtonClicked(GameObject _source)
	{
		if (this.OnClick != null)
		{
			this.OnClick(true);
		}
		Close();
	}

	private void OnNoButtonClicked(GameObject _source)
	{
		if (this.OnClick != null)
		{
			this.OnClick(false);
		}
		Close();
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Purchase status panel: "contacting the store", success and failure messages.
/// </summary>
public class GenericMesageWindows : MonoBehaviour
{
	private const string CONTACTING_KEY = "PURCHASE_CONTACTING_STORE";
	private const string SUCCESS_KEY = "PURCHASE_SUCCESS";
	private const string FAILED_KEY = "PURCHASE_FAILED";

	public Text messageLabel;
	public RebornButton okButton;

	/// <summary>
	/// Made once by the shop manager at boot and shown from any scene later, so it is kept across
	/// scene loads; hidden until a message shows.
	/// </summary>
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		if (okButton != null)
		{
			okButton.OnClickEvent += OnOkClicked;
		}
	}

	private void OnDisable()
	{
		if (okButton != null)
		{
			okButton.OnClickEvent -= OnOkClicked;
		}
	}

	/// <summary>
	/// Shows or hides the waiting message; no button is shown while waiting.
	/// </summary>
	public void SendContactingMSG(bool _show)
	{
		if (_show)
		{
			Show(RebornLocalization.Get(CONTACTING_KEY), false);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void SendMsgSuccess()
	{
		Show(RebornLocalization.Get(SUCCESS_KEY), true);
	}

	public void SendMsgFailed(string _reason)
	{
		Show(string.Format("{0} ({1})", RebornLocalization.Get(FAILED_KEY), _reason), true);
	}

	private void Show(string _message, bool _withButton)
	{
		gameObject.SetActive(true);

		if (messageLabel != null)
		{
			messageLabel.text = _message;
			messageLabel.ArabicFix();
		}

		if (okButton != null)
		{
			okButton.gameObject.SetActive(_withButton);
		}
	}

	private void OnOkClicked(GameObject _source)
	{
		gameObject.SetActive(false);
	}
}

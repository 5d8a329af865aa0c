/*
 * Maintenance login screen. It chooses preview or live server mode and write or read-only mode,
 * keeps both in PlayerPrefs, and starts a maintenance session for a typed user ID. OnEnable loads
 * the saved modes and the last ID into the toggles and texts, and the toggle handlers save each
 * change at once. OnStartButton strips spaces from the ID, locks the UI through SetInitState and
 * asks GameFSM to begin. Update then polls GameFSM's init flags: on success it saves the ID as the
 * last user, and on failure it unlocks the UI and shows the error message.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaintenanceV2 : MonoBehaviour
{
	[SerializeField]
	private InputField inputForId;
	[SerializeField]
	private Toggle previewToggle;
	[SerializeField]
	private Toggle liveToggle;
	[SerializeField]
	private Toggle readOnlyToggle;
	[SerializeField]
	private Toggle writeToggle;
	[SerializeField]
	private Button startButton;
	[SerializeField]
	private Button lastUserButton;
	[SerializeField]
	private Text lastUserText;
	[SerializeField]
	private Text editWarningText;
	[SerializeField]
	private Text readOnlyWarningText;
	[SerializeField]
	private Text initialisingText;
	[SerializeField]
	private Text errorText;

	private bool initStarted;

	private string userID;

	private const string serverModeKey = "MaintenanceServerMode";

	private const string writeModeKey = "MaintenanceWriteEnabled";

	private const string lastUserKey = "MaintenanceLastUserID";

	private void OnEnable()
	{
		// A stored server mode of 0, or none at all, means preview; any value above 0 means live.
		// Write mode defaults to enabled when nothing is stored.
		GameSparksSettings.PreviewBuild = PlayerPrefs.GetInt("MaintenanceServerMode", 0) <= 0;
		GFFOnlineManager.MaintenanceWriteEnabled = PlayerPrefs.GetInt("MaintenanceWriteEnabled", 1) > 0;
		string @string = PlayerPrefs.GetString("MaintenanceLastUserID");
		bool flag = !string.IsNullOrEmpty(@string);
		previewToggle.isOn = GameSparksSettings.PreviewBuild;
		liveToggle.isOn = !GameSparksSettings.PreviewBuild;
		writeToggle.isOn = GFFOnlineManager.MaintenanceWriteEnabled;
		readOnlyToggle.isOn = !GFFOnlineManager.MaintenanceWriteEnabled;
		editWarningText.enabled = GFFOnlineManager.MaintenanceWriteEnabled;
		readOnlyWarningText.enabled = !GFFOnlineManager.MaintenanceWriteEnabled;
		// With no saved ID, the label shows a placeholder and its button is disabled, so the
		// placeholder can't be copied into the input.
		lastUserText.text = (flag ? @string : "Last User ID");
		lastUserButton.interactable = flag;
	}

	private void Update()
	{
		if (initStarted)
		{
			// Because initStarted stays true after success, this call repeats on every frame while
			// initSuccess holds.
			if (GameFSM.initSuccess)
			{
				SetLastUser(userID);
			}
			else if (GameFSM.initFailed)
			{
				SetInitState(false);
				errorText.text = GameFSM.initFailedMessage;
				errorText.enabled = !string.IsNullOrEmpty(GameFSM.initFailedMessage);
			}
		}
		else
		{
			// Before a start, the button is enabled only when the input has text. Its state is
			// written only when it changes.
			bool flag = true;
			if (string.IsNullOrEmpty(inputForId.text))
			{
				flag = false;
			}
			if (startButton.interactable != flag)
			{
				startButton.interactable = flag;
			}
		}
	}

	public void OnStartButton()
	{
		// All spaces are removed; for example, " ab 12 " becomes "ab12". An input of only spaces
		// becomes empty and takes the error branch.
		userID = inputForId.text.Replace(" ", string.Empty);
		inputForId.text = userID;
		if (!string.IsNullOrEmpty(userID))
		{
			SetInitState(true);
			GameFSM.Instance.DoMaintenance(userID);
		}
		else
		{
			errorText.text = "ERROR: User ID was empty!";
			errorText.enabled = true;
		}
	}

	public void OnLastUserButton()
	{
		inputForId.text = lastUserText.text;
	}

	/// <summary>
	/// Each of these four handlers acts only when its toggle turns on; a call with false does
	/// nothing.
	/// </summary>
	public void OnTogglePreviewMode(bool state)
	{
		if (state)
		{
			SetPreviewMode(true);
		}
	}

	public void OnToggleLiveMode(bool state)
	{
		if (state)
		{
			SetPreviewMode(false);
		}
	}

	public void OnToggleWriteMode(bool state)
	{
		if (state)
		{
			SetWriteMode(true);
		}
	}

	public void OnToggleReadOnlyMode(bool state)
	{
		if (state)
		{
			SetWriteMode(false);
		}
	}

	private void SetPreviewMode(bool state)
	{
		GameSparksSettings.PreviewBuild = state;
		// Preview is stored as 0 and live as 1, the reverse of the bool, which matches the read in
		// OnEnable.
		PlayerPrefs.SetInt("MaintenanceServerMode", (!state) ? 1 : 0);
		PlayerPrefs.Save();
	}

	private void SetWriteMode(bool state)
	{
		GFFOnlineManager.MaintenanceWriteEnabled = state;
		editWarningText.enabled = state;
		readOnlyWarningText.enabled = !state;
		// Write mode is stored as 1 and read-only as 0, again matching OnEnable's default of 1.
		PlayerPrefs.SetInt("MaintenanceWriteEnabled", (!state) ? 0 : 1);
		PlayerPrefs.Save();
	}

	private void SetLastUser(string userID)
	{
		if (!string.IsNullOrEmpty(userID))
		{
			PlayerPrefs.SetString("MaintenanceLastUserID", userID);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Starting clears GameFSM's result flags and message before DoMaintenance runs, so Update
	/// doesn't read a result left over from an earlier try. The CanvasGroup, if present, blocks
	/// input while the start runs.
	/// </summary>
	private void SetInitState(bool state)
	{
		initStarted = state;
		initialisingText.enabled = state;
		CanvasGroup component = GetComponent<CanvasGroup>();
		if (state)
		{
			GameFSM.initFailed = false;
			GameFSM.initSuccess = false;
			GameFSM.initFailedMessage = null;
			errorText.enabled = false;
		}
		if (component != null)
		{
			component.blocksRaycasts = !state;
		}
		startButton.gameObject.SetActive(!state);
	}
}

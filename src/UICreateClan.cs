/*
 * Form for creating a clan or editing the current one: OnEnable fills the inputs from Clan.Current
 * when there is one, and OnCreateButton sends a modify or create request built from the inputs and
 * the stored banner data. The banner editor returns banner data through Open, which also submits
 * at once for an existing clan. Dropdown indices map to language codes and fame thresholds through
 * the switches at the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICreateClan : MonoBehaviour
{
	[SerializeField] private UIClanBanner clanBanner;
	[SerializeField] private Button createButton;
	[SerializeField] private InputField nameInput;
	[SerializeField] private InputField descriptionInput;
	[SerializeField] private Text createButtonText;
	[SerializeField] private GameObject cancelButtonRoot;
	[SerializeField] private Dropdown permissionDropdown;
	[SerializeField] private Dropdown minFameDropdown;
	[SerializeField] private Dropdown languageDropdown;
	[SerializeField] private ClanFlagEditorWindow bannerEditPanel;

	private bool hasClan;
	private bool isSetup;
	private string clanName;
	/// <summary>
	/// Banner data sent with create or modify; Setup starts it from the current clan's banner and
	/// Open replaces it.
	/// </summary>
	private string bannerBase64 = string.Empty;

	private void Start()
	{
		if (!isSetup)
		{
			Setup();
		}
	}

	private void OnEnable()
	{
		// hasClan is updated only here, so Open uses the value from the last enable.
		hasClan = Clan.Current != null;
		cancelButtonRoot.SetActive(hasClan);

		createButtonText.text = hasClan ? "APPLY" : "CREATE";
		nameInput.text = hasClan ? Clan.Current.teamName : string.Empty;
		descriptionInput.text = hasClan ? Clan.Current.description : string.Empty;
		permissionDropdown.value = hasClan ? (Clan.Current.isOpen ? 0 : 1) : 0;
		minFameDropdown.value = hasClan ? GetFameDropdownValue(Clan.Current.minFame) : 0;
		languageDropdown.value = hasClan ? GetLanguageDropdownValue(Clan.Current.language) : 0;
	}
	public void OnClanNameChanged(string str)
	{
		// clanName drops "#" characters, while the button check uses the raw text with spaces
		// removed; e.g. "  " disables the button, and "A#1" is stored as "A1".
		clanName = str.Replace("#", string.Empty);
		bool cond = !string.IsNullOrEmpty(str.Replace(" ", string.Empty));
		createButton.interactable = cond;
		createButtonText.color = createButton.interactable ? new Color(createButtonText.color.r, createButtonText.color.g, createButtonText.color.b, 1.0f) : new Color(createButtonText.color.r, createButtonText.color.g, createButtonText.color.b, 0.15f);
	}

	public void OnCreateButton()
	{
		createButton.interactable = false;
		createButtonText.color = new Color(createButtonText.color.r, createButtonText.color.g, createButtonText.color.b, 0.15f);
		string desc = descriptionInput.text;
		string lang = GetLanguageCode(languageDropdown.value);
		// Index 0 means no minimum; other entries are parsed from the selected option's caption,
		// which int.Parse needs to be a plain integer.
		int minFame = minFameDropdown.value == 0 ? 0 : int.Parse(minFameDropdown.captionText.text);
		// Index 0 is an open clan, matching the mapping in OnEnable.
		bool isOpenClan = permissionDropdown.value == 0;

		if (Clan.Current != null)
		{
			//We're editing an already existing clan...
			GFFOnlineManager.Instance.ModifyClanData(Clan.Current.teamId, clanName, desc, bannerBase64, isOpenClan, minFame, lang, (bool success) =>
			{
				// Both callbacks re-enable the button whatever the result, then fetch the player's
				// clan again.
				createButton.interactable = true;
				createButtonText.color = new Color(createButtonText.color.r, createButtonText.color.g, createButtonText.color.b, 1.0f);
				UIClan.GetMyClanAndRefresh();
			});
		}
		else
		{
			//This is a brand spank'n new clan...
			GFFOnlineManager.Instance.CreateClan(clanName, desc, bannerBase64, isOpenClan, minFame, lang, (string teamId, bool success) =>
			{
				createButton.interactable = true;
				createButtonText.color = new Color(createButtonText.color.r, createButtonText.color.g, createButtonText.color.b, 1.0f);
				UIClan.GetMyClanAndRefresh();
			});
		}
	}

	public void OnEditBannerButton()
	{
		// Hides this form while the banner editor is shown.
		gameObject.SetActive(false);
		bannerEditPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Receives banner data from the editor and shows the form again. With a clan present it sets
	/// skipNextRefresh and applies the change at once.
	/// </summary>
	public void Open(string data)
	{
		if (!isSetup)
		{
			Setup();
		}

		bannerBase64 = data;
		clanBanner.RefreshContent(bannerBase64, 0);
		gameObject.SetActive(true);

		//If the player already has a clan, just go ahead and proceed by pressing the apply button.
		if(hasClan)
		{
			UIClanPopup.skipNextRefresh = true;
			OnCreateButton();
		}
	}

	private void Setup()
	{
		isSetup = true;
		
		if(Clan.HasClan)
		{
			bannerBase64 = Clan.Current.bannerBase64;
		}
		clanBanner.RefreshContent(bannerBase64, 0);
	}

	/// <summary>
	/// Index 0 and unknown indices both give an empty code, which GetLanguageDropdownValue maps
	/// back to 0.
	/// </summary>
	private string GetLanguageCode(int index)
	{
		switch (index)
		{
			case 0:
				return string.Empty;

			case 1:
				return "EN";

			case 2:
				return "FR";

			case 3:
				return "DE";

			case 4:
				return "ES";

			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Maps a fame threshold back to its dropdown index; a value not in the list, e.g. 300, falls
	/// back to index 0 (no minimum).
	/// </summary>
	private int GetFameDropdownValue(int minFame)
	{
		switch (minFame)
		{
			case 0:
				return 0;

			case 100:
				return 1;

			case 250:
				return 2;

			case 500:
				return 3;

			case 1000:
				return 4;

			case 1500:
				return 5;

			case 2000:
				return 6;

			case 2500:
				return 7;

			default:
				return 0;
		}
	}

	private int GetLanguageDropdownValue(string languageCode)
	{
		switch (languageCode)
		{
			case "":
				return 0;

			case "EN":
				return 1;

			case "FR":
				return 2;

			case "DE":
				return 3;

			case "ES":
				return 4;

			default:
				return 0;
		}
	}
}

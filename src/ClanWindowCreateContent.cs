/*
 * Form panel that either creates a clan or edits the current one, chosen in Initialize by
 * Clan.HasClan. Edit mode fills the inputs from Clan.Current, while create mode resets them and
 * loads the default banner. Both submit buttons go to CreateEditClan, which converts dropdown
 * indices into a language code and a minimum fame, sends a modify or create request, and asks the
 * main window to refetch and show the clan tab. The flag editor opens over the form and hands the
 * banner back through OnFlagEditorWindowClose, which also sends it to the server for an existing
 * clan.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Responses;

public class ClanWindowCreateContent : ClanWindowBaseContent
{
	public RebornButton createClanButton;
	public RebornButton applyChangeButton;
	public RebornButton editFlagButton;
	public RebornButton cancelButton;

	public ClanFlagEditorWindow flagEditor;

	[SerializeField]
	private UIClanBanner flag;

	[SerializeField]
	private InputField nameInput;

	[SerializeField]
	private InputField descriptionInput;

	[SerializeField]
	private DropdownChangerValueWithArrows permissionDropdown;

	[SerializeField]
	private DropdownChangerValueWithArrows minFameDropdown;

	[SerializeField]
	private DropdownChangerValueWithArrows languageDropdown;

	public GameObject createClanWindow;

	/// <summary>
	/// Set only in CreateMode. It enables the button check in Update and the banner reset in
	/// OnDisable.
	/// </summary>
	private bool creatingClan = false;
	/// <summary>
	/// Once submit is pressed, disabling the panel keeps the banner capture instead of clearing it.
	/// </summary>
	private bool createButtonPressed;

	/// <summary>
	/// Holds the clan's banner in edit mode, the default banner in create mode, or whatever the
	/// flag editor returned.
	/// </summary>
	private string bannerBase64 = string.Empty;

	/// <summary>
	/// Filled by OnClanNameChanged with '#' removed; this is the name sent to the server, not
	/// nameInput.text.
	/// </summary>
	private string clanName;

	private Clan currentClan;

	/// <summary>
	/// Dropdown captions are localized before the mode is chosen, so the mode's value assignments
	/// apply to already localized lists.
	/// </summary>
	public override void Initialize (ClanWindow _mainWindow)
	{
		mainWindow = _mainWindow;

		SetDropDownsValues ();

		// Check for editing options
		if (Clan.HasClan) {
			EditMode ();

		} else {
			CreateMode ();
		}
	}

	/// <summary>
	/// Enables the create button once both name and description are non-empty; this method never
	/// disables it again.
	/// </summary>
	private void Update()
	{
		if (creatingClan) {
			var hasname = !string.IsNullOrEmpty (nameInput.text);
			var haddescription = !string.IsNullOrEmpty (descriptionInput.text);

			if (hasname) {
				if (haddescription) {
					createClanButton.interactable = true;
				}
			}
		}
	}

	public void OnEnable()
	{
		createClanButton.OnClickEvent += CreateEditClan;
		applyChangeButton.OnClickEvent += CreateEditClan;
		editFlagButton.OnClickEvent += OnClickEditFlagButtonClicked;
		cancelButton.OnClickEvent += OnCancelButtonClicked;
		this.nameInput.onValueChanged.AddListener(OnClanNameChanged);
	}

	/// <summary>
	/// RemoveAllListeners clears every listener on the name field, not only OnClanNameChanged. The
	/// banner capture is cleared only when the player leaves create mode without submitting.
	/// </summary>
	public void OnDisable()
	{
		createClanButton.OnClickEvent -= CreateEditClan;
		applyChangeButton.OnClickEvent -= CreateEditClan;
		editFlagButton.OnClickEvent -= OnClickEditFlagButtonClicked;
		cancelButton.OnClickEvent -= OnCancelButtonClicked;
		this.nameInput.onValueChanged.RemoveAllListeners();

		if (creatingClan && !createButtonPressed) {
			CityManager.Instance.BannerCapture.SetDataAndCapture(string.Empty);
		}
	}
		
	/// <summary>
	/// Permission index 0 means open and 1 means closed. Minimum fame and language go through the
	/// lookup tables. Apply and cancel are shown, and create is hidden.
	/// </summary>
	public void EditMode()
	{
		currentClan = Clan.Current;

		flag.RefreshContent(currentClan.bannerBase64, 0);
		flagEditor.gameObject.SetActive(false);

		applyChangeButton.gameObject.SetActive (true);
		cancelButton.gameObject.SetActive (true);

		nameInput.text = Clan.Current.teamName;
		nameInput.textComponent.ArabicFix();

		descriptionInput.text = Clan.Current.description;
		descriptionInput.textComponent.ArabicFix();

		permissionDropdown.dropdown.value = Clan.Current.isOpen ? 0 : 1;
		minFameDropdown.dropdown.value = GetFameDropdownValue(Clan.Current.minFame);
		languageDropdown.dropdown.value = GetLanguageDropdownValue(Clan.Current.language);
		bannerBase64 = currentClan.bannerBase64;

		createClanButton.gameObject.SetActive (false);
	}

	/// <summary>
	/// The create button starts disabled until Update sees both a name and a description. The
	/// language dropdown uses the saved country code, and any code not in the table falls to index
	/// 0.
	/// </summary>
	public void CreateMode()
	{
		createButtonPressed = false;

		createClanButton.interactable = false;
		creatingClan = true;

		flagEditor.gameObject.SetActive(false);
		createClanButton.gameObject.SetActive (true);
		nameInput.text = string.Empty;
		descriptionInput.text = string.Empty;
		permissionDropdown.dropdown.value = 0;
		minFameDropdown.dropdown.value = 0;
		string userCountry = GameFSM.userSaveGame.GetUserInfo().GetCountry();
		if(string.IsNullOrEmpty(userCountry))
		{
			GFFOnlineManager.Instance.GetPlayerCountry((string country, LogEventResponse responseCountry) =>
				{
					if(this == null) // window was closed and destroyed meanwhile
						return;
					
					if(!responseCountry.HasErrors)
					{
						userCountry = country;
					}
				}
			);
		}
		languageDropdown.dropdown.value = GetLanguageDropdownValue(GameFSM.userSaveGame.GetUserInfo().GetCountry());
		applyChangeButton.gameObject.SetActive (false);
		cancelButton.gameObject.SetActive (false);

		bannerBase64 = UIClan.GetDefaultBanner ();
		flag.RefreshContent (bannerBase64, 0);
	}

	/// <summary>
	/// Uses each caption's and option's current text as the localization key. Min fame options are
	/// not localized, only their caption.
	/// </summary>
	public void SetDropDownsValues()
	{
		permissionDropdown.dropdown.captionText.text = RebornLocalization.Get (permissionDropdown.dropdown.captionText.text);
		permissionDropdown.dropdown.captionText.ArabicFix();

		for (int i = 0; i < permissionDropdown.dropdown.options.Count; i++) {
			permissionDropdown.dropdown.options[i].text = RebornLocalization.Get (permissionDropdown.dropdown.options[i].text);
		}

		languageDropdown.dropdown.captionText.text = RebornLocalization.Get (languageDropdown.dropdown.captionText.text);
		languageDropdown.dropdown.captionText.ArabicFix();

		for (int i = 0; i < languageDropdown.dropdown.options.Count; i++) {
			languageDropdown.dropdown.options[i].text = RebornLocalization.Get (languageDropdown.dropdown.options[i].text);
		}

		minFameDropdown.dropdown.captionText.text = RebornLocalization.Get (minFameDropdown.dropdown.captionText.text);
		minFameDropdown.dropdown.captionText.ArabicFix();
	}

	/// <summary>
	/// Passes the current banner and this panel to the editor, and hides the form until
	/// OnFlagEditorWindowClose.
	/// </summary>
	private void OnClickEditFlagButtonClicked(GameObject _source)
	{
		flagEditor.gameObject.SetActive(true);
		flagEditor.Open(bannerBase64, this);
		createClanWindow.SetActive(false);
	}

    /// <summary>
    /// Resends the stored clan fields with only the banner changed. Without a clan it does nothing;
    /// the callback re-enables the apply button.
    /// </summary>
    public void EditClanFrag()
    {
        if (Clan.Current != null)
        {
            GFFOnlineManager.Instance.ModifyClanData
        (
       Clan.Current.teamId, 
     Clan.Current.teamName, 
     Clan.Current.description, 
     bannerBase64, 
     Clan.Current.isOpen, 
     Clan.Current.minFame, 
     Clan.Current.language,
            (bool success) =>
            {
                if (this == null) // window was closed and destroyed meanwhile
                    return;

                applyChangeButton.interactable = true;
            }
     );
        }
    }

	/// <summary>
	/// A non-zero fame index is read by parsing the caption text, which shows the selected option;
	/// for example, index 2 with caption "800" gives 800, while index 0 gives 0. Permission index 0
	/// means open.
	/// </summary>
	public void CreateEditClan(GameObject _source)
	{
		createButtonPressed = true;

		var description = descriptionInput.text;
		var language = GetLanguageCode(languageDropdown.dropdown.value);
		var open = permissionDropdown.dropdown.value == 0;
		var minFame = minFameDropdown.dropdown.value != 0 ? int.Parse(minFameDropdown.dropdown.captionText.text) : 0;

		// An existing clan is modified by teamId; otherwise a new one is created. Both callbacks
		// ask the main window to refetch, and it shows the clan tab only if a clan is found.
		if (Clan.Current != null) {
			GFFOnlineManager.Instance.ModifyClanData
			(
				Clan.Current.teamId, 
				clanName, 
				description, 
				bannerBase64, 
				open, 
				minFame, 
				language,
				(bool success) =>
				{
					if(this == null) // window was closed and destroyed meanwhile
						return;
					
					applyChangeButton.interactable = true;
					mainWindow.GetMyClanAndOpenMyClanTab();
				}
			);
		} else {
			
			GFFOnlineManager.Instance.CreateClan
			(
				clanName, 
				description, 
				bannerBase64, 
				open, 
				minFame, 
				language,
				(string teamId, bool success) =>
				{
					if(this == null) // window was closed and destroyed meanwhile
						return;
					
					mainWindow.GetMyClanAndOpenMyClanTab();
				}
			);
		}
	}

	private void OnCancelButtonClicked(GameObject _source)
	{
		mainWindow.MyClanState();
	}

	/// <summary>
	/// Restores the form, shows the returned banner and closes the editor before sending the banner
	/// for an existing clan.
	/// </summary>
	public void OnFlagEditorWindowClose(string _bannerBase64)
	{
		bannerBase64 = _bannerBase64;
		createClanWindow.SetActive(true);
		flag.RefreshContent(bannerBase64, 0);
		flagEditor.gameObject.SetActive(false);

		EditClanFrag();
	}

	/// <summary>
	/// Example: "A#B" gives clanName "AB", and "   " disables apply because nothing remains once
	/// spaces are removed.
	/// </summary>
	public void OnClanNameChanged(string str)
	{
		clanName = str.Replace("#", string.Empty);
		bool canChange = !string.IsNullOrEmpty(str.Replace (" ", string.Empty));
		applyChangeButton.interactable = canChange;
	}

	/// <summary>
	/// The inverse of GetLanguageDropdownValue for indices 0 to 12; any other index yields an empty
	/// string.
	/// </summary>
	private string GetLanguageCode(int index)
	{
		switch(index)
		{
		case 0:
			return "EN";
		case 1:
			return "FR";
		case 2:
			return "DE";
		case 3:
			return "ES";
		case 4:
			return "PT";
		case 5:
			return "IT";
		case 6:
			return "NL";
		case 7:
			return "RU";
		case 8:
			return "JA";
		case 9:
			return "CH";
		case 10:
			return "KO";
		case 11:
			return "TK";
		case 12:
			return "AR";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Only exact values match: 1500 gives 3, while 1000 falls to index 0, which means no minimum.
	/// </summary>
	private int GetFameDropdownValue(int minFame)
	{
		switch (minFame)
		{
		case 0:
			return 0;
		case 400:
			return 1;
		case 800:
			return 2;
		case 1500:
			return 3;
		case 3000:
			return 4;
		case 6000:
			return 5;
		case 10000:
			return 6;
		case 18000:
			return 7;
		default:
			return 0;
		}
	}

	/// <summary>
	/// A null or unknown code falls to index 0, the "EN" entry.
	/// </summary>
	private int GetLanguageDropdownValue(string languageCode)
	{
		switch (languageCode)
		{
		case "EN":
			return 0;
		case "FR":
			return 1;
		case "DE":
			return 2;
		case "ES":
			return 3;
		case "PT":
			return 4;
		case "IT":
			return 5;
		case "NL":
			return 6;
		case "RU":
			return 7;
		case "JA":
			return 8;
		case "CH":
			return 9;
		case "KO":
			return 10;
		case "TK":
			return 11;
		case "AR":
			return 12;
		default:
			return 0;
		}
	}
}

/*
 * Main clan war window. Once online, it shows one section for the current ClanWarState. In war or
 * preview it creates the info and reward sections from templates once and reuses them. State
 * changes from the manager and failed start requests rebuild the view. While the clan's next war
 * time lies ahead, the start button is greyed, and Update checks it again every ten seconds. A
 * kicked message from the clan chat closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsInfoWindow : GFFWindow
{
	private const string NO_INTERNET_ERROR = "MP_BUTTON_CONNECTION_ERROR";

	//CLAN SEARCH SECTION
	public GameObject seachStateSection;

	//searching
	public GameObject searchingStateSection;

	//ongoing clan wars
	public GameObject warInfoStateSection;

	//wait clan wars
	public GameObject calculateWarSection;

	//rewards
	public GameObject rewardSection;

	//tutorial
	public ClanWarsTutorialComponent tutorial;

	public ClanWarsInfoStateSection warInfoSection;
	private ClanWarsInfoStateSection cachedWarInfoSectionInstance;
	public ClanWarsRewardSection rewardSectionTemplate;
	private ClanWarsRewardSection cachedRewardSectionInstance;

	public ClanWarsCalculateWarSection calculateWarTemplate;

	[Header("Search Section")]
	public RebornButton startWarButton;
	public RebornButton viewLastWarInfoButton;

	[Header("Searching Section")]
	public RebornButton cancelWarButton;
	public RebornButton viewLastWarInfo2Button;

	/// <summary>
	/// Update calls CheckWarCooldown while this is set and nextCheck has passed; CheckWarCooldown
	/// sets both values.
	/// </summary>
	private bool checkWarCooldown = false;
	private float nextCheck;

	/// <summary>
	/// Replaced in Awake by the start button's own image colour, which is restored when the
	/// cooldown ends.
	/// </summary>
	private Color activatedColor = Color.white;
	private Color deactivatedColor = Color.gray;

	protected override void Awake()
	{
		if (startWarButton != null)
			activatedColor = startWarButton.GetComponent<Image>().color;

		base.Awake();
	}

	public override void Open()
	{
		if (!GFFOnlineManager.Instance.IsReady())
		{
			string message = RebornLocalization.Get(NO_INTERNET_ERROR);
			ErrorMessageManager.Instance.ShowError(message);
			return;
		}

		base.Open ();

		Initialize ();
	}

	protected override void OnEnable()
	{
		base.OnEnable ();
		startWarButton.OnClickEvent += StartWarButton_OnClickEvent;
		cancelWarButton.OnClickEvent += CancelWarButton_OnClickEvent;
		viewLastWarInfoButton.OnClickEvent += ViewLastWarInfoButton_OnClickEvent;
		viewLastWarInfo2Button.OnClickEvent += ViewLastWarInfo2Button_OnClickEvent;
		ClanWarsManager.OnStateChange += this.ClanWarOnStateChange;
		if(GFFOnlineManager.Instance != null)
			GFFOnlineManager.Instance.AddClanChatCallback(OnReceiveClanMessage);
	}

	protected override void OnDisable()
	{
		base.OnDisable ();
		startWarButton.OnClickEvent -= StartWarButton_OnClickEvent;
		cancelWarButton.OnClickEvent -= CancelWarButton_OnClickEvent;
		viewLastWarInfoButton.OnClickEvent -= ViewLastWarInfoButton_OnClickEvent;
		viewLastWarInfo2Button.OnClickEvent -= ViewLastWarInfo2Button_OnClickEvent;
		ClanWarsManager.OnStateChange -= this.ClanWarOnStateChange;
		if(GFFOnlineManager.Instance != null)
			GFFOnlineManager.Instance.RemoveClanChatCallback(OnReceiveClanMessage);
	}

	public override void Close (bool _withAnimation = true)
	{
		base.Close (_withAnimation);
	}

	void Update()
	{
		if (checkWarCooldown && Time.unscaledTime > nextCheck)
			CheckWarCooldown ();
	}

	private void Initialize()
	{
		// Without a manager or a clan, the window closes instead.
		if (ClanWarsManager.Instance != null && Clan.HasClan)
		{
			ClanWarState state = ClanWarsManager.Instance.ClanWarState;
			ClanRole me = Clan.CurrentMember.role;

			DisableAllSections ();

			switch (state)
			{
				case ClanWarState.None:
					{
						seachStateSection.SetActive (true);
						viewLastWarInfoButton.interactable = ClanWarsManager.Instance.GetPreviousClanWarData() != null;
						// Only ClanMaster and General may start a war or cancel a search.
						startWarButton.interactable = me == ClanRole.ClanMaster || me == ClanRole.General;
						// Of the two cases that show the search section, only None starts the
						// cooldown check.
						CheckWarCooldown();
						break;
					}
				case ClanWarState.Searching:
					{
						searchingStateSection.SetActive (true);
						viewLastWarInfo2Button.interactable = ClanWarsManager.Instance.GetPreviousClanWarData() != null;
						cancelWarButton.interactable = me == ClanRole.ClanMaster || me == ClanRole.General;
						break;
					}
				case ClanWarState.InWar : 
				case ClanWarState.InPreview:
					{
						warInfoStateSection.SetActive (true);
						rewardSection.SetActive (true);

						// The section is created once and kept. After SetParent, which keeps the
						// world position, the offsets, position and scale are set afresh.
						if (cachedWarInfoSectionInstance == null )
						{
							ClanWarsInfoStateSection warInfoSectionInstance =
								Instantiate (warInfoSection);
							warInfoSectionInstance.transform.SetParent (warInfoStateSection.transform);
							warInfoSectionInstance.GetComponent<RectTransform>().offsetMin = Vector2.one;
							warInfoSectionInstance.GetComponent<RectTransform>().offsetMax = Vector2.one;
							warInfoSectionInstance.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
							warInfoSectionInstance.GetComponent<RectTransform>().localScale = Vector3.one;
							cachedWarInfoSectionInstance = warInfoSectionInstance;
						}

						cachedWarInfoSectionInstance.Initialize ();

						// The reward section is shown for InWar and hidden again for InPreview.
						if (state == ClanWarState.InWar)
						{
							rewardSection.SetActive (true);

							if (cachedRewardSectionInstance == null)
							{
								ClanWarsRewardSection rewardSectionInstance = Instantiate(rewardSectionTemplate);
								rewardSectionInstance.transform.SetParent (rewardSection.transform);
								rewardSectionInstance.GetComponent<RectTransform>().offsetMin = Vector2.one;
								rewardSectionInstance.GetComponent<RectTransform>().offsetMax = Vector2.one;
								rewardSectionInstance.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
								rewardSectionInstance.GetComponent<RectTransform>().localScale = Vector3.one;
								cachedRewardSectionInstance = rewardSectionInstance;
							}

							cachedRewardSectionInstance.Initialize ();
						}
						else
						{
							rewardSection.SetActive (false);
						}

						break;
					}
				case ClanWarState.CalculateWarResults:
					{
						calculateWarSection.SetActive (true);
						calculateWarTemplate.Initialize ();
						break;
					}
				case ClanWarState.Ended:
					{
						seachStateSection.SetActive (true);
						viewLastWarInfoButton.interactable = ClanWarsManager.Instance.GetPreviousClanWarData() != null;
						startWarButton.interactable = me == ClanRole.ClanMaster || me == ClanRole.General;
						break;
					}
			}
			tutorial.Initialize ();
		}
		else
		{
			Close (true);
		}
	}

	private void DisableAllSections()
	{
		seachStateSection.SetActive (false);
		searchingStateSection.SetActive (false);
		warInfoStateSection.SetActive (false);
		calculateWarSection.SetActive (false);
	}

	private void CancelWarButton_OnClickEvent(GameObject _source)
	{
		ClanWarsManager.Instance.CancelClanWars ();
	}

	private void StartWarButton_OnClickEvent(GameObject _source)
	{
		// Rebuilds the view immediately after the request; ClanWarsStartCallback rebuilds again
		// only when the request fails.
		ClanWarsManager.Instance.TryToStartClanWars (ClanWarsStartCallback);
		Initialize ();
	}

	void ViewLastWarInfo2Button_OnClickEvent(GameObject _source)
	{
		CityHud.Instance.pastClanWarInfoWindow.Open ();
	}

	void ViewLastWarInfoButton_OnClickEvent (GameObject _source)
	{
		CityHud.Instance.pastClanWarInfoWindow.Open ();
	}

	/// <summary>
	/// While the button is interactable and UTC now is before the clan's nextWar, the button is
	/// greyed and polling stays on. Otherwise the normal colour returns and polling stops.
	/// </summary>
	private void CheckWarCooldown()
	{
		if (Clan.HasClan)
		{

			if (startWarButton.interactable && System.DateTime.UtcNow < Clan.Current.nextWar)
			{
				startWarButton.GetComponent<Image> ().color = deactivatedColor;
				checkWarCooldown = true;

			} else
			{
				startWarButton.GetComponent<Image> ().color = activatedColor;
				checkWarCooldown = false;

			}

			// Uses unscaled time, so the ten-second interval does not depend on Time.timeScale.
			nextCheck = Time.unscaledTime + 10f;
		} else
		{
			checkWarCooldown = false;
		}
	}

	/// <summary>
	/// Every transition rebuilds the whole window; the old and new states are not used.
	/// </summary>
	private void ClanWarOnStateChange(ClanWarState _oldState, ClanWarState _newState)
	{
		Initialize ();
	}

	private void ClanWarsStartCallback(bool _foundWar, bool _success)
	{
		if (!_success)
			Initialize ();
	}

	/// <summary>
	/// Only a Kicked message closes the window; all other messages are ignored.
	/// </summary>
	private void OnReceiveClanMessage(ClanMessage _message){
		if(_message.SubType == ClanMessage.MessageSubType.Kicked){
			this.Close(true);
		}
	}
}

/*
 * Shows one clan's details and its member list in one of four layouts: master, regular member,
 * visitor, or clan-wars visitor. Initialize shows the loading view. It then fetches either the
 * player's own clan, or the given clan by id, and on success picks a layout. Every layout first
 * calls SetClanInformation, which fills the texts, rebuilds the member rows and shows the content,
 * and then sets which buttons are visible. A failed fetch shows the error view, whose retry button
 * calls Initialize again. After the player's own clan loads, clan chat messages are watched while
 * the panel is enabled, and some of them reload the clan view through the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ClanMessageSubType = ClanMessage.MessageSubType;

public class ClanWindowMyClanContent : ClanWindowBaseContent
{
    public const string CLAN_PERSMISSION_ANYONE = "_CLAN_PERMISSION_ANYONE";
    public const string CLAN_PERSMISSION_REQUEST = "_CLAN_PERMISSION_REQUIRED";
    public const string CLAN_MINIMUN_FAME = "_CLAN_MINIMUM_FAME";
    public const string CLAN_MINIMUN_FAME_FREE = "_CLAN_MINUMUM_NOT_REQUIRED";
    private const string LEAVE_CLAN_MESSAGE = "_CLAN_WINDOW_LEAVE_QUESTION";

    public RebornButton  leaveButton;
    public RebornButton  editClanButton;
    public RebornButton  shareButton;
    public RebornButton visitorBackButton;
    public RebornButton retryButton;
	public RebornButton goToRankingButton;
	public RebornButton bannerButtonTooltip;
	public RebornButton fameButtonTooltip;
	public RebornButton clanWarsPreviousResult;

	public UIClanBanner flag;
    public Text clanName;
    public Text clanCurrentFame;
    public Text clanMinimumFame;
    public Text clanSuperFame;
    public Text clanMembers;
    public Text clanDesc;
    public Text typeOfJoin;
    public Text language;
    public Text clanBattleWins;
    public ClanJoinButton joinButton;

    public GameObject content;
	public GameObject loading;
	public GameObject errorMode;

	public ClanLevelTooltip clanLevelTooltip;
	public ClanFameTooltip clanFameTooltip;

	public Color clanWithWarFameColor;

	/// <summary>
	/// The clan identifier Text
	/// </summary>
	public Text clanId;

	public ClanWindowMyClanMemberTemplate clanMemberTemplate;

    /// <summary>
    /// clanData is set from Initialize's argument and replaced by SetClanInformation. The share,
    /// retry and tooltip handlers read it.
    /// </summary>
    Clan clanData;
    

	/// <summary>
	/// When true, the visitor layout hides the back and join buttons.
	/// </summary>
	bool isSimplified;

    public void Initialize(ClanWindow _mainWindow, bool _isSimplified, Clan _clan = null)
    {
        mainWindow = _mainWindow;
		isSimplified = _isSimplified;
        clanData = _clan;

		// Only the loading view is shown until the fetch answers.
		loading.SetActive (true);
		content.SetActive (false);
		errorMode.SetActive (false);

        // A null clan means "show the player's own clan". Any other clan is fetched again by its
        // team id.
        if (this.clanData == null)
        {
			Clan.GetMyClan(_succes =>
			{
				// The callback is dropped if this panel was destroyed while the request was in
				// flight.
				if (this == null)
				{
					return;
				}

				if (_succes)
				{
					if(Clan.HasClan)
					{
						// The chat callback is added only on the own-clan path, and OnDisable
						// removes it.
						GFFOnlineManager.Instance.AddClanChatCallback(OnReceiveClanMessage);
						ClanRole _role = Clan.CurrentMember.role;
					
						// A ClanMaster role gets the master layout, which can edit. Every other
						// role gets the member layout.
						if (_role == ClanRole.ClanMaster)
						{
							MasterMode();
						}
						else
						{
							GeneralUserMode();
						}
					}
				}
				else
				{
					loading.SetActive(false);
					errorMode.SetActive(true);
				}
			});
        }
        else
        {
            Clan.GetClanByID(_clan.teamId, (_clans, _succed) =>
            {
				if (this == null)
				{
					return;
				}

                if (_succed)
                {
					// Only the first clan in the returned list is shown.
					VisitorsMode(_clans[0]);
                }
				else
				{
					loading.SetActive(false);
					errorMode.SetActive(true);
				}
            });

        }
    }

    public void OnEnable()
    {
		leaveButton.OnClickEvent += OnLeaveButtonClicked;
        editClanButton.OnClickEvent += OnEditButtonClicked;
        visitorBackButton.OnClickEvent += OnVisitorsBackClicked;
        shareButton.OnClickEvent += OnShareButtonClicked;
		retryButton.OnClickEvent += OnRetryButtonClicked;
		goToRankingButton.OnClickEvent += OnGoToRankingButtonClicked;
		bannerButtonTooltip.OnClickEvent += OnClickBannerTooltip;
		fameButtonTooltip.OnClickEvent += OnClickFameTooltipButton;
		clanWarsPreviousResult.OnClickEvent += OnClickClanWarsPreviousResultButton;
    }

    public void OnDisable()
    {
		leaveButton.OnClickEvent -= OnLeaveButtonClicked;
        editClanButton.OnClickEvent -= OnEditButtonClicked;
        visitorBackButton.OnClickEvent -= OnVisitorsBackClicked;
        shareButton.OnClickEvent -= OnShareButtonClicked;
		retryButton.OnClickEvent -= OnRetryButtonClicked;
		goToRankingButton.OnClickEvent -= OnGoToRankingButtonClicked;
		bannerButtonTooltip.OnClickEvent -= OnClickBannerTooltip;
		fameButtonTooltip.OnClickEvent -= OnClickFameTooltipButton;
		clanWarsPreviousResult.OnClickEvent -= OnClickClanWarsPreviousResultButton;

		// Removal is skipped when no online manager instance exists.
		if (GFFOnlineManager.Instance != null)
		{
			GFFOnlineManager.Instance.RemoveClanChatCallback(OnReceiveClanMessage);
		}
    }

    /// <summary>
    /// Sets the clan information.
    /// </summary>
    /// <param name="_clan">The clan payload.</param>
    public void SetClanInformation(Clan _clan, bool _isMember)
    {
        var _item = _clan;

        if (_item != null)
        {
			clanData = _item;
            clanName.text = _item.teamName;
            clanName.ArabicFix();
			// The banner is drawn with level 0 here. The real level and xp go through
			// ConfigureXpBar just below.
			flag.RefreshContent(_item.bannerBase64, 0);

			GameFSM.Instance.spectatorBanner = _item.bannerBase64;

			flag.ConfigureXpBar(Clan.CalculateLevel(_clan.xp), _clan.xp);
			clanMembers.text = string.Format("{0} / {1}", _item.members.Count, Clan.MAX_MEMBERS);
            clanDesc.text = _item.description;
            clanDesc.ArabicFix();
            clanId.text = string.Format("#{0}", _item.teamId);

			clanCurrentFame.text = _item.totalFame.ToString();
			clanBattleWins.text = _item.clanBattlesWins.ToString();

			// Fame of zero or less shows "-". Positive fame with war fame above 0 switches to the
			// war fame color.
			if (_item.totalFame <= 0 )
			{
				clanCurrentFame.text = "-";
			}
			else if ( _item.clanWarFame > 0 )
			{
				clanCurrentFame.color = clanWithWarFameColor;
			}

            clanSuperFame.text = _item.totalPrestige.ToString();
            language.text = _item.language;
            language.ArabicFix();

			// A minimum fame of zero or below is shown as "0".
			if (_item.minFame > 0 )
			{
				clanMinimumFame.text = _item.minFame.ToString();
			}
			else
			{
				clanMinimumFame.text = "0";
			}

			if (_item.isOpen)
			{
				typeOfJoin.text = RebornLocalization.Get(CLAN_PERSMISSION_ANYONE);
				typeOfJoin.ArabicFix();
			}
			else
			{
				typeOfJoin.text = RebornLocalization.Get(CLAN_PERSMISSION_REQUEST);
				typeOfJoin.ArabicFix();
			}
			
			// Only members of the shown clan see the share button.
			if ( _isMember )
			{
				shareButton.gameObject.SetActive(true);
			}
			else
			{
				shareButton.gameObject.SetActive(false);
			}

			// Earlier member rows are removed before the current list is added.
			foreach (Transform _child in clanMemberTemplate.transform.parent)
			{
				// The template itself is kept. Only cloned member rows are destroyed.
				if (_child != clanMemberTemplate.transform && _child.GetComponent<ClanWindowMyClanMemberTemplate>() != null)
				{
					Destroy(_child.gameObject);
				}
			}

			// A null or empty member list leaves the list empty after the old rows are cleared.
			if ( _item.members != null && _item.members.Count > 0 )
			{
				InstantiateClanMembers(_item.members);
			}

			// Unlike the search rows, this passes an empty team id. The second argument only says
			// whether the player has a clan.
			joinButton.Initialize(_item, Clan.Current != null, string.Empty, mainWindow);
        }

		content.SetActive (true);
		loading.SetActive (false);
    }

	void InstantiateClanMembers(List<ClanMember> members)
    {
        // The list passed in is sorted in place by fame, highest first. With fames 300 and 500,
        // the 500 member is ranked 1.
        members.Sort((ClanMember x, ClanMember y) =>
        {
            return y.fame - x.fame;
        });
		

        // The template is briefly active so that its clones start active, and it is hidden again
        // after the loop.
        clanMemberTemplate.gameObject.SetActive(true);

        for (int i = 0; i < members.Count; i++)
        {
            var _row = Instantiate(clanMemberTemplate, clanMemberTemplate.transform.parent);
            _row.transform.localScale = Vector3.one;
            _row.transform.localPosition = Vector3.one;
            // Rank numbers start at 1 and follow the sorted order.
            _row.Initiliaze(i + 1, members[i], mainWindow, clanData);
        }

        clanMemberTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows another clan. The back and join buttons appear unless the panel was opened in
    /// simplified mode, and member-only actions are hidden.
    /// </summary>
    public void VisitorsMode(Clan _clan)
    {
        SetClanInformation(_clan, false);

        if (!isSimplified)
        {
            visitorBackButton.gameObject.SetActive(true);
            joinButton.gameObject.SetActive(true);
        }
        else
        {
            visitorBackButton.gameObject.SetActive(false);
            joinButton.gameObject.SetActive(false);
        }

		leaveButton.gameObject.SetActive(false);
        editClanButton.gameObject.SetActive(false);
		goToRankingButton.gameObject.SetActive(false);
		clanWarsPreviousResult.gameObject.SetActive(false);
    }

    /// <summary>
    /// The master layout adds the edit button to the member actions.
    /// </summary>
    public void MasterMode()
    {
        SetClanInformation(Clan.Current, true);

		leaveButton.gameObject.SetActive(true);
		editClanButton.gameObject.SetActive(true);
        joinButton.gameObject.SetActive(false);
        visitorBackButton.gameObject.SetActive(false);
		goToRankingButton.gameObject.SetActive(true);
		clanWarsPreviousResult.gameObject.SetActive(true);

		// With no earlier clan wars, the past results button stays visible but cannot be clicked.
		if (!ClanWarsManager.Instance.HasPreviousClanWars())
		{
			clanWarsPreviousResult.interactable = false;
		}
    }

    /// <summary>
    /// The member layout shows the same actions as the master layout, except the edit button.
    /// </summary>
    public void GeneralUserMode()
    {
        SetClanInformation(Clan.Current, true);

		leaveButton.gameObject.SetActive(true);
		editClanButton.gameObject.SetActive(false);
		joinButton.gameObject.SetActive(false);
		visitorBackButton.gameObject.SetActive(false);
		goToRankingButton.gameObject.SetActive(true);
		clanWarsPreviousResult.gameObject.SetActive(true);

		if (!ClanWarsManager.Instance.HasPreviousClanWars())
		{
			clanWarsPreviousResult.interactable = false;
		}
    }

    /// <summary>
    /// Shows a clan from the clan wars context with every action button hidden.
    /// </summary>
    public void ClanWarsVisitorMode(Clan _clan)
    {
		SetClanInformation(_clan, false);

		visitorBackButton.gameObject.SetActive(false);
		joinButton.gameObject.SetActive(false);
		leaveButton.gameObject.SetActive(false);
		editClanButton.gameObject.SetActive(false);
		goToRankingButton.gameObject.SetActive(false);
		clanWarsPreviousResult.gameObject.SetActive(false);
	}
			

    private void OnShareButtonClicked(GameObject _source)
    {
        if (clanData != null)
        {
			string _clanId = string.Format ("#{0}", clanData.teamId);
			string _subject = "Gladiator Heroes";
			string _message = string.Format ("{0}\n{1}", RebornLocalization.Get ("JOIN_MY_CLAN"), _clanId);
			string _captureImagePath = string.Empty;
			string _imagePath = string.Empty;

			// Sharing works only on Android and iOS, and only through a NativeShare object in the
			// scene. The image paths are left empty.
			if (Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.IPhonePlayer)
			{
				var nativeShare = FindObjectOfType<NativeShare>();
				if (nativeShare != null) {
					nativeShare.Share(_message, _imagePath, _captureImagePath, _subject);
				}
			}
        }
    }


    private void OnJoinButtonClicked(GameObject _source)
    {
        if(clanData != null)
        {
            Clan.JoinClan(clanData, (_success, errors) =>
            {
				if (this == null)
				{
					return;
				}

                if (_success)
                {
                    mainWindow.GetMyClanAndOpenMyClanTab(null);
                }
				else
				{
					ErrorMessageManager.Instance.ShowError( RebornLocalization.Get(errors), true);
                }
            });
        }

    }

    private void OnEditButtonClicked(GameObject _source)
    {
        mainWindow.EditState();
    }

    private void OnLeaveButtonClicked(GameObject _source)
    {
		// The leave question is localized with the current clan's name. Leaving happens only when
		// OnLeaveConfirmed gets true.
		CityHud.Instance.confirmationWindow.Open(OnLeaveConfirmed, string.Empty, RebornLocalization.Get(LEAVE_CLAN_MESSAGE, new string[] { Clan.Current.teamName }));
    }

	private void OnLeaveConfirmed(bool _answer)
	{
		if ( _answer )
		{
			mainWindow.LeaveClan();
		}
	}

    private void OnVisitorsBackClicked(GameObject _source)
    {
        mainWindow.FinClanState();
    }

	/// <summary>
	/// Retry repeats the last kind of load. With clanData set, it fetches that clan by id. Without
	/// it, it fetches the player's own clan. Either way, simplified mode is turned off.
	/// </summary>
	private void OnRetryButtonClicked(GameObject _source)
	{
		if (clanData != null)
		{
			Initialize(mainWindow, false, clanData);
		}
		else
		{
			Initialize(mainWindow, false, null);
		}
	}

	void OnReceiveClanMessage(ClanMessage _message)
	{
		// Only messages whose subtype differs from the enum's default reload the clan view.
		if (_message.SubType != default(ClanMessageSubType))
		{
			mainWindow.MyClanState();
		}
	}

	private void OnGoToRankingButtonClicked(GameObject _source)
	{
		// The clan window is closed before the ranking window opens.
		mainWindow.Close(true);
		CityHud.Instance.clanRankingWindow.Open(true);
	}

	private void OnClickFameTooltipButton(GameObject _source)
	{
		// The tooltip falls back to the player's own clan when no clan has been loaded into this
		// panel.
		if (clanData == null)
		{
			clanFameTooltip.Initialize(Clan.Current);
		}
		else
		{
			clanFameTooltip.Initialize(clanData);
		}
	}

	private void OnClickBannerTooltip(GameObject _source)
	{
		if (clanData == null)
		{
			clanLevelTooltip.Initialize(Clan.Current);
		}
		else 
		{
			clanLevelTooltip.Initialize(clanData);
		}
	}


	private void OnClickClanWarsPreviousResultButton(GameObject _source)
	{
		// The clan window is closed before the past clan war window opens.
		mainWindow.Close(true);
		CityHud.Instance.pastClanWarInfoWindow.Open(true);
	}

}

/*
 * Drives a tabbed clan panel. Each state method records a WindowState, shows the tabs that state
 * allows, highlights one tab sprite and clears mainContent, and then InstantiateContent builds the
 * prefab that matches windowState. Open picks the member or non-member state from Clan.Current
 * once the online manager is ready, and starts a clan refresh at most once per
 * CLAN_CHECK_DELTA_TIME seconds of unscaled time. Tab handlers are attached in OnEnable and
 * removed in OnDisable, and each one returns early for some current states, including its own.
 * Asynchronous clan requests re-enter the state methods from their callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class ClanWindow : GFFWindow
{
	/// <summary>
	/// Set by each state method and read by InstantiateContent to pick the prefab. Close resets it
	/// to NONE, so no tab handler's early return matches after reopening.
	/// </summary>
	public enum WindowState
	{
		NONE,
		FINDCLANSTATE,
		FINDCLANSTATEASMEMBER,
		CREATESTATE,
		EDITSTATE,
		MYCLANSTATE,
		MYCLANSTATEASVISITOR,
		ORBSSTATE,
		PERKSSTATE,
		CLANWARSVISITOR,
	}

	/// <summary>
	/// Raised only after a successful leave and a successful refetch, once Open has rebuilt the
	/// window.
	/// </summary>
	public static event Action OnClanLeaved;
	/// <summary>
	/// Raised at the start of every Close, before the content is destroyed.
	/// </summary>
	public static event Action OnClanWindowsClosed;

	/// <summary>
	/// Seconds added to unscaled time after each refresh started from Open.
	/// </summary>
	private const float	CLAN_CHECK_DELTA_TIME = 60.0f;

	/// <summary>
	/// The visitor label is used only by MyClanStateAsVisitor; every other state that sets the join
	/// tab label uses FIND_TAB_KEY.
	/// </summary>
	private const string VISIT_TAB_KEY = "CLAN_WINDOW_VISIT_CLAN_INFO_TAB";
	private const string FIND_TAB_KEY = "CLAN_WINDOW_JOIN_TAB";

	public RebornButton joinButton;
	public RebornButton createButton;
	public RebornButton myClanButton;
	public RebornButton orbsButton;
	public RebornButton perksButton;

	/// <summary>
	/// Each prefab is instantiated under mainContent. The my-clan prefab serves three states: own
	/// clan, visiting another clan, and clan wars.
	/// </summary>
	public ClanWindowMyClanContent myClanPrefab;
	public ClanWindowJoinContent joinContentPrefab;
	public ClanWindowCreateContent createContentPrefab;
	public ClanWindowOrbContent orbsContentPrefab;
	public ClanWindowPerksContent perksContentPrefab;

	/// <summary>
	/// Holds at most one live content instance per state change; CleanContent destroys all of its
	/// children.
	/// </summary>
	public GameObject mainContent;

	public GameObject error;

	/// <summary>
	/// These images are shown or hidden through their gameObject, and their sprite switches between
	/// cleanButtonBg (selected) and hideButtonBg. Orbs and perks visibility is toggled through the
	/// buttons instead.
	/// </summary>
	public Image joinButtonTab;
	public Image createButtonTab;
	public Image myClanTab;
	public Image orbsTab;
	public Image perksTab;

	public Sprite cleanButtonBg;
	public Sprite hideButtonBg;

	public Text joinButtonTabTex;

	public ClanBuilding clanBuilding;

	public WindowState windowState = WindowState.NONE;

	/// <summary>
	/// Open refreshes only after this time. Example: Start runs at 5 s, so this is 35 s; an Open at
	/// 40 s refreshes and moves it to 100 s.
	/// </summary>
	private float nextClanCheck;

	private void Start ()
	{
		nextClanCheck = Time.unscaledTime + 30f;
	}

	/// <summary>
	/// With true and a clanBuilding already assigned, this runs the Open(Building) path, which
	/// calls base.Open a second time. With false, it opens without choosing a state or building
	/// content.
	/// </summary>
	public void Open (bool _openWithMyClan)
	{
		base.Open ();

		if (_openWithMyClan) {
			if (clanBuilding != null) {
				Open (clanBuilding);
			}
		}
	}

	/// <summary>
	/// The "as" cast leaves clanBuilding null for any building that is not a ClanBuilding. The
	/// error object is shown only when the online manager is not ready.
	/// </summary>
	public void Open (Building _clanBuilding)
	{
		base.Open ();

		error.SetActive (false);
		clanBuilding = _clanBuilding as ClanBuilding;

		if (GFFOnlineManager.Instance.IsReady ())
		{

			// The refresh runs asynchronously; its callback later rebuilds the state again, on top
			// of the state chosen below from cached data.
			if (Time.unscaledTime > nextClanCheck) {
				CheckAndRefreshClan ();
			}

			Clan clan = Clan.Current;
			bool isMember = clan != null;

			if (isMember) {
				HasClanState ();	
			} else {
				NoClanState ();
			}
				
		}
		else error.SetActive (true);

	}

	private void OnInternetConectionLost()
	{
		Close (true);
	}

	/// <summary>
	/// The connection-lost event is static, so the handler must be removed in OnDisable or a
	/// disabled window would still be closed by it.
	/// </summary>
	protected override void OnEnable ()
	{
		base.OnEnable ();

		InternetConnectionChecker.OnInternetConnectionLost += OnInternetConectionLost;
		SubscribeToAllTaps ();
	}

	protected override void OnDisable()
	{
		base.OnDisable ();

		InternetConnectionChecker.OnInternetConnectionLost -= OnInternetConectionLost;
		DesubscribeToAllTaps ();
	}

	/// <summary>
	/// Resetting windowState before CleanContent means the next Open starts from NONE. With no
	/// clan, the banner capture is cleared with an empty string.
	/// </summary>
	public override void Close (bool _withAnimation = true)
	{
        if (OnClanWindowsClosed != null)
            OnClanWindowsClosed();

		windowState = WindowState.NONE;
		CleanContent ();

		// If no clan is selected, remove the current flag
		if (!Clan.HasClan) {
			CityManager.Instance.BannerCapture.SetDataAndCapture (string.Empty);
		}

		base.Close (_withAnimation);
	}

	private void HasClanState()
	{
		MyClanState ();	
	}
		
	private void NoClanState()
	{
        FinClanState();
	}
		
	/// <summary>
	/// The entry point for the join tab. When Clan.Current exists it hands over to the member
	/// variant, so the rest of this method runs only without a clan.
	/// </summary>
	public void FinClanState()
	{
        if (Clan.Current != null) // state as member
        {
            FinClanAsMemberState();
            return;
        }

		windowState = WindowState.FINDCLANSTATE;

		HideAllTheTabs ();
		joinButtonTabTex.text = RebornLocalization.Get (FIND_TAB_KEY);
		joinButtonTabTex.ArabicFix();
		joinButtonTab.gameObject.SetActive (true);
		createButtonTab.gameObject.SetActive (true);
		orbsButton.gameObject.SetActive (true);
		// Clan.Current is null on this path, so the perks button stays hidden here.
		perksButton.gameObject.SetActive(Clan.Current != null);

		// The order matters: PutAllTheTabsOff resets every sprite, so the highlight must come
		// after it or it would be overwritten.
		CleanContent ();
		PutAllTheTabsOff ();

		joinButtonTab.sprite = cleanButtonBg;

		InstantiateContent ();
	}

	/// <summary>
	/// Same as FinClanState, but the my-clan tab is shown in place of the create tab.
	/// </summary>
	public void FinClanAsMemberState()
	{
		windowState = WindowState.FINDCLANSTATEASMEMBER;

		HideAllTheTabs ();
		joinButtonTabTex.text = RebornLocalization.Get (FIND_TAB_KEY);
		joinButtonTabTex.ArabicFix();
		joinButtonTab.gameObject.SetActive (true);
		myClanTab.gameObject.SetActive (true);
		orbsButton.gameObject.SetActive (true);
		perksButton.gameObject.SetActive(Clan.Current != null);

		CleanContent ();
		PutAllTheTabsOff ();

		joinButtonTab.sprite = cleanButtonBg;

		InstantiateContent ();
	}
		
	private void CreateState()
	{
		windowState = WindowState.CREATESTATE;

		HideAllTheTabs ();
		joinButtonTabTex.text = RebornLocalization.Get (FIND_TAB_KEY);
		joinButtonTabTex.ArabicFix();
		joinButtonTab.gameObject.SetActive (true);
		createButtonTab.gameObject.SetActive (true);
		orbsButton.gameObject.SetActive (true);
		perksButton.gameObject.SetActive(Clan.Current != null);

		CleanContent ();
		PutAllTheTabsOff ();

		createButtonTab.sprite = cleanButtonBg;

		InstantiateContent ();
	}

	/// <summary>
	/// Shows the member tab set and highlights the my-clan tab, but builds the create prefab, which
	/// goes into edit mode when Clan.HasClan.
	/// </summary>
	public void EditState()
	{
		windowState = WindowState.EDITSTATE;

		HideAllTheTabs ();
		joinButtonTabTex.text = RebornLocalization.Get (FIND_TAB_KEY);
		joinButtonTabTex.ArabicFix();
		joinButtonTab.gameObject.SetActive (true);
		myClanTab.gameObject.SetActive (true);
		orbsButton.gameObject.SetActive (true);
		perksButton.gameObject.SetActive(Clan.Current != null);

		CleanContent ();
		PutAllTheTabsOff ();

		myClanTab.sprite = cleanButtonBg;

		InstantiateContent ();
	}

	public void MyClanState()
	{
		windowState = WindowState.MYCLANSTATE;

		HideAllTheTabs ();
		joinButtonTabTex.text = RebornLocalization.Get (FIND_TAB_KEY);
		joinButtonTabTex.ArabicFix();
		joinButtonTab.gameObject.SetActive (true);
		myClanTab.gameObject.SetActive (true);
		orbsButton.gameObject.SetActive (true);
		perksButton.gameObject.SetActive(Clan.Current != null);

		CleanContent ();
		PutAllTheTabsOff ();
		myClanTab.sprite = cleanButtonBg;

		InstantiateContent ();
	}

	/// <summary>
	/// The join tab is relabelled with VISIT_TAB_KEY and highlighted. After the shared setup, the
	/// create and my-clan tabs are switched to match whether the player has a clan.
	/// </summary>
	public void MyClanStateAsVisitor(Clan _clan)
	{
		windowState = WindowState.MYCLANSTATEASVISITOR;

		HideAllTheTabs ();
		joinButtonTab.gameObject.SetActive (true);
		joinButtonTabTex.text = RebornLocalization.Get (VISIT_TAB_KEY);
		joinButtonTabTex.ArabicFix();
		myClanTab.gameObject.SetActive (true);
		orbsButton.gameObject.SetActive (true);
		perksButton.gameObject.SetActive(Clan.Current != null);

		CleanContent ();
		PutAllTheTabsOff ();

		joinButtonTab.sprite = cleanButtonBg;

		// Given state as visitor when I am not in my clan,
		// but I am a member also I am not in this other clan

		if (Clan.Current != null) // I have clan
		{
			createButtonTab.gameObject.SetActive (false);
			myClanTab.gameObject.SetActive (true);
		}
		else // I dont have clan
		{
			createButtonTab.gameObject.SetActive (true);
			myClanTab.gameObject.SetActive (false);
		}

		InstantiateContent (_clan);
	}

	/// <summary>
	/// Has the same effect as ClanWarsVisitor: all tabs are hidden and no sprites are reset.
	/// </summary>
	public void MyClanStateAsVisitorSimple(Clan _clan)
	{
		windowState = WindowState.CLANWARSVISITOR;

		HideAllTheTabs ();

		CleanContent ();

		InstantiateContent (_clan);
	}

	/// <summary>
	/// Leaves tab visibility as it was and only moves the highlight to the orbs tab.
	/// </summary>
	public void OrbsState()
	{
		windowState = WindowState.ORBSSTATE;
		joinButtonTabTex.text = RebornLocalization.Get (FIND_TAB_KEY);
		joinButtonTabTex.ArabicFix();

		CleanContent ();
		PutAllTheTabsOff ();

		orbsTab.sprite = cleanButtonBg;

		InstantiateContent ();
	}

	/// <summary>
	/// PerksState calls InstantiateContent with no argument, so the perks content is initialized
	/// with a null clan.
	/// </summary>
	public void PerksState()
	{
		windowState = WindowState.PERKSSTATE;
		joinButtonTabTex.text = RebornLocalization.Get (FIND_TAB_KEY);
		joinButtonTabTex.ArabicFix();

		CleanContent ();
		PutAllTheTabsOff ();

		perksTab.sprite = cleanButtonBg;

		InstantiateContent ();
	}

	public void ClanWarsVisitor(Clan _clan)
	{
		windowState = WindowState.CLANWARSVISITOR;

		HideAllTheTabs();

		CleanContent ();

		InstantiateContent (_clan);

	}

	public void SubscribeToAllTaps()
	{
		createButton.OnClickEvent += OnCreateTabClicked;
		joinButton.OnClickEvent += OnJoinTabClicked;
		myClanButton.OnClickEvent += OnMyClanTabClicked;
		orbsButton.OnClickEvent += OnOrbsTabClicked;
		perksButton.OnClickEvent += OnPerksTabClicked;
	}

	public void DesubscribeToAllTaps()
	{
		createButton.OnClickEvent -= OnCreateTabClicked;
		joinButton.OnClickEvent -= OnJoinTabClicked;;
		myClanButton.OnClickEvent -= OnMyClanTabClicked;
		orbsButton.OnClickEvent -= OnOrbsTabClicked;
		perksButton.OnClickEvent -= OnPerksTabClicked;
	}

	/// <summary>
	/// Orbs and perks are hidden through their buttons, not through orbsTab and perksTab.
	/// </summary>
	public void HideAllTheTabs()
	{
		myClanTab.gameObject.SetActive (false);
		joinButtonTab.gameObject.SetActive (false);
		orbsButton.gameObject.SetActive (false);
		perksButton.gameObject.SetActive (false);
		createButtonTab.gameObject.SetActive (false);
	}

	/// <summary>
	/// _clan is read only by the visitor, perks and clan-wars cases. Each case casts the new
	/// instance to the type its Initialize overload needs.
	/// </summary>
	private void InstantiateContent(Clan _clan = null)
	{
		switch (windowState) {
		case WindowState.FINDCLANSTATE:
			{
				var content = InstantiateBaseContent (joinContentPrefab) as ClanWindowJoinContent;
				content.Initialize (this);
			}
			break;
		case WindowState.FINDCLANSTATEASMEMBER:
			{
				var	content = InstantiateBaseContent (joinContentPrefab) as ClanWindowJoinContent;
				content.Initialize (this);
			}
			break;
		case WindowState.CREATESTATE:
			{
				var	content = InstantiateBaseContent (createContentPrefab) as ClanWindowCreateContent;
				content.Initialize (this);
			}
			break;
		case WindowState.EDITSTATE:
			{
				var	content = InstantiateBaseContent (createContentPrefab) as ClanWindowCreateContent;
				content.Initialize (this);
			}
			break;
		case WindowState.MYCLANSTATE:
			{
				var	content = InstantiateBaseContent (myClanPrefab) as ClanWindowMyClanContent;
				content.Initialize(this, false, null);
			}
			break;
		case WindowState.MYCLANSTATEASVISITOR:
			{
				var	content = InstantiateBaseContent (myClanPrefab) as ClanWindowMyClanContent;

				bool sameClan = false;

				// The && means _clan.teamId is read only when the player has a clan. Example:
				// current teamId "A" and _clan teamId "A" build the ordinary own-clan view with a
				// null clan.
				if (Clan.Current != null && Clan.Current.teamId == _clan.teamId) {
					sameClan = true;
				}
					
				if (sameClan) {
					content.Initialize(this, false, null);
				} else {
					content.Initialize(this, false, _clan);
				}
			}
			break;
		case WindowState.ORBSSTATE:
			{
				var	content = InstantiateBaseContent (orbsContentPrefab) as ClanWindowOrbContent;
				content.Initialize (this);
			}
			break;
		case WindowState.PERKSSTATE:
			{
				var	content = InstantiateBaseContent (perksContentPrefab) as ClanWindowPerksContent;
				content.Initialize (this, _clan);
			}
			break;
		case WindowState.CLANWARSVISITOR:
			{
				var	content = InstantiateBaseContent (myClanPrefab) as ClanWindowMyClanContent;
				// The true flag is what separates the clan-wars view from the visitor view, which
				// passes false.
				content.Initialize (this, true, _clan);
			}
			break;
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the old children still exist alongside the
	/// new instance during this frame.
	/// </summary>
	private void CleanContent()
	{
		foreach (Transform child in mainContent.transform)
		{
			Destroy(child.gameObject);
		}
	}

	private void PutAllTheTabsOff()
	{
		joinButtonTab.sprite = hideButtonBg;
		createButtonTab.sprite = hideButtonBg;
		myClanTab.sprite = hideButtonBg;
		orbsTab.sprite = hideButtonBg;
		perksTab.sprite = hideButtonBg;
	}

	/// <summary>
	/// SetParent keeps world transforms. Zeroing both offsets stretches the rect to its anchors
	/// inside mainContent, and the scale is reset to one.
	/// </summary>
	private ClanWindowBaseContent InstantiateBaseContent(ClanWindowBaseContent _content)
	{
		ClanWindowBaseContent newInstance = Instantiate (_content);
		newInstance.transform.SetParent (mainContent.transform);


		newInstance.GetComponent<RectTransform> ().offsetMin = Vector2.zero;
		newInstance.GetComponent<RectTransform> ().offsetMax = Vector2.zero;

		newInstance.transform.localScale = Vector3.one;
		return newInstance;
	}

	/// <summary>
	/// Switches to MyClanState only on success with a clan. The callback receives the success flag
	/// in both cases, unless the window has been destroyed.
	/// </summary>
	public void GetMyClanAndOpenMyClanTab (Action<bool> _getMyClanFinished = null)
	{
		Clan.GetMyClan (
			(bool succes) => {
				if(this == null) // window was closed and destroyed meanwhile
					return;

				if(succes && Clan.HasClan)
				{
					MyClanState ();
				}

				if (_getMyClanFinished != null)
					_getMyClanFinished (succes);
			}
		);
	}

	/// <summary>
	/// Ignored while offline or when the join or visitor view is already shown.
	/// </summary>
	private void OnJoinTabClicked(GameObject _source)
	{
		if (!GFFOnlineManager.Instance.IsReady ())
			return;

		if (windowState == WindowState.FINDCLANSTATE ||
			windowState == WindowState.FINDCLANSTATEASMEMBER ||
		   windowState == WindowState.MYCLANSTATEASVISITOR			)
			return;

		FinClanState();
	}

	private void OnCreateTabClicked(GameObject _source)
	{
		if (!GFFOnlineManager.Instance.IsReady ())
			return;

		if (windowState == WindowState.CREATESTATE)
			return;

		CreateState();
	}

	/// <summary>
	/// The edit view counts as already being on the my-clan tab.
	/// </summary>
	private void OnMyClanTabClicked(GameObject _source)
	{
		if (!GFFOnlineManager.Instance.IsReady ())
			return;

		if (windowState == WindowState.EDITSTATE ||
		    windowState == WindowState.MYCLANSTATE)
			return;

		MyClanState();
	}

	/// <summary>
	/// Unlike the join, create and my-clan handlers, the orbs and perks handlers do not check
	/// online readiness.
	/// </summary>
	private void OnOrbsTabClicked(GameObject _source)
	{
		if (windowState == WindowState.ORBSSTATE)
			return;

		OrbsState ();
	}

	private void OnPerksTabClicked(GameObject _source)
	{
		if (windowState == WindowState.PERKSSTATE)
			return;

		PerksState ();
	}

	/// <summary>
	/// After a successful leave, the clan is fetched again. The clan war is reset whether or not
	/// that fetch succeeds, and only on success does Open(clanBuilding) pick the new state before
	/// OnClanLeaved fires.
	/// </summary>
	public void LeaveClan()
	{
		Clan.LeaveClan (
			(bool _success) => {
				if(this == null) // window was closed and destroyed meanwhile
					return;

				if (_success)
				{
					//Check if player has clan again, and open the tab depending the situation
					Clan.GetMyClan(
						(bool succes) =>
						{
							ClanWarsManager.Instance.ResetAndCleanClanWar ();

							if(succes)// == false => Fail, no internet connection, true => success, may or may not have clan
							{
								Open (clanBuilding);

								if (OnClanLeaved != null)
									OnClanLeaved ();

							}

						}
					);
				}
			}
		);
	}

	/// <summary>
	/// The next check time is moved before the request starts, so repeated Opens while the request
	/// is pending do not start another. On failure, the current state is left unchanged.
	/// </summary>
	private void CheckAndRefreshClan ()
	{
		nextClanCheck = Time.unscaledTime + CLAN_CHECK_DELTA_TIME;
		Clan.GetMyClan (
			(bool success) => {
				if (success) {
					if (Clan.HasClan) {
						HasClanState ();
					} else {
						NoClanState ();
					}
				}
			});
	}
}

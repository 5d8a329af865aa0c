/*
 * Action menu opened on a clan member entry. Initialize positions the menu and activates it, and
 * activation subscribes the button handlers in OnEnable. It then picks which of leave, kick,
 * promote, demote and view-city are visible from the viewer's and the member's clan roles. Kick,
 * demote and leave go through the HUD confirmation window before calling Clan or ClanWindow.
 * Promote acts at once. On success, the clan view is refreshed through the stored ClanWindow.
 * Hiding deactivates the object, which unsubscribes the handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClanMemberTooltip : MonoBehaviour
{
	private const string LEAVE_CLAN_MESSAGE = "_CLAN_WINDOW_LEAVE_QUESTION";
	private const string KICK_MEMBER_MESSAGE = "_CLAN_WINDOW_KICK_QUESTION";
	private const string DEMOTE_MEMBER_MESSAGE = "_CLAN_WINDOW_DEMOTE_QUESTION";
	private const string TOOLTIPTAGNAME = "TooltipMenu";

	public GameObject rigthArrow;
	public GameObject leftArrow;

	public RebornButton leaveButton;
	public RebornButton kickButton;
	public RebornButton promoteButton;
	public RebornButton demoteButton;
	public RebornButton viewCity;

	private ClanMember clanMember;
	private ClanWindow mainWindow;
	/// <summary>
	/// Set back to -1 whenever the left mouse button is released outside the tooltip.
	/// </summary>
	public int currentIndex = -1;

	public void Update(){
		if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began)) {
            if (IsClickOutOfTooltip())
            {
                Hide();
            }
		}

		if (Input.touchCount > 1 && (Input.GetTouch(1).phase == TouchPhase.Began))
		{
            if (IsClickOutOfTooltip())
            {
                Hide();
            }
        }

		// Unlike the touch checks, this branch does not hide the menu. It only clears
		// currentIndex.
		if(Input.GetMouseButtonUp(0) && IsClickOutOfTooltip()){
			currentIndex = -1;
		}

	}

	/// <summary>
	/// Handlers stay attached only while the object is enabled. Each Hide therefore detaches them,
	/// and the next Initialize reattaches them through SetActive(true).
	/// </summary>
	public void OnEnable()
	{
		leaveButton.OnClickEvent += OnLeaveButtonClicked;
		kickButton.OnClickEvent += OnKickButtonClicked;
		promoteButton.OnClickEvent += OnPromoteButtonClicked;
		demoteButton.OnClickEvent += OnDemoteButtonClicked;
		viewCity.OnClickEvent += ViewCity_OnClickEvent;
	}

	public void OnDisable()
	{
		leaveButton.OnClickEvent -= OnLeaveButtonClicked;
		kickButton.OnClickEvent -= OnKickButtonClicked;
		promoteButton.OnClickEvent -= OnPromoteButtonClicked;
		demoteButton.OnClickEvent -= OnDemoteButtonClicked;
		viewCity.OnClickEvent -= ViewCity_OnClickEvent;
	}

	/// <summary>
	/// The decision goes as follows. The viewer's own entry shows only leave. Any other entry shows
	/// view-city, then adds buttons by role. A master gets kick plus promote for a regular member,
	/// or kick plus demote for anyone else. A general gets kick for regular members only. A regular
	/// member gets nothing extra. With no current member, or in visitor mode, only view-city is
	/// shown.
	/// </summary>
	public void Initialize(ClanMember _clanMember, Vector3 _position, ClanWindow _mainWindow, bool _visitorMode = false)
    {
		
    	SetTooltipSide(_position);
		mainWindow = _mainWindow;
    	gameObject.SetActive(true);
    	clanMember = _clanMember;

		bool isCurrentMember = false;
		if(Clan.CurrentMember != null && clanMember != null)        
		{
			// Identity is compared by id, so the menu on the viewer's own row switches to
			// leave-only.
			isCurrentMember = Clan.CurrentMember.id == clanMember.id;
		}
	
		if(isCurrentMember)
		{
			IsThePlayerMode();
		}
		else 
		{
			viewCity.gameObject.SetActive(true);
			if (Clan.CurrentMember != null && !_visitorMode)
			{
				switch (Clan.CurrentMember.role)
				{
				    case ClanRole.ClanMaster:
				        // The else belongs to the inner if, so it covers any non-None role when
				        // the viewer is master.
				        if (clanMember != null)
				            if (clanMember.role == ClanRole.None)
				                MasterModeWithRegularClanMember();
				            else
				                MasterModeWithGeneralClanMember();
				        break;
				    case ClanRole.General:
				        if (clanMember != null)
				            if (clanMember.role == ClanRole.None)
				                GeneralModeWithClanMember();
				            else if (clanMember.role == ClanRole.General)
				                GeneralModeWithClanGeneral();
				            else
				                GeneralModeWithClanMaster();
				        break;
				    case ClanRole.None:
				        if (clanMember != null)
				            RegularModeWithClanMember();
				        break;
				}
			}
			else
			{
				VisitorMode();
			}
		}
    }

	public void MasterModeWithRegularClanMember()
	{
		DeactivateAllButtons();
		kickButton.gameObject.SetActive(true);
		promoteButton.gameObject.SetActive(true);
	}

	public void IsThePlayerMode()
	{
		DeactivateAllButtons();
		// DeactivateAllButtons leaves viewCity alone, so it is hidden explicitly here. The other
		// modes rely on it having been shown in Initialize.
		viewCity.gameObject.SetActive(false);
		leaveButton.gameObject.SetActive(true);
	}

	public void MasterModeWithGeneralClanMember()
	{
		DeactivateAllButtons();
		kickButton.gameObject.SetActive(true);
		demoteButton.gameObject.SetActive(true);
	}

	public void GeneralModeWithClanMember()
	{
		DeactivateAllButtons();
		kickButton.gameObject.SetActive(true);
	}

	public void VisitorMode(){
		DeactivateAllButtons();
		viewCity.gameObject.SetActive(true);
	}

	public void GeneralModeWithClanMaster()
	{
		DeactivateAllButtons();
	}

	public void GeneralModeWithClanGeneral()
	{
		DeactivateAllButtons();
	}

	public void RegularModeWithClanMember()
	{
		DeactivateAllButtons();
	}


	public void DeactivateAllButtons()
	{
		leaveButton.gameObject.SetActive(false);
		kickButton.gameObject.SetActive(false);
		promoteButton.gameObject.SetActive(false);
		demoteButton.gameObject.SetActive(false);
	}

	void OnDemoteButtonClicked(GameObject _source)
	{
		Hide();
		CityHud.Instance.confirmationWindow.Open(OnDemoteConfirmed, string.Empty, RebornLocalization.Get(DEMOTE_MEMBER_MESSAGE, new string[]{clanMember.name}));
	}

	void OnDemoteConfirmed(bool _answer)
	{
		if (_answer)
		{
			// Unity's overloaded == makes this true once the component has been destroyed. A late
			// server reply then returns before touching mainWindow.
			Clan.DemoteClanMember(clanMember, (obj) => 
			{ 
				if (this == null)
				{
                    return;
                }

                if (obj)
				{
					mainWindow.MyClanState();
				}
			});
		}
	}

	void OnPromoteButtonClicked(GameObject _source)
	{
		Hide();
		// Promotion skips the confirmation dialog and sends the request immediately after hiding.
		Clan.PromoteClanMember(clanMember, (obj) => 
		{ 
			if (this == null)
			{
                return;
            }

            if (obj)
			{
				mainWindow.MyClanState();
			}
		});
	}

	void OnKickButtonClicked(GameObject _source)
	{
		Hide();
		CityHud.Instance.confirmationWindow.Open(OnKickConfirmed, string.Empty, RebornLocalization.Get(KICK_MEMBER_MESSAGE, new string[]{clanMember.name}));
	}

	void OnKickConfirmed(bool _answer)
	{
		if (_answer)
		{
			Clan.KickClanMember(clanMember, (obj) => 
			{ 
				if (this == null)
				{
                    return;
                }

                if (obj)
				{
					mainWindow.MyClanState();
				}
			});
		}
	}

	void OnLeaveButtonClicked(GameObject _source)
	{
		Hide();
		// The leave question is filled with the current clan's team name, not the member's name.
		CityHud.Instance.confirmationWindow.Open(OnLeaveConfirmed, string.Empty, RebornLocalization.Get(LEAVE_CLAN_MESSAGE, new string[]{Clan.Current.teamName}));
	}

	void OnLeaveConfirmed(bool _answer)
	{
		if(_answer) {
			// Leaving is delegated to the clan window rather than calling Clan directly.
			mainWindow.LeaveClan();
		}
	}

	void ViewCity_OnClickEvent (GameObject _source)
	{
		if(clanMember!=null) VisitCityManager.instance.VisitCity (clanMember.id, "ClanDetail");
	}

    /// <summary>
    /// A positive x shows the left arrow and hides the right one. Zero or a negative x does the
    /// opposite. For example, x = 120 gives the left arrow. The position is applied as
    /// localPosition, so it is read in the parent's space.
    /// </summary>
    private void SetTooltipSide(Vector3 _position)
    {
	    if (_position.x > 0f)
	    {
		    leftArrow.gameObject.SetActive(true);
		    rigthArrow.gameObject.SetActive(false);
	    }
	    else
	    {
		    rigthArrow.gameObject.SetActive(true);
		    leftArrow.gameObject.SetActive(false);
	    }
	    transform.localPosition = _position;
    }

	void Hide()
    {
        gameObject.SetActive(false);
    }

	bool IsClickOutOfTooltip()
	{
		PointerEventData pointerData = new PointerEventData(EventSystem.current)
		{
			position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
		};
	
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerData, results);

		bool result = true;
		for (int i = 0; i < results.Count; i++){
			if(results[i].gameObject.tag.Contains(TOOLTIPTAGNAME)){
				result = false;
			}
		}

		return result;
	}
}

/*
 * Sets the label, colour and behaviour of a clan's join button and stores the outcome as a
 * joinButtonStates value. The choice depends on the clan's openness, its fame requirement and its
 * pending-request flag, and on whether the user already belongs to a clan. A click dispatches on
 * the stored state: it sends a join call, shows a localized error, or opens the user's own clan
 * tab. On success the join callback either opens the joined clan's tab or, for a closed clan,
 * marks the request pending and rebuilds the button.
 */
using UnityEngine;
using UnityEngine.UI;



public class ClanJoinButton : MonoBehaviour
{
    private const string JOIN_KEY = "_CLAN_JOIN_BUTTON";
    private const string SEND_REQUEST = "_CLAN_SEND_REQUEST_BUTTON";
    private const string PENDING = "_CLAN_PENDING";
    private const string MYCLAN = "_CLAN_VIEW_MYCLAN_KEY";
    private const string NOTREQUIREMENTS_ERROR = "_CLAN_NOT_REQUIREMENTS_ERROR";
    private const string PENDING_ERROR = "_CLAN_PENDING_ERROR";
    private const string MAX_MEMBERSHIP = "_CLAN_MAX_MEMBERSHIP_ERROR";

    public CustomLocalization joinButtonText;
    public Color joinColor;
    public Color sendRequestColor;
    public Color notMinimumRequiremtsColor;
    public Color pendingColor;

    private joinButtonStates joinState;

    public RebornButton joinButton;


    private ClanWindow mainWindow;

    private Clan clanData;

    private bool isPlayerClan;


    public void OnEnable()
    {
        joinButton.OnClickEvent += OnClickJoinButton;
    }

    public void OnDisable()
    {
        joinButton.OnClickEvent -= OnClickJoinButton;
    }

    public void Initialize(Clan _clan, bool _userHasClan, string _userClanId, ClanWindow _mainWindow)
    {
        mainWindow = _mainWindow;

        clanData = _clan;
        // The clan counts as the player's own when its teamId equals the user's clan id, and that
        // decides between the own-clan and has-clan branches below.
        if (_userClanId == clanData.teamId)
        {
            isPlayerClan = true;
        }

        SetupJoinButton(clanData, _userHasClan, isPlayerClan);

    }

    /// <summary>
    /// In the no-clan branch, later checks override earlier ones, so PENDING beats NOTREQUIREMENTS,
    /// which beats JOIN or SENDREQUEST. For example, an open clan with a pending request shows the
    /// pending label and colour. NOTREQUIREMENTS changes only the colour and keeps the join or
    /// request label.
    /// </summary>
    public void SetupJoinButton(Clan clan, bool _userHasClan, bool _isPlayerClan)
    {
        if (!_userHasClan)
        {
            // by default show a join button
            bool isOpen = clan.isOpen;

            if (isOpen)
            {
                joinButtonText.SetKey(JOIN_KEY);
                joinButton.GetComponent<Image>().color = joinColor;
                joinState = joinButtonStates.JOIN;
            }
            else
            {
                joinButtonText.SetKey(SEND_REQUEST);

                joinButton.GetComponent<Image>().color = sendRequestColor;
                joinState = joinButtonStates.SENDREQUEST;
            }

            // if they do not meet the level requirements, show a different color
            if (clan.minFame > 0 && clan.minFame > GameFSM.userSaveGame.GetUserInfo().GetFame(false))
            {
                joinButton.GetComponent<Image>().color = notMinimumRequiremtsColor;
                joinState = joinButtonStates.NOTREQUIREMENTS;
            }

            if (clan.joinRequestPending)
            {
                // show a different button since they have already sent a request.


                joinButtonText.SetKey(PENDING);

                joinButton.GetComponent<Image>().color = pendingColor;
                joinState = joinButtonStates.PENDING;
            }
        }
        else
        {
            if (isPlayerClan)
            {
                // this is your clan show bright blue button.
                joinButtonText.SetKey(RebornLocalization.Get(MYCLAN));
                joinButton.GetComponent<Image>().color = sendRequestColor;
                joinState = joinButtonStates.YOURCLAN;
            }
            else
            {
                // This is NOT your clan.
                // show an appropiate join button
                if (clan.isOpen)
                {
                    joinButtonText.SetKey(JOIN_KEY);
                }
                else
                {
                    joinButtonText.SetKey(SEND_REQUEST);
                }

                // Other clans keep their join or request label but take the not-eligible colour,
                // and a click reports the membership limit instead of joining.
                joinButton.GetComponent<Image>().color = notMinimumRequiremtsColor;
                joinState = joinButtonStates.HASCLAN;
            }

        }
    }

    public void OnClickJoinButton(GameObject _souce)
    {
        switch (joinState)
        {
            case joinButtonStates.JOIN:
                // Open and closed clans make the same call, and the callback tells them apart
                // through clanData.isOpen.
                Clan.JoinClan(clanData, OnJoinButtonClickCallBack);

                break;
            case joinButtonStates.SENDREQUEST:
                Clan.JoinClan(clanData, OnJoinButtonClickCallBack);
                break;
            case joinButtonStates.NOTREQUIREMENTS:
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(NOTREQUIREMENTS_ERROR), true);
                break;
            case joinButtonStates.PENDING:
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(PENDING_ERROR), true);
                break;
            case joinButtonStates.YOURCLAN:
                mainWindow.GetMyClanAndOpenMyClanTab(null);
                break;

            case joinButtonStates.HASCLAN:
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(MAX_MEMBERSHIP), true);
                break;
        }

        // With _requesting false, this line sets joinRequestPending to false after every click;
        // for a closed clan, a successful request sets it to true in the callback.
        bool _requesting = false;

        clanData.joinRequestPending = (_requesting && !clanData.isOpen);
    }

    private void OnJoinButtonClickCallBack(bool _success, string _error)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // reply that arrives after the button is gone is ignored.
        if (this == null)
        {
            return;
        }

        if (_success)
        {
            if (clanData.isOpen)
            {
                clanData.joinRequestPending = false;
                // The window loads the user's clan, and clan wars are initialized only if that
                // load succeeds.
                mainWindow.GetMyClanAndOpenMyClanTab((bool _getMyClanSuccess) =>
                {
                    if (_getMyClanSuccess)
                    {
                        ClanWarsManager.Instance.Initialize();
                    }
                });

            }
            else
            {
                clanData.joinRequestPending = true;

                // should remain the same skin
                Initialize(clanData, false, string.Empty, mainWindow);
            }
        }
        else
        {
            // The returned error string is used as a localization key.
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(_error), true);
        }
    }


    private enum joinButtonStates
    {
        JOIN,
        SENDREQUEST,
        NOTREQUIREMENTS,
        PENDING,
        YOURCLAN,
        HASCLAN
    }
}

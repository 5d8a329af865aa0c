/*
 * Drives one clan member entry, used both in the member list and as a join-request card in chat.
 * RefreshContent stores the member data and fills in name, power, fame and level, hiding the
 * action panel for viewers with no clan or no role. Each action button disables itself and dims
 * its label, then sends one request through the online manager. In the callback it restores the
 * button and, on success, reloads the player's clan through UIClan. Accept and reject also pass
 * along any other join requests from the same player found in the open HUD's clan chat.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIClanMember : MonoBehaviour, IRefreshContent, IExpandable
{
    /// <summary>
    /// Localization keys passed to RebornLocalization.Get when an accept fails with one of the two
    /// recognised server error codes.
    /// </summary>
    private const string MAX_MEMBERSHIP = "_CLAN_MAX_MEMBERSHIP_TO_THE_MASTER_ERROR";
    private const string MAX_MEMBERS_REACHED = "_CLAN_MAX_MEMBERS_REACHED_ERROR";

    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text fame;
    [SerializeField]
    private Text power;
    [SerializeField]
    private Text level;

    [SerializeField]
    private GameObject buttonPanel;
    [SerializeField]
    private Button kickButton;
    [SerializeField]
    private Button leaveButton;
    [SerializeField]
    private Button promoteButton;
    [SerializeField]
    private Button demoteButton;
    [SerializeField]
    private Button acceptButton;
    [SerializeField]
    private Button rejectButton;
    [SerializeField]
    private Text kickText;
    [SerializeField]
    private Text promoteText;
    [SerializeField]
    private Text demoteText;
    [SerializeField]
    private Text leaveText;

    //Message Data
    [SerializeField]
    private string messageId;
    /// <summary>
    /// Hidden along with buttonPanel when the viewer has no clan or holds no role.
    /// </summary>
    public GameObject separator;

    //Runtime Data
    private bool isPlayer;
    private bool isExpanded;
    /// <summary>
    /// Set only by RefreshContent with a non-null payload; IsClanMaster, PlayerId and every button
    /// handler read it, so RefreshContent must run first.
    /// </summary>
    private ClanMember memberData;

    /// <summary>
    /// Alpha for a button's label while its request is pending; the callback sets it back to 1.
    /// </summary>
    private float disabledAlpha = 0.15f;

    /// <summary>
    /// Whether or not this is the player's clan member template.
    /// </summary>
    public bool IsPlayer { get { return isPlayer; } }
    /// <summary>
    /// Whether or not member info is currently expanded.
    /// </summary>
    public bool IsExpanded { get { return isExpanded; } }
    /// <summary>
    /// Whether or not this clan member is the clan master.
    /// </summary>
    public bool IsClanMaster { get { return memberData.role == ClanRole.ClanMaster; } }
    /// <summary>
    /// The join request message associated with this clan member.
    /// </summary>
    public string MessageId { get { return messageId; } set { messageId = value; } }
    /// <summary>
    /// The clan member id.
    /// </summary>
    public string PlayerId { get { return memberData.id; } }

    #region CALLBACKS
    /// <summary>
    /// Interface implementation for RefreshContent.
    /// </summary>
    public void RefreshContent(object payload)
    {
        ClanMember newData = (ClanMember)payload;
        // A null payload keeps the previously stored member, so the entry can be redrawn without
        // new data.
        if (newData != null)
        {
            memberData = newData;
        }

        if (memberData != null)
        {
            // Marks this entry as the viewing player's own by comparing ids with
            // Clan.CurrentMember.
            isPlayer = (Clan.CurrentMember != null && Clan.CurrentMember.id == memberData.id);
            playerName.text = memberData.name;
            playerName.ArabicFix();
            power.text = memberData.power.ToString();

            // A negative fame value is shown as a dash instead of a number.
            if ( memberData.fame >= 0 )
                fame.text = memberData.fame.ToString();
            else
                fame.text = "-";

            if (level != null)
            {
                level.text = memberData.level.ToString();
            }
            
            // The panel is only ever hidden here, never shown, so otherwise its visibility stays
            // as the prefab or other code set it.
            if (Clan.CurrentMember != null) {
                if (Clan.CurrentMember.role == ClanRole.None) {
                    if(buttonPanel != null)
                        buttonPanel.SetActive(false);
                    if(separator != null)
                        separator.SetActive(false);
                }
            } else {
                if (buttonPanel != null)
                    buttonPanel.SetActive(false);
                if (separator != null)
                    separator.SetActive(false);
            }
        }
    }

    public void SetExpanded(bool state)
    { }
    public void SetExpandedCallback(Action<UnityEngine.Transform> callback)
    { }

    public void OnToggleExpanded(bool state)
    {
        SetExpanded(state);
    }

    /// <summary>
    /// Kick this player from the clan.
    /// </summary>
    public void OnKickButton()
    {
        if (Clan.Current != null)
        {
            // The button stays disabled until the server answers, so the same member cannot be
            // kicked again while a request is open.
            kickButton.interactable = false;
            kickText.color = new Color(kickText.color.r, kickText.color.g, kickText.color.b, disabledAlpha);
            GFFOnlineManager.Instance.KickPlayerFromClan(Clan.Current.teamId, memberData.id, (bool success) =>
            {
                kickButton.interactable = true;
                kickText.color = new Color(kickText.color.r, kickText.color.g, kickText.color.b, 1f);
                if (success)
                {
                    //get the updated clan and refresh the display
                    UIClan.GetMyClanAndRefresh();
                }
            });
        }
    }

    /// <summary>
    /// Promote this player to general.
    /// </summary>
    public void OnPromoteButton()
    {
        if (Clan.Current != null && Clan.CurrentMember != null)
        {
            promoteButton.interactable = false;
            promoteText.color = new Color(promoteText.color.r, promoteText.color.g, promoteText.color.b, disabledAlpha);
            ClanRole newRole = ClanRole.None;
            // Only a ClanMaster maps to General; any other role leaves newRole at None and no
            // request is sent.
            switch (Clan.CurrentMember.role)
            {
                case ClanRole.ClanMaster:
                    newRole = ClanRole.General;
                    break;
            }

            if (newRole != ClanRole.None)
            {
                GFFOnlineManager.Instance.SetClanRole(Clan.Current.teamId, memberData.id, newRole, (bool success) =>
                {
                    promoteButton.interactable = true;
                    promoteText.color = new Color(promoteText.color.r, promoteText.color.g, promoteText.color.b, 1f);
                    if (success)
                    {
                        //get the updated clan and refresh the display
                        UIClan.GetMyClanAndRefresh();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Demote this player.
    /// </summary>
    public void OnDemoteButton()
    {
        if (Clan.Current != null)
        {
            demoteButton.interactable = false;
            demoteText.color = new Color(demoteText.color.r, demoteText.color.g, demoteText.color.b, disabledAlpha);
            // Demotion always sends role None for this member, whatever their current role.
            ClanRole newRole = ClanRole.None;

            GFFOnlineManager.Instance.SetClanRole(Clan.Current.teamId, memberData.id, newRole, (bool success) =>
            {
                demoteButton.interactable = true;
                demoteText.color = new Color(demoteText.color.r, demoteText.color.g, demoteText.color.b, 1f);
                if (success)
                {
                    //get the updated clan and refresh the display
                    UIClan.GetMyClanAndRefresh();
                }
            });
        }
    }

    /// <summary>
    /// Leave this clan.
    /// </summary>
    public void OnLeaveButton()
    {
        if (Clan.Current != null && Clan.CurrentMember != null)
        {
            leaveButton.interactable = false;
            leaveText.color = new Color(leaveText.color.r, leaveText.color.g, leaveText.color.b, disabledAlpha);

            //Clan Master Actions
            if (Clan.CurrentMember.role == ClanRole.ClanMaster)
            {
                // A leaving ClanMaster hands leadership to the id from GetNextClanMasterID,
                // passing true to MigrateClanMaster. A null or empty id means there is no
                // successor, so the clan is dropped instead. Every other role, including None,
                // takes the else branch and simply leaves.
                string newMasterID = Clan.GetNextClanMasterID(Clan.Current);
                if (!string.IsNullOrEmpty(newMasterID))
                {
                    //We have more than one member in the clan.
                    GFFOnlineManager.Instance.MigrateClanMaster(Clan.Current.teamId, newMasterID, true, (bool success) =>
                    {
                        leaveButton.interactable = true;
                        leaveText.color = new Color(leaveText.color.r, leaveText.color.g, leaveText.color.b, 1f);
                        if (success)
                        {
                            //get the updated clan and refresh the display
                            UIClan.GetMyClanAndRefresh();
                        }
                    });
                }
                else
                {
                    //Last member in clan, delete the clan.
                    GFFOnlineManager.Instance.DropClan(Clan.Current.teamId, (bool success) =>
                    {
                        leaveButton.interactable = true;
                        leaveText.color = new Color(leaveText.color.r, leaveText.color.g, leaveText.color.b, 1f);
                        if (success)
                        {
                            //get the updated clan and refresh the display
                            UIClan.GetMyClanAndRefresh();
                        }
                    });

                }
            }
            else
            {
                //General/Member Actions
                GFFOnlineManager.Instance.LeaveClan(Clan.Current.teamId, (bool success) =>
                {
                    leaveButton.interactable = true;
                    leaveText.color = new Color(leaveText.color.r, leaveText.color.g, leaveText.color.b, 1f);
                    if (success)
                    {
                        //get the updated clan and refresh the display
                        UIClan.GetMyClanAndRefresh();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Accept someone's request to join clan
    /// </summary>
    public void OnAcceptButton()
    {
        if (Clan.Current != null)
        {
            // Both buttons stay visible but stop responding, so neither can be pressed again while
            // the accept is pending.
            SetButtonState(acceptButton, true, false);
            SetButtonState(rejectButton, true, false);

            // Null when neither CityHud nor MapHud exists; it is passed on unchanged.
            string delimited = GetAdditionalJoinMessages();
            GFFOnlineManager.Instance.JoinRequestAccepted(Clan.Current.teamId, memberData.id, messageId, delimited, (bool success, string _error) =>
            {
                if (!success)
                {
                    string errorCode = string.Empty;
                    // The server error text is matched by substring, and MAX_MEMBERS_REACHED is
                    // tested first, so text containing both codes shows the full-clan key.
                    if (_error.Contains("MAX_MEMBERS_REACHED"))
                    {
                        errorCode = MAX_MEMBERS_REACHED;
                    }
                    else if (_error.Contains("MAX_MEMBERSHIP_REACHED"))
                    {
                        errorCode = MAX_MEMBERSHIP;
                    }

                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(errorCode), true);
                }
                // Whether or not the accept succeeded, both buttons are hidden once the answer
                // arrives.
                acceptButton.gameObject.SetActive(false);
                rejectButton.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Reject someone's request to join our clan.
    /// </summary>
    public void OnRejectButton()
    {
        if (Clan.Current != null)
        {
            SetButtonState(acceptButton, true, false);
            SetButtonState(rejectButton, true, false);

            string delimited = GetAdditionalJoinMessages();
            GFFOnlineManager.Instance.JoinRequestRejected(Clan.Current.teamId, memberData.id, messageId, delimited, (bool success) =>
            {
                // The reject callback hides both buttons without checking success.
                SetButtonState(acceptButton, false, false);
                SetButtonState(rejectButton, false, false);
            });
        }
    }
    #endregion

    /// <summary>
    /// Set the state of the specified button.
    /// </summary>
    private void SetButtonState(Button button, bool active, bool interactable = true)
    {
        // A null button is skipped, so an optional button missing from the prefab causes no error.
        if (button != null)
        {
            button.interactable = interactable;
            button.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Get a delimited list of join requests for this player.
    /// </summary>
    private string GetAdditionalJoinMessages()
    {
        UIClanChat uiClanChat = null;
        // CityHud is checked before MapHud; when both instances exist, the city chat supplies the
        // list.
        if (CityHud.Instance != null)
        {
            uiClanChat = CityHud.Instance.uiClanChat;
        }
        else if (MapHud.Instance != null)
        {
            uiClanChat = MapHud.Instance.uiClanChat;
        }

        if (uiClanChat != null)
        {
            // Passes this entry's messageId along with the player id; the returned string is the
            // delimited list forwarded to the accept or reject request.
            return uiClanChat.GetDelimitedListOfJoinRequestsForPlayerID(memberData.id, messageId);
        }

        return null;
    }
}

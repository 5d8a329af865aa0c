/*
 * Fills one row of the clan member list and opens the shared member tooltip when the row is
 * tapped. ClanWindowMyClanContent clones the row and calls Initiliaze with its rank, the member,
 * the window and the clan being shown. The row stores these for the tap handler. The tooltip is
 * shared by all rows, and its currentIndex records which row opened it, so a second tap on the
 * same row resets it instead of opening it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWindowMyClanMemberTemplate : MonoBehaviour
{
    private const string REGULAR_MEMBER_KEY = "_CLAN_REGULAR_PLAYER";
    private const string GENERAL_MEMBER_KEY = "_CLAN_GENERAL_PLAYER";
    private const string MASTER_MEMBER_KEY = "_CLAN_MASTER_PLAYER";
    /// <summary>
    /// These are the tooltip's x positions: rows right of center use the left value, and all other
    /// rows use the right value.
    /// </summary>
    private const float RIGTH_TOOLTIPPOSITION = 234f;
    private const float LEFT_TOOLTIPPOSITION = -252f;

    public ClanMemberTooltip clanMemberTooltip;
    public Text playerName;
    public Text fame;
    public Text power;
    public Text playerLevel;
    public Text roleText;
    public Image inactiveIcon;
    public Image roleImage;
    public Image background;

    public Color isPlayerColor;
    public Color noPlayerColor;

    public GameObject online;

    bool isPlayer;
    public bool IsPlayer
    {
        get { return isPlayer; }
    }

    /// <summary>
    /// IsClanMaster reads memberData, which is only set by a successful Initiliaze.
    /// </summary>
    public bool IsClanMaster
    {
        get
        {
            return memberData.role == ClanRole.ClanMaster;
        }
    }

    ClanMember memberData;

    ClanWindow mainWindow;
    Clan currentClan;

    public void OnEnable()
    {
        // The tap comes from a RebornButton on this same GameObject.
        GetComponent<RebornButton>().OnClickEvent += OpenButtonsTooltip;
    }

    public void OnDisable()
    {
        GetComponent<RebornButton>().OnClickEvent -= OpenButtonsTooltip;
    }

    public void Initiliaze(int _index, object payload, ClanWindow _mainWindow, Clan _currentClan)
    {
        ClanMember _item = (ClanMember)payload;
        mainWindow = _mainWindow;
        currentClan = _currentClan;

        if (_item != null)
        {
            memberData = _item;
        }
        else
        {
            // For a null payload, the window and clan are stored, but every text and the member
            // data are left untouched.
            return;
        }

        isPlayer = false;

        if (Clan.CurrentMember != null)
        {
            // The row counts as the player's own when its member id matches the current member's
            // id.
            if (Clan.CurrentMember.id == memberData.id)
            {
                isPlayer = true;
            }
        }

        if (isPlayer)
        {
            background.color = isPlayerColor;
        }
        else
        {
            background.color = noPlayerColor;
        }


        // The name is prefixed with the rank, so rank 2 for a member shows "2 . " followed by the
        // name.
        playerName.text = string.Format("{0} . {1} ", _index, memberData.name);
        playerName.ArabicFix();
        fame.text = memberData.fame.ToString();
        power.text = memberData.power.ToString();
        // The stored level is shown plus one: 0 shows as 1.
        playerLevel.text = (memberData.level + 1).ToString();

        // Only negative fame shows "-". Zero is shown as "0".
        if (memberData.fame < 0)
        {
            fame.text = "-";
        }

        switch (memberData.role)
        {
            case ClanRole.ClanMaster:
                roleText.text = RebornLocalization.Get(MASTER_MEMBER_KEY);
                roleText.ArabicFix();
                roleImage.sprite = UIClan.GetRoleIcon(memberData.role);
                break;

            case ClanRole.General:
                roleText.text = RebornLocalization.Get(GENERAL_MEMBER_KEY);
                roleText.ArabicFix();
                roleImage.sprite = UIClan.GetRoleIcon(memberData.role);
                break;

            case ClanRole.None:
                roleText.text = RebornLocalization.Get(REGULAR_MEMBER_KEY);
                roleText.ArabicFix();
                // Regular members get no role icon, so the image is hidden.
                roleImage.gameObject.SetActive(false);
                break;

            default:
                break;
        }

        // With inactivity 2, the icon is hidden. With 5, it shows in white. With 8, it shows in
        // red.
        inactiveIcon.enabled = memberData.inactivity >= 3f;
        inactiveIcon.color = memberData.inactivity >= 7f ? Color.red : Color.white;
        online.SetActive(memberData.online);

    }

    public void OpenButtonsTooltip(GameObject _source)
    {
        // No tooltip opens in the ClanWars game state or when the player has no clan.
        if (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.ClanWars)
        {
            return;
        }

        if(Clan.Current == null)
        {
            return;
        }

        if (clanMemberTooltip.currentIndex != transform.GetSiblingIndex())
        {
            var _hpos = transform.localPosition.x;
            // The tooltip's y is the row's own y plus its parent's y, minus 50.
            var _vpos = transform.localPosition.y + transform.parent.transform.localPosition.y - 50;

            if (_hpos > 0)
                _hpos = LEFT_TOOLTIPPOSITION;
            else
                _hpos = RIGTH_TOOLTIPPOSITION;

            // The final flag is true when the shown clan is not the player's own.
            if (Clan.Current != null && Clan.Current.teamId != currentClan.teamId)
            {
                clanMemberTooltip.Initialize(memberData, new Vector3(_hpos, _vpos, 0), mainWindow, true);
            }
            else
            {
                clanMemberTooltip.Initialize(memberData, new Vector3(_hpos, _vpos, 0), mainWindow, false);
            }

            clanMemberTooltip.currentIndex = transform.GetSiblingIndex();
        }
        else
        {
            // A second tap on the same row clears the index, so the next tap opens it again.
            clanMemberTooltip.currentIndex = -1;
        }
    }
}

/*
 * Fills one row of the clan search list from a Clan payload and routes clicks on that row back to
 * the ClanWindow. The list content clones a hidden template, then calls Initialize on each clone
 * with the clan, the window and a flag for alternate row shading. Initialize writes the texts,
 * banner, join button and background, and keeps the clan and window for the click handler. The row
 * button is subscribed only while the row is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWindowJoinClanTemplate : MonoBehaviour
{
    public const string CLAN_PERSMISSION_ANYONE = "_CLAN_PERMISSION_ANYONE";
    public const string CLAN_PERSMISSION_REQUEST = "_CLAN_PERMISSION_REQUIRED";
    
    public Text clanName;
    public UIClanBanner clanBanner;
    public Text clanFame; 
    public Text clanPower;
    public Text clanMembers;
    public Text clanMasterName;
    public Text description;

	public Text kindOfClan;

	public RebornButton clanButton;
    public ClanJoinButton joinButton;

    public Image background;
    public Color parColor;
    public Color noParColor;

    Clan clanData;

    ClanWindow mainWindow;

    /// <summary>
    /// Subscribing in OnEnable and removing in OnDisable keeps the handler off a disabled or
    /// destroyed row.
    /// </summary>
    public void OnEnable()
    {
        clanButton.OnClickEvent += OnClickClanButton;
    }

    public void OnDisable()
    {
        clanButton.OnClickEvent -= OnClickClanButton;
    }

    /// <summary>
    /// Initialize the specified payload.
    /// </summary>
    /// <param name="payload">Payload.</param>
    public void Initialize(object payload, ClanWindow _window, bool _isPar)
    {
        mainWindow = _window; 

        // The payload is cast to Clan. A null payload passes the cast, skips all filling, and
        // leaves clanData unset.
        Clan _item = (Clan)payload;
        if (_item != null)
        {
			clanData = _item;
            clanName.text = _item.teamName;
            RebornLocalizationExt.ArabicFix(clanName);
            clanBanner.RefreshContent(_item.bannerBase64, Clan.CalculateLevel(_item.xp));
			clanFame.text = _item.totalFame.ToString();

			// A fame of zero or less shows "-" instead of the number.
			if (_item.totalFame <= 0 )
			{
				clanFame.text = "-";
			}

			clanPower.text = _item.totalPrestige.ToString();
            // Member cap is shown as Clan.MAX_MEMBERS, e.g. "12 / 50".
            clanMembers.text = string.Format("{0} / {1}", _item.members.Count, Clan.MAX_MEMBERS);
            description.text = _item.description;
            RebornLocalizationExt.ArabicFix(description);
            clanMasterName.text = _item.ownerName;
            RebornLocalizationExt.ArabicFix(clanMasterName);

            // The join button gets the player's current team id when the player is in a clan.
            // Otherwise it gets an empty id and false.
            if (Clan.Current != null)
            {
                joinButton.Initialize(_item, Clan.Current != null, Clan.Current.teamId, mainWindow);
            }
            else
            {
                joinButton.Initialize(_item, false, string.Empty, mainWindow);
            }

            // _isPar comes from the list and picks one of two background colors, so consecutive
            // rows alternate.
            if (_isPar)
            {
                background.color = parColor;
            }
            else
            {
                background.color = noParColor;
            }

			if ( _item.isOpen )
			{
				kindOfClan.text = RebornLocalization.Get(CLAN_PERSMISSION_ANYONE);
				kindOfClan.ArabicFix();
			}
			else 
			{
				kindOfClan.text = RebornLocalization.Get(CLAN_PERSMISSION_REQUEST);
				kindOfClan.ArabicFix();
			}
        }
    }

    /// <summary>
    /// Clicking the player's own clan opens the own-clan view. Any other clan, or any clan while
    /// the player has none, opens the visitor view of that clan.
    /// </summary>
    public void OnClickClanButton(GameObject _source)
    {
        if(Clan.Current != null)
        {
            if( clanData.teamId == Clan.Current.teamId)
            {
                mainWindow.MyClanState();
            }else
            {
                mainWindow.MyClanStateAsVisitor(clanData);
            }
        }else
        {
            mainWindow.MyClanStateAsVisitor(clanData);
        }
    }
}

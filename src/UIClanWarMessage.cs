/*
 * Shows a clan-war message in clan chat: RefreshContent reads the opponent's name and banner from
 * the message's extra data, and the action button opens either the clan wars scene or the war info
 * window. The button handler is subscribed only while the object is enabled. The IExpandable
 * members are empty, so the message never expands.
 */
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIClanWarMessage : MonoBehaviour, IRefreshContent, IExpandable
{

    public const string CLAN_WARS_MUST_HAVE_CLAN_ERROR = "CLAN_WARS_MUST_HAVE_CLAN_ERROR";
    [SerializeField] private Text bodyText;
    [SerializeField] private RebornButton actionButton;
    [SerializeField] private UIClanBanner enemyBanner;
    private string messageId;

    //=============================================
    // Mono
    //=============================================
    private void OnEnable()
    {
        actionButton.OnClickEvent += ActionButton_OnClickEvent;
    }

    private void OnDisable()
    {
        actionButton.OnClickEvent -= ActionButton_OnClickEvent;
    }

    //=============================================
    // Members
    //=============================================
    public string MessageId
    {
        get
        {
            return messageId;
        }

        set
        {
            messageId = value;
        }
    }

    //=============================================
    // RefreshContent
    //=============================================
    public void SetExpanded(bool state)
    {
    }

    public void SetExpandedCallback(System.Action<Transform> callback)
    {
    }

    public void RefreshContent(object payload)
    {
        ClanMessage message = (ClanMessage)payload;
        // Messages with no extra data, or with fewer than two entries, leave the view unchanged;
        // the extras are read as a string array holding the name, then the banner data.
        if (message == null || message.ExtraData == null)
        {
            return;
        }
        string[] chatMessageExtras = (string[])message.ExtraData;
        if (chatMessageExtras == null || chatMessageExtras.Length < 2)
        {
            return; 
        }

        string opponentName = chatMessageExtras[0];
        string opponentFlag = chatMessageExtras[1];
        string messageBody = RebornLocalization.Get("CLAN_CHAT_VERSUS", opponentName);
        bodyText.text = messageBody;
        bodyText.ArabicFix();
        // The enemy banner is always drawn with level 0.
        enemyBanner.RefreshContent(opponentFlag, 0);
        if (CityHud.Instance == null)
        {
            // Without a CityHud the button is disabled, because the click handler needs the HUD to
            // act.
            actionButton.interactable = false;
        }
    }

    /// <summary>
    /// Requires a clan first. During preview or war it closes all windows and switches scene; in
    /// any other state it opens the war info window in the city HUD.
    /// </summary>
    public void ActionButton_OnClickEvent(GameObject _source)
    {
        if(CityHud.Instance != null)
        {
            if(Clan.Current == null)
            {
                // The error text is looked up under the CLAN_WARS_MUST_HAVE_CLAN_ERROR
                // localization key.
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(CLAN_WARS_MUST_HAVE_CLAN_ERROR), true);
                return;
            }

            ClanWarState warState = ClanWarsManager.Instance.ClanWarState;
            if(warState == ClanWarState.InPreview || warState == ClanWarState.InWar)
            {
                EventTracker.Instance.UIInteraction("GoTo", "ClanWars", "Scene");
                GFFWindow.CloseAll();
                GameFSM.Instance.GoToClanWarsScene();
            }
            else
            {
                GFFWindow.CloseAll();
                CityHud.Instance.clanWarInfoWindow.Open();
            }
        }
    }
}

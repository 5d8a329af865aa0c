/*
 * Fills one recycled row of the clan chat scroller. When the scroller assigns an index, the row
 * reads the message list of whichever HUD matches the current scene. It picks one of its pooled
 * child views by message type, activates that view, feeds it the message and sets the row's height
 * to fit. The message list and dummy count are read fresh on every call from CityHud or
 * ClanWarsHud, so the row keeps no message state of its own. An even/odd flag, adjusted for dummy
 * messages, is passed to the simple message view, and the base OnIndexChanged runs last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIClanChatTemplate : UIScrollerItem
{
    #region POOLED_UI_TEMPLATES
    /// <summary>
    /// Child views that the row switches between; the row height follows whichever one is shown.
    /// </summary>
    [SerializeField]
    private UIClanMember joinRequest;
    [SerializeField]
    private UIOrbRequest orbRequest;
    [SerializeField]
    private ChatSimpleMessage simpleMessage;
    [SerializeField]
    private ChatSimpleMessage clanWarMessage;
    [SerializeField]
    private UIClanWarMessage clanWarStarted;
    #endregion
    /// <summary>
    /// Called by the UIScroller whenever an item's data has changed.
    /// </summary>
    protected override void OnIndexChanged(int index)
    {
        // Stays empty when neither HUD instance exists or the scene is in another state, which
        // sends every index to the blank branch below.
        List<ClanMessage> clanMessages = new List<ClanMessage>();
        int dummyMessageCount = 0;
        
        //get the clan messages to be shown from the correct place
        //also while we are at it, get the amount of dummy messages used, so they are not messed up with the odd/even check
        if (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.City)
        {
            if (CityHud.Instance != null)
            {
                clanMessages = CityHud.Instance.uiClanChat.ScrollerMessages;
                dummyMessageCount = CityHud.Instance.uiClanChat.DummyMessageCount;
            }
        }
        else if (GameFSM.Instance.ActualGameStateBasedOnCurrentScene() == GameFSM.GameStates.ClanWars)
        {
            if (ClanWarsHud.Instance != null)
            {
                clanMessages = ClanWarsHud.Instance.uiClanChat.ScrollerMessages;
                dummyMessageCount = ClanWarsHud.Instance.uiClanChat.DummyMessageCount;
            }
        }

        //now proceed to refresh this UI item with the correct data
        int indexInArray = index;
        // An index outside the list, including any index when the list is empty, falls through to
        // a blank 178-unit row instead of throwing.
        if (indexInArray >= 0 && indexInArray < clanMessages.Count)
        {
            ClanMessage dataSet = clanMessages[indexInArray];

            int countWithoutDummies = clanMessages.Count - dummyMessageCount;
            // True when index is even: integer division drops the remainder, so 5/2*2 is 4 and 4-5
            // is -1 (false), while 4/2*2-4 is 0 (true).
            bool oddIndexCheck = ((index / 2 * 2) - index) == 0;
            bool countWithoutDummiesCheck = ((countWithoutDummies / 2 * 2) - countWithoutDummies) == 0;
            // When the number of real messages is even and dummies exist, the parity is flipped.
            // Example: 6 messages with 2 dummies leaves 4 real ones, so index 4, first computed as
            // true, is passed on as false.
            if (countWithoutDummiesCheck && dummyMessageCount > 0)
            {
                oddIndexCheck = !oddIndexCheck;
            }

            switch (dataSet.Type)
            {
                case ClanMessage.MessageType.JoinRequest:

                    joinRequest.gameObject.SetActive(true);
                    orbRequest.gameObject.SetActive(false);
                    simpleMessage.gameObject.SetActive(false);
                    clanWarMessage.gameObject.SetActive(false);
                    clanWarStarted.gameObject.SetActive(false);
                    joinRequest.RefreshContent(dataSet.ExtraData);
                    joinRequest.MessageId = dataSet.MessageId;
                    // Join and orb requests use fixed heights (235 and 350); only the plain
                    // message uses a height measured by its view.
                    RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, 235);
                    break;
                case ClanMessage.MessageType.OrbRequest:

                    joinRequest.gameObject.SetActive(false);
                    orbRequest.gameObject.SetActive(true);
                    simpleMessage.gameObject.SetActive(false);
                    clanWarMessage.gameObject.SetActive(false);
                    clanWarStarted.gameObject.SetActive(false);
                    orbRequest.RefreshContent(dataSet.ExtraData);
                    orbRequest.MessageId = dataSet.MessageId;
                    RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, 350);
                    break;
                case ClanMessage.MessageType.Default:

                    joinRequest.gameObject.SetActive(false);
                    orbRequest.gameObject.SetActive(false);
                    clanWarMessage.gameObject.SetActive(false);
                    simpleMessage.gameObject.SetActive(true);
                    clanWarStarted.gameObject.SetActive(false);
                    simpleMessage.Initialize(dataSet, oddIndexCheck);
                    // The height is read after Initialize, so the estimate matches the message
                    // just loaded.
                    RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, simpleMessage.estimatedHeight);
                    break;
                case ClanMessage.MessageType.System:

                    joinRequest.gameObject.SetActive(false);
                    orbRequest.gameObject.SetActive(false);

                    bool isWarActive = false;
                    // The war card is used only for a ClanWarStarted message that has extra data,
                    // while a clan war manager exists and reports preview or war.
                    if (dataSet.SubType == ClanMessage.MessageSubType.ClanWarStarted && dataSet.ExtraData != null && ClanWarsManager.Instance != null)
                    {
                        var state = ClanWarsManager.Instance.ClanWarState;
                        if (state == ClanWarState.InPreview || state == ClanWarState.InWar)
                        {
                            // Holds the time elapsed since the message's Time; a message 10 hours
                            // old with a 48-hour war duration passes the check.
                            var messageRemainingTime = System.DateTime.UtcNow - dataSet.Time;
                            if (messageRemainingTime.TotalHours <= ClanWarsManager.Instance.clanWarDurationInHours)
                            {
                                isWarActive = true;
                            }
                        }
                    }

                    // Otherwise the system message falls back to the simple view at a fixed 110
                    // height, with the same parity flag as regular chat.
                    if (isWarActive)
                    {
                        simpleMessage.gameObject.SetActive(false);
                        clanWarStarted.gameObject.SetActive(true);
                        clanWarStarted.RefreshContent(dataSet);
                        RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, 260);
                    }
                    else
                    { 
                        simpleMessage.gameObject.SetActive(true);
                        clanWarStarted.gameObject.SetActive(false);
                        simpleMessage.Initialize(dataSet, oddIndexCheck);
                        RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, 110);
                    }
                    break;

                // Any other message type shows none of the child views but still reserves 178
                // units, the same as an out-of-range index.
                default:

                    joinRequest.gameObject.SetActive(false);
                    orbRequest.gameObject.SetActive(false);
                    simpleMessage.gameObject.SetActive(false);
                    clanWarMessage.gameObject.SetActive(false);
                    clanWarStarted.gameObject.SetActive(false);
                    RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, 178);
                    break;
            }
        }
        else
        {
            joinRequest.gameObject.SetActive(false);
            orbRequest.gameObject.SetActive(false);
            simpleMessage.gameObject.SetActive(false);
            clanWarMessage.gameObject.SetActive(false);
            clanWarStarted.gameObject.SetActive(false);
            RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, 178);
        }

        base.OnIndexChanged(index);
    }
}

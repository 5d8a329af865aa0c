/*
 * Turns raw clan chat text into typed chat messages. Each constructor stores the raw text and
 * calls Setup, which parses it with TryParseMessage and then derives IsSimpleText from the
 * resulting type. Plain text passes through unchanged as a Default message. Text carrying the
 * "#SYSTEM#" marker is stripped of it, split on '#', and keyed by its first token: most cases
 * build a localized line through RebornLocalization, while others attach a payload object to
 * ExtraData for the UI to read. The time must be known before Setup runs, because orb requests are
 * judged by their age against it.
 */
using System;

public class ClanMessage
{
    /// <summary>
    /// Each constant's value is the localization key itself, passed straight to
    /// RebornLocalization.Get.
    /// </summary>
    public const string CLAN_CHAT_ENTER_TEXT = "CLAN_CHAT_ENTER_TEXT";
    public const string CLAN_CHAT_JOINED_TEXT = "CLAN_CHAT_JOINED_TEXT";
    public const string CLAN_CHAT_LEFT_TEXT = "CLAN_CHAT_LEFT_TEXT";
    public const string CLAN_CHAT_KICKED_TEXT = "CLAN_CHAT_KICKED_TEXT";
    public const string CLAN_CHAT_PROMOTED_TEXT = "CLAN_CHAT_PROMOTED_TEXT";
    public const string CLAN_CHAT_DEMOTED_TEXT = "CLAN_CHAT_DEMOTED_TEXT";
    public const string CLAN_CHAT_MIGRATE_TEXT = "CLAN_CHAT_MIGRATE_TEXT";
    public const string CLAN_CHAT_REQUESTED_TEXT = "CLAN_CHAT_REQUESTED_TEXT";
    public const string CLAN_CHAT_GIVENYOU_TEXT = "CLAN_CHAT_GIVENYOU_TEXT";

    public const string CLAN_CHAT_WAR_SEARCHING = "CLAN_CHAT_WAR_SEARCHING";
    public const string CLAN_CHAT_WAR_CANCELLED = "CLAN_CHAT_WAR_CANCELLED";
    public const string CLAN_CHAT_WAR_STARTED = "CLAN_CHAT_WAR_STARTED";
    public const string CLAN_CHAT_WAR_STARTED_VS = "CLAN_CHAT_WAR_STARTED_VS";
    public const string CLAN_CHAT_WAR_WIN = "CLAN_CHAT_WAR_WIN";
    public const string CLAN_CHAT_WAR_LOSE = "CLAN_CHAT_WAR_LOSE";
    public const string CLAN_CHAT_WAR_DRAW = "CLAN_CHAT_WAR_DRAW";

    public const string ORB_REQUEST_DEFAULT = "CLAN_REQUEST_ORBS_DEFAULT_MESSAGE";

    /// <summary>
    /// Only Default and System count as simple text in IsSimpleTextType; the other types are told
    /// apart by their ExtraData payload.
    /// </summary>
    public enum MessageType
    {
        Default = 0,
        System = 1,
        JoinRequest = 2,
        OrbRequest = 3,
        OrbsDonated = 4,
        ChatDeleted = 5,
        Dummy = 6
    }

    /// <summary>
    /// Set only for some system events; plain chat, join requests, orb requests and donations leave
    /// it at None.
    /// </summary>
    public enum MessageSubType
    {
        None = 0,
        Promoted = 1,
        Demoted = 2,
        Joined = 3,
        Left = 4,
        Kicked = 5,
        Migrated = 6,
        ClanWarSearching = 7,
        ClanWarCancelled = 8,
        ClanWarStarted = 9,
        ClanWarFinished = 10,
    }

    /// <summary>
    /// Starts as Default, the enum's zero value, and keeps it when parsing matches no case.
    /// </summary>
    private MessageType messageType;
    private MessageSubType messageSubType;
    private string playerName = string.Empty;
    /// <summary>
    /// Display text: after parsing, either the raw text, the raw text without the system marker, or
    /// a localized line.
    /// </summary>
    private string message = string.Empty;
    /// <summary>
    /// The text as received; the Message setter writes here, not to message.
    /// </summary>
    private string messageRaw = string.Empty;
    private string playerId = string.Empty;
    private string messageId = string.Empty;
    /// <summary>
    /// Payload by type: ClanMember for JoinRequest, OrbRequest for a live orb request, a "a, b"
    /// string for OrbsDonated, a string for ChatDeleted, and a two-name string array for a war
    /// start with both team names.
    /// </summary>
    private object extraData;
    private bool isSimpleText = true;
    private UnityEngine.GameObject chatObj;
    /// <summary>
    /// Defaults to the moment of construction in UTC; the orb request age check measures from here.
    /// </summary>
    private DateTime time = DateTime.UtcNow;

    /// <summary>
    /// Does not call Setup, so Message stays empty and the type stays Default until Setup is
    /// called.
    /// </summary>
    public ClanMessage()
    {

    }

    /// <summary>
    /// Leaves time at construction time, so an ORB_REQUEST parsed here has an age near zero and
    /// becomes a live OrbRequest.
    /// </summary>
    public ClanMessage(string _playerName, string _messageRaw, string _playerId, string _messageId)
    {
        playerName = _playerName;
        playerId = _playerId;
        messageId = _messageId;
        messageRaw = _messageRaw;
        Setup();
    }

    /// <summary>
    /// time is assigned before Setup so that the orb request age check uses the supplied timestamp
    /// rather than now.
    /// </summary>
    public ClanMessage(string _playerName, string _messageRaw, string _playerId, string _messageId, DateTime _time)
    {
        this.playerName = _playerName;
        this.playerId = _playerId;
        this.messageId = _messageId;
        this.messageRaw = _messageRaw;
        this.time = _time;
        this.Setup();
    }

    public MessageType Type
    {
        get { return messageType; }
        set { messageType = value; }
    }

    /// <summary>
    /// Read-only; only TryParseMessage assigns it.
    /// </summary>
    public MessageSubType SubType
    {
        get { return messageSubType; }
    }

    public string PlayerName
    {
        get { return playerName; }
        set { playerName = value; }
    }

    public string PlayerId
    {
        get { return playerId; }
        set { playerId = value; }
    }

    /// <summary>
    /// The getter returns the parsed text but the setter stores raw text, so a new value shows only
    /// after Setup is called again.
    /// </summary>
    public string Message
    {
        get { return message; }
        set { messageRaw = value; }
    }

    public string MessageId
    {
        get { return messageId; }
        set { messageId = value; }
    }

    public object ExtraData
    {
        get { return extraData; }
        set { extraData = value; }
    }

    /// <summary>
    /// Computed in Setup from the parsed type.
    /// </summary>
    public bool IsSimpleText
    {
        get { return isSimpleText; }
    }

    public UnityEngine.GameObject ChatObject
    {
        get { return chatObj; }
        set { chatObj = value; }
    }

    public DateTime Time
    {
        get { return time; }
        set { time = value; }
    }

    /// <summary>
    /// Order matters: IsSimpleTextType reads the messageType that TryParseMessage has just set.
    /// </summary>
    public void Setup()
    {
        TryParseMessage(messageRaw);
        isSimpleText = IsSimpleTextType(messageType);
    }

    /// <summary>
    /// Removes every occurrence of the marker, e.g. "#SYSTEM#hi" gives "hi"; no other text changes.
    /// </summary>
    public static string StripReservedWords(string str)
    {
        str = str.Replace("#SYSTEM#", string.Empty);
        return str;
    }

    /// <summary>
    /// For amount 3 the raw text is "#SYSTEM#DONATED_SIMPLE#3"; parsing turns it into a System line
    /// that names the given playerName. Player and message ids are null.
    /// </summary>
    public static ClanMessage DonationAsSimpleText(string playerName, int amount)
    {
        return new ClanMessage(playerName, string.Format("#SYSTEM#DONATED_SIMPLE#{0}", amount), null, null);
    }

    /// <summary>
    /// Writes message, messageType, messageSubType and extraData from the raw text. With null input
    /// both texts become null and nothing else changes.
    /// </summary>
    private void TryParseMessage(string str)
    {
        messageRaw = str;
        message = str;

        if (message != null)
        {
            // No marker means ordinary chat: message keeps the raw text unchanged.
            if (!message.Contains("#SYSTEM#"))
            {
                messageType = ClanMessage.MessageType.Default;
            }
            else
            {
                // Example: "#SYSTEM#KICKED#Ann#Bob" becomes "KICKED#Ann#Bob", which splits to
                // ["KICKED", "Ann", "Bob"].
                message = message.Replace("#SYSTEM#", string.Empty);
                string[] split = message.Split('#');

                // A lone token such as "#SYSTEM#CLAN_WAR_SEARCHING" gives one element, so no case
                // runs even for cases that need no argument; the message is left as the stripped
                // text and the type is unchanged.
                if (split.Length > 1)
                {
                    string subType = split[0];

                    // An unknown first token also matches nothing and leaves the stripped text and
                    // the current type.
                    switch (subType)
                    {
                        // ENTER and JOINED both yield the Joined subtype but use different
                        // localized lines.
                        case "ENTER":
                            message = RebornLocalization.Get(CLAN_CHAT_ENTER_TEXT, split[1]);
                            messageType = MessageType.System;
                            messageSubType = MessageSubType.Joined;
                            break;

                        case "JOINED":
                            message = RebornLocalization.Get(CLAN_CHAT_JOINED_TEXT, split[1]);
                            messageType = MessageType.System;
                            messageSubType = MessageSubType.Joined;
                            break;

                        case "LEFT":
                            message = RebornLocalization.Get(CLAN_CHAT_LEFT_TEXT, split[1]);
                            messageType = MessageType.System;
                            messageSubType = MessageSubType.Left;
                            break;

                        case "KICKED":
                            // Uses two arguments, split[1] and split[2], in that order.
                            message = RebornLocalization.Get(CLAN_CHAT_KICKED_TEXT, split[1], split[2]);
                            messageType = MessageType.System;
                            messageSubType = MessageSubType.Kicked;
                            break;

                        case "PROMOTED":
                            {
                                // The role token is upper-cased and localized before insertion,
                                // e.g. "PROMOTED#Ann#officer" inserts the localized "OFFICER".
                                message = RebornLocalization.Get(CLAN_CHAT_PROMOTED_TEXT, split[1], RebornLocalization.Get(split[2].ToUpper()));
                                messageType = MessageType.System;
                                messageSubType = MessageSubType.Promoted;
                            };
                            break;

                        case "DEMOTED":
                            {
                                // Unlike PROMOTED, the second argument goes in as received,
                                // without localization.
                                message = RebornLocalization.Get(CLAN_CHAT_DEMOTED_TEXT, split[1], split[2]);
                                messageType = MessageType.System;
                                messageSubType = MessageSubType.Demoted;
                            };
                            break;

                        case "MIGRATE":
                            {
                                message = RebornLocalization.Get(CLAN_CHAT_MIGRATE_TEXT, split[1]);
                                messageType = MessageType.System;
                                messageSubType = MessageSubType.Migrated;
                            }
                            break;

                        // Expected form: JOIN_REQUEST#id#playerData#level#fame, so five tokens.
                        // int.TryParse yields 0 for a number it cannot read. With fewer tokens the
                        // type still becomes JoinRequest but extraData is left as it was.
                        case "JOIN_REQUEST":
                            if (split.Length > 4)
                            {
                                string joinRequestId = split[1];
                                string playerDataStr = split[2];

                                int level = 0;
                                int fame = 0;

                                int.TryParse(split[3], out level);
                                int.TryParse(split[4], out fame);

                                ClanMember joinRequestPlayer =
                                    new ClanMember(joinRequestId, playerDataStr, true, ClanRole.None, level, 0, fame, 0,0f, false);

                                extraData = joinRequestPlayer;
                            }

                            {
                                messageType = MessageType.JoinRequest;
                            }
                            break;

                        // Expected form:
                        // ORB_REQUEST#playerId#name#customMessage#donated#requested, so six
                        // tokens. With fewer tokens nothing changes and the type stays as it was.
                        case "ORB_REQUEST":
                            if (split.Length > 5)
                            {
                                string orbRequestPlayerId = split[1];
                                string orbRequestPlayerName = split[2];
                                string customMessage = split[3];
                                string strTotalDonated = split[4];
                                string strTotalRequested = split[5];
                                int totalDonated = 0;
                                int totalRequested = 0;

                                // The literal text "null" is treated the same as an empty message
                                // and replaced by the default localized request text.
                                if (customMessage == "null" || string.IsNullOrEmpty(customMessage))
                                {
                                    customMessage = RebornLocalization.Get(ORB_REQUEST_DEFAULT);
                                }

                                int.TryParse(strTotalDonated, out totalDonated);
                                int.TryParse(strTotalRequested, out totalRequested);
                                // ORB_REQUEST_DAYS is 0.4583333 days, or 11 hours. A request
                                // younger than that becomes a live OrbRequest payload. An older
                                // one becomes a plain System line that reports the player and the
                                // requested total.
                                if ((DateTime.UtcNow - time).TotalDays <= OrbRequest.ORB_REQUEST_DAYS)
                                {
                                    OrbRequest orbRequest = new OrbRequest(orbRequestPlayerId,
                                      orbRequestPlayerName, customMessage, totalDonated,
                                       totalRequested, time);
                                    // The payload carries the chat message id, which ties it back
                                    // to this message.
                                    orbRequest.messageId = messageId;
                                    extraData = orbRequest;
                                    messageType = MessageType.OrbRequest;
                                }
                                else
                                {
                                    message = RebornLocalization.Get(CLAN_CHAT_REQUESTED_TEXT, orbRequestPlayerName.ToString(), totalRequested.ToString());
                                    messageType = MessageType.System;
                                }
                            }
                            break;
                        // Donor and amount text go into extraData only when both tokens exist, but
                        // the type becomes OrbsDonated either way.
                        case "ORBS_DONATED":
                            if (split.Length > 2)
                            {
                                extraData = string.Format("{0}, {1}", split[1], split[2]);
                            }
                            {
                                messageType = MessageType.OrbsDonated;
                            }
                            break;

                        // Builds the line from this message's playerName and the amount token as
                        // received, as a System message with no subtype.
                        case "DONATED_SIMPLE":
                            {
                                int amount = 1;
                                int.TryParse(split[1], out amount);

                                if (amount == 1)
                                {
                                    message = RebornLocalization.Get(CLAN_CHAT_GIVENYOU_TEXT, playerName, split[1]);
                                }
                                else
                                {
                                    message = RebornLocalization.Get(CLAN_CHAT_GIVENYOU_TEXT, playerName, split[1]);
                                }
                                messageType = MessageType.System;
                            }
                            break;

                        // extraData receives the token after CHAT_DELETED as a string.
                        case "CHAT_DELETED":
                            {
                                if (split.Length > 1)
                                {
                                    extraData = split[1];
                                }
                                messageType = MessageType.ChatDeleted;
                            }
                            break;
                        case "CLAN_WAR_SEARCHING":
                            message = RebornLocalization.Get (CLAN_CHAT_WAR_SEARCHING);
                            messageType = MessageType.System;
                            messageSubType = MessageSubType.ClanWarSearching;
                            break;
                        case "CLAN_WAR_CANCELLED":
                                message = RebornLocalization.Get (CLAN_CHAT_WAR_CANCELLED);
                                messageType = MessageType.System;
                            messageSubType = MessageSubType.ClanWarCancelled;
                                break;
	                    // With both team names present, the line names only your team, while both
	                    // names are kept in extraData. Without them, a generic war-start line is
	                    // used.
	                    case "CLAN_WAR_STARTED":
                            if (split.Length > 2)
                            {
                                string yourTeamName = split [1];
                                string enemyTeamName = split [2];

                                message = RebornLocalization.Get (CLAN_CHAT_WAR_STARTED_VS, yourTeamName);
                                messageType = MessageType.System;
                                messageSubType = MessageSubType.ClanWarStarted;
                                extraData = new string[] { yourTeamName, enemyTeamName };
                            }
                            else
                            {
                                message = RebornLocalization.Get (CLAN_CHAT_WAR_STARTED);
                                messageType = MessageType.System;
                                messageSubType = MessageSubType.ClanWarStarted;
                            }
		                    break;
                        // Expects CLAN_WAR_FINISHED#result#a#b. Any result other than LOSE or DRAW
                        // uses the win text. With fewer tokens the text stays stripped raw, but
                        // the type and subtype are still set.
                        case "CLAN_WAR_FINISHED":
                            if (split.Length > 3)
                            {
                                string result = split [1];
                                switch (result)
                                {
                                    case "WIN":
                                    default:
                                        message = RebornLocalization.Get (CLAN_CHAT_WAR_WIN, split [2], split [3]);
                                        break;
                                    case "LOSE":
                                        message = RebornLocalization.Get (CLAN_CHAT_WAR_LOSE, split [2], split [3]);
                                        break;
                                    case "DRAW":
                                        message = RebornLocalization.Get (CLAN_CHAT_WAR_DRAW, split [2], split [3]);
                                        break;
                                }
                            }
                            messageType = ClanMessage.MessageType.System;
                            messageSubType = MessageSubType.ClanWarFinished;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The empty Default case falls through to System, so both return true; JoinRequest,
    /// OrbRequest, OrbsDonated, ChatDeleted and Dummy return false.
    /// </summary>
    static bool IsSimpleTextType(MessageType messageType)
    {
        bool isSimpleText = false;

        switch (messageType)
        {
            case MessageType.Default:
          
            case MessageType.System:
     
            isSimpleText = true;

            break;
        }

        return isSimpleText;
    }
}

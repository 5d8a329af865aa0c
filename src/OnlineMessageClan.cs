/*
 * Specializes the message entry for clan events: after the base setup, it replaces the title,
 * source and description with clan-specific localized text. The description key comes from the
 * action type decoded from the message body, and it is filled with the clan name and the member
 * who performed the action.
 */
using Newtonsoft.Json;

public class OnlineMessageClan : OnlineMessageAbstract
{
    public const string CLAN_ONLINE_MESSAGE_KICKED = "_CLAN_ONLINE_MESSAGE_KICKED";
    public const string CLAN_ONLINE_MESSAGE_PROMOTE = "_CLAN_ONLINE_MESSAGE_PROMOTE";
    public const string CLAN_ONLINE_MESSAGE_DEMOTE = "_CLAN_ONLINE_MESSAGE_DEMOTE";
    public const string CLAN_ONLINE_MESSAGE_JOIN = "_CLAN_ONLINE_MESSAGE_JOIN";

    public const string CLAN_ONLINE_MESSAGE_TITLE = "_CLAN_ONLINE_MESSAGE_TITLE";
    public const string CLAN_ONLINE_MESSAGE_SOURCE = "_CLAN";

    public override void Initialize(OnlineMessage _onlineMessage)
    {
        base.Initialize(_onlineMessage);

        // The body is read as JSON for OnlineMessageClanAction with no type name handling.
        OnlineMessageClanAction messageAction = GFFSerializator<OnlineMessageClanAction>.Deserialize(onlineMessage.body, TypeNameHandling.None);

        titleLabel.text = RebornLocalization.Get(CLAN_ONLINE_MESSAGE_TITLE);
        titleLabel.ArabicFix();

        sourceLabel.text = RebornLocalization.Get(CLAN_ONLINE_MESSAGE_SOURCE);
        sourceLabel.ArabicFix();

        string descriptionKey = string.Empty;
        // Only KICK, PROMOTE, DEMOTE and JOIN map to a key; LEAVE and CREATE leave the key empty.
        switch (messageAction.actionType)
        {
            case OnlineMessageClanAction.ActionType.KICK:
                descriptionKey = CLAN_ONLINE_MESSAGE_KICKED;
                break;
            case OnlineMessageClanAction.ActionType.PROMOTE:
                descriptionKey = CLAN_ONLINE_MESSAGE_PROMOTE;
                break;
            case OnlineMessageClanAction.ActionType.DEMOTE:
                descriptionKey = CLAN_ONLINE_MESSAGE_DEMOTE;
                break;
            case OnlineMessageClanAction.ActionType.JOIN:
                descriptionKey = CLAN_ONLINE_MESSAGE_JOIN;
                break;
        }

        descriptionLabel.text = RebornLocalization.Get(descriptionKey, messageAction.clanName, messageAction.clanMemberDoAction);
        descriptionLabel.ArabicFix();
    }

    /// <summary>
    /// Does not call the base, so once the entry is expanded, isShow stays true and every later
    /// toggle click lands here without collapsing it.
    /// </summary>
    public override void HideMessage()
    {
        
    }
}

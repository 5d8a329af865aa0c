using System;

[Serializable]
public class OnlineMessageClanAction
{
    public enum ActionType
    {
        KICK,
        PROMOTE,
        DEMOTE,
        JOIN,
        LEAVE,
        CREATE
    }

    public const ActionType ACTION_TYPE_LEAVE = ActionType.LEAVE;

    public string clanName;
    public string clanMemberDoAction; // The one who performed the action in the clan
    public ActionType actionType;
}

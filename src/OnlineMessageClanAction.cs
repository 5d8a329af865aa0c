using System;

[Serializable]
public class OnlineMessageClanAction
{
    public enum ActionType
    {
        KICK,
        PROMOTE,
        DEMOTE,
        JOIN
    }

    public string clanName;
    public string clanMemberDoAction; // The one who performed the action in the clan
    public ActionType actionType;
}

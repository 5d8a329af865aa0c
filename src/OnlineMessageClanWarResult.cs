/*
 * Serializable clan war result holding a ranking and three reward amounts; ToString lists all
 * four.
 */
using System;

[Serializable]
public class OnlineMessageClanWarResult
{
    public int ranking;

    public int reward1;
    public int reward2;
    public int reward3;

    public override string ToString()
    {
        return $"[OnlineMessageClanWarResult]: {ranking}, {reward1}, {reward2}, {reward3}";
    }
}

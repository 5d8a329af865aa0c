/*
 * Record of a finished clan war: XP and fame earned beside their maximums, its times, and the team
 * and attacker entries reused from ClanWarDetails. ToString prints the time and both counts, then
 * each team and then each attacker on its own line indented four spaces. startDate is not printed.
 */
using System;
using System.Collections.Generic;

public class ClanWarHistory
{
    public int xp;
    public int fame;
    public int maxXP;
    public int maxFame;
    public DateTime time;
    public DateTime startDate;
    public List<ClanWarDetails.WarTeamData> teams = new List<ClanWarDetails.WarTeamData>();
    public List<ClanWarDetails.WarAttackerEntry> attackers = new List<ClanWarDetails.WarAttackerEntry>();

    public override string ToString()
    {
        string str = string.Format("[ClanWarHistory]: {0} [Teams: {1}], [Attackers:{2}]",
            time, teams.Count, attackers.Count);
        for (int i = 0; i < teams.Count; i++)
        {
            str += "\n    " + teams[i].ToString();
        }
        for (int j = 0; j < attackers.Count; j++)
        {
            str += "\n    " + attackers[j].ToString();
        }
        return str;
    }
}

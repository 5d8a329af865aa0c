/*
 * Plain data holders for a running clan war. ClanWarDetails keeps scores, rewards, XP and fame,
 * time left and the last heartbeat. Its optional ExtraData nests team entries, each with orders,
 * and arena entries, each with attackers. The only logic is in the ToString methods, which chain
 * into one multi-line dump with each nested object on its own line.
 */
using System;
using System.Collections.Generic;

public class ClanWarDetails
{
    public int yourScore;
    public int enemyScore;
    public int xp;
    public int fame;
    public int reward1;
    public int reward2;
    public int reward3;
    public bool isDetailed;
    public bool isParticipant;
    public ExtraData extraData;
    public TimeSpan timeLeft;
    public DateTime lastHeartbeat;

    /// <summary>
    /// When isDetailed is false, extraData is left out even if it is set; when true and extraData
    /// is null, string.Format prints nothing in its place.
    /// </summary>
    public override string ToString()
    {
        if (!isDetailed)
        {
            return string.Format("[ClanWarDetails]: yourScore={0}, enemyScore={1}, timeLeft={2}, heartbeat={3}, isDetailed={4}",
                yourScore, enemyScore, timeLeft, lastHeartbeat, isDetailed);
        }
        return string.Format("[ClanWarDetails]: yourScore={0}, enemyScore={1}, timeLeft={2}, heartbeat={3}, isDetailed={4}\n{5}",
            yourScore, enemyScore, timeLeft, lastHeartbeat, isDetailed, extraData);
    }

    public class ExtraData
    {
        public string ownerTeamId;

        /// <summary>
        /// Defaults come from ClanWarArenaConfig, so a missing value matches the arena config
        /// defaults.
        /// </summary>
        public int deadZone = ClanWarArenaConfig.DEFAULT_DEAD_ZONE;
        public int clamp = ClanWarArenaConfig.DEFAULT_CLAMP;

        public long lastEventEpoch;
        public int compatVersion;
        public int tier;

        public int yourXP;
        public int yourFame;
        public int maxXP;
        public int maxFame;
        
        public DateTime warStartedAt;
        public DateTime endDate;

        public List<WarTeamData> teams = new List<WarTeamData>();
        public List<WarArenaData> arenas = new List<WarArenaData>();

        public override string ToString()
        {
            // The first line shows only team and arena counts; each team and then each arena
            // follows on its own line. The XP, fame and end date fields are not printed.
            string str = string.Format(
                "[ExtraData]: ownerTeamId={0}, start={1}, lastEvent={2}, deadZoneDefault={3}, clampDefault={4}, compat.Version={5}, tier={6} [Teams: {7}], [Arenas: {8}]",
                    ownerTeamId, warStartedAt, lastEventEpoch, deadZone, clamp, tier, compatVersion, teams.Count, arenas.Count);

            for (int i = 0; i < teams.Count; i++)
            {
                str += "\n" + teams[i].ToString();
            }

            for (int j = 0; j < arenas.Count; j++)
            {
                str += "\n" + arenas[j].ToString();
            }
            return str;
        }
    }

    /// <summary>
    /// One side of the war. Its orders are listed after its summary line, and xp is not printed.
    /// </summary>
    public class WarTeamData
    {
        public string teamId;
        public string teamName;
        public int warPoints;
        public string bannerBase64;
        public int totalRank;
        public int totalPrestige;
        public int memberCount;

        public int xp;

        public List<WarOrder> orders = new List<WarOrder>();

        public override string ToString()
        {
            string str = string.Format("[WarTeamData]: {0}, {1}, score={2}, banner={3}, fame={4}, prestige={5}, members={6}",
                teamId, teamName, warPoints, bannerBase64, totalRank, totalPrestige, memberCount);

            for (int i = 0; i < orders.Count; i++)
            {
                str += "\n" + orders[i].ToString();
            }
            return str;
        }
    }

    /// <summary>
    /// Per-arena state. The suffixed dead zone, clamp, multiplier and fame fields mirror
    /// ClanWarArenaConfig for teams 1 and 2, beside an unsuffixed multiplier and fame.
    /// </summary>
    public class WarArenaData
    {
        public int score;
        public float multiplier = 1f;

        public float multiplier1 = 1f;
        public float multiplier2 = 1f;

        public int deadZone1 = ClanWarArenaConfig.DEFAULT_DEAD_ZONE;
        public int deadZone2 = ClanWarArenaConfig.DEFAULT_DEAD_ZONE;
        public int clamp1 = ClanWarArenaConfig.DEFAULT_CLAMP;
        public int clamp2 = ClanWarArenaConfig.DEFAULT_CLAMP;

        public int fame = ClanWarArenaConfig.DEFAULT_FAME;
        public int fame1 = ClanWarArenaConfig.DEFAULT_FAME;
        public int fame2 = ClanWarArenaConfig.DEFAULT_FAME;

        public float heat1;
        public float heat2;

        public long lastEventSeen;
        public DateTime nextAttack;
        public DateTime lastStateChange;

        public List<WarAttackerEntry> attackers = new List<WarAttackerEntry>();

        public override string ToString()
        {
            string str = string.Format("[WarArenaData]: score={0}, yourMultiplier={1}, multiplier1={2}, multiplier2={3}, deadZone1={4}, deadZone2={5}, clamp1={6}, clamp2={7}, nextAttack={8}, lastStateChange={9}, lastEvent={10}",
                score, multiplier, multiplier1, multiplier2, deadZone1, deadZone2, clamp1, clamp2, nextAttack, lastStateChange, lastEventSeen);
            // The attacker count is appended only when the list is not empty; each attacker then
            // follows on its own line.
            if (attackers.Count > 0)
            {
                str += string.Format(" [Attackers: {0}]", attackers.Count);
            }

            for (int i = 0; i < attackers.Count; i++)
            {
                str += "\n" + attackers[i].ToString();
            }

            return str;
        }
    }

    /// <summary>
    /// Starts with zero score and attacks, state 1 and isYourTeam true; ToString prints neither
    /// state nor isYourTeam.
    /// </summary>
    public class WarAttackerEntry
    {
        public string id;
        public string name;
        public int score = 0;
        public int attackCount = 0;
        public int state = 1;
        public bool isYourTeam = true;

        public override string ToString()
        {
            return string.Format("[ArenaAttackEntry]: {0}, {1}, score={2}, attacks={3}", id, name, score, attackCount);
        }
    }

    public class WarPlayer
    {
        public string id;
        public int playerPower;

        public override string ToString()
        {
            return string.Format("[WarPlayer]: {0}, playerPower={1}", id, playerPower);
        }
    }

    /// <summary>
    /// extraData is printed inside quotes, so an empty value still shows up in the dump.
    /// </summary>
    public class WarOrder
    {
        public string playerId;
        public int orderType;
        public int targetIndex;
        public string extraData;
        public DateTime time;

        public override string ToString()
        {
            return string.Format("[WarOrder]: playerId={0}, type={1}, target={2}, extra=\"{3}\", time={4}",
                playerId, orderType, targetIndex, extraData, time);
        }
    }

}

/*
 * Records one match so it can be stored, cloned and replayed: the base match it comes from,
 * rewards in saveable form, traps, seeds and costs, and for each side a MatchPlayerInfo with
 * fighters keyed by id and a list of round snapshots. Fighter and round edits go through two
 * private lookups that pick the player or enemy side. When that side's info is null, these lookups
 * return a new detached collection, so the edit does not reach the snapshot. A round must be added
 * with AddNewRoundSnapshot before AddFighter or UpdateFighterPosition can address its index.
 * LoadBaseMatch resolves the base match once and caches it in a private field.
 */
using GladiatorManager.Enums;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using UnityEngine;

public class MatchSnapshot
{
    public string id;
    public string missionNameKey;
    public string baseMatchName;
    public string originalBaseMatchReference;
    public MatchTypes type;
    public MatchMode mode;
    public MatchDifficulties difficulty;
    public string scene;
    public int totalPower;
    public int lootMetaLevel;
    public int fixedRewardsLootMetalevel;

    /// <summary>
    /// LoadAllFixedRewards and LoadRandomRewards turn these saveable forms back into registries,
    /// returning null when a field is null.
    /// </summary>
    public RewardsRegistry.SaveableRegistry fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry();
    public RewardsRegistry.SaveableRegistry liveEventFixedRewardsRegistry = new RewardsRegistry.SaveableRegistry();
    public RewardsRegistry.SaveableRegistry randomRewardsRegistry = new RewardsRegistry.SaveableRegistry();

    /// <summary>
    /// Defaults to -1, the same value GetRandomTrapPreset reports when no preset is picked.
    /// </summary>
    public int trapsIndex = -1;
    public List<ScenarioTrapPreset.TrapConfig> trapsConfis = new List<ScenarioTrapPreset.TrapConfig>();

    public MatchPlayerInfo playerInfo;
    public MatchPlayerInfo enemyInfo;

    public int fixedSeed;
    public int randomSeed;
    public GFFResourcesCollection[] costs;
    public DateTime date;
    public string matchResultSummaryIdWhenRevenge;
    public string gameVersion;
    public int compatibilityVersion;
    public string liveEventId;
    public int stageIndex;
    public int maxRounds;
    public float m_eloModifier = 1f;
    /// <summary>
    /// Cache for LoadBaseMatch. Because it is not public, Json.NET leaves it out by default, so a
    /// clone made by Clone resolves it again.
    /// </summary>
    BaseMatch match;

    /// <summary>
    /// The fighter is stored through CreateCopy only the first time its id is seen; later calls
    /// with the same id reuse that entry and only update the transform for the given round. The
    /// round index must already exist for that side, or the list indexer throws.
    /// </summary>
    public void AddFighter(FighterData _fighter, Vector3 _position, Quaternion _rotation, float _scale, int _round, bool _isPlayer = true)
    {
        var fightersDict = GetFightersCollection(_isPlayer);
        var roundSnapshots = GetRoundSnapshotsCollection(_isPlayer);

        if (!fightersDict.ContainsKey(_fighter.id))
        {
            fightersDict.Add(_fighter.id, _fighter.CreateCopy());
        }

        FighterData actualFighter = fightersDict[_fighter.id];

        var roundSnapshot = roundSnapshots[_round];
        // The four lists of a RoundSnapshot are parallel by index, so an id and its position,
        // rotation and scale are appended together to keep them aligned.
        if (!roundSnapshot.fightersIds.Contains(actualFighter.id))
        {
            roundSnapshot.fightersIds.Add(actualFighter.id);

            roundSnapshot.positions.Add(_position);
            roundSnapshot.rotations.Add(_rotation);
            roundSnapshot.scales.Add(_scale);
        }
        else
        {
            // A fighter already in this round keeps its slot, and only its transform values are
            // overwritten.
            int index = roundSnapshot.fightersIds.IndexOf(actualFighter.id);
            roundSnapshot.positions[index] = _position;
            roundSnapshot.rotations[index] = _rotation;
            roundSnapshot.scales[index] = _scale;
        }
    }

    /// <summary>
    /// _isPlayer defaults to false here, unlike AddFighter, so omitting it targets the enemy side.
    /// </summary>
    public void UpdateFighterPosition(string _fighterId, Vector3 _position, Quaternion _rotation, int _round, bool _isPlayer = false)
    {
        var fightersDict = GetFightersCollection(_isPlayer);
        var roundSnapshots = GetRoundSnapshotsCollection(_isPlayer);

        // Throws if the id was never added for this side.
        var fighter = fightersDict[_fighterId];

        var roundSnapshot = roundSnapshots[_round];
        int index = roundSnapshot.fightersIds.IndexOf(_fighterId);

        // A fighter not listed in this round is ignored, and scale is left unchanged.
        if (index != -1)
        {
            roundSnapshot.positions[index] = _position;
            roundSnapshot.rotations[index] = _rotation;
        }
    }

    public void AddTrap(ScenarioTrapPreset.TrapConfig _trapConfig, bool _isPlayer)
    {
        trapsConfis.Add(_trapConfig);
    }

    public RewardsRegistry LoadAllFixedRewards()
    {
        RewardsRegistry registry = null;

        if(fixedRewardsRegistry != null)
        {
            registry = fixedRewardsRegistry.LoadRegistry();
        }
        return registry;
    }

    public RewardsRegistry LoadRandomRewards()
    {
        if(randomRewardsRegistry != null)
        {
            return randomRewardsRegistry.LoadRegistry();
        }
        return null;
    }

    //YOU CAN CALL THIS MULTIPLE TIMES BUT ONLY THE FIRTS TIME WILL LOAD IT USING THE RESOURCES. THE OTHERS ARE PRETTY MUCH FOR FREE (USE THIS METHOD ALL YOU WANT)
    public T LoadBaseMatch<T>() where T : BaseMatch
    {
        // On the live-event path, match is only set while an event is current; otherwise it stays
        // null and the next call tries again.
        if (match == null)
        {
            if (!string.IsNullOrEmpty(liveEventId))
            {
                SerializableLiveEvent liveEvent = LiveEventManager.Instance.currentEvent;
                if (liveEvent != null)
                {
                    // Live-event matches come from the current event's chained match at this
                    // snapshot's stageIndex, not from originalBaseMatchReference.
                    match = (T)liveEvent.GetChainedMatch().GetConfiguredMatch(stageIndex);
                }
            }
            else {
                if(originalBaseMatchReference.Contains(MultiplayerEvent.NAME_SUFFIX_FOR_SERVER_EVENTS))
                {
                    // The server's event is found by its name, the last part of the reference (the snapshot's id
                    // adds the player and the date to it).
                    match = BaseMatch.GetBaseMatchFromMultiplayerEventsController(originalBaseMatchReference.Substring(originalBaseMatchReference.LastIndexOf('/') + 1));
                }
                else {
                    // Other references are treated as resource paths.
                    match = BaseMatch.LoadBaseMatchFromResources<T>(originalBaseMatchReference);
                }
            }
        }

        // A cached match is cast to whatever T the later call asks for, and the cast throws if the
        // types don't fit.
        return (T)match;
    }

    /// <summary>
    /// Deep copy by a JSON round trip, so only what Json.NET serializes survives. If T declares
    /// fields beyond this object's runtime type, they get their defaults.
    /// </summary>
    public T Clone<T>() where T : MatchSnapshot
    {
        var text = JsonConvert.SerializeObject(this);
        return JsonConvert.DeserializeObject<T>(text);
    }

    public bool IsRevenge()
    {
        return !string.IsNullOrEmpty(matchResultSummaryIdWhenRevenge);
    }

    public bool IsPartOfLiveEvent()
    {
        return !string.IsNullOrEmpty(liveEventId);
    }

    /// <summary>
    /// Clears the side's fighters and the contents of every round but keeps the rounds themselves,
    /// so round indices stay valid for later AddFighter calls.
    /// </summary>
    public void ClearFightersAndRounds(bool _isPlayer = true)
    {
        var fightersDict = GetFightersCollection(_isPlayer);
        var roundSnapshots = GetRoundSnapshotsCollection(_isPlayer);

        if (fightersDict != null)
        {
            fightersDict.Clear();
        }
        if (roundSnapshots != null)
        {
            for (int i = 0; i < roundSnapshots.Count; i++)
            {
                var roundSnapshot = roundSnapshots[i];
                roundSnapshot.fightersIds.Clear();
                roundSnapshot.positions.Clear();
                roundSnapshot.rotations.Clear();
                roundSnapshot.scales.Clear();
            }
        }
    }

    /// <summary>
    /// Returns the chosen side's dictionary, or a new empty one when that side's info or dictionary
    /// is null; writes to that fallback are not kept.
    /// </summary>
    private Dictionary<string, FighterData> GetFightersCollection(bool _isPlayer)
    {
        Dictionary<string, FighterData> fightersList = null;

        if (_isPlayer && playerInfo != null)
        {
            fightersList = playerInfo.fighters;
        }
        else if (!_isPlayer && enemyInfo != null)
        {
            fightersList = enemyInfo.fighters;
        }

        if (fightersList == null)
        {
            fightersList = new Dictionary<string, FighterData>();
        }
        return fightersList;
    }

    /// <summary>
    /// Rounds are addressed by their position in this list, so the order of calls sets each round's
    /// index.
    /// </summary>
    public void AddNewRoundSnapshot(RoundSnapshot _roundSnapshot, bool _isPlayer) {
        var roundsCol = GetRoundSnapshotsCollection(_isPlayer);
        roundsCol.Add(_roundSnapshot);
    }

    /// <summary>
    /// Returns null for an index at or past the end; a negative index throws.
    /// </summary>
    public RoundSnapshot GetRoundSnapshot(int _index, bool _isPlayer = true)
    {
        var roundsCol = GetRoundSnapshotsCollection(_isPlayer);
        RoundSnapshot roundSnapshot = null;
        if (_index >= roundsCol.Count)
        {
            return roundSnapshot;
        }

        roundSnapshot = roundsCol[_index];
        return roundSnapshot;
    }

    /// <summary>
    /// Uses the same fallback as GetFightersCollection, but for the round list.
    /// </summary>
    private List<RoundSnapshot> GetRoundSnapshotsCollection(bool _isPlayer)
    {
        List<RoundSnapshot> roundSnapshots = null;

        if (_isPlayer && playerInfo != null)
        {
            roundSnapshots = playerInfo.rounds;
        }
        else if (!_isPlayer && enemyInfo != null)
        {
            roundSnapshots = enemyInfo.rounds;
        }

        if (roundSnapshots == null)
        {
            roundSnapshots = new List<RoundSnapshot>();
        }
        return roundSnapshots;
    }

    /// <summary>
    /// One side of the match: profile and clan data, plus the fighters and per-round placements
    /// that MatchSnapshot writes into.
    /// </summary>
    public class MatchPlayerInfo
    {
        public ResourceTypes clanDonationResource =
                                        ResourceTypes.XP;
        public string name;
        public string id;
        public bool isHuman;
        public int cityLevel;
        public int fame;
        public int bestThreeFightersPowerSum;
        public int division;
        public string clanName;
        public string clanBanner;
        public int clanXP;
        public Dictionary<StatType, float> fighterStatBonus;

        public string clanDonationBonusId;

        public int fightersCount;
        public int fightersCountThatCanCombat;

        public Dictionary<string, FighterData> fighters = new Dictionary<string, FighterData>();
        public List<RoundSnapshot> rounds = new List<RoundSnapshot>();

        public MatchPlayerInfo()
        {
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public FighterData GetFighter(string _id)
        {
            FighterData fighter = null;
            if (fighters.ContainsKey(_id))
            {
                fighter = fighters[_id];
            }
            return fighter;
        }

        /// <summary>
        /// Clears the rounds list as well, unlike ClearFightersAndRounds, which keeps rounds and
        /// empties their contents.
        /// </summary>
        public void CleanInfo()
        {
            rounds.Clear();
            fighters.Clear();
        }

        /// <summary>
        /// The local user's side is found by plain string equality of ids.
        /// </summary>
        public bool ItsMe(UserInfo _userInfo)
        {
            return _userInfo.GetUserId() == id;
        }

        /// <summary>
        /// Gives 0 when the map is null or has no entry for the stat.
        /// </summary>
        public float GetStatBonus(StatType _statType)
        {
            float bonus = 0f;
            if (fighterStatBonus != null && fighterStatBonus.ContainsKey(_statType))
            {
                bonus = fighterStatBonus[_statType];
            }
            return bonus;
        }

        /// <summary>
        /// A null or empty clan name means no clan.
        /// </summary>
        public bool HasClan()
        {
            return !String.IsNullOrEmpty(clanName);
        }

        /// <summary>
        /// A null or empty bonus id means no active donation.
        /// </summary>
        public bool HasClanDonationActive()
        {
            return !String.IsNullOrEmpty(clanDonationBonusId);
        }
    }
}

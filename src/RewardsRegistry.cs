/*
 * Collects the rewards of one grant, grouped by concrete RewardSO type and then by RewardSO
 * instance. Repeated registrations of the same reward merge into one RewardCollection, while
 * rewardsStats counts how many times each was registered. Callers fill it from fixed and random
 * rewards, then check or claim the rewards in descending rarity order. Claiming returns a new
 * registry holding rewards that could not be applied but could be stored. SaveableRegistry re-keys
 * rewards by resource path so a registry can be stored and rebuilt.
 */
using System;
using System.Collections.Generic;

public class RewardsRegistry
{

    private string id;
    public string analitycsId;
    public bool sendAnalitycs;
    public bool isViewed;
    public bool isAGift;
    public bool isPayment;

    public string msg;
    public string chestPath;

    public bool rewardExist;

    private const string HARD_COINS_REWARD_KEY = "";

    /// <summary>
    /// The outer key is rewardType.GetType(), so different subclasses of a reward class land in
    /// separate buckets.
    /// </summary>
    public Dictionary<Type, Dictionary<RewardSO, RewardCollection>> rewards = new Dictionary<Type, Dictionary<RewardSO, RewardCollection>>();
    /// <summary>
    /// Mirrors rewards key for key; its values count registrations, not quantities.
    /// </summary>
    private Dictionary<Type, Dictionary<RewardSO, int>> rewardsStats = new Dictionary<Type, Dictionary<RewardSO, int>>();

    public string Id
    {
        get
        {
            return id;
        }
        private set
        {
            id = value;
        }
    }

    /// <summary>
    /// Zero or negative quantities are ignored. A new entry copies the rarity of its first
    /// registration, and each registration is then merged into that entry by MergeReward;
    /// registering the same reward twice leaves one entry with a count of 2.
    /// </summary>
    public void RegisterReward(RewardCollection _reward)
    {
        Type type = _reward.rewardType.GetType();
        if (_reward.quantity <= 0) return;
        if (!rewards.ContainsKey(type))
        {
            rewards.Add(type, new Dictionary<RewardSO, RewardCollection>());
            rewardsStats.Add(type, new Dictionary<RewardSO, int>());
        }
        if (!rewards[type].ContainsKey(_reward.rewardType))
        {
            var rewardCollection = new RewardCollection(_reward.rewardType);
            rewardCollection.rarity = _reward.rarity;
            rewards[type].Add(_reward.rewardType, rewardCollection);
            rewardsStats[type].Add(_reward.rewardType, 0);
        }
        rewards[type][_reward.rewardType].MergeReward(_reward);
        rewardsStats[type][_reward.rewardType]++;
    }

    /// <summary>
    /// Looks up the exact type typeof(T), so asking for a base class does not return its
    /// subclasses. Returns null, not an empty dictionary, when that type was never registered.
    /// </summary>
    public Dictionary<T, RewardCollection> GetRegisteredRewardIfExist<T>() where T : RewardSO
    {
        Type type = typeof(T);
        Dictionary<T, RewardCollection> result = null;
        if (rewards.ContainsKey(type))
        {
            result = new Dictionary<T, RewardCollection>(rewards[type].Count);
            foreach (var rr in rewards[type])
            {
                result.Add((T)rr.Key, rr.Value);
            }
        }
        return result;
    }

    /// <summary>
    /// Uses the same exact-type lookup as above, but over registration counts.
    /// </summary>
    public Dictionary<T, int> GetRegisteredRewardCountIfExist<T>() where T : RewardSO
    {
        Type type = typeof(T);
        Dictionary<T, int> result = null;
        if (rewardsStats.ContainsKey(type))
        {
            result = new Dictionary<T, int>(rewardsStats[type].Count);
            foreach (var rr in rewardsStats[type])
            {
                result.Add((T)rr.Key, rr.Value);
            }
        }
        return result;
    }

    /// <summary>
    /// Flattens all buckets, then swaps forward any later entry of higher rarity, so higher
    /// rarities come first. Entries whose rarity is NONE are never moved forward, and equal
    /// rarities keep no guaranteed order. The local list hides the field, hence this.rewards below.
    /// </summary>
    public List<RewardCollection> GetAllRewardsInOrder()
    {
        List<RewardCollection> rewards = new List<RewardCollection>();

        foreach (var rewardsKV in this.rewards)
        {
            foreach (var rewardKV in rewardsKV.Value)
            {
                rewards.Add(rewardKV.Value);
            }
        }

        for (int i = 0; i < rewards.Count; i++)
        {
            for (int j = i + 1; j < rewards.Count; j++)
            {
                RewardCollection a = rewards[i];
                RewardCollection b = rewards[j];
                if (b.rarity != Rarity.NONE && (int)b.rarity > (int)a.rarity)
                {
                    RewardCollection aux = a;
                    rewards[i] = rewards[j];
                    rewards[j] = aux;
                }
            }
        }
        return rewards;
    }

    /// <summary>
    /// Null slots are skipped.
    /// </summary>
    public void RegisterFixedRewardsHelper(RewardCollection[] _fixedRewards)
    {
        foreach (var fixedReward in _fixedRewards)
        {
            if (fixedReward == null) continue;
            RegisterReward(fixedReward);
        }
    }
    /// <summary>
    /// Each RandomReward is rolled once with DEFAULT options; null results are skipped.
    /// </summary>
    public void RegisterRandomRewardsHelper(RandomReward[] _randomRewards, int _lootMetaLevel)
    {
        if (_randomRewards == null) return;
        foreach (var randomReward in _randomRewards)
        {
            RewardCollectionMonobehavior collection = randomReward.GetReward(_lootMetaLevel, RandomItemOptions.DEFAULT);
            if (collection != null)
            {
                RegisterReward(collection.reward);
            }
        }
    }

    public bool HasRewards()
    {
        return rewards.Count > 0;
    }

    /// <summary>
    /// Reserve-space mode for equipable and consumable rewards is on during the checks and switched
    /// off afterwards. An error is reported only when the reward cannot be stored instead. Returns
    /// null rather than an empty array when nothing is reported.
    /// </summary>
    public string[] CheckApplyRewardErrors()
    {
        var result = new List<string>();
        EquipableReward.ToggleReserveSpaceWhenCanApplyReward(true);
        ConsumableReward.ToggleReserveSpaceWhenCanApplyReward(true);
        var allRewards = GetAllRewardsInOrder();
        for (int i = 0; i < allRewards.Count; i++)
        {
            var reward = allRewards[i];
            string errorMessage = reward.CanApplyReward(false);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                if (!reward.StoreRewardIfErrorExist())
                {
                    result.Add(errorMessage);
                }
            }
        }
        EquipableReward.ToggleReserveSpaceWhenCanApplyReward(false);
        ConsumableReward.ToggleReserveSpaceWhenCanApplyReward(false);
        return result.Count <= 0 ? null : result.ToArray();
    }

    /// <summary>
    /// The returned registry copies isAGift, isPayment, msg and chestPath but not the id or
    /// analytics fields. Rewards without an error are applied at once. Rewards with an error go
    /// into the returned registry when StoreRewardIfErrorExist is true and are otherwise left out
    /// of it.
    /// </summary>
    public RewardsRegistry TryToClaimAllRewards(string _context, bool _force = true, UnityEngine.Transform _source = null)
    {
        var notification = new RewardsRegistry();
        notification.isAGift = this.isAGift;
        notification.isPayment = this.isPayment;
        notification.msg = this.msg;
        notification.chestPath = this.chestPath;

        var allRewards = GetAllRewardsInOrder();
        for (int i = 0; i < allRewards.Count; i++)
        {
            var reward = allRewards[i];
            // Null and empty both mean the reward can be applied; with _force set, ResourceReward
            // also lets a partly fitting amount through.
            string errorMessage = reward.CanApplyReward(_force);
            if (string.IsNullOrEmpty(errorMessage))
            {
                reward.ApplyReward(_context, this.isPayment, _source);
                continue;
            }
            if (!string.IsNullOrEmpty(errorMessage) && reward.StoreRewardIfErrorExist())
            {
                notification.RegisterReward(reward);
            }
        }
        return notification;
    }

    /// <summary>
    /// RegisterReward adds 1 to the count, and the next line adds the other registry's count minus
    /// 1, so the total grows by exactly that count: with 3 in the other registry, +1 then +2.
    /// </summary>
    public void Merge(RewardsRegistry _other)
    {
        if (_other == null) return;
        foreach (var p in _other.rewards)
        {
            foreach (var r in p.Value)
            {
                this.RegisterReward(r.Value);
                var t = r.Value.rewardType.GetType();
                this.rewardsStats[t][r.Value.rewardType] += (_other.rewardsStats[t][r.Value.rewardType] - 1);
            }
        }
    }
    /// <summary>
    /// With _ignoreQuantities true it counts distinct rewards; otherwise it sums registration
    /// counts. One reward registered twice plus another registered once gives 2 or 3.
    /// </summary>
    public int GetTotalNumberOfRewards(bool _ignoreQuantities = true)
    {
        int result = 0;
        foreach (var typeEntry in rewardsStats)
        {
            foreach (var reward in typeEntry.Value)
            {
                if (_ignoreQuantities)
                {
                    result++;
                }
                else
                {
                    result += reward.Value;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Returns 0 when the reward's type or instance was never registered.
    /// </summary>
    public int GetNumberOfRewards(RewardSO _reward)
    {
        int result = 0;
        if (rewardsStats.ContainsKey(_reward.GetType()))
        {
            var stats4Type = rewardsStats[_reward.GetType()];
            if (stats4Type.ContainsKey(_reward))
            {
                result = stats4Type[_reward];
            }
        }
        return result;
    }
    /// <summary>
    /// On the first matching reward, it removes that reward's whole type bucket from both maps,
    /// including other rewards of the same type, and returns the matched quantity; it returns 0
    /// when nothing matches. Leaving both loops right after Remove keeps the modified dictionary's
    /// enumerator from advancing, which would throw.
    /// </summary>
    public int GetNumberOfHardCoinsAndRemoveFromReward()
    {
        int result = 0;
        bool found = false;

        foreach (var typeEntry in rewards)
        {
            foreach (var reward in typeEntry.Value)
            {
                if (reward.Value.rewardType.key == String.Empty)
                {
                    rewards.Remove(typeEntry.Key);
                    rewardsStats.Remove(typeEntry.Key);
                    result = reward.Value.quantity;
                    found = true;
                    break;
                }
            }
            if (found) break;
        }

        return result;
    }

    /// <summary>
    /// Hands this registry to the game data's pending rewards and saves right away.
    /// </summary>
    public void StoreInPendingRewards()
    {
        GameFSM.gameData.StorePendingReward(this);
        SaveGameManager.Instance.SaveGame();
    }

    public override string ToString()
    {
        return string.Format("[RewardsRegistry: Id={0}]", Id);
    }

    /// <summary>
    /// Storable form of a registry: RewardSO keys are replaced by each reward's GetResourcesPath
    /// string, and registration counts are not kept.
    /// </summary>
    public class SaveableRegistry
    {
        public string id;
        public string analitycsId;
        public bool sendAnalitycs;
        public bool isViewed;
        public bool isPayment;
        public bool isAGift;

        public string msg;
        public string chestPath;

        public Dictionary<Type, Dictionary<string, RewardCollection>> saveableRewards = new Dictionary<Type, Dictionary<string, RewardCollection>>();

        public SaveableRegistry() { }

        /// <summary>
        /// Gives the source registry a new GUID id when it has none, so later saves of it reuse
        /// that id. Claimed rewards are skipped, and when two rewards of one type share a path the
        /// first one seen is kept. A type bucket is still added even if all its rewards were
        /// claimed.
        /// </summary>
        public SaveableRegistry(RewardsRegistry _rewardsRegistry)
        {
            if (String.IsNullOrEmpty(_rewardsRegistry.id))
            {
                _rewardsRegistry.id = Guid.NewGuid().ToString();
            }
            this.id = _rewardsRegistry.id;
            this.msg = _rewardsRegistry.msg;
            this.isAGift = _rewardsRegistry.isAGift;
            this.chestPath = _rewardsRegistry.chestPath;
            this.analitycsId = _rewardsRegistry.analitycsId;
            this.sendAnalitycs = _rewardsRegistry.sendAnalitycs;
            this.isViewed = _rewardsRegistry.isViewed;
            this.isPayment = _rewardsRegistry.isPayment;
            {
                var rewards = _rewardsRegistry.rewards;
                foreach (var entry in rewards)
                {
                    var type = entry.Key;
                    if (!saveableRewards.ContainsKey(type))
                    {
                        saveableRewards.Add(type, new Dictionary<string, RewardCollection>());
                    }
                    foreach (var rewardCollectionEntry in rewards[type])
                    {
                        if (rewardCollectionEntry.Value.IsAlreadyClaimed())
                        {
                            continue;
                        }
                        var key = rewardCollectionEntry.Key.GetResourcesPath();
                        if (!saveableRewards[type].ContainsKey(key))
                        {
                            saveableRewards[type].Add(key, rewardCollectionEntry.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each entry is rebuilt by LoadAndIni from its type and path. Entries whose rewardType
        /// comes back null are dropped, RegisterReward drops non-positive quantities, and counts
        /// restart at 1 per reward.
        /// </summary>
        public RewardsRegistry LoadRegistry()
        {
            RewardsRegistry result = new RewardsRegistry();
            result.id = id;
            result.msg = msg;
            result.isAGift = isAGift;
            result.chestPath = chestPath;
            result.analitycsId = analitycsId;
            result.sendAnalitycs = sendAnalitycs;
            result.isViewed = isViewed;
            result.isPayment = isPayment;
            foreach (var entry in saveableRewards)
            {
                foreach (var rewardEntry in entry.Value)
                {
                    var path = rewardEntry.Key;
                    var reward = rewardEntry.Value.LoadAndIni(entry.Key, path);
                    if (reward.rewardType != null)
                    {
                        result.RegisterReward(reward);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Checks only that some type bucket exists, not that any bucket holds a reward.
        /// </summary>
        public bool HasRewards()
        {
            return saveableRewards != null && saveableRewards.Count > 0;
        }
    }
}

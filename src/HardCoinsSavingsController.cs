/*
 * Tracks a savings pot of hard coins that is stored in GameFSM.gameData and reached through a
 * static Instance. Adding to it works only after the static DataReceivedFromDelta has set the
 * activation flag to true. Every add, consume or reset raises OnSavingsChangeValue with the new
 * total, and GetSavingsRegistry wraps the whole pot as one reward.
 */
using UnityEngine;
using System;

public class HardCoinsSavingsController : MonoBehaviour
{
    public static event Action<int> OnSavingsChangeValue;
    public static event Action<bool> onDataRecivedFromDelta;

    [SerializeField]
    bool addSavingsWhenSpend;

    [SerializeField]
    bool addSavingsWhenEarn;

    [Range(0,1)]
    public float percentajeToAddToTheSavingsNormalized;

    /// <summary>
    /// Static, so the flag can be set through DataReceivedFromDelta before any instance exists, and
    /// it outlives instance replacement.
    /// </summary>
    static bool _activatedFromDelta = false;
    public bool activatedFromDelta {
        get {
            return _activatedFromDelta;
        }
    }

    public static HardCoinsSavingsController Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // Clears the static reference, so any code using Instance after destruction sees null.
        Instance = null;
    }

    public void AddHardCoins(int _quantity)
    {
        // Until activation, calls are dropped without any event being raised.
        if (!_activatedFromDelta)
            return;

        // The cast truncates. With 0.1 and 25, 2.5 becomes 2. With 0.1 and 5, 0.5 becomes 0 and is
        // raised to 1, so every activated call adds at least one coin, even for zero or negative
        // quantities.
        int q = (int)(percentajeToAddToTheSavingsNormalized * _quantity);
        if (q <= 0)
            q = 1;
        GameFSM.gameData.AddHardCoinsToSavings(q);
        
        if(OnSavingsChangeValue!=null)
            OnSavingsChangeValue(GetSavings());
    }

    public void Reset()
    {
        // Tolerates a missing gameData, but still raises the event with 0.
        if (GameFSM.gameData != null)
            GameFSM.gameData.hardCoinsSavings = 0;
        if (OnSavingsChangeValue != null)
            OnSavingsChangeValue(0);
    }

    public void ConsumeTheHardCoinsSavings()
    {
        GameFSM.gameData.ConsumeHardCoinsSavings();
        if (OnSavingsChangeValue != null)
            OnSavingsChangeValue(GetSavings());
    }

    public bool AddSavingsWhenSpend()
    {
        return addSavingsWhenSpend;
    }

    public bool AddSavingsWhenEarn()
    {
        return addSavingsWhenEarn;
    }

    public int GetSavings()
    {
        return GameFSM.gameData.GetHardCoinsSavings();
    }

    public RewardsRegistry GetSavingsRegistry(bool isPayment = false)
    {
        RewardsRegistry rewardableRegistry = new RewardsRegistry();
        RewardCollection rewardCollection = new RewardCollection();
        // The reward asset is loaded from Resources on every call.
        rewardCollection.rewardType = Resources.Load<RewardSO>("Hard Reward");
        rewardCollection.rarity = Rarity.R5;
        rewardCollection.quantity = GetSavings();
        rewardableRegistry.isPayment = isPayment;
        rewardableRegistry.chestPath = "Gift_Chest";
        rewardableRegistry.RegisterReward(rewardCollection);
        // Built from the current pot, so savings of 40 give "savings_40".
        rewardableRegistry.analitycsId = string.Format("{0}_{1}", "savings", GetSavings().ToString());
        rewardableRegistry.sendAnalitycs = true;
        return rewardableRegistry;
    }

    public static void DataReceivedFromDelta(bool _activate)
    {
        // The listeners receive the same value that was stored in the static flag.
        _activatedFromDelta = _activate;

        if (onDataRecivedFromDelta != null)
            onDataRecivedFromDelta(_activate);
    }
}

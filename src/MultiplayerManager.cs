/*
 * Tracks the player's multiplayer tournament state: the shard leaderboard, the season and its end
 * time, score, ranking and Elo. It also grants tournament prizes. One coroutine asks the online
 * manager for the shard. It then branches to the season result when the season has ended, or to
 * finding and joining a shard when none exists. It parses the season end from the season string
 * and fires OnRefresh. Elo changes on wins, losses, store purchases and long absences, is clamped
 * to configured bounds, and is pushed to the server. MultiplayerPrize bundles token and hard-coin
 * amounts into a gift chest reward.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;


[System.Serializable]
public class MultiplayerPrize
{
    private const string MULTIPLAYERTOKENWOODPATH = "Multiplayer Wood Token Reward";
    private const string MULTIPLAYERTOKENSILVERPATH = "Multiplayer Silver Token Reward";
    private const string MULTIPLAYERTOKENGOLDPATH = "Multiplayer Gold Token Reward";
    private const string GOLDPATH = "Gold Reward";


    public int m_goldTokens;
    public int m_silverTokens;
    public int m_woodTokens;
    public int m_hardCoins;


    /// <summary>
    /// Builds a chest reward whose guaranteed resources are the three token kinds at rarity R3,
    /// skipping zero amounts, and whose hard coins come straight from m_hardCoins. When silent, the
    /// reward is stored in the pending rewards instead of opening the gifts window.
    /// </summary>
    public void AwardPrize(bool silent = false)
    {
        ChestReward.ChestRewardInfo rewardInfo = new ChestReward.ChestRewardInfo();
        AddResource(ref rewardInfo.guaranteeResources, MULTIPLAYERTOKENGOLDPATH, m_goldTokens, Rarity.R3);
        AddResource(ref rewardInfo.guaranteeResources, MULTIPLAYERTOKENSILVERPATH, m_silverTokens, Rarity.R3);
        AddResource(ref rewardInfo.guaranteeResources, MULTIPLAYERTOKENWOODPATH, m_woodTokens, Rarity.R3);

        rewardInfo.hardCoinsContent = m_hardCoins;

        ChestRewardGenerator rewardGenerator = new ChestRewardGenerator();
        RewardsRegistry reward = rewardGenerator.GenerateReward(rewardInfo, GameFSM.gameData.GetFightersTweakedMetalevel(), string.Empty, false, true);
        reward.isAGift = true;
        reward.sendAnalitycs = true;
        reward.analitycsId = "MULTIPLAYER_TOURNAMENT_CHEST";
        if (silent)
            reward.StoreInPendingRewards();
        else
            CityHud.Instance.OpenPendingGiftsRewardsWindow(reward);
    }

    /// <summary>
    /// Returns an array parallel to GetAmounts: both use the order gold, silver, wood, hard coins
    /// and skip the same non-positive entries. With gold 0, silver 3, wood 0 and coins 10, this
    /// gives silver and hard coin, and GetAmounts gives 3 and 10.
    /// </summary>
    public ResourceTypes[] GetResourceTypes()
    {
        List<ResourceTypes> resourceTypes = new List<ResourceTypes>(2);
        if (m_goldTokens > 0)
            resourceTypes.Add(ResourceTypes.TOKEN_MULTIPLAYER_GOLD);
        if (m_silverTokens > 0)
            resourceTypes.Add(ResourceTypes.TOKEN_MULTIPLAYER_SILVER);
        if (m_woodTokens > 0)
            resourceTypes.Add(ResourceTypes.TOKEN_MULTIPLAYER_WOOD);
        if (m_hardCoins > 0)
            resourceTypes.Add(ResourceTypes.HARD_COIN);
        return resourceTypes.ToArray();
    }

    public int[] GetAmounts()
    {
        List<int> amounts = new List<int>(2);
        if (m_goldTokens > 0)
            amounts.Add(m_goldTokens);
        if (m_silverTokens > 0)
            amounts.Add(m_silverTokens);
        if (m_woodTokens > 0)
            amounts.Add(m_woodTokens);
        if (m_hardCoins > 0)
            amounts.Add(m_hardCoins);
        return amounts.ToArray();
    }

    /// <summary>
    /// Zero or negative quantities add nothing to the list.
    /// </summary>
    private void AddResource(ref List<ChestReward.ResourceAndQuantity> tmp, string path, int quantity, Rarity rarity)
    {
        if (quantity > 0)
        {
            ChestReward.ResourceAndQuantity res = new ChestReward.ResourceAndQuantity();
            res.reward = path;
            res.quantity = quantity;
            res.rarity = rarity;
            tmp.Add(res);
        }
    }

}
/// <summary>
/// Shares the first instance through a static property.
/// </summary>
public class MultiplayerManager : MonoBehaviour
{
    public enum EloModifierType
    {
        /// <summary>
        /// None matches no case in ModifyElo, so it leaves Elo unchanged.
        /// </summary>
        None = -1,
        Win = 0,
        Loss,
        Purchase,
        WelcomeBack
    }

    /// <summary>
    /// Seconds of unscaled time allowed for each server wait in MultiplayerCoroutine.
    /// </summary>
    private const float TIMEOUT = 5f;

    public const int PLAYERS_PER_SHARD = 20;

    [SerializeField]
    private MultiplayerPrize[] m_rewards;

    [SerializeField]
    private int m_minPointsToWinPrize = 1000;

    [SerializeField]
    private EloConfiguration m_eloConfiguration = new EloConfiguration();

    /// <summary>
    /// Handle of the running refresh, so that RefreshServerData can stop it before starting
    /// another.
    /// </summary>
    private Coroutine m_coroutine = null;
    private bool m_isCoroutineRunning = false;

    private bool m_seasonHasEnded = false;

    List<ShardRowData> m_leaderboard = new List<ShardRowData>();
    private string m_season;
    private int m_elo;
    private int m_seasonRanking;
    private int m_score;

    private static MultiplayerManager m_instance;

    private DateTime m_seasonEnd;

    private static Action m_onRefresh;


    #region PROPERTIES
    public static MultiplayerManager Instance { get { return m_instance; } }
    public bool WaitingForServer { get { return m_isCoroutineRunning; } }

    public List<ShardRowData> Leaderboard { get { return m_leaderboard; } }
    public MultiplayerPrize[] Rewards { get { return m_rewards; } }
    public int Elo { get { return m_elo; } }
    /// <summary>
    /// Negative once the season end has passed. Before the first successful parse, m_seasonEnd is
    /// the default DateTime, so this value is large and negative.
    /// </summary>
    public TimeSpan TimeLeft { get { return m_seasonEnd - DateTime.UtcNow; } }
    public DateTime SeasonEndDate { get { return m_seasonEnd; } }
    public bool SeasonHasEnded { get { return m_seasonHasEnded; } }
    public int SeasonRanking { get { return m_seasonRanking; } }
    public int Score { get { return m_score; } }
    public int MinScore { get { return m_minPointsToWinPrize; } }
    public static Action OnRefresh 
    { 
        get { return m_onRefresh; }
        set { m_onRefresh = value; }
    }
    #endregion

    /// <summary>
    /// Only the first instance claims the singleton and subscribes to authentication and store
    /// purchases. Later instances stay alive but subscribe to nothing.
    /// </summary>
    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            GFFOnlineManager.OnAuthenticated += OnAuthenticated;
            ShopManager.Instance.OnGHPurchaseSuccesfull += OnStorePurchase;
        }
    }

    void OnDestroy()
    {
        // Unsubscribes only when this object is the singleton, because only the singleton
        // subscribed.
        if (m_instance == this)
        {
            m_instance = null;
            GFFOnlineManager.OnAuthenticated -= OnAuthenticated;
            if (ShopManager.Instance != null)
                ShopManager.Instance.OnGHPurchaseSuccesfull -= OnStorePurchase;
        }
    }

    public void Initialize()
    {
        // Covers the case where authentication finished before this manager existed, so the event
        // it waits for would never fire.
        if (GFFOnlineManager.Instance != null
            && GFFOnlineManager.Instance.IsReady())
        {
            OnAuthenticated(null);
        }
    }

    public void RefreshServerData ()
    {
        // Restarting keeps a single refresh in flight. The new coroutine sets the waiting flag
        // again on its first step.
        if (m_coroutine != null)
            StopCoroutine(m_coroutine);
        m_coroutine = StartCoroutine(MultiplayerCoroutine());
    }

    public void PostMatchResult(int score)
    {
        int fame = GameFSM.userSaveGame.GetUserInfo().GetFame(false);
        GFFOnlineManager.Instance.PostToShard(score, fame, null);
    }

    public void ModifyElo(EloModifierType modifierType)
    {
        switch (modifierType)
        {
            case EloModifierType.Win:
                // A current Elo of exactly 0 counts as positive. Because Abs is used, a win always
                // raises Elo and a loss always lowers it, whatever sign is configured.
                int winAmount = 0;
                if (m_elo >= 0)
                    winAmount = m_eloConfiguration.m_eloForWinWhenInPositiveElo;
                else
                    winAmount = m_eloConfiguration.m_eloForWinWhenInNegativeElo;
                SetElo(m_elo + Mathf.Abs(winAmount));
                break;
            case EloModifierType.Loss:
                int lossAmount = 0;
                if (m_elo >= 0)
                    lossAmount = m_eloConfiguration.m_eloForLossWhenPositiveElo;
                else
                    lossAmount = m_eloConfiguration.m_eloForLossWhenNegativeElo;
                SetElo(m_elo - Mathf.Abs(lossAmount));
                break;
            case EloModifierType.Purchase:
                // Drops Elo to -|m_eloForPurchase| only if it is above that value, so it never
                // raises Elo. With a configured 50, an Elo of 10 becomes -50 and an Elo of -80
                // stays at -80.
                if (m_elo > -Mathf.Abs(m_eloConfiguration.m_eloForPurchase))
                    SetElo(-Mathf.Abs(m_eloConfiguration.m_eloForPurchase));
                break;
            case EloModifierType.WelcomeBack:
                // Same rule as a purchase, but uses the return value.
                if (m_elo > -Mathf.Abs(m_eloConfiguration.m_eloForReturn))
                    SetElo(-Mathf.Abs(m_eloConfiguration.m_eloForReturn));
                break;
        }
    }

    public float GetEloModifier()
    {
        // One plus the curve value at the current Elo, floored at 0.01. A curve value of -0.5
        // gives 0.5, and -1.2 gives 0.01.
        float result = 1 + m_eloConfiguration.m_eloDifficultyCurve.Evaluate(m_elo);
        if (result < 0.01f)
            result = 0.01f;
        return result;
    }

    public float GetEloStatWeight(StatType statType)
    {
        if (m_eloConfiguration.m_statWeights != null)
        {
            // Returns the weight of the first entry with a matching stat type. A null array or no
            // match gives 0.
            for (int i = 0; i < m_eloConfiguration.m_statWeights.Length; i++)
            {
                if (m_eloConfiguration.m_statWeights[i].m_statType == statType)
                    return m_eloConfiguration.m_statWeights[i].m_weight;
            }
        }

        return 0f;
    }

    public void PlayerAuthenticated(TimeSpan timeAway)
    {
        // An absence equal to the configured number of days already counts.
        if (timeAway.TotalDays >= m_eloConfiguration.m_timeAwayDays)
            ModifyElo(EloModifierType.WelcomeBack);
    }

    public void CallRefresh()
    {
        OnRefresh?.Invoke();
    }

    #region Private
    private void OnAuthenticated(string userId)
    {
        // Unsubscribes itself, so automatic refreshes happen only on the first authentication.
        // Later refreshes need RefreshServerData.
        GFFOnlineManager.OnAuthenticated -= OnAuthenticated;
        RefreshServerData();      
    }

    private void OnStorePurchase(BravoShopItem item, bool isValid, string receipt, string signature, string transactionId)
    {
        if (isValid)
            ModifyElo(EloModifierType.Purchase);
    }

    private void SetElo(int elo)
    {
        // Clamps to the configured bounds before storing. The server call's result is ignored, so
        // the local value stands even if the push fails.
        if (elo > m_eloConfiguration.m_maxElo)
            elo = m_eloConfiguration.m_maxElo;
        else if (elo < m_eloConfiguration.m_minElo)
            elo = m_eloConfiguration.m_minElo;

        m_elo = elo;
        GFFOnlineManager.Instance.SetElo(elo, (success) => {
        });
    }

    private IEnumerator MultiplayerCoroutine()
    {
        m_isCoroutineRunning = true;

        float timeout = TIMEOUT;
        bool waiting = true;
        bool hasShard = false;
        bool noShardFound = false;

        // Cleared at the start so a previous ended-season state does not carry into this refresh.
        m_seasonHasEnded = false;

        // Exits without firing OnRefresh when the service is not ready.
        if (!GFFOnlineManager.Instance.IsReady())
        {
            m_isCoroutineRunning = false;
            m_coroutine = null;
            yield break;
        }

        // The callback sets flags that the wait loop below polls. Any error type other than these
        // three only ends the wait, so the coroutine moves on to parse the season it already had.
        GFFOnlineManager.Instance.GetShard((rows, shardData, errorType) => {
            waiting = false;
            if (errorType == MultiplayerErrorType.None)
            {
                hasShard = true;
                m_season = shardData.m_season;
                m_elo = shardData.m_elo;
                m_score = shardData.m_score;
                m_leaderboard = rows;
                m_seasonHasEnded = false;
                noShardFound = false;
            }
            else if (errorType == MultiplayerErrorType.SeasonEnded)
            {
                hasShard = false;
                m_seasonHasEnded = true;
                noShardFound = false;
                
            }
            else if (errorType == MultiplayerErrorType.NoShard)
            {
                // With no shard, the score resets to 0 and stays 0 even after a shard is found
                // below.
                m_score = 0;
                hasShard = false;
                m_seasonHasEnded = false;
                noShardFound = true;
            }
        });

        while (waiting)
        {
            // Unscaled time keeps the timeout running while the game's time scale is zero. A
            // timeout leaves the fields as they were and skips OnRefresh.
            timeout -= Time.unscaledDeltaTime;
            if (timeout < 0f)
            {
                m_isCoroutineRunning = false;
                m_coroutine = null;
                yield break;
            }
            yield return null;
        }

        if (!hasShard)
        {
            if (m_seasonHasEnded)
            {
                timeout = TIMEOUT;
                waiting = true;

                // Ranking and score are only overwritten on success. A failure keeps the last
                // known values but still falls through to OnRefresh.
                GFFOnlineManager.Instance.GetShardSeasonResult((ranking, score, success) => {
                    waiting = false;

                    if (success)
                    {
                        m_seasonRanking = ranking;
                        m_score = score;
                    }
                });

                while (waiting)
                {
                    timeout -= Time.unscaledDeltaTime;
                    if (timeout < 0f)
                    {
                        m_isCoroutineRunning = false;
                        m_coroutine = null;
                        yield break;
                    }
                    yield return null;
                }
            }
            else if (noShardFound)
            {
                timeout = TIMEOUT;
                waiting = true;

                // The nested GetShard is awaited too, so its season and leaderboard arrive
                // before OnRefresh fires.
                GFFOnlineManager.Instance.FindShard(success => {
                    if (success)
                    {
                        // Gives the nested GetShard its own full five seconds, counted from when
                        // FindShard answered.
                        timeout = TIMEOUT;
                        GFFOnlineManager.Instance.GetShard((rows, shardData, errorType) => {
                            waiting = false;
                            if (errorType == MultiplayerErrorType.None)
                            {
                                m_season = shardData.m_season;
                                m_elo = shardData.m_elo;
                                m_leaderboard = rows;
                            }
                        });
                    }
                    else
                        waiting = false;
                });

                while (waiting)
                {
                    timeout -= Time.unscaledDeltaTime;
                    if (timeout < 0f)
                    {
                        m_isCoroutineRunning = false;
                        m_coroutine = null;
                        yield break;
                    }
                    yield return null;
                }
            }
        }

        // Waits one more frame before parsing and notifying.
        yield return null;

        if (!string.IsNullOrEmpty(m_season)) {
            // Takes the part after the last dot and reads it as year-month-day. The season ends
            // seven days after midnight UTC of that date. If any part fails to parse, m_seasonEnd
            // keeps its previous value.
            string[] split = m_season.Split('.');
            string seasont = split[split.Length - 1];
            split = seasont.Split('-');

            int year = 1970;
            int month = 1;
            int day = 1;

            if (split.Length >= 3 &&
                int.TryParse(split[0], out year)
                && int.TryParse(split[1], out month)
                && int.TryParse(split[2], out day)) {
                m_seasonEnd = new DateTime(year, month, day, 0, 0, 0, 0, DateTimeKind.Utc);
                m_seasonEnd = m_seasonEnd.AddDays(7);
            }
        }

        // Reached only when no wait timed out. The coroutine handle is not cleared here, unlike
        // the early exits.
        OnRefresh?.Invoke();

        m_isCoroutineRunning = false;
    }
    #endregion
}

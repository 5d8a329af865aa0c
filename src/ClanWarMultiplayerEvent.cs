/*
 * Runs a clan-war attack on one capture point as a multiplayer match. SetClanWarCapturePoint must
 * be called before anything else: it stores the capture point, copies its team options and a
 * single-arena season config, and tells the online manager that an attack started. Later methods
 * read clanWarCapturePoint.MyTeamOptions for rewards, fame and restrictions. When the match ends,
 * DoSavegameOperationsWhenMatchEnds adds capped resources, XP and fame to the local clan-war data.
 * It then posts a score from CalculateMatchScore to the server and, on success, copies the
 * returned score and cooldown back into the local arena data and capture point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanWarMultiplayerEvent : MultiplayerEvent
{

    /// <summary>
    /// Points posted for a win, chosen by CalculateMatchScore from the winners' average original
    /// health: 1 below LOW_HEALTH_UMBRAL, 3 above HIGH_HEALTH_UMBRAL, 2 in between; a loss posts 0.
    /// </summary>
    const int LOW_HEALTH_WINNING_SCORE = 1;
    const int NORMAL_HEALTH_WINNING_SCORE = 2;
    const int HIGH_HEALTH_WINNING_SCORE = 3;

    /// <summary>
    /// Clan XP added to the local clan-war data for each won battle, returned by GetClanXpReward.
    /// </summary>
    const int WINNING_CLANXP_FOR_WIN_A_BATTLE = 1;

    /// <summary>
    /// Bounds on the average normalized health (0 to 1) in CalculateMatchScore; both comparisons
    /// are strict, so an average of exactly 0.25 or 0.75 gets the normal score.
    /// </summary>
    const float LOW_HEALTH_UMBRAL = 0.25f;
    const float HIGH_HEALTH_UMBRAL = 0.75f;

    /// <summary>
    /// Set by SetClanWarCapturePoint; its MyTeamOptions supply restrictions, difficulty, reward and
    /// fame, and its index identifies the arena on the server.
    /// </summary>
    public ClanWarsCapturePoint clanWarCapturePoint;
    /// <summary>
    /// Supplies the division table that clamps the reward level in
    /// GetFixedRewardsSkippingHardCoinsIfNeeded, so it has to be assigned before rewards are
    /// computed.
    /// </summary>
    public LeagueEvent leagueEvent;
    

    /// <summary>
    /// Must run before the match, because later methods dereference clanWarCapturePoint. The season
    /// list is replaced by a single config built from the capture point's arena and trap preset, so
    /// index 0, which GetCurrentSeasonConfigIndex returns, refers to it.
    /// </summary>
    public void SetClanWarCapturePoint(ClanWarsCapturePoint _clanWarCapturePoint)
    {
        clanWarCapturePoint = _clanWarCapturePoint;
        fighterClassRestrictions = _clanWarCapturePoint.MyTeamOptions.classRestrictions;
        difficultyBalance = clanWarCapturePoint.MyTeamOptions.difficulty;
        SeasonConfig seasonCfg = new SeasonConfig();
        seasonCfg.levelName = _clanWarCapturePoint.arenaName;
        seasonCfg.trapPreset = _clanWarCapturePoint.trapPreset;

        seasonsConfigs = new SeasonConfig[]{
            seasonCfg
        };

        // Restrictions and arena are set up even without a clan; only the server notification
        // needs a clan id.
        if(!Clan.HasClan)
        {
            return;
        }

        string clanId = Clan.Current.teamId;
        int arenaIndex = clanWarCapturePoint.index;
        GFFOnlineManager.Instance.ClanWarsAttackStarted(clanId, arenaIndex);
    }

    /// <summary>
    /// Resets the handshake candidates first in every case. Without a clan the method stops there,
    /// so nothing is posted and no fight is recorded. With a clan, the result is posted whether the
    /// match was won or lost.
    /// </summary>
    public override void DoSavegameOperationsWhenMatchEnds(MatchResult _result)
    {
        GameFSM.Instance.multiplayerCombatHandshakeState.ResetCandidates(true);

        // Clan
        if (!Clan.HasClan)
        {
            return;
        }

        ClanWarsData currentClanWarData = ClanWarsManager.Instance.GetClanWarData();
        int tokenTypeWoodReward = 0;
        int tokenTypeSilverReward = 0;
        int tokenTypeGoldReward = 0;

        // Win / Lose
        if (_result.IAmTheWinner())
        {

            // Sumamos la recompensa por resources (depende del estado de la guerra)
            if (currentClanWarData.clanWarState == ClanWarState.InWar ||
                currentClanWarData.clanWarState == ClanWarState.CalculateWarResults)
            {
                RewardCollection reward = clanWarCapturePoint.MyTeamOptions.reward;
                // The capture point's reward is expected to be a ResourceReward; the cast result
                // is read directly.
                ResourceTypes resourceType = (reward.rewardType as ResourceReward).resourceType;
                int quantity = clanWarCapturePoint.MyTeamOptions.reward.quantity;
                int maxQuantityToReceive = ClanWarsManager.Instance.GetMaxWinningResources(resourceType);
                int currentWinningResources = currentClanWarData.GetWinningResources(resourceType);
                // The win is capped so the war total never exceeds the maximum for this resource.
                // Example: max 100, current 90, quantity 20 gives 110 > 100, so only 10 is added;
                // with a current value of 100 or more, nothing is added and newQuantity is 0.
                int newQuantity = quantity;
                if (currentWinningResources + quantity <= maxQuantityToReceive)
                {
                    currentClanWarData.AddWinningResources(resourceType, newQuantity);
                }
                else
                {
                    if (maxQuantityToReceive - currentWinningResources > 0)
                    {
                        newQuantity = maxQuantityToReceive - currentWinningResources;
                        currentClanWarData.AddWinningResources(resourceType, newQuantity);
                    }
                    else
                    {
                        newQuantity = 0;
                    }
                }
                // Only the amount actually granted is sent to the server, placed in the token slot
                // that matches the resource type; any other resource type leaves all three slots
                // at zero.
                if (newQuantity > 0)
                {
                    switch (resourceType)
                    {
                        case ResourceTypes.TOKEN_MULTIPLAYER_WOOD:
                            tokenTypeWoodReward = newQuantity;
                            break;
                        case ResourceTypes.TOKEN_MULTIPLAYER_SILVER:
                            tokenTypeSilverReward = newQuantity;
                            break;
                        case ResourceTypes.TOKEN_MULTIPLAYER_GOLD:
                            tokenTypeGoldReward = newQuantity;
                            break;
                    }
                }

                // Sumamos el clanXP y el fame
                currentClanWarData.AddWinningXP(GetClanXpReward());
                currentClanWarData.AddWinningFame(GetClanFameReward());
            }
        }

        // Acciones Online
        string clanId = Clan.Current.teamId;
        // A loss scores 0 but is still posted, so the server receives every attack.
        int pointsToAdd = CalculateMatchScore(_result);
        int arenaIndex = clanWarCapturePoint.index;

        // The callback runs when the server answers and fetches the clan-war data again. On
        // success it overwrites the local score and next-attack time for this arena with the
        // server's values, which may have been clamped, and stores the points just sent as the
        // user's latest score.
        GFFOnlineManager.Instance.ClanWarsPostAttackResult(clanId, pointsToAdd, arenaIndex, tokenTypeWoodReward, tokenTypeSilverReward, tokenTypeGoldReward, delegate (int score, DateTime nextAttack, bool wasClamped, bool success) {
            if (success)
            {
                string debugText = string.Format("<color=green>Post Attack: Success!</color>\nScore: {0}, Next Attack: {1}, Was Clamped: {2} Arena: {3}", score, nextAttack, wasClamped, arenaIndex);

                // Actualizamos los datos locales
                ClanWarsData currentClanWarData2 = ClanWarsManager.Instance.GetClanWarData();
                currentClanWarData2.serverDetails.extraData.arenas[arenaIndex].score = score;
                currentClanWarData2.serverDetails.extraData.arenas[arenaIndex].nextAttack = nextAttack;
                ClanWarsCapturePoint clanWarCapturePoint2 = ClanWarsManager.Instance.ClanWarGraph.GetCapturePoint(arenaIndex);
                clanWarCapturePoint2.UpdateScore(score);
                clanWarCapturePoint2.UpdateCooldown(nextAttack);
                clanWarCapturePoint2.SetupUserLatestScore(pointsToAdd);
            }
        });
            
        
        // Records the defender with the current server time under this event's name.
        GameFSM.gameData.AddPlayerToLastFightList(GetName(), _result.GetDefenderInfo().id, TimeManager.Instance.GetServerTime());
    }

    /// <summary>
    /// After the base exit operations, a winner has the capture point's reward quantity subtracted
    /// from their resources through TrySubstract.
    /// </summary>
    public override void DoSaveGameOperationsBeforeExit(MatchResult _result)
    {
        base.DoSaveGameOperationsBeforeExit(_result);

        if (_result.IAmTheWinner())
        {
            RewardCollection reward = clanWarCapturePoint.MyTeamOptions.reward;
            ResourceTypes resourceType = (reward.rewardType as ResourceReward).resourceType;
            int quantity = clanWarCapturePoint.MyTeamOptions.reward.quantity;
            GFFResourcesCollection resourcesCollection = new GFFResourcesCollection(resourceType, quantity);
            ResourcesCollection<ResourceTypes> resourceCollectionError = GFFResourcesManager.Instance.TrySubstract(resourcesCollection);
            if (resourceCollectionError.quantity < 0)
            {

            }

        }

    }

    /// <summary>
    /// Chooses the level the same way LeagueEvent does, then appends the capture point's reward
    /// instead of per-difficulty extras. Example: enemy levels 3, 4 and 6 average 4.33, truncated
    /// to 4; a division range of 5 to 8 raises it to 5; a 4-row table then caps it at 3.
    /// </summary>
    public override RewardCollection[] GetFixedRewardsSkippingHardCoinsIfNeeded(MatchSnapshot _snapshot)
    {
        RewardCollection[] fixedRewards = null;
        float sumMetaLevels = 0f;
        foreach (KeyValuePair<string, FighterData> pair in _snapshot.enemyInfo.fighters)
        {
            sumMetaLevels += pair.Value.GetMetaLevel();
        }
        sumMetaLevels = sumMetaLevels / _snapshot.enemyInfo.fighters.Count;
        LeagueEvent.DivisionInfo division = leagueEvent.GetDivisionInfoAtIndex(GameFSM.userSaveGame.GetUserInfo().GetDivision());

        int levelIndex = Mathf.Clamp((int)sumMetaLevels, division.minMetaLevel, division.maxMetaLevel);
        if (levelIndex >= fixedRewardsTable.levels.Length)
        {
            levelIndex = fixedRewardsTable.levels.Length - 1;
        }
        fixedRewards = fixedRewardsTable.levels[levelIndex].fixedRewards.array;
        RewardCollection[] fixedRewardsToAdd = new RewardCollection[] { clanWarCapturePoint.MyTeamOptions.reward };

        if (fixedRewardsToAdd != null)
        {
            int initialFixedRewardsLength = fixedRewards.Length;
            // Array.Resize copies into a new array, so writing the extra reward after the existing
            // entries leaves the table's own array unchanged.
            Array.Resize(ref fixedRewards, fixedRewards.Length + fixedRewardsToAdd.Length);
            for (int i = 0; i < fixedRewardsToAdd.Length; i++)
            {
                fixedRewards[initialFixedRewardsLength + i] = fixedRewardsToAdd[i];
            }
        }
        return fixedRewards;
    }

    /// <summary>
    /// Uses only round 0 and the winning side's fighters, averaging their original normalized
    /// health. Example: 0.9, 0.8 and 0.7 average 0.8, which is above 0.75, so a win scores 3; 0.2,
    /// 0.3 and 0.1 average 0.2 and score 1.
    /// </summary>
    public int CalculateMatchScore(MatchResult _result)
    {
        int score = 0;

        //El numero de rounds es 1 por partida
       MatchResult.RoundResult roundResult = _result.GetRoundResult(0);

        float totalHealth = 0; //El total de health tiene que ser el de los 3 luchadores
        Dictionary<string, MatchResult.FighterResult> fightersIds = roundResult.winnerFightersResults;
        foreach (KeyValuePair<string, MatchResult.FighterResult> keyvalue in fightersIds)
        {
            totalHealth += keyvalue.Value.originalNormalizedHealth;
            
        }

        totalHealth /= fightersIds.Count; //Debe de dar un valor entre 0 y 1, representa el promedio de la Health de los 3 luchadores
        
        //Si el player gana, dependiendo de la salud que sobre en combate, se le sumará un score u otro. 
        if (_result.IAmTheWinner())
        {
            if (totalHealth > HIGH_HEALTH_UMBRAL)
            {
                score = HIGH_HEALTH_WINNING_SCORE;
            }
            else if (totalHealth < LOW_HEALTH_UMBRAL)
            {
                score = LOW_HEALTH_WINNING_SCORE;
            }
            else
            {
                score = NORMAL_HEALTH_WINNING_SCORE;
            }
        }
        else //En caso de perder no se le sumará nada
        {
            score = 0;
        }
        return score;
    }

    /// <summary>
    /// Ignores _difficulty and blends two combat-power figures from MatchsFactory, both computed at
    /// NORMAL. With useDifficultyBalance, difficultyBalance in [-1,1] maps to a Lerp factor in
    /// [0,1]; otherwise the factor stays 0 and the first figure wins. Example with figures 1000 and
    /// 1400: balance -1 gives 1000 and balance 1 gives 1400.
    /// </summary>
    public override int GetTotalPower(MatchDifficulties _difficulty) {

        int power = 0;

        float combatPowerMaxForLevelUpLoesWith100PercentHealth = 0f;
        float combatPowerMaxForLevelUpWinsWith0PercentHealth = 0f;
        int totalPowerForFighterLevelUpLoesWith100PercentHealth = MatchsFactory.Instance.GetCombatPowerBasedOnUserFighters(true, -1, MatchDifficulties.NORMAL, out combatPowerMaxForLevelUpLoesWith100PercentHealth);
        int totalPowerForFighterLevelUpWinsWith0PercentHealth = MatchsFactory.Instance.GetCombatPowerBasedOnUserFighters(true, 1f, MatchDifficulties.NORMAL, out combatPowerMaxForLevelUpWinsWith0PercentHealth);
        float factorFor100PercentTotalHP = 0f;

        //Si el difficulty balance esta activado, mediante la suma de un punto y dividiendo por dos el [-1,1] pasa a ser [0,1]
        if (useDifficultyBalance)
        {
            factorFor100PercentTotalHP = (difficultyBalance + 1) / 2;
        }

        //Interpola linealmente entre la balanza Dificultad y Hp con respecto de los niveles.
        float multiplicationFactor = Mathf.Lerp(totalPowerForFighterLevelUpLoesWith100PercentHealth,
        totalPowerForFighterLevelUpWinsWith0PercentHealth, factorFor100PercentTotalHP);
        
        power = Mathf.RoundToInt(multiplicationFactor);
        
        return power;
    }

    /// <summary>
    /// Loot level comes from the factory's league event, not from the leagueEvent field.
    /// </summary>
    public override int GetLootMetalevel(MatchSnapshot _snapshot)
    {
        return MatchsFactory.Instance.leagueEvent.GetLootMetalevel(_snapshot);
    }

    /// <summary>
    /// Always 0, the slot of the only config that SetClanWarCapturePoint puts in the season list.
    /// </summary>
    public override int GetCurrentSeasonConfigIndex(UserInfo _user, DateTime _dateFromServer)
    {
        return 0;
    }

    /// <summary>
    /// Clan-war matches return 0 for both leaderboard scores.
    /// </summary>
    public override int GetScore1(string _leaderaboardId, bool _accumulated) 
    {
        return 0;
    }
    public override int GetScore2(string _leaderaboardId, bool _accumulated) 
    {
        return 0;
    }

    /// <summary>
    /// No opponent-search limit applies at any difficulty.
    /// </summary>
    public override bool HasOpponentSearchLimit(MatchDifficulties _matchDifficulty) {
        return false;
    }
    public override int GetOpponentSearchLimit(MatchDifficulties _matchDifficulty) 
    {
        return 1;
    }

    public int GetClanFameReward()
    {
        return clanWarCapturePoint.MyTeamOptions.clanFameReward;
    }

    /// <summary>
    /// A fixed amount for each won battle, the same for every capture point.
    /// </summary>
    public int GetClanXpReward() {
        return WINNING_CLANXP_FOR_WIN_A_BATTLE;
    }
}

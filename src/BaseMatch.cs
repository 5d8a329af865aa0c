using GladiatorManager.Enums;
using System;
using System.Collections.Generic;
using Zenlevel;
using UnityEngine;

/// <summary>
/// Abstract class with different types of:
/// 1. Combat model (scene to load)
/// 2. Enemies wave (difficulty)
/// 3. Rewards (loot) 
/// This class must be extended by all kind of fight, like campaign, quest, arena, events, faction,...
/// It could have its own model or maybe share model to save memory for instance.
/// 
/// To create a match now we should inherit from this base, create all the context and store it in a Scriptable object.
/// We are going to gather all the information in a BaseMatch class to store it, it will include the resources the player need
/// to execute the battle (ammunition, food, metal, etc).
/// </summary>
public abstract class BaseMatch : ScriptableObject
{
    /// <summary>
    /// Logos are loaded from Resources under this folder, for example "Match Mode
    /// Icons/RoundMatchLogo".
    /// </summary>
    private static readonly string MATCH_MODE_LOGOS_PATH = "Match Mode Icons";
    private static readonly string DEFAULT_LOGO = "DefaultMatchModeLogo";
    private static readonly string ROUNDS_LOGO = "RoundMatchLogo";
    private static readonly string ROUNDS_SURVIVAL_LOGO = "RoundsSurvivalMatchLogo";
    private static readonly string ROUNDS_HORDE_LOGO = "RoundsHordeMatchLogo";

    #region Match Data

    //----------------------------
    // GENERAL INFO
    //----------------------------
    public MatchTypes type;

    /// <summary>
    /// Filter to use to show the match in the corresponding button when the ui has to show a list of matches.
    /// </summary>
    public MatchMode mode;

    /// <summary>
    /// Costs that the player has to pay to play the match (not use in quest and other events because are free).
    /// </summary>
    public CostsArray[] costsArray;


    public List<RandomReward.RandomRewardArray> randomRewards = new List<RandomReward.RandomRewardArray>();


    public List<RewardCollection.FixedRewardArray> fixedRewards = new List<RewardCollection.FixedRewardArray>();

    public RandomReward[] customStartTable;
    //----------------------------
    // COMBAT INFO
    //----------------------------

    public FighterClassRestrictionsSV[] fighterClassRestrictions;

    /// <summary>
    /// Scene to load. It will instantiate the first combatSceneMonoPrefab it can find in the scene.
    /// </summary>
    public string scene;

    /// <summary>
    /// AI skills configuration for player's fighters
    /// </summary>
    [Range(0, 1)]
    public float skillsAIDifficultyForPlayer;

    /// <summary>
    /// AI skills configuration for CPU's fighters
    /// </summary>
    [Range(0, 1)]
    public float skillsAIDifficultyForEnemy;

    /// <summary>
    /// Determine if the match can be done with the surrender button.
    /// </summary>
    public bool canSurrender = true;

    /// <summary>
    /// This multiplier will manage the probabilities to get a second chest when multichests event is done.
    /// </summary>
    [Range(0, 1)]
    public float multiChestsRewardProbability = 1f;

    /// <summary>
    /// Determine if the battle record (offline battle) is stored in local file system to be played later in the replay center.
    /// </summary>
    public bool recordReplay;

    /// <summary>
    /// Determine if Players HQLevel as has to be used to apply a difficulty modifier based on other players
    /// </summary>
    public bool useDifficultyBalance;

    /// <summary>
    /// Determine the DifficultyBalance value to apply for all the fighters
    /// </summary>
    [Range(-1, 1)]
    public float difficultyBalance;

    /// <summary>
    /// Determine if after a defeat, the combat will give a fixed set of rewards.
    /// </summary>
    public bool giveFixedRewardsWhenLose;

    /// <summary>
    /// Determine if the intro must return the money to the player when he loses the match (some matches cost the energy).
    /// </summary>
    public bool returnMoney = true;

    /// <summary>
    /// Determine if we can speed up the fight.
    /// </summary>
    public bool canChangeCombatSpeed = true;

    public bool useCombatFighterScales;

    public bool addFame;

    public CombatModeSO combatModeSO;

    #endregion Match Data
    #region GetName, Resources Folder
    /// <summary>
    /// Returns the name. This will not be displayed in the UI, it must be used just in development. For normal localization you must use the MissionTexts.
    /// </summary>
    /// <returns>The name.</returns>
    public abstract string GetName();

    /// <summary>
    /// Returns the resources folder (relative to the Resources/Matches folder).
    /// </summary>
    /// <returns>The resources path.</returns>
    public abstract string GetResourcesFolder();

    /// <summary>
    /// Any mode without its own logo, including random, falls back to the default logo.
    /// </summary>
    public static Sprite LoadMatchModeLogo(MatchMode _mode)
    {
        string path = null;

        switch (_mode)
        {
            case MatchMode.DEFAULT:
                path = DEFAULT_LOGO;
                break;

            case MatchMode.ROUNDS:
                path = ROUNDS_LOGO;
                break;

            case MatchMode.ROUNDS_SURVIVAL:
                path = ROUNDS_SURVIVAL_LOGO;
                break;

            case MatchMode.ROUNDS_HORDE:
                path = ROUNDS_HORDE_LOGO;
                break;
            default:
                path = DEFAULT_LOGO;
                break;
        }

        path = $"{MATCH_MODE_LOGOS_PATH}/{path}";

        return Resources.Load<Sprite>(path);
    }

    public static string GetLocalizedMatchMode(MatchMode _mode)
    {
        // The localization key is built from the enum name, so renaming a MatchMode value also
        // changes its key, for example "MATCH_MODE_ROUNDS".
        string key = $"MATCH_MODE_{ _mode}";
        return RebornLocalization.Get(key);
    }

    #endregion GetName, Resources Folder
    #region Save Game

    public abstract void DoSaveGameOperationsBeforeExit(MatchResult _result);

    public abstract bool IsAlreadyPlayed(MatchDifficulties _difficulty);

    public abstract int GetTotalPower(MatchDifficulties _difficulty);

    public abstract int GetLootMetalevel(MatchSnapshot _snapshot);

    public virtual void DoSavegameOperationsWhenMatchEnds(MatchResult _result)
    {
        // Results are written to disk only in debug builds or with the developer menu on;
        // subclasses call this base first.
        if (Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled)
        {
            var filename = "DevelopmentLastCombatResult";
            SaveGameManager.Instance.SaveFile(_result, _customName: filename);
        }
    }

    #endregion Save Game
    #region Fixed and Random Rewards Statements
    public bool HasRandomRewards(MatchDifficulties _difficulty)
    {
        bool result = false;
        int difficultyNumber = (int)_difficulty;

        // The reward lists are indexed by difficulty as an int; a missing, null or empty entry
        // counts as no rewards instead of throwing.
        if (difficultyNumber < randomRewards.Count && randomRewards[difficultyNumber] != null && randomRewards[difficultyNumber].array.Length > 0)
        {
            result = true;
        }

        return result;
    }

    public virtual bool HasFixedRewards(MatchDifficulties _difficulty)
    {
        bool result = false;

        int difficultyNumber = (int)_difficulty;
        if (difficultyNumber < fixedRewards.Count && fixedRewards[difficultyNumber] != null && fixedRewards[difficultyNumber].array.Length > 0)
        {
            result = true;
        }

        return result;
    }

    public RandomReward[] GetRandomRewards(MatchDifficulties _difficulty)
    {
        RandomReward[] result = null;

        if (!HasRandomRewards(_difficulty))
        {
            return result;
        }

        int difficultyNumber = (int)_difficulty;
        result = randomRewards[difficultyNumber].array;

        return result;
    }

    /// <summary>
    /// Returns null when there are no fixed rewards for the difficulty, but an empty array when
    /// every entry was skipped.
    /// </summary>
    public virtual RewardCollection[] GetFixedRewardsSkippingHardCoinsIfNeeded(MatchSnapshot _snapshot)
    {
        MatchDifficulties difficulty = _snapshot.difficulty;
        List<RewardCollection> model = new List<RewardCollection>();

        if (!HasFixedRewards(difficulty))
        {
            return null;
        }

        bool isAlreadyPlayed = IsAlreadyPlayed(difficulty);
        int difficultyNumber = (int)difficulty;

        foreach (RewardCollection _reward in fixedRewards[difficultyNumber].array)
        {
            ResourceReward res = _reward.rewardType as ResourceReward;

            // Hard coins are only given the first time a difficulty is beaten; other rewards
            // repeat.
            if (res != null && res.resourceType == ResourceTypes.HARD_COIN && isAlreadyPlayed == true)
            {
                continue;
            }

            model.Add(_reward);
        }

        return model.ToArray();
    }
    #endregion Fixed And Random Rewards Statements

    #region FightRestrictions

    public virtual List<FighterClassRestrictionsSV> InitializeRestrictions()
    {
        List<FighterClassRestrictionsSV> list = new List<FighterClassRestrictionsSV>();

        // Walks every fighter type; with the default fallback on, each type gets a restriction, so
        // the list always holds one per enum value.
        foreach (FighterTypes fighter in Enum.GetValues(typeof(FighterTypes)))
        {
            FighterClassRestrictionsSV restriction = this.GetFighterClassRestriction(fighter, true);

            if (restriction != null)
            {
                restriction.Initialize();
                list.Add(restriction);
            }
        }

        return list;
    }
    #endregion FightRestrictions

    #region Costs And Difficult
    public FighterClassRestrictionsSV GetFighterClassRestriction(FighterTypes _fighter, bool _returnDefaultIfNotFound = true)
    {
        FighterClassRestrictionsSV result = null;
        bool hasRestrictions = false;

        if (fighterClassRestrictions != null)
        {
            foreach (FighterClassRestrictionsSV _restriction in fighterClassRestrictions)
            {
                hasRestrictions = true;
                if (_restriction.fighterType == _fighter)
                {
                    result = _restriction;
                    break;
                }
            }
        }

        // A hero without its own entry gets a limit of three when other restrictions exist and no
        // limit when there are none.
        if (result == null && _fighter == FighterTypes.HERO)
        {
            if (hasRestrictions)
                result = FighterClassRestrictionsSV.CreateRestriction(_fighter, QuestRestrictions.MAX_3_CUS);
            else
                result = FighterClassRestrictionsSV.CreateRestriction(_fighter, QuestRestrictions.UNRESTRICTED_NORMAL_QTY);
        }

        // Any other type without an entry falls back to a limit of two.
        if (result == null && _returnDefaultIfNotFound)
        {
            result = FighterClassRestrictionsSV.CreateRestriction(_fighter, QuestRestrictions.MAX_2_CUS);
        }

        return result;
    }

    public virtual GFFResourcesCollection[] GetCosts(MatchDifficulties _difficulty)
    {
        // Cost multiplier that every match has

        float difficultyMutiplier = 0;
        int difficultyMultipliersLength = MatchsFactory.Instance.costDifficultyMultipliers.Length;
        int _difficultyInt = (int)_difficulty;

        // Difficulties past the multiplier table reuse its last entry.
        if (_difficultyInt >= difficultyMultipliersLength)
        {
            difficultyMutiplier = MatchsFactory.Instance.costDifficultyMultipliers[difficultyMultipliersLength - 1];
        }
        else
        {
            difficultyMutiplier = MatchsFactory.Instance.costDifficultyMultipliers[_difficultyInt];
        }

        GFFResourcesCollection resultCost = null;

        // Only the first cost of the first cost set is priced; with no costs the returned array
        // holds a single null.
        if (costsArray.Length > 0 && costsArray[0].costs.Length > 0)
        {
            // Floored, so a cost of 5 at multiplier 1.5 gives 7.
            int result = Mathf.FloorToInt(costsArray[0].costs[0].quantity * difficultyMutiplier);
            resultCost = new GFFResourcesCollection(costsArray[0].costs[0].type, result);
        }

        GFFResourcesCollection[] resultCosts = { resultCost };

        return resultCosts;
    }

    public bool DoMultiChestsRoll()
    {
        float probability = UnityEngine.Random.Range(0f, 1f);

        // Random.Range for floats includes both ends, so a probability of 1 always passes.
        if (multiChestsRewardProbability >= probability)
        {
            return true;
        }

        return false;
    }

    #endregion Costs And Difficult
    #region Analytics
    [Serializable]
    public class CostsArray
    {
        public GFFResourcesCollection[] costs;
    }

    #endregion Analytics
    #region Fame

    public class PlayerCombatDataForFameAndXp
    {
        public int combatPower = 0;
        public int combatPowerMean = 0;
        public int playerPower = 0;
        public int playerFame = 0;

        public PlayerCombatDataForFameAndXp(int _combatPower, int _combatPowerMean, int _playerPower, int _playerFame)
        {
            combatPower = _combatPower;
            combatPowerMean = _combatPowerMean;
            playerPower = _playerPower;
            playerFame = _playerFame;
        }

        public override string ToString()
        {
            return string.Format("[PlayerCombatDataForFameAndXp] combatPower:{0} combatPowerMean:{1} playerPower:{2} playerFame:{3}", combatPower, combatPowerMean, playerPower, playerFame);
        }
    }

    public int GetFame(MatchDifficulties _difficulty, PlayerCombatDataForFameAndXp _current, PlayerCombatDataForFameAndXp _opponent, bool _hasWon)
    {
        int result = 0;
        float multiplier = 1;
        float powerDifference = GetPowerDifferenceFactor(_current, _opponent);
        // The power difference is negated on a loss, so the fame curve is read from the loser's
        // side.
        if (!_hasWon)
        {
            powerDifference *= -1;
        }


        multiplier = MatchsFactory.Instance.fameModiferByCombatDifficulty.Evaluate(powerDifference);
        if (_hasWon)
        {
            result = Mathf.RoundToInt(multiplier * MatchsFactory.BASE_COMBAT_FAME);
            // A win always gives at least 1 fame and a loss always takes at least 1.
            result = Mathf.Max(1, result);
        }
        else
        {
            result = Mathf.RoundToInt(multiplier * MatchsFactory.BASE_COMBAT_FAME * -1);
            result = Mathf.Min(-1, result);
        }

        return Mathf.RoundToInt(result);
    }

    public virtual float GetPowerDifferenceFactor(PlayerCombatDataForFameAndXp _current, PlayerCombatDataForFameAndXp _opponent)
    {
        return GetPowerDifferenceFactor(_current.combatPower, _opponent.combatPower);
    }


    /// <summary>
    /// The curve is read at the weaker power, so the same gap is weighted by how strong the weaker
    /// side is.
    /// </summary>
    public float GetPowerDifferenceFactor(int _currentPower, int _opponentPower)
    {
        int mostWeakPowerOfEnemies = _currentPower;
        if (mostWeakPowerOfEnemies > _opponentPower)
        {
            mostWeakPowerOfEnemies = _opponentPower;
        }

        float factor = MatchsFactory.Instance.powerDifferenceFactorCurve.Evaluate(mostWeakPowerOfEnemies); //the higher the power, the harder it gets to give weight to the power bonus when facing an unbalanced match (we need more power to fight an unbalanced arena opponent)
        // The gap is measured in level steps: with a 10 power step, 120 against 100 is 2 steps
        // times the curve factor.
        return (_currentPower - _opponentPower) / FighterManager.fighterPowerDifferenceBetweenLevels * factor;
    }
    #endregion Analytics
    public T GetCombatModeSO<T>() where T : CombatModeSO
    {
        // This is a direct cast, so asking for the wrong combat mode type throws.
        return (T)combatModeSO;
    }

    #region Load
    /// <summary>
    /// POOL MATCHES
    /// </summary>
    public static T LoadBaseMatchFromResources<T>(string _folder) where T : BaseMatch
    {
        return Resources.Load<T>(_folder);
    }
    /// <summary>
    /// MULTIPLAYER POOL MATCHES
    /// </summary>
    public static MultiplayerEvent GetBaseMatchFromMultiplayerEventsController(string _id)
    {
        MultiplayerEvent multiplayerEvent = null;
        multiplayerEvent = MultiplayerEventsController.Instance.GetCachedEventFromServer(_id);
        return multiplayerEvent;
    }
    #endregion Load

    public void FixFightRestrictionsForHeroes(ref FighterClassRestrictionsSV[] _restrictions)
    {
        if (_restrictions.Length > 0)
        {
        }
        else
        {
            FighterClassRestrictionsSV all = new FighterClassRestrictionsSV();
            all.fighterType = FighterTypes.ALL;
            all.quantity = QuestRestrictions.MAX_2_CUS;
            _restrictions = new FighterClassRestrictionsSV[] { all };
        }
    }
}

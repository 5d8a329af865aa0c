using System;
using UnityEngine;

/// <summary>
/// This class is the model related to this mission, this class is shared between all missions in the game so be careful if you have to delete, insert, update any info it must not affect other missions.
/// </summary>
public class CampaignMatch : BaseMatch
{
    public string campaignId;

    /// <summary>
    /// The id in the campaign
    /// </summary>
    public string pathId;

    /// <summary>
    /// The campaign mission index in the actual  path
    /// </summary>
    /// <value>The mission index.</value>
    public int MissionIndex
    {
        get
        {
            // The name is split on "_" and "-" with empty parts removed; the fourth part is the
            // mission index and the third the path index. Names without "_" give 0.
            if (this.GetName().Contains("_"))
            {
                string[] splitName = this.GetName().Split(new string[] { "_", "-" }, StringSplitOptions.RemoveEmptyEntries);
                string missionIndex = splitName[3];

                // Int32.Parse throws if that part is not a number, and indexing throws if the name
                // has fewer parts.
                return Int32.Parse(missionIndex);
            }

            return 0;
        }
        private set { }
    }

    /// <summary>
    /// The path index in the campaign
    /// </summary>
    /// <value>The index of the path.</value>
    public int PathIndex
    {
        get
        {
            if (this.GetName().Contains("_"))
            {
                return Int32.Parse(this.GetName().Split(new string[] { "_", "-" }, StringSplitOptions.RemoveEmptyEntries)[2]);
            }

            return 0;
        }
        private set { }
    }

    public string missionTitleKey;
    public int[] powers;
    public int[] expectedMetalevels;
    public MatchIntro intro;

    public int totalMissionIndex;

    [HideInInspector]
    [Tooltip("It's the maximum level that a match can have to avoid making it too difficult")]
    public float maxFighterPower;

    /// <summary>
    /// Returns the name (must be the same as the resources folder name).
    /// </summary>
    /// <returns>The name.</returns>
    public override string GetName()
    {
        return base.name;
    }

    /// <summary>
    /// Returns the resources folder (relative to the Resources/Matches folder).
    /// </summary>
    /// <returns>The resources path.</returns>
    public override string GetResourcesFolder()
    {
        return $"Matches/CampaignMatches/{this.name}/{this.name}";
    }

    public override void DoSavegameOperationsWhenMatchEnds(MatchResult _result)
    {
        base.DoSavegameOperationsWhenMatchEnds(_result);

        if (_result == null)
        {
            return;
        }

        if (_result.IAmTheWinner())
        {
            if (!this.IsAlreadyPlayed(_result.matchSnapshot.difficulty))
            {
                AchievementCampaingMission.AddCampaingCombat(this.pathId, 1);
            }

            GameProgress.CampaignResultData campaignResultdata = GameFSM.gameData.progress.CreateOrGetCampaignResult(campaignId, pathId, GetName());
            if (campaignResultdata != null)
            {
                // Stars equal the difficulty plus one and only ever rise; a win on a lower
                // difficulty never lowers them.
                GameFSM.gameData.progress.SetCampaignResultStars(
                    campaignId,
                    pathId,
                    GetName(),
                    Mathf.Max(campaignResultdata.stars, (int)_result.matchSnapshot.difficulty + 1));
            }
        }
    }

    public override void DoSaveGameOperationsBeforeExit(MatchResult _result)
    {
        if (_result == null)
        {
            return;
        }
    }

    public GameProgress.CampaignResultData GetResultsData()
    {
        return GameFSM.gameData.progress.GetCampaignResult(campaignId, pathId, GetName());
    }

    public static void CopyMission(CampaignMatch _parsedMission, CampaignMatch _existingMission)
    {
        // Powers and costs get new arrays, while rewards and other references stay shared with the
        // parsed mission.
        _existingMission.powers = new int[_parsedMission.powers.Length];
        Array.Copy(_parsedMission.powers, _existingMission.powers, _parsedMission.powers.Length);

        _existingMission.campaignId = _parsedMission.campaignId;
        _existingMission.pathId = _parsedMission.pathId;

        _existingMission.costsArray = new CostsArray[_parsedMission.costsArray.Length];
        Array.Copy(_parsedMission.costsArray, _existingMission.costsArray, _parsedMission.costsArray.Length);

        _existingMission.fixedRewards = _parsedMission.fixedRewards;
        _existingMission.missionTitleKey = _parsedMission.missionTitleKey;
        _existingMission.mode = _parsedMission.mode;
        _existingMission.name = _parsedMission.name;
        _existingMission.randomRewards = _parsedMission.randomRewards;
        _existingMission.scene = _parsedMission.scene;
        _existingMission.type = _parsedMission.type;
        _existingMission.expectedMetalevels = _parsedMission.expectedMetalevels;
        _existingMission.multiChestsRewardProbability = _parsedMission.multiChestsRewardProbability;
        _existingMission.maxFighterPower = _parsedMission.maxFighterPower;
        _existingMission.totalMissionIndex = _parsedMission.totalMissionIndex;
        _existingMission.combatModeSO = _parsedMission.combatModeSO;

        // Only the presets inside the combat mode are copied, so the existing mode asset is
        // changed in place.
        if (_existingMission.mode == MatchMode.DEFAULT)
        {
            DefaultCombatMode _existingCM = _existingMission.GetCombatModeSO<DefaultCombatMode>();
            DefaultCombatMode _parsedCM = _parsedMission.GetCombatModeSO<DefaultCombatMode>();

            _existingCM.trapsPreset = _parsedCM.trapsPreset;
            _existingCM.enemiesPreset = _parsedCM.enemiesPreset;
        }
        else if (_existingMission.mode == MatchMode.ROUNDS)
        {
            RoundsCombatMode _existingRRM = _existingMission.GetCombatModeSO<RoundsCombatMode>();
            RoundsCombatMode _parsedRRM = _parsedMission.GetCombatModeSO<RoundsCombatMode>();

            _existingRRM.trapsPresets = _parsedRRM.trapsPresets;
        }
    }

    /// <summary>
    /// WARNING: It was NOT suported by the server for this mission: returns if it has been played and the win in every difficulty that has been played.
    /// </summary>
    /// <returns>The played results.</returns>
    public override bool IsAlreadyPlayed(MatchDifficulties _difficulty)
    {
        bool result = false;
        GameProgress.CampaignResultData campaignResultdata = GameFSM.gameData.progress.GetCampaignResult(campaignId, pathId, GetName());

        if (campaignResultdata != null)
        {
            // Difficulty counts as played once the stored stars reach its index plus one.
            int finishedMissionStars = (int)_difficulty + 1;
            result = finishedMissionStars <= campaignResultdata.stars;
        }

        return result;
    }

    /// <summary>
    /// Returns the total power of the match.
    /// </summary>
    /// <returns>The total power.</returns>
    public override int GetTotalPower(MatchDifficulties _difficulty)
    {
        //Hace un calculo de la potencia a partir del espECIFICO num de power

        int _difficultyNumber = (int)_difficulty;
        int result = 0;

        // With no powers entry for the difficulty, the power is 10 scaled by the difficulty
        // multiplier and floored.
        if ((powers != null && _difficultyNumber >= powers.Length) || powers == null)
        {
            float difficultyPower = MatchsFactory.Instance.GetPowerMult(_difficulty);
            result = Mathf.FloorToInt(10 * difficultyPower); //this reference value (10) is the average of power values in the 60 missions of Legionary path as in Nov2017
        }
        else
        {
            result = powers[_difficultyNumber];
        }

        return result;
    }

    public override int GetLootMetalevel(MatchSnapshot _snapshot)
    {
        MatchDifficulties difficulty = _snapshot.difficulty;
        int result = 0;
        if (expectedMetalevels != null)
        {
            // Empty levels give 0, and higher difficulties reuse the last level.
            if (expectedMetalevels.Length == 0)
            {
                result = 0;
            }
            else if ((int)difficulty >= expectedMetalevels.Length)
            {
                result = expectedMetalevels[expectedMetalevels.Length - 1];
            }
            else
            {
                result = expectedMetalevels[(int)difficulty];
            }
        }

        return result;
    }

    /// <summary>
    /// Determine if a match has Fixed Rewards for a MatchDifficulty
    /// Some matches (Campaign) have not fixed rewards if the match was already played
    /// </summary>
    public override bool HasFixedRewards(MatchDifficulties _difficulty)
    {
        var _hasFixedRewards = base.HasFixedRewards(_difficulty);
        var _isAlreadyPlayed = IsAlreadyPlayed(_difficulty);

        return (_hasFixedRewards && !_isAlreadyPlayed);
    }

}

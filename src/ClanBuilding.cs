/*
 * Clan building that grants timed bonuses for resource donations and caps clan capacity and orb
 * offers by building level. Each DonationsParameters entry ties one resource to a bonus type,
 * per-level values, a duration and, optionally, fighter stats. RegisterDonation turns an entry
 * into BonusData records stored in GameFSM.gameData with an expiry taken from server time, then
 * refreshes the city entities that the bonus type touches. InitializeBuilding prunes expired
 * bonuses, and the query methods read the same stored list.
 */
using UnityEngine;
using System;

public class ClanBuilding : Building {

    public const string FAKE_DONATION_BONUS_BUILDING_ID = "ClanDonations";

    /// <summary>
    /// Building id given to every BonusData created by RegisterDonation.
    /// </summary>
    private const string BONUS_DATA_BUILDING_ID = "ClanBuilding";

    [Serializable]
    public class DonationsParameters {
        public ResourceTypes associatedResource;

        public BonusTypes bonusType;

        public float[] bonusLevelValues;

        public int bonusDurationInHours;

        public FighterStatSO[] fighterStats;

        public bool AffectsFighter() {
            return bonusType == BonusTypes.FIGHTER_STATS;
        }

        public float GetValueAtLevel(int _donationLevel) {
            float ret = 0;
            // Out-of-range levels are clamped, so with three values, level 5 reads index 2 and
            // level -1 reads index 0.
            int clampedDonationLevel = Mathf.Clamp(_donationLevel, 0, bonusLevelValues.Length - 1);
            ret = bonusLevelValues[clampedDonationLevel];
            return ret;
        }

        public string GenerateFakeIdForBonusData() {
            // The id depends only on resource and bonus type, so every record of one donation, and
            // of any later donation of that resource, shares it.
            return string.Format("{0}_{1}", associatedResource, bonusType);
        }
    }

    public int[] orbsActivationCostByLevel;
    public int[] maxCapacityForLevel;

    public DonationsParameters[] donationsParametersTable;

    private bool refreshIsRunning = false;

    private static System.Action axs;

    public bool IsPlayerPartOfAClan() {
        return true;
    }    

    public int GetMaxOfferAllowed() {
        // Arrays are indexed by level minus one, so level 1 reads index 0.
        return orbsActivationCostByLevel[GetLevel() - 1];
    }

    public int GetMaxCapacity(int _currentLevel) {
        return maxCapacityForLevel[_currentLevel];
    }

    public int GetMaxCapacity() {
        return maxCapacityForLevel[GetLevel() - 1];
    }

    public override void InitializeBuilding(BuildingData _buildingData) {
        base.InitializeBuilding(_buildingData);

        if(GameFSM.gameData.HasSomeDonationActive()) {
            // Expired bonuses are removed in place. The i-- keeps the loop from skipping the entry
            // that shifts into the freed slot; for example, removing index 1 of three moves the
            // old index 2 to 1, which is checked next.
            for(int i = 0; i < GameFSM.gameData.clanDonationsBonuses.Count; i++) {
                var bonus = GameFSM.gameData.clanDonationsBonuses[i];
                
                var timeLeftInSeconds = (float)GetBonusRemainingSeconds(bonus);
                
                if(timeLeftInSeconds <= 0) {
                    GameFSM.gameData.clanDonationsBonuses.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    public bool IsSomeDonationActive() {
        return GameFSM.gameData.HasSomeDonationActive();
    }

    public bool IsDonationActive(ResourceTypes _resourceType, DateTime _dateTimeNow, out float _timeLeftInSeconds) {
        bool ret = false;
        _timeLeftInSeconds = 0;
            
        var parameters = SearchDonationParameters(_resourceType);

        if(parameters != null) {
            var id = parameters.GenerateFakeIdForBonusData();

            var bonusData = GameFSM.gameData.GetDonationBonusData(id);
            
            // Only the presence of a stored bonus with the parameters' id marks it active; the
            // remaining time is recomputed from its expiration date.
            if(bonusData != null) {
                ret = true;
                _timeLeftInSeconds = (float)GetBonusRemainingSeconds(bonusData);
            }
        }
        
        return ret;
    }

    public BonusData GetFirstActiveDonation() {
        BonusData data = null;
        if(!IsSomeDonationActive()) {
            return data;
        }

        // Returns the first entry by list order, not necessarily the one that expires soonest.
        data = GameFSM.gameData.clanDonationsBonuses[0];

        return data;
    }

    public void RegisterDonation(ResourceTypes _resourceType, int _donationLevel) {
        var parameters = SearchDonationParameters(_resourceType);
        if(parameters == null) {
            return;
        }

        BonusData[] dataArray = null;

        // A non-fighter bonus becomes one record with no stat. A fighter bonus becomes one record
        // per FighterStatSO, named by that asset's name, all with the same level.
        if(!parameters.AffectsFighter()) {
            BonusData singleData = new BonusData(BONUS_DATA_BUILDING_ID, parameters.bonusType, _donationLevel, null);
            dataArray = new BonusData[] { singleData };
        } else {
            var statCount = parameters.fighterStats.Length;
            dataArray = new BonusData[statCount];
            for(int i = 0; i < statCount; i++) {
                var fighterStat = parameters.fighterStats[i].name;
                var singleData = new BonusData(BONUS_DATA_BUILDING_ID, parameters.bonusType, _donationLevel, fighterStat);
                dataArray[i] = singleData;
            }
        }

        // All records share one expiry, server time plus the configured hours, so a value of 24
        // means 24 hours from now.
        var expirationTime = TimeManager.Instance.GetServerTime().AddHours(parameters.bonusDurationInHours);

        var valueAtLevel = parameters.GetValueAtLevel(_donationLevel);

        for(int i = 0; i < dataArray.Length; i++) {
            var bonusData = dataArray[i];

            var id = parameters.GenerateFakeIdForBonusData();

            // Each record is stored under the same generated id, with the same value taken from
            // the clamped donation level.
            GameFSM.gameData.AddDonationsBonus(bonusData, id, valueAtLevel, parameters.associatedResource, expirationTime);
        }

        RefreshCityAfterDonationRegister(parameters);
    }

    public void RemoveDonation(string _bonusId) {
        var bonusData = GameFSM.gameData.GetDonationBonusData(_bonusId);

        if(bonusData != null) {
            // Only fighter-stat bonuses need gladiators refreshed here; other bonus types are
            // removed without refreshing their buildings.
            GameFSM.gameData.RemoveDonation(_bonusId);
            if(bonusData.bonusType == BonusTypes.FIGHTER_STATS) {
                foreach(var gladiator in CityManager.Instance.fighterEntities) {
                    gladiator.RefreshStats();
                }
            }
        }
    }

    public DonationsParameters SearchDonationParameters(ResourceTypes _resourceTypes) {
        DonationsParameters ret = null;
        // Returns the first table entry for the resource, or null when none matches.
        for(int i = 0; i < donationsParametersTable.Length; i++) {
            if(donationsParametersTable[i].associatedResource == _resourceTypes) {
                ret = donationsParametersTable[i];
                break;
            }
        }

        return ret;
    }
    
    public float GetDonationBonusValue(ResourceTypes _resourceType, int _donationLevel) {
        float ret = 0;

        var parameters = SearchDonationParameters(_resourceType);
        if(parameters != null) {
            ret = parameters.GetValueAtLevel(_donationLevel);
        }

        return ret;
    }

    #region Private

    private void RefreshCityAfterDonationRegister(DonationsParameters _donationParamaters) {
        // Refreshes only the entities whose values depend on the new bonus type; any other bonus
        // type triggers no refresh.
        if(_donationParamaters.bonusType == BonusTypes.FIGHTER_STATS) {
            foreach(var gladiator in CityManager.Instance.fighterEntities) {
                gladiator.RefreshStats();
            }
        } else if(_donationParamaters.bonusType == BonusTypes.PRODUCTION_TIME) {
            var productionBuildings = CityManager.Instance.GetEntitiesOfType<ProductionBuilding>();
            for(int i = 0; i < productionBuildings.Count; i++) {
                productionBuildings[i].RefreshActions();
            }
        } else if(_donationParamaters.bonusType == BonusTypes.HEALING_TRAINING_TIME) {
            var infirmaries = CityManager.Instance.GetEntitiesOfType<Infirmary>();
            for(int i = 0; i < infirmaries.Count; i++) {
                infirmaries[i].RefreshActions();
            }
            var trainingBuildings = CityManager.Instance.GetEntitiesOfType<TrainingBuilding>();
            for(int i = 0; i < trainingBuildings.Count; i++) {
                trainingBuildings[i].RefreshActions();
            }
        }
    }

    #endregion

    #region Utils

    public double GetBonusRemainingSeconds(BonusData _bonusData) {
        double ret = 0;

        // Negative once the expiration date has passed, which InitializeBuilding treats as
        // expired.
        ret = (_bonusData.expirationDate - TimeManager.Instance.GetUTCNow()).TotalSeconds;

        return ret;
    }

    public int GetCalculatedMaxRequestOrbs() {
        // Starts from a base of 15. If PerkAction runs the first callback with bonusValue 0.2,
        // then 15 times 0.2 rounds to 3 and the result is 18.
        var maxCapacity = 15;

        PerksManager.instance.PerkAction(PerkType.MAX_ORBS_PETITION,
            (Perk perk, Perk.Data perkData) => {
                float percentage = maxCapacity * perkData.bonusValue;
                maxCapacity = maxCapacity + Mathf.RoundToInt(percentage);
            }, () => {
                
            });

        return maxCapacity;
    }
    
    #endregion
}

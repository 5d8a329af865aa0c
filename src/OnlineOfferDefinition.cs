/*
 * Defines a timed shop offer with three priced variants and a tier. Validate must run before
 * StartDateTime, EndDateTime, startDate or endDate are used, because ConfigureDates is what fills
 * them from the date strings. Each variant is valid only when all its reward sets are valid and
 * its in-app id is known to the shop.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;

[Serializable]
public class OnlineOfferDefinition : CollectionEntry {
    public string startDateString;
    public string endDateString;

    /// <summary>
    /// Excluded from JSON, so after loading it stays unset until ConfigureDates runs.
    /// </summary>
    [JsonIgnoreAttribute]
    public DateTime StartDateTime { get; private set; }
    [JsonIgnoreAttribute]
    public DateTime EndDateTime { get; private set; }
    public long startDate;
    public long endDate;

    public TierCategory tier;
    public Offer cheapOffer;
    public Offer normalOffer;
    public Offer premiumOffer;
    /// <summary>
    /// Every check is evaluated into a local before the results are combined, so ConfigureDates and
    /// all offer checks always run even if an earlier one fails.
    /// </summary>
    public bool Validate() {
        bool datesValidate = ConfigureDates();
        bool cheapOfferIsValid = cheapOffer.IsValid();
        bool normalOfferIsValid = normalOffer.IsValid();
        bool premiumOfferIsValid = premiumOffer.IsValid();

        return datesValidate && cheapOfferIsValid && normalOfferIsValid && premiumOfferIsValid;
    }

    /// <summary>
    /// A string that fails to parse leaves its property and its unix field unchanged. The method
    /// returns true only when both dates parse.
    /// </summary>
    public bool ConfigureDates() {
        DateTime startTime = DateTime.MinValue;
        DateTime endTime = DateTime.MinValue;

        bool startDateSuccess = DateTime.TryParse(startDateString, out startTime);
        bool endDateSuccess = DateTime.TryParse(endDateString, out endTime);

        if (startDateSuccess) {
            StartDateTime = startTime;
            startDate = startTime.ToUnixTime();
        }

        if (endDateSuccess) {
            EndDateTime = endTime;
            endDate = endTime.ToUnixTime();
        }

        return startDateSuccess && endDateSuccess;
    }

    [Serializable]
    public class Offer {
        public string inAppId;
        public ChestReward.ChestRewardInfo featuredRewards;
        public ChestReward.ChestRewardInfo highlightRewards;
        public ChestReward.ChestRewardInfo randomRewards;

        public bool IsValid() {
            bool featuredRewardsValid = featuredRewards.AreValid();
            bool highlightRewardsValid = highlightRewards.AreValid();
            bool randomRewardsValid = randomRewards.AreValid();
            bool validInAppID = CheckValidInAppID();
            return featuredRewardsValid && highlightRewardsValid && randomRewardsValid && validInAppID;
        }

        private bool CheckValidInAppID() {
            bool isValid = true;
            // Needs ShopManager.Instance to be set up. An id the shop does not know makes the
            // offer invalid.
            Product product = ShopManager.Instance.GetShopInfoProductById(inAppId);
            if (product == null) {
                isValid = false;
            }
            return isValid;
        }
    }

    public enum TierCategory {
        None = 0
        ,Tier1 = 1
        ,Tier2 = 2
        ,Tier3 = 3
    }
}

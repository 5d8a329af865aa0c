/*
 * Serializable record of a shop offer: its expiry time, chest reward contents, in-app product id
 * and expired flag.
 */
using UnityEngine;
using System;

[Serializable]
public class ShopOffer {
    public DateTime expiredDate;
    public ChestReward.ChestRewardInfo chestReward = new ChestReward.ChestRewardInfo();
    public string inAppId;
	public bool isExpired;
}

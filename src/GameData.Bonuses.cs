using System;
using System.Collections.Generic;

/// <summary>
/// GameData: sculptor statue bonuses, clan donation bonuses, general bonuses and the statue being
/// built in the sculptor workshop.
/// Additive bonuses add up from 0 (0.1 and 0.2 give 0.3); multiplicative ones multiply from 1 (1.1
/// and 1.2 give 1.32).
/// </summary>
public partial class GameData
{
	#region Save data

	/// <summary>
	/// Bonus of every sculptor statue in the city, one per statue building id.
	/// </summary>
	public List<BonusData> sculptorStatuesBonuses = new List<BonusData>();

	/// <summary>
	/// Statue bonuses that apply to the whole city, by bonus type.
	/// </summary>
	public BonusData.Group globalStatueBonuses = new BonusData.Group();

	/// <summary>
	/// Timed bonuses bought with clan donations. A fighter-stats donation has one entry per stat,
	/// all with the same bonus id.
	/// </summary>
	public List<BonusData> clanDonationsBonuses = new List<BonusData>();

	public List<GeneralBonusData> generalBonuses = new List<GeneralBonusData>();

	/// <summary>
	/// Bonus rolled for the statue the sculptor is building, kept so reopening never rerolls it.
	/// </summary>
	public BonusData cacheBonusData;

	/// <summary>
	/// Building data of the statue the sculptor is building.
	/// </summary>
	public BuildingData cacheStatueBuilding;

	#endregion

	#region Statue bonuses

	/// <summary>
	/// A statue has one bonus: adding another for the same building replaces it.
	/// </summary>
	public void AddSculptorStatueBonus(BonusData _bonusData)
	{
		sculptorStatuesBonuses.RemoveAll(x => x.buildingId == _bonusData.buildingId);
		sculptorStatuesBonuses.Add(_bonusData);
	}

	public void RemoveSculptorStatueBonus(BonusData _bonusData)
	{
		if (_bonusData != null)
		{
			sculptorStatuesBonuses.RemoveAll(x => x.buildingId == _bonusData.buildingId);
		}
	}

	/// <summary>
	/// Null when the building has no statue bonus.
	/// </summary>
	public BonusData GetStatueBonusData(string _buildingId)
	{
		return sculptorStatuesBonuses.Find(x => x.buildingId == _buildingId);
	}

	public void RegisterGlobalStatueBonus(BonusData _bonusData)
	{
		globalStatueBonuses.RegisterBonus(_bonusData);
	}

	public void RemoveGlobalStatueBonus(BonusData _bonusData)
	{
		globalStatueBonuses.RemoveBonus(_bonusData);
	}

	/// <summary>
	/// Accumulates the bonus of every statue the group lists for this type. A random property, when
	/// given, keeps only the bonuses with that property (a fighter stat name).
	/// </summary>
	public float GetAccumulatedBonus(BonusTypes _type, BonusData.Group _group, bool _additive, string _randomProperty = null)
	{
		float result = _additive ? 0f : 1f;
		List<string> buildingIds = _group != null ? _group.GetBuildingsIds(_type) : null;
		if (buildingIds == null)
		{
			return result;
		}

		for (int i = 0; i < buildingIds.Count; i++)
		{
			BonusData bonus = GetStatueBonusData(buildingIds[i]);
			if (bonus == null || bonus.bonusType != _type)
			{
				continue;
			}

			if (_randomProperty != null && bonus.randomProperty != _randomProperty)
			{
				continue;
			}

			result = _additive ? result + bonus.cachedValue : result * bonus.cachedValue;
		}

		return result;
	}

	/// <summary>
	/// City-wide bonus of this type: the global statue bonuses together with the donation bonuses.
	/// </summary>
	public float GetGlobalAccumulatedBonus(BonusTypes _type, bool _additive = true, string _randomProperty = null)
	{
		float statues = GetAccumulatedBonus(_type, globalStatueBonuses, _additive, _randomProperty);
		float donations = GetAccumulatedDonationsBonuses(_type, _additive, _randomProperty);
		return _additive ? statues + donations : statues * donations;
	}

	/// <summary>
	/// Fraction each stat of these fighter stats gains from city-wide bonuses (0.1 = +10%). Stats
	/// without a bonus are left out.
	/// </summary>
	public Dictionary<StatType, float> GetGlobalAccumulatedStatsBonus(FighterStats _stats)
	{
		Dictionary<StatType, float> result = new Dictionary<StatType, float>();
		if (_stats == null || _stats.baseStats == null)
		{
			return result;
		}

		foreach (FighterStatSO.SerializableFighterStat baseStat in _stats.baseStats)
		{
			if (baseStat == null || baseStat.stat == null)
			{
				continue;
			}

			float bonus = GetGlobalAccumulatedBonus(BonusTypes.FIGHTER_STATS, true, baseStat.stat.name);
			if (bonus != 0f)
			{
				result[baseStat.stat.statType] = bonus;
			}
		}

		return result;
	}

	#endregion

	#region Donation bonuses

	/// <summary>
	/// Stores a donation bonus with its id, value, resource and end. An entry with the same id and
	/// stat is replaced.
	/// </summary>
	public void AddDonationsBonus(BonusData _bonusData, string _bonusId, float _value, ResourceTypes _associatedResource, DateTime _expirationDate)
	{
		_bonusData.bonusId = _bonusId;
		_bonusData.cachedValue = _value;
		_bonusData.associatedResource = _associatedResource;
		_bonusData.SetExpirationDate(_expirationDate);

		clanDonationsBonuses.RemoveAll(x => x.bonusId == _bonusId && x.randomProperty == _bonusData.randomProperty);
		clanDonationsBonuses.Add(_bonusData);
	}

	/// <summary>
	/// First entry with this id; null when there is none.
	/// </summary>
	public BonusData GetDonationBonusData(string _bonusId)
	{
		return clanDonationsBonuses.Find(x => x.bonusId == _bonusId);
	}

	/// <summary>
	/// Removes every entry with this id.
	/// </summary>
	public void RemoveDonation(string _bonusId)
	{
		clanDonationsBonuses.RemoveAll(x => x.bonusId == _bonusId);
	}

	/// <summary>
	/// True while any donation bonus is stored; the clan building drops the expired ones.
	/// </summary>
	public bool HasSomeDonationActive()
	{
		return clanDonationsBonuses.Count > 0;
	}

	/// <summary>
	/// Accumulates the donation bonuses of this type that have not expired.
	/// </summary>
	public float GetAccumulatedDonationsBonuses(BonusTypes _type, bool _additive, string _randomProperty = null)
	{
		float result = _additive ? 0f : 1f;
		DateTime now = GetNow();

		for (int i = 0; i < clanDonationsBonuses.Count; i++)
		{
			BonusData bonus = clanDonationsBonuses[i];
			if (bonus.bonusType != _type)
			{
				continue;
			}

			if (_randomProperty != null && bonus.randomProperty != _randomProperty)
			{
				continue;
			}

			if (bonus.hasExpirationDate && bonus.expirationDate <= now)
			{
				continue;
			}

			result = _additive ? result + bonus.cachedValue : result * bonus.cachedValue;
		}

		return result;
	}

	#endregion

	#region General bonuses

	/// <summary>
	/// Null when no bonus of this reason and type is stored.
	/// </summary>
	public GeneralBonusData GetGeneralBonus(GeneralBonusReason _reason, BonusTypes _type)
	{
		return generalBonuses.Find(x => x.bonusReason == _reason && x.bonusType == _type);
	}

	#endregion

	#region Sculptor workshop

	public void AddCacheBonusData(BonusData _bonusData)
	{
		cacheBonusData = _bonusData;
	}

	public BonusData GetCacheBonusData()
	{
		return cacheBonusData;
	}

	public void RemoveCacheBonusData()
	{
		cacheBonusData = null;
	}

	public void AddCacheStatueBuilding(SculptorStatue _statue)
	{
		cacheStatueBuilding = _statue.BuildingData;
	}

	public BuildingData GetCacheStatueBuilding()
	{
		return cacheStatueBuilding;
	}

	public void RemoveCacheStatueBuilding()
	{
		cacheStatueBuilding = null;
	}

	#endregion

	/// <summary>
	/// Server time once the time manager runs, the device clock before.
	/// </summary>
	private static DateTime GetNow()
	{
		return TimeManager.Instance != null ? TimeManager.Instance.GetServerTime() : DateTime.UtcNow;
	}
}

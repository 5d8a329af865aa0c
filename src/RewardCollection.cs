/*
 * Pairs a reward definition with a quantity and a rarity, and applies the reward at most once.
 * ApplyReward, CanApplyReward and StoreRewardIfErrorExist delegate to the RewardSO but stop once
 * alreadyClaimed is set. Because rewardType is excluded from JSON, LoadAndIni restores it from a
 * Resources path after loading.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class RewardCollection
{
	#region Types

	[Serializable]
	public class FixedRewardArray
	{
		public RewardCollection[] array;
	}

	#endregion

	[JsonIgnore]
	public RewardSO rewardType;
	public int quantity;
	public Rarity rarity;

	private bool alreadyClaimed;

	public RewardCollection()
	{
	}

	public RewardCollection(RewardSO _rewardSo)
	{
		this.rewardType = _rewardSo;
	}

	public void ApplyReward(string _context, bool _isSavings = false, Transform _source = null)
	{
		if (!alreadyClaimed)
		{
			// Resource rewards with a source transform use the particle-effect variant, and
			// everything else is applied directly. The claimed flag is set afterwards in both
			// cases.
			if (_source != null && this.rewardType is ResourceReward)
			{
				ResourceReward resourceReward = this.rewardType as ResourceReward;
				resourceReward.ApplyRewardWithParticleEffects(this, _source, _context, _isSavings);
			}
			else
			{
				this.rewardType.ApplyReward(this, _context, _isSavings);
			}

			this.alreadyClaimed = true;
		}
	}

	public string CanApplyReward(bool _force = false)
	{
		if (alreadyClaimed)
		{
			return null;
		}

		return this.rewardType.CanApplyReward(this, _force);
	}

	public bool StoreRewardIfErrorExist()
	{
		if(this.alreadyClaimed)
		{
			return false;
		}

		return this.rewardType.StoreAsPendingIfErrorExist();
	}

	public	void			MergeReward(RewardCollection _reward)
	{
		// Merges only rewards that point at the same reward object. Quantities add and the greater
		// rarity wins, so 3 at a lower rarity plus 2 at a higher rarity gives 5 at the higher one.
		if (_reward.rewardType != this.rewardType)
		{
			return;
		}

		this.quantity += _reward.quantity;
		this.rarity = (_reward.rarity > this.rarity) ? _reward.rarity : this.rarity;
	}

	public RewardCollection LoadAndIni(Type _type, string _path)
	{
		// Equipable and consumable rewards are built as new instances that wrap the loaded item
		// prefab; any other type loads a RewardSO asset from the path. Returns this so the call
		// can be chained.
		if(_type == typeof(EquipableReward))
		{
			EquipableItemPrefab equipableItemPrefab = Resources.Load<EquipableItemPrefab>(_path);

			EquipableReward equipableReward = ScriptableObject.CreateInstance<EquipableReward>();
			equipableReward.itemPrefab = equipableItemPrefab;
			this.rewardType = equipableReward;
		}
		else if(_type == typeof(ConsumableReward))
		{
			ConsumableItemPrefab consumableItemPrefab = Resources.Load<ConsumableItemPrefab>(_path);

			ConsumableReward consumableReward = ScriptableObject.CreateInstance<ConsumableReward>();
			consumableReward.itemPrefab = consumableItemPrefab;
			this.rewardType = consumableReward;
		}
		else
		{
			this.rewardType = Resources.Load<RewardSO>(_path);
		}

		return this;
	}

	public bool IsAlreadyClaimed()
	{
		return this.alreadyClaimed;
	}

	public override string ToString()
	{
		return string.Format("[Reward] Type:{0} Quantity:{1} Rarity:{2} Claimed:{3}", rewardType.name, quantity, rarity, alreadyClaimed);
	}
}

/*
 * Tracks progress toward a tiered goal by checking one stored total against an array of per-tier
 * targets. For a non-accumulable mission the targets are consecutive segments whose sizes add up;
 * for an accumulable one they are absolute thresholds on the same total. Changes enter through
 * IncreaseValue or SetValue, which refuse updates while the mission is completed, disabled by an
 * incomplete dependency, or locked. SetCurrentQuantity then detects a reached tier, raises
 * MissionUnlockedEvent and calls LockMission, which queues a pending reward in the
 * AchievementsManager saved data. ApplyReward claims that reward, advances or clears the pending
 * tier, and unlocks. Saved state is loaded through _Initialize and written back through
 * UpdateSavedValue.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Serialization;

public class AchievementMission : ScriptableObject
{
	/// <summary>
	/// Values for the category field; nothing in this class reads the category after _Constructor
	/// sets it.
	/// </summary>
	public enum GLOBAL_DIFFICULTY
	{
		BASIC = 0,
		NORMAL = 1,
		ADVANCED = 2
	}

	public delegate void MissionUnlockedHandler (AchievementMission _mission);
	/// <summary>
	/// Raised from SetCurrentQuantity just before LockMission, when the tier that was current
	/// before the update has reached its target and no tier is locked.
	/// </summary>
	public event MissionUnlockedHandler MissionUnlockedEvent;
	public event MissionUnlockedHandler MissionCompletedEvent;

	/// <summary>
	/// When false, a new quantity is written to the saved data only on the update that reaches a
	/// tier.
	/// </summary>
	public bool persistent = true;
	/// <summary>
	/// Feeds IsEnabled; when false, SetValue refuses unforced updates and IsCompleted reports false
	/// unless the manager's allCompleted flag is set.
	/// </summary>
	public bool enabled = true;

	[FormerlySerializedAs("missionUniqueId")]
	public string achievementUniqueId;
	public string titleKey;
	public string descriptionKey;

	public string customValueKey;

	// Value of the mission
	public float[] targetQuantities;

	// The dependencies must be checked in the order of the array.
	[FormerlySerializedAs("missionDependencies")]
	[SerializeField]
	public List<AchievementMission> achievementDependencies = new List<AchievementMission>();
	// Level that will be locked
	private int lockedDifficulty = -1;


	/// <summary>
	/// One reward per tier, indexed like targetQuantities; a null entry means reaching that tier
	/// raises the event but never locks the mission or queues a pending reward.
	/// </summary>
	public RewardCollection[] rewards;

	/// <summary>
	/// Read instead of rewards for tier indices below difficultiesCompletedWithRetrocompatibility,
	/// as chosen in GetRewardAt.
	/// </summary>
	public RewardCollection[] retrocompatibilityRewards;

	/// <summary>
	/// Per-tier cost read by GetSkipCostAt; _Constructor and ResizeArrays give it one slot per
	/// tier.
	/// </summary>
	public int[] skipCost;


	//Category
	public GLOBAL_DIFFICULTY category;

	// Valor actual.
	//	The serialization is done in AchievementsManager.
	public bool accumulable;
	//The achievement is completed in BBDD, not GS.
	public int difficultiesCompletedWithRetrocompatibility;
	/// <summary>
	/// Running total across all tiers, not the progress inside the current tier; per-tier values
	/// are derived from it by GetCurrentQuantity(int). It is stored as given and can be negative,
	/// while SetCurrentQuantity writes it to the save floored at zero.
	/// </summary>
	private float currentQuantity;

	//Progress chached for anim after play.
	private float cachedProgress;

	//to use only for get the % of progress, not the quantity.
	private string customTextValue;

	//is Achievement
	public bool isAchievement;

	//----------------------------------------------------------------------------------------------
	public string GetCustomLocalizatedTitle
	{
		get
		{
			// [VALUE] becomes the progress inside the current tier, so for a non-accumulable
			// mission it restarts from zero at each tier.
			string title = RebornLocalization.Get(titleKey);
			title = title.Replace("[VALUE]", GetCurrentQuantity().ToString());
			title = title.Replace("[VALUE2]", RebornLocalization.Get(customValueKey));
			return title;
		}
	}

	public string GetCustomLocalizatedDescription
	{
		get
		{
			string title = RebornLocalization.Get(descriptionKey);
			int difficulty = 0;
			// A tier whose reward is still pending takes precedence, so the text keeps showing the
			// target just reached until ApplyReward clears or advances it.
			if (GetLastPendingReward() > -1)
			{
				difficulty = GetLastPendingReward();
			}
			else
			{
				difficulty = GetCurrentDifficulty();
			}
			
			float qty = GetTargetQuantity(difficulty);
			
			title = title.Replace("[VALUE]", qty.ToString());
			title = title.Replace("[VALUE2]", RebornLocalization.Get(customValueKey));
			return title;
		}
	}
	//----------------------------------------------------------------------------------------------
	public static AchievementMission _Constructor(string _id, string _titleKey,
	                                              string _descriptionKey, GLOBAL_DIFFICULTY _category,
	                                              params float[] _targetQuantities)
	{
		// Unity expects ScriptableObject instances to be created through CreateInstance. Reward
		// slots start null, so no tier locks until they are filled, and the fresh AchievementData
		// starts the mission at zero, unlocked and with no retro tiers.
		AchievementMission mission = ScriptableObject.CreateInstance<AchievementMission>();
		mission.achievementUniqueId = _id;
		mission.titleKey = _titleKey;
		mission.descriptionKey = _descriptionKey;
		mission.targetQuantities = _targetQuantities;
		mission.rewards = new RewardCollection[_targetQuantities.Length];
		mission.skipCost = new int[_targetQuantities.Length];
		mission.category = _category;
		mission._Initialize(new AchievementsDataModel.AchievementData());
		return mission;
	}

	//----------------------------------------------------------------------------------------------
	public void ResizeArrays(int _size)
	{
		// The old arrays are copied first because the fields are replaced before the copy loops.
		// Entries up to the smaller of the old and new sizes keep their values, new target slots
		// start at 0 and new reward slots get an empty RewardCollection; shrinking from 3 tiers to
		// 2 keeps tiers 0 and 1.
		float[] tmpDifficulty = new float[targetQuantities.Length];
		targetQuantities.CopyTo(tmpDifficulty, 0);
		
		RewardCollection[] tmpRewards = new RewardCollection[rewards.Length];
		rewards.CopyTo(tmpRewards, 0);
		
		targetQuantities = new float[_size];
		rewards = new RewardCollection[_size];
		
		for(int r = 0; r < Mathf.Min(tmpDifficulty.Length, _size); r++)
		{
			targetQuantities[r] = tmpDifficulty[r];
		}
		for(int r = 0; r < _size; r++)
		{
			if(r > (tmpRewards.Length - 1))
			{
				rewards[r] = new RewardCollection();
			}
			else
			{
				rewards[r] = tmpRewards[r];
			}
		}
		
		tmpDifficulty = null;
		tmpRewards = null;

		//skipCost
		float[] tmpSkips = new float[skipCost.Length];
		skipCost.CopyTo(tmpSkips, 0);
		skipCost = new int[_size];
		for(int r = 0; r < Mathf.Min(tmpSkips.Length, _size); r++)
		{
			skipCost[r] = (int)tmpSkips[r];
		}
		tmpSkips = null;

		tmpDifficulty = null;
		tmpRewards = null;
	}
	//----------------------------------------------------------------------------------------------
	public void _Initialize(AchievementsDataModel.AchievementData achievementData)
	{
		// Restores the total, the locked tier (-1 when none) and the retro tier count as saved;
		// nothing is recomputed, so a saved lockedLevel keeps the mission locked until
		// ApplyReward.
		currentQuantity = achievementData.currentValue;
		lockedDifficulty = achievementData.lockedLevel;

		difficultiesCompletedWithRetrocompatibility = achievementData.retroActiveLevels;
	}

	//----------------------------------------------------------------------------------------------
	public bool IncreaseValue(float _value)
	{
		// Zero and negative deltas are rejected, so the total can only be lowered through
		// SetValue.
		if (_value <= 0)
		{
			return false;
		}
		return SetValue((currentQuantity + _value));
	}


	//----------------------------------------------------------------------------------------------
	public bool SetValue(float _totalValue, bool _isForced = false)
	{
		// A forced update bypasses the completed, disabled and locked checks, so it can move the
		// total even while a reward is pending.
		if(! _isForced)
		{
			if (IsCompleted() || !IsEnabled() || IsLocked())
			{
				return false;
			}
		}

		SetCurrentQuantity(_totalValue);

		return true;
	}

	//----------------------------------------------------------------------------------------------
	private void SetCurrentQuantity( float _quantity )
	{
		// The tier is taken from the old total, so a large jump is checked only against the tier
		// that was current before it. Example with targets {10, 20, 30}, not accumulable: going
		// from 5 to 15 tests tier 0, whose progress of 15 reaches 10.
		int dif = GetCurrentDifficulty();

		currentQuantity = _quantity;
		if ( _quantity < 0 ) _quantity = 0;

		// Zona de desbloqueo 
		bool completeByEvent = false;
		
		// Only an unlocked mission can unlock a tier; while lockedDifficulty holds a tier,
		// reaching targets changes nothing here.
		if ( GetCurrentQuantity( dif ) >= GetTargetQuantity( dif ) && lockedDifficulty == -1  )
		{
			if (MissionUnlockedEvent != null)
			{
				MissionUnlockedEvent(this);
			}	
			
			completeByEvent = true;
			
			LockMission(dif);
		}

		//Write the new value in the json.
		if (persistent || completeByEvent)
		{
			UpdateSavedValue(_quantity);
		}
	}

	//----------------------------------------------------------------------------------------------
	public void AddDependence( AchievementMission _dependence )
	{
		// Duplicates are ignored, so each dependency is checked once.
		if (!achievementDependencies.Contains(_dependence))
		{
			achievementDependencies.Add(_dependence);
		}
	}

	//----------------------------------------------------------------------------------------------
	public void SetCustomTextValue(string _textValue)
	{
		customTextValue = _textValue;
	}

	//----------------------------------------------------------------------------------------------
	public bool IsCompleted()
	{
		// The current difficulty stops at the first unreached tier and stays on the last tier only
		// once every target is met. This is therefore true only after the final tier is reached
		// while the mission is enabled, or when the manager's allCompleted flag is set.
		return ( GetCurrentQuantity() >= targetQuantities[ GetCurrentDifficulty() ] && IsEnabled() ) || AchievementsManager.Instance.allCompleted;
	}

	//----------------------------------------------------------------------------------------------
	public bool IsCompleted( int _difficulty )
	{
		// Checks one tier on its own; an out-of-range index is clamped, so -1 checks tier 0 and a
		// large index checks the last tier.
		_difficulty = ClampDifficulty(_difficulty);
		return ( GetCurrentQuantity(_difficulty) >= targetQuantities[_difficulty] && IsEnabled() || AchievementsManager.Instance.allCompleted);
	}

	//----------------------------------------------------------------------------------------------
	public bool IsCompletedInLastGame()
	{	
		return AchievementsManager.Instance.AchievementWasCompletedInLastGame(this);
	}

	//----------------------------------------------------------------------------------------------
	public bool AreDependenciesCompleted(int _level)
	{
		// Null entries are skipped and the loop stops at the first dependency not completed at
		// _level; an empty list counts as completed.
		bool result = true;
		foreach(AchievementMission mission in achievementDependencies)
		{
			if(mission == null)
			{
				continue;
			}
			if (!mission.IsCompleted(_level))
			{
				result = false;
				break;
			}
		}
		return result;
	}

	//----------------------------------------------------------------------------------------------
	public bool IsEnabled()
	{
		bool result = enabled;

		// Dependencies need only their first tier completed for this mission to be enabled.
		result = result && AreDependenciesCompleted(0);

		return result;
	}

	//----------------------------------------------------------------------------------------------
	void LockMission(int _difficulty)
	{
		// For a non-achievement with a reward at this tier, the lock is stored in the saved record
		// and in the pending map. An existing pending tier is not overwritten.
		if(!isAchievement && GetRewardAt( _difficulty ) != null)  // nos aseguramos que GetRewardAt no nos da un nulo
		{
			//Lockear en el JSON Parser
			if (!AchievementsManager.Instance.SavedData.achievements.ContainsKey(achievementUniqueId))
			{
				AchievementsManager.Instance.SavedData.achievements.Add(achievementUniqueId, new AchievementsDataModel.AchievementData());
			}
			AchievementsManager.Instance.SavedData.achievements[achievementUniqueId].lockedLevel = _difficulty;
			
			if (!AchievementsManager.Instance.SavedData.pendingRewards.ContainsKey(achievementUniqueId))
			{
				//Add to pendingRewards, and keep this way until Applyreward.
				AchievementsManager.Instance.SavedData.pendingRewards[achievementUniqueId] = _difficulty;
			}

			// The lock is set before this recursive call, so the check does not fire again for the
			// total that ends the tier (on the last tier it reads as reached once more).
			lockedDifficulty = _difficulty;
			// Cuts the total back to the end of the reached tier, dropping any excess. Example
			// with targets {10, 20, 30}, not accumulable, and a total of 15 at tier 0: the new
			// total is 0 + 10 = 10; an accumulable mission uses the tier's own target, 10.
			SetCurrentQuantity(accumulable ? GetTargetQuantity(_difficulty) : GetAccumulatedQuantity(_difficulty) + GetTargetQuantity(_difficulty));
		}
		else if(isAchievement && GetRewardAt( _difficulty ) != null) // nos aseguramos que GetRewardAt no nos da un nulo
		{		
			// Achievement missions queue the pending tier but stay unlocked, so progress keeps
			// counting while the reward waits.
			if(!AchievementsManager.Instance.SavedData.pendingRewards.ContainsKey(achievementUniqueId))
			{
				//Lockear en el JSON Parser
				AchievementsManager.Instance.SavedData.pendingRewards[achievementUniqueId] = _difficulty;
			}
			lockedDifficulty = -1;
		}
		else
		{
			// Without a reward for the tier nothing is queued and the mission stays unlocked.
			lockedDifficulty = -1;
		}
	}

	//----------------------------------------------------------------------------------------------
	bool IsLocked()
	{
		return ( lockedDifficulty != -1 );
	}

	//----------------------------------------------------------------------------------------------
	public float GetProgress()
	{
		// Not clamped, so it exceeds 1 once the last target is passed and is negative for a
		// negative total.
		return GetCurrentQuantity() / targetQuantities[GetCurrentDifficulty()];
	}

	//----------------------------------------------------------------------------------------------
	public float GetProgress(int _difficulty)
	{
		_difficulty = ClampDifficulty(_difficulty); 
		return Mathf.Clamp01( GetCurrentQuantity(_difficulty) / targetQuantities[_difficulty]);
	}

	//----------------------------------------------------------------------------------------------
	public float GetProgressBeforePlaying()
	{
		return cachedProgress;
	}

	//----------------------------------------------------------------------------------------------
	public float GetOverallProgress()
	{
		float totalProgress = 0.0f;
		// Averages the clamped per-tier progress. Example with targets {10, 20, 30}, not
		// accumulable, and a total of 25: the tiers give 1, 15/20 = 0.75 and 0 (25 - 30 is
		// negative, clamped), so the result is 1.75 / 3, about 0.58.
		for (int i = 0; i < GetMaxDifficulty(); i++)
		{
			totalProgress += GetProgress(i);	
		}
		return totalProgress / GetMaxDifficulty();
	}

	//----------------------------------------------------------------------------------------------
	public float GetAccumulatedQuantity(int _difficulty)
	{
		// Sums the targets of the tiers before _difficulty, which is the amount a non-accumulable
		// total must pass to start that tier; for targets {10, 20, 30}, tier 2 gives 30 and tier 0
		// gives 0.
		_difficulty = ClampDifficulty(_difficulty);
		float value = 0.0f;
		for (int i = 0; i < _difficulty; i++)
		{
			value += targetQuantities[i];
		}
		return value;
	}

	//----------------------------------------------------------------------------------------------
	public float GetCurrentQuantity()
	{
		return GetCurrentQuantity( GetCurrentDifficulty() );
	}
    
	private float GetCurrentQuantity( int _difficulty)
	{
		float value = 0.0f;
		// Accumulable missions compare the raw total with each tier's target. Otherwise the
		// earlier tiers' targets are subtracted, and the result is negative for a tier not yet
		// started.
		if (accumulable)
		{
			value = currentQuantity;
		}
		else
		{
			float accumulatedQuantity = GetAccumulatedQuantity(_difficulty);
			value = currentQuantity - accumulatedQuantity;
		}
		return value;
	}

	//----------------------------------------------------------------------------------------------
	public float GetAccumulatedQuantity()
	{
		// Unlike the int overload, this returns the raw stored total.
		return currentQuantity;
	}

	//----------------------------------------------------------------------------------------------
	public float GetTargetQuantity()
	{
		return targetQuantities[ GetCurrentDifficulty() ];
	}

	//----------------------------------------------------------------------------------------------
	public float GetTargetQuantity(int _difficulty)
	{
		_difficulty = ClampDifficulty(_difficulty);
		return targetQuantities[ _difficulty ];
	}

	//----------------------------------------------------------------------------------------------
	public RewardCollection GetReward()
	{
		// Tier 0 shows its own reward; any other tier that GetCurrentDifficulty returns shows the
		// reward of the tier before it, the one already reached.
		int levelReward = GetCurrentDifficulty();
    
		if(levelReward == 0)
		{
            //No mostramos premio si lo desbloqueas en el primer nivel de dificultad (no debería ocurrir)
		}
		else if(levelReward == GetMaxDifficulty())
		{ 
			//No se subtrae-  ya que si está completado el logro has cumplido la totalidad de recompensas
		}
		else
		{
			//Siempre que no sea el primer nivel de dificultad hay que mostrar la recompensa del logro anterior (el completado)
			levelReward--;
		}

		return GetRewardAt(levelReward);
	}

	//----------------------------------------------------------------------------------------------
	public RewardCollection GetRewardAt( int _index )
	{
		// Indices below the retro tier count read from retrocompatibilityRewards, and the rest
		// read from rewards.
		_index = Mathf.Clamp(_index,0,GetMaxDifficulty());
		RewardCollection reward;

		//Es por compatibilidad con antiguas versiones, sobre todo los achievements.
		if (_index < difficultiesCompletedWithRetrocompatibility)
		{
			reward = retrocompatibilityRewards[_index];
		}
		else
		{
			reward = rewards[_index];
		}
		return reward;
	}

	// Pending Rewards
	public int GetLastPendingReward()
	{	
		// Returns -1 when no reward is pending for this id.
		int lastReward = -1;

		AchievementsDataModel dataModel = AchievementsManager.Instance.SavedData;

		if(dataModel.pendingRewards.ContainsKey(achievementUniqueId))
		{
			lastReward = dataModel.pendingRewards[achievementUniqueId];
		}

		return lastReward;
	}

	//Apply and unlock
	public void ApplyReward()
	{
		//Reward shoud be applied with ApplyReward(_difficulty) unless a coded mission uses this method and doesn't have a lockedDifficulty (lockedDifficulty == -1)
		ApplyReward( lockedDifficulty ) ;
	}

	//Apply and unlock
	public void ApplyReward(int _difficulty, Transform  source = null )
	{
		// The reward is applied before the pending map changes. The number of claimable tiers is
		// the current tier minus the claimed one, plus one when the mission is completed; above 1,
		// the pending entry moves to the next tier. Example with three tiers: claiming tier 0 at
		// current tier 1 gives 1, so the entry is removed; claiming tier 1 when completed at tier
		// 2 gives 2, so tier 2 stays pending.
		GetRewardAt( _difficulty ).ApplyReward("Achievement_" + titleKey,false, source);
		int availableDifReward = GetCurrentDifficulty() - _difficulty;
		if (IsCompleted())
		{
			availableDifReward++;
		}
		AchievementsDataModel dataModel = AchievementsManager.Instance.SavedData;
		if(availableDifReward > 1)
		{
			dataModel.pendingRewards[achievementUniqueId] = _difficulty + 1;
		}
		else
		{
			// If not more rewards are available, remove them from the pending list.
			dataModel.pendingRewards.Remove(achievementUniqueId);
		}

		//Unlock the achievement
		dataModel.achievements[achievementUniqueId].lockedLevel = -1;
		// Clearing the in-memory lock lets SetValue accept updates again. The saved record indexed
		// just above must already exist, since the Dictionary indexer throws KeyNotFoundException
		// otherwise.
		lockedDifficulty = -1;
	}

	public float GetSkipCost()
	{
		int level = GetCurrentDifficulty();

		return GetSkipCostAt(level);
	}
	
	public float GetSkipCostAt( int _index )
	{
		_index = Mathf.Clamp(_index,0,GetMaxDifficulty());
		return skipCost[_index];
	}
	//----------------------------------------------------------------------------------------------
	public int GetMaxDifficulty()
	{
		return targetQuantities.Length;
	}

	//----------------------------------------------------------------------------------------------
	public int GetCurrentDifficulty()
	{
		// Returns the first tier whose target is not yet reached, or the last tier when all are.
		// Example with targets {10, 20, 30} and a total of 25: not accumulable gives tier 1 (25 -
		// 10 = 15 < 20); accumulable gives tier 2 (25 < 30). With no tiers it returns 0.
		int difficulty = 0;

		for (int i = 0; i < GetMaxDifficulty(); i++)
		{
			difficulty = i;
			if (!accumulable)
			{
				if (currentQuantity - GetAccumulatedQuantity(i) < targetQuantities[i])
				{
					break;
				}
			}
			else
			{
				if (currentQuantity < targetQuantities[i])
				{
					break;
				}
			}
		}
		return difficulty;
	}

	//----------------------------------------------------------------------------------------------
	int ClampDifficulty(int _difficulty)
	{
		// Limits an index to 0 through the last tier.
		return Mathf.Clamp(_difficulty, 0, GetMaxDifficulty()-1);
	}

	//----------------------------------------------------------------------------------------------
	public string GetDescription(string _localisedDescription)
	{
		return GetDescription(_localisedDescription, GetCurrentDifficulty());
	}

	//----------------------------------------------------------------------------------------------
	public string GetDescription(string _localisedDescription, int _difficulty)
	{
		_difficulty = ClampDifficulty(_difficulty);
		float quantity = GetTargetQuantity(_difficulty);
		
		// Negative targets are shown as 0, and a custom text value, when set, replaces the number
		// entirely.
		if(quantity <= 0)
		{
			quantity = 0;
		}
		
		string qty = quantity.ToString();
		if (!string.IsNullOrEmpty(customTextValue))
		{
			qty = customTextValue;
		}

		// The tag replaced here comes from AchievementsManager, not the [VALUE] tag used by the
		// localized title and description properties.
		if (_localisedDescription.Contains(AchievementsManager.Instance.quantityLocalizationTag))
		{
			_localisedDescription = _localisedDescription.Replace(AchievementsManager.Instance.quantityLocalizationTag, qty);
		}

		return _localisedDescription;
	}

	//----------------------------------------------------------------------------------------------
	public override string ToString()
	{
		return string.Format("[BravoMission] " + achievementUniqueId + " Title: " + titleKey + " Desc: " + descriptionKey+
		                     " Difficulty: " + GetCurrentDifficulty() + " Target: " + GetTargetQuantity() + " " + GetProgress()*100f + "%");
    }

	//----------------------------------------------------------------------------------------------
	public string GetFormattedProgress(int _level = 0)
	{
		return string.Format("{0}%" , GetProgress(_level) * 100);
	}
	
	//----------------------------------------------------------------------------------------------
	public void CacheValuesBeforePlaying()
	{
		// Stores the unclamped progress of the current tier, which GetProgressBeforePlaying
		// returns later.
		cachedProgress = GetProgress();
	}	
	
	//----------------------------------------------------------------------------------------------
	public void UpdateSavedValue(float _newValue)
	{
		AchievementsDataModel achievementsDataModel = AchievementsManager.Instance.SavedData;
		// Does nothing while the manager has no saved data; otherwise the record is created on
		// first write.
		if (achievementsDataModel == null) return;
		if (!achievementsDataModel.achievements.ContainsKey(achievementUniqueId))
		{
            achievementsDataModel.achievements.Add(achievementUniqueId, new AchievementsDataModel.AchievementData());
		}	
		achievementsDataModel.achievements[achievementUniqueId].currentValue = _newValue;
	}

	//----------------------------------------------------------------------------------------------
	public void SetRetroActivity()
	{
		// Each tier that IsCompleted(int) reports adds one to the current retro count, and the new
		// count is written to the saved record.
		for(int i = 0; i < targetQuantities.Length; i++)
		{
			if ( IsCompleted( i )  )
			{
				AchievementsDataModel achievementsDataModel = AchievementsManager.Instance.SavedData;
				if (!achievementsDataModel.achievements.ContainsKey(achievementUniqueId))
				{
		            achievementsDataModel.achievements.Add(achievementUniqueId, new AchievementsDataModel.AchievementData());
				}
				difficultiesCompletedWithRetrocompatibility++;
				achievementsDataModel.achievements[achievementUniqueId].retroActiveLevels = difficultiesCompletedWithRetrocompatibility;
			}
		}
	}
}

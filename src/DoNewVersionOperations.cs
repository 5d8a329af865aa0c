using UnityEngine;
using System.Collections.Generic;

public class DoNewVersionOperations : MonoBehaviour
{
	public LeagueEvent oldLeagueEvent;
	public LeagueEvent newLeagueEvent;

	/// <summary>
	/// Runs once per load when the build is newer than the save. Returns true only when fix-ups
	/// ran. Each block is gated on the save's old version, so a save several versions behind gets
	/// every block in the order written here. Fighter fixes that have no gate run on every upgrade.
	/// </summary>
	public bool UpdateVersion(string _newVersion, string _oldVersion)
	{
		GameFSM gameFSM = GameFSM.Instance;
		// check if the version is greater
		if (!IsVersionGreater(gameFSM.gameVersion, GameFSM.gameData.gameVersion))
		{
			return false; // if the version is the same or lower, no need to do operations
		}

		// if we are loading the save first time
		if (_oldVersion == "0")
		{
			// no need to run any operations
			return false;
		}

		// v.1.3
		// If the game version is lower than the specified version, apply new changes
		if (IsVersionSmaller(_oldVersion, "v.1.3"))
		{
			foreach (FighterData fighter in GameFSM.gameData.fighters)
			{
				// Collects the ids first, because removing from passiveSkills while it is being
				// enumerated would throw.
				List<string> skillsToConvert = new List<string>(); ;
				foreach (KeyValuePair<string, int> tuple in fighter.passiveSkills)
				{
					if (tuple.Key == "ResistanceToBleedPassiveSkill"
						|| tuple.Key == "ResistanceToBlindPassiveSkill"
						|| tuple.Key == "ResistanceToPoisonPassiveSkill"
						|| tuple.Key == "ResistanceToStunPassiveSkill")
					{
						skillsToConvert.Add(tuple.Key);
					}
				}
				if (skillsToConvert.Count > 0)
				{
					// Three or four old skills take the highest of their levels in the last
					// branch.
					int levelOfSkills = 0;
					if (skillsToConvert.Count == 1)
					{
						levelOfSkills = fighter.GetSkillLevel(skillsToConvert[0], true);
					}
					else if (skillsToConvert.Count == 2)
					{
						levelOfSkills = Mathf.Max(
							fighter.GetSkillLevel(skillsToConvert[0], true), 
							fighter.GetSkillLevel(skillsToConvert[1], true));
					}
					else
					{
						levelOfSkills = fighter.GetSkillLevel(skillsToConvert[0], true);
						for (int k = 1; k < skillsToConvert.Count; k++)
						{
							levelOfSkills = Mathf.Max(levelOfSkills, fighter.GetSkillLevel(skillsToConvert[k], true));
						}
					}

					// The old resistance skills are folded into a single skill at the highest of
					// their levels and then removed.
					string newSkillId = "ResistanceToAllPassiveSkill";
					// we have different skills, replace them by the same skill
					fighter.AddNewSkill(newSkillId, true);
					// this member level will be the highest from all them
					fighter.LevelUpSkill(newSkillId, true, levelOfSkills);
					// remove the previous skills
					foreach (string skillId in skillsToConvert)
					{
						fighter.RemoveSkill(skillId, true);
					}
					// clear list
					skillsToConvert.Clear();
				}
			}
		}

		// v.1.7
		if (IsVersionSmaller(_oldVersion, "v.1.7"))
		{
			GameFSM.gameData.ResetLootTablesCounters();

			FixSkinConfigsBecauseOfBandages();

			UpdateCityLevelByCurrentBuildingXP();

			GameFSM.gameData.SetFightersName();
		}

		// MERGE OLD NEW UNLOCKS SKILLS INTO ONE
		foreach (FighterData fighter in GameFSM.gameData.fighters)
		{
			int initialRank = fighter.initialRank;
			// every fighter MUST have 0 or higher training level. if for some weird reason does not, set it here to 0
			if (fighter.training < 0)
			{
				fighter.training = 0;
			}

			// The upper bound is inclusive, so the unlocks of the current meta level are applied
			// too.
			for (int metaLevel = 0; metaLevel <= fighter.GetMetaLevel(); metaLevel++)
			{
				FighterManager.UnlockInfo.UnlockEntry[] unlocks = FighterManager.Instance.GetUnlocks(initialRank, metaLevel);
				for (int i = 0; i < unlocks.Length; i++)
				{
					FighterManager.UnlockInfo.UnlockEntry unlock = unlocks[i];
					int levelOfUnlock = fighter.GetUnlockLevel(unlock.unlockType);
					// Applies only upgrades, so an unlock the fighter already holds at that value
					// or higher is left alone.
					if (levelOfUnlock < unlock.value && !fighter.HasUnlock(unlock.unlockType, unlock.value))
					{
						fighter.AddOrUpgradeUnlock(unlock.unlockType, unlock.value);
					}

					FixSkill(fighter, unlock, UnlockTypes.ActiveSkill1, 0, false);
					FixSkill(fighter, unlock, UnlockTypes.ActiveSkill2, 1, false);
					FixSkill(fighter, unlock, UnlockTypes.PassiveSkill1, 0, true);
					FixSkill(fighter, unlock, UnlockTypes.PassiveSkill2, 1, true);
					FixSkill(fighter, unlock, UnlockTypes.PassiveSkill3, 2, true);
				}
			}

            // First Active Skill
            int skill1Unlock = fighter.GetUnlockLevel(UnlockTypes.ActiveSkill1);
			// Second Active Skill
			int skill2Unlock = fighter.GetUnlockLevel(UnlockTypes.ActiveSkill2);
			int countActiveSkill = 0;

            // A slot counts as unlocked when its unlock level is not -1. With only ActiveSkill1
            // unlocked, countActiveSkill is 1, so active skills from index 1 on are removed.
            List<int> levelUnlocksNeeded = new List<int>()
            {
                skill1Unlock,
                skill2Unlock
            };

            countActiveSkill = levelUnlocksNeeded.FindAll(x => x != -1).Count;

			if (fighter.activeSkills.Count > countActiveSkill)
			{
				// remove skills past the progression
				for (int i = fighter.activeSkills.Count, j = countActiveSkill; j < i; j++)
				{
					string skillId = fighter.GetSkillAtIndex(j);
					if(!string.IsNullOrEmpty(skillId) )
					{
						fighter.RemoveSkill(skillId);
						// The list shrinks on removal, so j is stepped back and the skill that
						// moved into index j is read next.
						j--;
					}
				}
			}

			// Passive #1 Skill
			int specialSkillUnlock = fighter.GetUnlockLevel(UnlockTypes.PassiveSkill1);
			// Passive #2 Skill
			int passive2SkillUnlock = fighter.GetUnlockLevel(UnlockTypes.PassiveSkill2);
			// Passive Skill
			int passiveSkillUnlock = fighter.GetUnlockLevel(UnlockTypes.PassiveSkill3);
			int countPassiveSkill = 0;

            levelUnlocksNeeded = new List<int>()
            {
                specialSkillUnlock,
                passive2SkillUnlock,
                passiveSkillUnlock
            };


            countPassiveSkill = levelUnlocksNeeded.FindAll(x => x != -1).Count;

			if (fighter.passiveSkills.Count > countPassiveSkill)
			{
				// remove skills past the progression
				for (int i = fighter.passiveSkills.Count, j = countPassiveSkill; j < i; j++)
				{
					string skillId = fighter.GetSkillAtIndex(j, true);
					if(!string.IsNullOrEmpty(skillId) )
					{
						fighter.RemoveSkill(skillId, true);
						// Same step-back as for active skills, because each removal shifts the
						// next passive skill into index j.
						j--;
					}
				}
			}
        }

        if (IsVersionSmaller(_oldVersion, "v.1.6"))
        {
            if(GameFSM.TaskSaveGame == null)
            {
                GameFSM.TaskSaveGame = LocalSaveGame<OnlineTaskManagerData>.Load(
                    "TaskManager", GameFSM.Instance.writeMode);
            }

            // Either the progress or the campaign can be absent on older saves.
            if(GameFSM.gameData.progress != null
                && GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID) != null)
            {
                GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).randonMatchs.Clear();
            }
        }

        // v.1.8
        if (IsVersionSmaller(_oldVersion, "v.1.8"))
        {
            // The game progression has changed after some fighter attributes have been changed
            // So fighter xp and metalevel mus be updated accordingly

            GameFSM.gameData.ResetLootTablesCounters();

            // for each fighter
            foreach (FighterData fighter in GameFSM.gameData.fighters)
            {
                // Keeps each fighter at the same fraction of its current level after the XP curve
                // changed. With progress 0.5, start 100 and next 300, the Lerp gives 200, and
                // CeilToInt keeps it at 200. A value of 200.2 would round up to 201.
                float expProgress = fighter.GetExpProgress(false, true);
                int xpToStartLevel = fighter.GetAccumulatedExpInSpecificLevel(fighter.GetMetaLevel());
                int xpToNextLevel = fighter.GetTotalExpToNextLevel();
                // interpolate
                float newXpValue = Mathf.Lerp(xpToStartLevel, xpToNextLevel, expProgress);
                // modify xp
                fighter.ModifyXp(Mathf.CeilToInt(newXpValue));

                // Para corrigir personagens 1 (th, ss ou sp) que tem a cityprefab errada por causa de uma
                // indevida generalizacao na troca de de base, essa correção será feita aqui.
                if (fighter.visualPrefab.Contains("1"))
                {
                    switch (fighter.type)
                    {
                        case FighterTypes.TWO_HANDED:
                            if (fighter.visualPrefab.Contains("Hulk"))
                                fighter.cityPrefab = "Hulk_1_TH_City";

                            if (fighter.visualPrefab.Contains("Dumb"))
                                fighter.cityPrefab = "Dumb_1_TH_City";
                            break;

                        case FighterTypes.SWORD_SHIELD:
                            fighter.cityPrefab = "Normal_1_SS_City";
                            break;

                        case FighterTypes.SPEAR:
                            fighter.cityPrefab = "Nigger_1_SP_City";
                            break;
                    }
                }
            }
        }

        // Runs on every upgrade, so bonuses that point at removed buildings are dropped before the
        // city level is recomputed.
        FixBonuses(GameFSM.gameData);
		// Brings the user level back in line with the city level after the building and bonus
		// fixes above.
		GameFSM.userSaveGame.user.OverrideLevel(CityManager.GetCityLevel());

        if (IsVersionSmaller(_oldVersion, "v.1.9.0_2"))
        {
            GameProgress.CampaignProgress campaign = GameFSM.gameData.progress != null
                ? GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID) : null;
            // Fix bugged funnelmode randomized list that had every match picked
            if (campaign != null)
            {
                campaign.randonMatchs.Clear();
                // MinValue makes the next funnel-mode check regenerate the random match list.
                campaign.generateRandomMatchsDate = System.DateTime.MinValue;
            }
        }

		// v.2.0.2
		if (IsVersionSmaller(_oldVersion, "v.2.0.2"))
		{
			UpdateCityLevelByCurrentBuildingXP();
		}
    
		// v.2.1.0
		if (IsVersionSmaller(_oldVersion, "v.2.1.0"))
		{
			ChangeFameAfterClansUpdate();
		}

		// v.2.2.0
		if (IsVersionSmaller(_oldVersion, "v.2.2.0"))
		{
			RemoveTrainingLostTasks();
		}

		// v.2.2.1_0
		if (IsVersionSmaller(_oldVersion, "v.2.2.1_0"))
		{
			// reset all training lost
			for (int i = 0; i < GameFSM.gameData.fighters.Count; i++)
			{
				FighterData fighter = GameFSM.gameData.fighters[i];
				// Training is set to the maximum first, then the lost training is reset, so every
				// fighter ends fully trained.
				fighter.training = FighterManager.Instance.maxTraining;
				FighterManager.Instance.ResetTrainingLost(fighter);
			}
		}

        // v.2.2.4_0
        if (IsVersionSmaller(_oldVersion, "v.2.2.4_0"))
        {
            // Any exception in this block is swallowed, so the later migrations still run.
            try
            {
                // cancelam as production tasks que estão pendentes
                if (GameFSM.gameData.taskSaveGame != null && GameFSM.gameData.taskSaveGame.activeTasks != null)
                {
                    Dictionary<string, Reborn.TaskManaging.Task<TaskTypes>> tasksActive = GameFSM.gameData.taskSaveGame.activeTasks;
                    foreach (KeyValuePair<string, Reborn.TaskManaging.Task<TaskTypes>> pair in tasksActive)
                    {
                        if (pair.Value.type == TaskTypes.PRODUCTION)
                        {
                            pair.Value.status = Reborn.TaskManaging.Status.CANCELLED;
                        }
                    }
                }

                // reset merchant chests opening time
                GameFSM.gameData.merchantChestOpeningTime = new Dictionary<string, System.DateTime>();

                // reset FunnelMode Results
                if (GameFSM.gameData.progress != null)
                {
                    GameProgress.CampaignProgress campaign = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID);
                    if (campaign != null)
                    {
                        campaign.generateRandomMatchsDate = System.DateTime.MinValue;
                        campaign.lastPicked = System.DateTime.MinValue;
                    }
                }
            }
            catch (System.Exception e)
            {
                
            }
        }

        // v.2.3.0_0 - Lugar de limpar tarefas inuteis
        if(IsVersionSmaller(_oldVersion, "v.2.3.0_0"))
        {
            GameFSM.gameData.taskSaveGame.ClearCompletedTasks();
        }

        // v.2.4.0_3
        if (IsVersionSmaller(_oldVersion, "v.2.4.0_3"))
        {
            GameFSM.gameData.ResetLootTablesCounters();
        }

        // v.2.6.0_0
        if (IsVersionSmaller(_oldVersion, "v.2.6.0_0"))
        {
            for(int i = 0; i < GameFSM.gameData.fighters.Count; ++i)
            {
                FighterData fighter = GameFSM.gameData.fighters[i];
                // Only fighters that report missing fixed skills get them generated, so running
                // this again does not duplicate them.
                if(fighter.HasToGenerateFixedSkills() )
                {
                    FighterManager.Instance.GenerateFighterFixedSkills(fighter);
                }
            }
        }

        // v.2.5.1_0
		if (IsVersionSmaller(_oldVersion, "v.2.5.1_0"))
		{
			GameFSM.gameData.ResetLootTablesCounters();

            for (int i = 0; i < GameFSM.gameData.fighters.Count; ++i)
            {
                FighterData fighter = GameFSM.gameData.fighters[i];
                if(fighter.visualPrefab == "TwoHanded_Female_Visual_0")
                {
                    fighter.visualPrefab = "Hulk_Visual_1";
                    fighter.cityPrefab = "Hulk_1_TH_City";
                    fighter.combatPrefab = "Hulk_0_TH_Combat";
                    // Setting the skin to null drops the old skin, which belonged to a visual that
                    // no longer exists.
                    fighter.savableSkinConfig = null;
                }
            }
		}

        // v.2.7.0_0
		if(IsVersionSmaller(_oldVersion, "v.2.7.0_0"))
		{
			GameFSM.gameData.ResetLootTablesCounters();

            FixHairBearColors();
		}

        // v.2.9.0_2
        if(IsVersionSmaller(_oldVersion, "v.2.9.0_2"))
        {
            AchievementsRetroactivity.CheckRetroAchievements();

            for (int i = 0; i < GameFSM.gameData.fighters.Count; ++i)
            {
                FighterData fighter = GameFSM.gameData.fighters[i];
                foreach (KeyValuePair<string, int> skill in fighter.activeSkills)
                {
                    if(skill.Key == "TauntSkill")
                    {
                        int level = skill.Value;
                        // remove the taunt value, and add the new ones

                        if(fighter.type == FighterTypes.SWORD_SHIELD)
                        {
                            // The replacement key is added and TauntSkill removed during
                            // enumeration. The break below ends the loop before the enumerator is
                            // advanced again, which would otherwise throw.
                            fighter.activeSkills.Add("TauntSkillBackDefense", level);
                        }
                        else if(fighter.type == FighterTypes.TWO_HANDED)
                        {
                            fighter.activeSkills.Add("TauntSkillDamageToAdd", level);
                        }

                        // Fighters of any other type lose TauntSkill and get no replacement.
                        fighter.activeSkills.Remove(skill.Key);
                        break;
                    }
                }

                // FIXED SKILLS
                for(int j = 0; j < fighter.fixedActiveSkills.Count; ++j)
                {
                    // The fixed list is edited by index rather than by foreach, so entries can be
                    // replaced in place.
                    if(fighter.fixedActiveSkills[j] == "TauntSkill")
                    {
                        if(fighter.type == FighterTypes.SWORD_SHIELD)
                        {
                            fighter.fixedActiveSkills[j] = "TauntSkillBackDefense";
                        }
                        else if(fighter.type == FighterTypes.TWO_HANDED)
                        {
                            fighter.fixedActiveSkills[j] = "TauntSkillDamageToAdd";
                        }
                    }
                }
            }
        }

        return true;
	}

	/// <summary>
	/// Compares part by part and stops at the first difference, so "v.2.10" counts as greater than
	/// "v.2.9". Only version1's parts are walked, and a missing part in version2 counts as 0. So
	/// ("v.1.9.0_2", "v.1.9") compares [1,9,0,2] with [1,9,0] and returns true, while the reverse
	/// call gives false. Equal versions return false.
	/// </summary>
	public bool IsVersionGreater(string _version1, string _version2)
	{
		bool returnValue = false;
		// separate the version numbers. If version is v.0.1.0, the numbers will be 0, 1 and 0.
		List<int> versionsFromVersion1 = GetVersions(_version1);
		List<int> versionsFromVersion2 = GetVersions(_version2);

		// verify every version value from array
		for (int i = 0; i < versionsFromVersion1.Count; i++)
		{
			// get the value
			int verValue1 = versionsFromVersion1[i];
			int verValue2 = 0;
			// check if the second value exists
			if (i < versionsFromVersion2.Count)
			{
				// get the value
				verValue2 = versionsFromVersion2[i];
			}
			// else, the second value is zero

			// if the versions are different, so we have a different result
			int result = verValue1 - verValue2;
				if (result != 0)
			{
				// if the first version is greater, the returnValue is true, else is false
				returnValue = result > 0;
				break;
			}
		}

		return returnValue;
	}

	/// <summary>
	/// True only when version1 is strictly lower, so a save already on the named version skips that
	/// block.
	/// </summary>
	private bool IsVersionSmaller(string _version1, string _version2)
	{
		return IsVersionGreater(_version2, _version1);
	}

	/// <summary>
	/// Turns "v.1.9.0_2" into [1,9,0,2] and "v.1.9" into [1,9,0]. The number after "_" is always
	/// appended as the last part, with 0 when there is none. A null, empty or "0" string gives [0],
	/// and any part that fails to parse becomes 0.
	/// </summary>
	private List<int> GetVersions(string _strVersion)
	{
		List<int> values = new List<int>();

		// if the version is empty or with zero value
		if (string.IsNullOrEmpty(_strVersion) || _strVersion == "0")
		{
			// return list with a single zero
			values.Add(0);
			return values;
		}

		try
		{
			// remove the "v." from string
			_strVersion = _strVersion.Replace("v.", string.Empty);
			// check if the version has a "_" for day in it
			string[] verDay = _strVersion.Split('_');
			// may have the updated day in the first or second char
			string strVer = verDay[0];
			// split the version numbers
			string[] strValues = strVer.Split('.');
			// for each value
			for (int i = 0; i < strValues.Length; i++)
			{
				// set initial value
				int value = 0;
				try
				{
					// convert string into int
					value = int.Parse(strValues[i]);
				}
				catch (System.Exception ex)
				{
					// zero value as error
					value = 0;
				}
				// add value into the list
				values.Add(value);
			}

			// make the same verification to the update day char
			int updateDay = 0;
			if (verDay.Length > 1)
			{
				try
				{
					updateDay = int.Parse(verDay[1]);
				}
				catch
				{
					updateDay = 0;
				}
			}
			else
			{
				updateDay = 0;
			}

			// add it to list
			values.Add(updateDay);
		}
		catch (System.Exception ex)
		{

		}
		// return version values
		return values;
	}

	/// <summary>
	/// Acts only when this unlock is for the given slot type. An empty slot gets two random
	/// candidates queued as a pending skill for the player to pick. A filled slot has its level
	/// forced to the unlock value, upward through LevelUpSkill and downward by writing the
	/// dictionary directly.
	/// </summary>
	private void FixSkill(FighterData _fighter, FighterManager.UnlockInfo.UnlockEntry _unlock,
		UnlockTypes _type, int _skillIndex, bool _passive)
	{
		if (_unlock.unlockType == _type)
		{
			string skillId = _fighter.GetSkillAtIndex(_skillIndex, _passive);
			// not existing skill, add it
			if (string.IsNullOrEmpty(skillId))
			{
				// The last argument of 2 is the number of candidates offered.
				SkillScriptableObject[] skills = FighterManager.Instance.GetRandomSkills(_passive, _fighter, 2, true);
				string[] skillsStrIds = new string[skills.Length];
				for (int i = 0; i < skills.Length; i++)
				{
					skillsStrIds[i] = skills[i].name;
				}
				GameFSM.gameData.AddPendingSkill(_fighter.id, skillsStrIds, _unlock.value);
			}
			else
			{
				// skill exists, verify level
				int level = _fighter.GetSkillLevel(skillId, _passive);
				if (level < _unlock.value)
				{
					// level up skill. Always level up to corresponding level
					_fighter.LevelUpSkill(skillId, _passive, _unlock.value);
				}
				else if(level > _unlock.value)
				{
					Dictionary<string, int> skillsDict = _fighter.GetSkillList(_passive);
					// Writes straight into the fighter's skill dictionary, which lowers the level
					// without going through a level-up.
					skillsDict[skillId] = _unlock.value;
				}
				// else, correct value
			}
		}
	}

	/// <summary>
	/// Removes every statue bonus that points to a building id that no longer exists. This covers
	/// the sculptor bonuses, the global statue bonuses and each building's own statue bonuses.
	/// </summary>
	private void FixBonuses(GameData _gamedData)
	{
        // World XP
		for (int i = 0; i < _gamedData.sculptorStatuesBonuses.Count; i++)
		{
			BonusData bonus = _gamedData.sculptorStatuesBonuses[i];
			string buildingId = bonus.buildingId;
			BuildingData building = _gamedData.GetBuilding(buildingId);
			// check if building exists
			if (building == null)
			{
				// remove bonus
				_gamedData.sculptorStatuesBonuses.RemoveAt(i);
				// Steps back after RemoveAt so the element that shifted into index i is checked.
				i--;
			}
		}

        // Buildings data
        foreach (KeyValuePair<BonusTypes, List<string>> bonusTypePair in _gamedData.globalStatueBonuses.bonuses)
        {
            for (int j = 0; j < bonusTypePair.Value.Count; j++)
            {
                string buildingId = bonusTypePair.Value[j];
                if(_gamedData.GetBuilding(buildingId) == null)
                {
                    bonusTypePair.Value.RemoveAt(j);
                    j--;
                }
            }
        }

		// check for all buildings
		foreach (KeyValuePair<string, BuildingData> buildingPair in _gamedData.GetAllBuildings())
		{
			foreach (KeyValuePair<BonusTypes, List<string>> bonusTypePair in buildingPair.Value.statuesBonuses.bonuses)
			{
				for (int j = 0; j < bonusTypePair.Value.Count; j++)
				{
					string buildingId = bonusTypePair.Value[j];
					BuildingData building = _gamedData.GetBuilding(buildingId);
					// check if building exists
					if (building == null)
					{
						// remove bonus
						bonusTypePair.Value.RemoveAt(j);
						j--;
					}
				}
			}
		}
	}

	private void FixSkinConfigsBecauseOfBandages()
	{
		foreach (FighterData fighter in GameFSM.gameData.fighters)
		{
			if (fighter.savableSkinConfig != null)
			{
				fighter.savableSkinConfig.colorBandage = fighter.savableSkinConfig.colorMask5;
			}
		}
	}

	/// <summary>
	/// City XP is rebuilt as the sum of the xpGain of every level a building has already completed.
	/// A level-3 building adds the gains of levels 0, 1 and 2. Prefabs that cannot be loaded or are
	/// disabled add nothing, and levels beyond the building's table are skipped.
	/// </summary>
	private void UpdateCityLevelByCurrentBuildingXP()
	{
		int cityXL = 0;
		// updato to new system
		foreach (KeyValuePair<string, BuildingData> building in GameFSM.gameData.buildings)
		{
			int buildingXp = 0;

			string buildingStrName = "Buildings/Logic/" + building.Value.originalPrefab;
			Building buildingRef = Resources.Load<Building>(buildingStrName);
			if (buildingRef == null)
			{
				continue;
			}
			if (!buildingRef.enabled)
			{
				continue;
			}
			for (int j = 0; j < building.Value.level; j++)
			{
				if (j >= buildingRef.buildTaskProperty.levels.Length)
				{
					continue;
				}
				buildingXp += buildingRef.buildTaskProperty.levels[j].xpGain;
			}
			cityXL += buildingXp; 
		}

		// sets new xp
		GameFSM.userSaveGame.GetUserInfo().OverrideXpOLD(cityXL);
		GameFSM.userSaveGame.GetUserInfo().OverrideXp(cityXL);

		// sets new level
		int level = CityManager.GetCityLevel();
		GameFSM.userSaveGame.GetUserInfo().OverrideLevelOLD(level);
		GameFSM.userSaveGame.GetUserInfo().OverrideLevel(level);
	}

	/// <summary>
	/// Keeps the player's relative position inside the division. A player halfway between the fall
	/// and ascend thresholds under oldLeagueEvent lands halfway in the new division. With fall 100,
	/// ascend 300 and progress 0.5, the new fame is 200.
	/// </summary>
	public void ChangeFameAfterClansUpdate()
	{
		UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();
		// The value is compared with GetMaxDivisions, so being in the last division means the
		// division equals that count.
		int currentDivision = userInfo.GetDivision(true);
		// if the user currently on the last division
		if (currentDivision == newLeagueEvent.GetMaxDivisions())
		{
			// the fame will always be saved in the last division in the new version
			// no need for operations, but if the fame is higher than the old one, 
			// clamp with the fame cap value
			int fameClampOldLeagueEvent = GameFSM.Instance.GameVars.fameClampLeagueEvent;
			if(userInfo.GetFame() > fameClampOldLeagueEvent)
			{
				userInfo.OverrideFameOLD(fameClampOldLeagueEvent);
				userInfo.OverrideFame(fameClampOldLeagueEvent);
			}
		}
		else
		{
			// else, it is in a unknown division
			// make the adaptation and convert the fame value to the new information
			float divisionProgress = 0.0f;
			// Without an old league event the progress stays 0, which puts the fame at the new
			// division's fall threshold.
			if (oldLeagueEvent != null)
			{
				LeagueEvent.DivisionInfo oldDivisionInfo = oldLeagueEvent.GetDivisionInfoAtIndex(currentDivision);
				divisionProgress = oldDivisionInfo.GetDivisionProgress(userInfo.GetFame());
			}
			// Clamped so fame from outside the old band still maps inside the new band.
			divisionProgress = Mathf.Clamp01(divisionProgress);

			// add the division information to the new fame
			LeagueEvent.DivisionInfo newDivisionInfo = newLeagueEvent.GetDivisionInfoAtIndex(currentDivision);
			// converts the old fame value into the new one
			int newFame = (int)Mathf.Lerp(newDivisionInfo.fameToFallDivision, newDivisionInfo.fameToAscendDivision, divisionProgress);
			// do not allow negative values
			newFame = Mathf.Max(0, newFame);

			userInfo.OverrideFameOLD(newFame);
			userInfo.OverrideFame(newFame);
		}
	}

	private void RemoveTrainingLostTasks()
	{
		// removes unexisting tasks
        Dictionary<string, Reborn.TaskManaging.Task<TaskTypes>> tasksActive = GameFSM.gameData.taskSaveGame.activeTasks;
		RemoveTrainingLostTasks(tasksActive);
        Dictionary<string, Reborn.TaskManaging.Task<TaskTypes>> tasksComplete = GameFSM.gameData.taskSaveGame.completedTasks;
		RemoveTrainingLostTasks(tasksComplete);
	}

	/// <summary>
	/// Ids are collected first because removing from a Dictionary during foreach throws. Each
	/// fighter targeted by a removed training-loss task has its lost training reset.
	/// </summary>
	private void RemoveTrainingLostTasks(Dictionary<string, Reborn.TaskManaging.Task<TaskTypes>> _tasks)
	{
        Dictionary<string, Reborn.TaskManaging.Task<TaskTypes>> tasks = _tasks;
		List<string> idsToRemove = new List<string>();

		// removes unexisting tasks
		foreach (var pair in tasks)
		{
			Reborn.TaskManaging.Task<TaskTypes> task = pair.Value;
			// only the training task matters here
			if (task.type == TaskTypes.TRAINING_LOSS)
			{
				idsToRemove.Add(task.GetId());
				string targetId = task.targetId;
				FighterData fighter = GameFSM.gameData.GetFighter(targetId);
				if (fighter != null)
				{
					FighterManager.Instance.ResetTrainingLost(fighter);
				}
			}
		}

		for (int i = 0; i < idsToRemove.Count; i++)
		{
			_tasks.Remove(idsToRemove[i]);
		}
	}

    /// <summary>
    /// Copies colour 1 over colour 2 for hair or beard styles whose names contain one of the listed
    /// numbers. The number lists are specific to each style family.
    /// </summary>
    private void FixHairBearColors()
    {
        for(int i = 0; i < GameFSM.gameData.fighters.Count; ++i)
        {
            FighterData fighter = GameFSM.gameData.fighters[i];
            SkinManager.SavableSkinConfig skinConfig = fighter.savableSkinConfig;
            if (skinConfig == null)
                continue;

            if (string.IsNullOrEmpty(skinConfig.hairName))
                continue;

            if(skinConfig.hairName.Contains("Dumb") )
            {
                FixColorsOfHairOrBeard(skinConfig, new string[]{"3", "4", "5", "6" }, true);
                FixColorsOfHairOrBeard(skinConfig, new string[] { "3", "4", "5"}, false) ;
            }
            else if(skinConfig.hairName.Contains("Girl") )
            {
                FixColorsOfHairOrBeard(skinConfig, new string[]{"1", "6", "7", "8", "11" }, true);
            }

            if(skinConfig.hairName.Contains("Hulk") )
            {
                FixColorsOfHairOrBeard(skinConfig, new string[] {"1", "3", "4","5", "6" }, true);
                FixColorsOfHairOrBeard(skinConfig, new string[] { "1", "3", "4", "5", "6" }, false);
            }

            if(skinConfig.hairName.Contains("Nigger") )
            {
                FixColorsOfHairOrBeard(skinConfig, new string[] { "4","6" }, true);
                FixColorsOfHairOrBeard(skinConfig, new string[] { "1","2", "3","5" }, false);
            }

            if (skinConfig.hairName.Contains("OneHandFemaleMisc") )
            {
                FixColorsOfHairOrBeard(skinConfig, new string[] { "1", "2","4","5" }, true);
            }

            if(skinConfig.hairName.Contains("Normal") )
            {
                FixColorsOfHairOrBeard(skinConfig, new string[] { "3", "6","7" }, true);
            }
        }
    }

    private void FixColorsOfHairOrBeard(SkinManager.SavableSkinConfig skinConfig, string[] changeThis, bool isHair)
    {
        string nameHairBeard = string.Empty;
        if (isHair)
            nameHairBeard = skinConfig.hairName;
        else
            nameHairBeard = skinConfig.beardName;

        // The match is on substrings, so "1" also matches names that contain "11".
        bool shouldChange = false;
        foreach(string str in changeThis)
        {
            if(nameHairBeard.Contains(str))
            {
                shouldChange = true;
                break;
            }
        }

        if(shouldChange)
        {
            if(isHair)
            {
                skinConfig.hairColor2 = skinConfig.hairColor1;
            }
            else
            {
                skinConfig.beardColor2 = skinConfig.beardColor1;
            }
        }
    }
}

/*
 * Turns a single-player event deserialized from the server into playable match objects.
 * ConfigureEvent calls ConfigureDates and CountAndSetConsecutiveStages on the event before reading
 * any stage, then builds one SinglePlayerEventMatch per chained stage. Each match gets the shared
 * base settings first and then random-mode or rounds-mode combat setup, which loads loot tables,
 * combat, trap, fighter, skin and curve assets from Resources. A failure does not stop the build:
 * each step ANDs into a success flag, missing assets fall back to defaults or null, and the
 * chained matches are marked configured only when every step succeeded.
 */
using GladiatorManager.Enums;
using UnityEngine;
using System.Collections.Generic;
using System;

public class SinglePlayerEventConfigurator : ScriptableObject
{
	/// <summary>
	/// Resource folder prefixes. Each is prepended to an asset name unless the matching absolute
	/// flag is true; for example, a loot table "Foo" loads from "LootTables/InitialTable/Foo".
	/// </summary>
	private static readonly string LOOT_TABLES_RESOURCES_FOLDER = "LootTables/InitialTable/";
	private static readonly string COMBAT_PRESETS_RESOURCES_FOLDER = "CombatPresets/Events/";
	private static readonly string TRAPS_PRESETS_RESOURCES_FOLDER = "TrapPresets/";
	private static readonly string FIGHTER_PRESETS_RESOURCES_FOLDER = "FighterPresetsForEvents/";
	private static readonly string SKIN_CONFIGS_RESOURCES_FOLDER = "SkinColorConfigs/Events/";
	/// <summary>
	/// Difficulty curves have no absolute flag, so this prefix is always used.
	/// </summary>
	private static readonly string DIFFICULTY_CURVE_RESOURCES_FOLDER = "Matches/RoundMatches/";

	/// <summary>
	/// Name used to find the HQ building, whose level decides which fighter class restrictions stay
	/// in effect.
	/// </summary>
	private static readonly string HQ_BUILDING_NAME = "Headquarters";
	private static readonly int DEFAULT_FIGHTERS_QUANTITY = 3;

	/// <summary>
	/// Fallback loot table. It is used when a custom start table fails to load, and as the only
	/// start table when a stage lists none.
	/// </summary>
	public GameObject defaultTable;
	[Tooltip("Curve used by round matches if none is specified")]
	public CurveScriptableObject defaultDifficultyCurveForRonds;

	/// <summary>
	/// When true, the asset name is used as the whole Resources path and the folder constant is not
	/// prepended.
	/// </summary>
	public bool absoluteLootTablesFolder = false;
	public bool absoluteCombatresetsFolder = false;
	public bool absoluteTrapPresetsFolder = false;
	public bool absoluteFighterPresetsFolder = false;
	public bool absoluteSkinConfigsfolder = false;

	public SerializableSinglePlayerEvent serializableEventTemplate = new SerializableSinglePlayerEvent();

	/// <summary>
	/// Calculates and configures stages using the information serialized from the server to produce chainMatchmeta information. Use this method
	/// right after having recieved event data from the server, before serializing it and after deserialization.
	/// </summary>
	/// <returns>returns false if some error ocurred while configuring the event</returns>
	public bool ConfigureEvent (SerializableSinglePlayerEvent _singlePlayerEvent, int _hqLevel)
	{
		// Starts true and is only ever ANDed downward. One failing stage makes the event report
		// failure, but the remaining stages are still built.
		bool configurationSuccessful = true;

		_singlePlayerEvent.ConfigureDates();
		_singlePlayerEvent.chainedMatches.CountAndSetConsecutiveStages();

		// The array is sized to the stage count so that configuredBaseMatches[i] always lines up
		// with stages[i].
		int chainedStagesCount = _singlePlayerEvent.chainedMatches.GetStagesCount(false, 99999);
		_singlePlayerEvent.chainedMatches.configuredBaseMatches = new BaseMatch[chainedStagesCount];

		for (int i = 0; i < chainedStagesCount; i ++)
		{
			SerializableChainedMatch.Stage currentServerStage = _singlePlayerEvent.chainedMatches.stages[i];
			SinglePlayerEventMatch chainedMatch = null;

			bool matchCreationSuccessful = true;

			switch (currentServerStage.matchMode)
			{
				// DEFAULT is rewritten to RANDOM on the stage itself before building.
				// ConfigureBaseMatch copies the mode from the stage, so the stage and its match
				// both read RANDOM.
				case MatchMode.DEFAULT:
					currentServerStage.matchMode = MatchMode.RANDOM;
					chainedMatch = CreateAndConfigureRandomMatch(_singlePlayerEvent, currentServerStage, i, _hqLevel, out matchCreationSuccessful);
					break;

				case MatchMode.RANDOM:
					chainedMatch = CreateAndConfigureRandomMatch(_singlePlayerEvent, currentServerStage, i, _hqLevel, out matchCreationSuccessful);
					break;
		
				// All three round modes share one builder. ConfigureRoundsMatch reads the copied
				// mode to switch on survival or infinite rounds.
				case MatchMode.ROUNDS:
					chainedMatch = CreateAndConfigureRoundsMatch(_singlePlayerEvent, currentServerStage, i, _hqLevel, out matchCreationSuccessful);
					break;

				case MatchMode.ROUNDS_SURVIVAL:
					chainedMatch = CreateAndConfigureRoundsMatch(_singlePlayerEvent, currentServerStage, i, _hqLevel, out matchCreationSuccessful);
					break;

				case MatchMode.ROUNDS_HORDE:
					chainedMatch = CreateAndConfigureRoundsMatch(_singlePlayerEvent, currentServerStage, i, _hqLevel, out matchCreationSuccessful);
					break;

				// An unknown mode leaves chainedMatch null. That null is stored in the array, and
				// it does not count as a failure because matchCreationSuccessful stays true.
				default:
					break;
			}

			if (chainedMatch != null)
			{
				chainedMatch.type = MatchTypes.SINGLE_PLAYER_EVENT;
			}

			configurationSuccessful = configurationSuccessful && matchCreationSuccessful;

			_singlePlayerEvent.chainedMatches.configuredBaseMatches[i] = chainedMatch;
		}

		// Only full success sets IsConfigured. This method never sets it back to false, so an
		// earlier true value is kept after a failed run.
		if (configurationSuccessful)
		{
			_singlePlayerEvent.chainedMatches.IsConfigured = true;
		}

		return configurationSuccessful;
	}

	/// <summary>
	/// Both steps always run, even when the base step fails. Base config must come first because
	/// ConfigureRandomMatch multiplies the powerModifier it sets.
	/// </summary>
	private SinglePlayerEventMatch CreateAndConfigureRandomMatch (SerializableSinglePlayerEvent _singlePlayerEvent, SerializableChainedMatch.Stage _stage, int _stageIndex, int _hqLevel, out bool _creationSuccessful)
	{
		SinglePlayerEventMatch newMatch = CreateSinglePlayerEventMatch(_singlePlayerEvent, _stageIndex, _stage);

		bool matchBaseConfigSuccessful = ConfigureBaseMatch(_singlePlayerEvent, newMatch, _stage, _stageIndex);
		bool randomMatchConfigSuccessful = ConfigureRandomMatch(newMatch, _stage, _singlePlayerEvent.eventSkinColorOverride, _hqLevel);

		_creationSuccessful = matchBaseConfigSuccessful && randomMatchConfigSuccessful;

		return newMatch;
	}

	/// <summary>
	/// Base config must come first here too: ConfigureRoundsMatch decides survival or horde from
	/// the mode that ConfigureBaseMatch copied onto the match.
	/// </summary>
	private SinglePlayerEventMatch CreateAndConfigureRoundsMatch (SerializableSinglePlayerEvent _singlePlayerEvent, SerializableChainedMatch.Stage _stage, int _stageIndex, int _hqLevel, out bool _creationSuccessful)
	{
		SinglePlayerEventMatch newMatch = CreateSinglePlayerEventMatch(_singlePlayerEvent, _stageIndex, _stage);

		bool matchBaseConfigSuccessful = ConfigureBaseMatch(_singlePlayerEvent, newMatch, _stage, _stageIndex);
		bool roundsMatchConfigSuccessful = ConfigureRoundsMatch(newMatch, _stage, _singlePlayerEvent.eventSkinColorOverride, _hqLevel);

		_creationSuccessful = matchBaseConfigSuccessful && roundsMatchConfigSuccessful;

		return newMatch;
	}

	/// <summary>
	/// Applies the settings shared by every match mode. It returns false only when a custom loot
	/// table fails to load.
	/// </summary>
	private bool ConfigureBaseMatch (SerializableSinglePlayerEvent _singlePlayerEvent, SinglePlayerEventMatch _spEventMatch, SerializableChainedMatch.Stage _stage, int _stageIndex)
	{
		bool configurationSuccessful = true;

		_spEventMatch.type = MatchTypes.SINGLE_PLAYER_EVENT;
		_spEventMatch.mode = _stage.matchMode;
		
		_spEventMatch.costsArray = new BaseMatch.CostsArray[0];
		_spEventMatch.randomRewards = new List<RandomReward.RandomRewardArray>();
		
		// Builds one start table per custom loot table name. A name that fails to load is replaced
		// by defaultTable, but it still marks the stage as failed.
		_spEventMatch.customStartTable = new RandomReward[_stage.customLootTables.Length];
		for (int i = 0; i < _stage.customLootTables.Length; i ++)
		{
			GameObject spEventLootTable = LoadRandomRewardLootTable(_stage.customLootTables[i]);
			configurationSuccessful = configurationSuccessful && spEventLootTable != null;
				
			if (spEventLootTable == null)
			{
				spEventLootTable = defaultTable;
			}

			_spEventMatch.customStartTable[i] = new RandomReward();
			_spEventMatch.customStartTable[i].table = spEventLootTable;
		}
			
		if (_spEventMatch.customStartTable.Length == 0)
		{
			_spEventMatch.customStartTable = new RandomReward[1]; 							// If there are no customStartTables, then use the default one
			_spEventMatch.customStartTable[0] = new RandomReward();
			_spEventMatch.customStartTable[0].table = defaultTable;
		}
		
		_spEventMatch.fixedRewards = new List<RewardCollection.FixedRewardArray>();
		
		// Leaves fighterClassRestrictions untouched when neither the stage nor the event defines
		// any.
		ConfigureFighterRestrictions(ref _spEventMatch, _singlePlayerEvent, _stage);
		
		_spEventMatch.scene = _stage.scene;
		_spEventMatch.canSurrender = true;
		_spEventMatch.multiChestsRewardProbability = 1f;
		_spEventMatch.skillsAIDifficultyForEnemy = _stage.aiSkillsDifficulty;
		
		_spEventMatch.returnMoney = true;
		_spEventMatch.recordReplay = false;
		_spEventMatch.canChangeCombatSpeed = true;

        	_spEventMatch.useDifficultyBalance = _stage.useDifficultyBalance;
        	_spEventMatch.difficultyBalance = _stage.difficultyBalance;

		// Stage and event modifiers multiply, while extra loot levels add. For example, 1.2 × 1.5
		// gives a power modifier of 1.8, and 2 + 1 gives 3 extra loot levels.
		float powerMod = _stage.powerTweakModifier * _singlePlayerEvent.chainedMatches.powerTweakModifier;
		int extraLoot = _stage.extraLootForFixedRewards + _singlePlayerEvent.chainedMatches.extraLootForFixedRewards;

		_spEventMatch.powerModifier = powerMod;
		_spEventMatch.extraFixedRewardsLootMetaLevel = extraLoot;
		_spEventMatch.stageIndex = _stageIndex;

		return configurationSuccessful;
	}

	/// <summary>
	/// Random mode uses a single combat. The enemy preset comes from the stage's first combat,
	/// which may carry a named preset, per-fighter overrides, or both.
	/// </summary>
	private bool ConfigureRandomMatch (SinglePlayerEventMatch _singlePlayerEventMatch, SerializableChainedMatch.Stage _stage, string _eventSkinColorConfigOverride, int _hqLevel)
	{
		bool configurationSuccessful = true;

		// A fresh combat mode instance is created for each match, so matches never share one.
		RandomCombatMode randomCombatMode = ScriptableObject.CreateInstance<RandomCombatMode>();
		_singlePlayerEventMatch.combatModeSO = randomCombatMode;

		SerializableChainedMatch.StageCombat currentCombat = null;
		// Only the first combat entry is used; any further combats in a random stage are ignored.
		if (_stage.combats != null && _stage.combats.Length > 0)
		{
			currentCombat = _stage.combats[0];
		}

		string combatLevelPresetName = null;
		SerializableChainedMatch.StageFighter[] stageFighters = null;
		if (currentCombat != null)
		{
			combatLevelPresetName = currentCombat.combatPreset;
			// An empty fighter array is passed on as null.
			if (currentCombat.stageFighters != null && currentCombat.stageFighters.Length > 0)
			{
				stageFighters = currentCombat.stageFighters;
			}
		}

		// Check if we can find a skin config color override
		string skinColorConfigOverride = null;
		// Skin override priority is combat, then stage, then event, and an empty string falls
		// through to the next level. For example, combat "", stage "A" and event "B" resolve to
		// "A".
		if (currentCombat != null && !string.IsNullOrEmpty(currentCombat.combatSkinConfigColorOverride))
		{
			skinColorConfigOverride = currentCombat.combatSkinConfigColorOverride;
		}
		else if (!string.IsNullOrEmpty(_stage.stageSkinConfigColorOverride))
		{
			skinColorConfigOverride = _stage.stageSkinConfigColorOverride;
		}
		else if (!string.IsNullOrEmpty(_eventSkinColorConfigOverride))
		{
			skinColorConfigOverride = _eventSkinColorConfigOverride;
		}

		// Create and load the fighter placement for this random combat
		bool combatPresetConfigSuccessful = true;
		// With no preset name and no fighters, the enemy preset is null while the success flag
		// stays true.
		CombatLevelPreset enemiesCombatLevelPreset = LoadAndConfigureCombatLevelPreset(stageFighters, combatLevelPresetName, skinColorConfigOverride, out combatPresetConfigSuccessful);
		randomCombatMode.enemiesPreset = enemiesCombatLevelPreset;
		
		configurationSuccessful = configurationSuccessful && combatPresetConfigSuccessful;
		
		// Holds at most one trap preset. If it fails to load, null is stored and the stage counts
		// as failed.
		if(!string.IsNullOrEmpty (_stage.trapPreset))
		{
			randomCombatMode.trapsPresets = new ScenarioTrapPreset[1];
			ScenarioTrapPreset stageTrapPreset = LoadTrapPreset(_stage.trapPreset);
			configurationSuccessful = configurationSuccessful && stageTrapPreset != null;

			randomCombatMode.trapsPresets[0] = stageTrapPreset;
	
			if (stageTrapPreset != null)
			{
				// Compatibility is checked only when the trap preset loaded. An incompatible pair
				// fails the stage but is still assigned.
				bool candidateDataCompatible = CombatLevelPreset.CheckCompatibility(randomCombatMode.enemiesPreset, stageTrapPreset);
				if (!candidateDataCompatible)
				{
					configurationSuccessful = false;
				}
			}
		}
		
		// Looks up a multiplier by sequence length, HQ level and position in the sequence. The
		// values 0 and -1 are skipped, so a base modifier of 1.8 with a table value of 1.1 becomes
		// 1.98, while -1 leaves it at 1.8.
		float powerMod = ConsecutiveMatchesTables.Instance.GetMatchDifficultyModifier(_stage.consecutiveStages, _hqLevel, _stage.indexInSequence);
		if (powerMod != 0f && powerMod != -1f)
		{
			_singlePlayerEventMatch.powerModifier *= powerMod;
		}

		return configurationSuccessful;
	}

	/// <summary>
	/// Builds one round per stage combat, each with its own enemy preset and power and loot tweaks,
	/// then attaches a difficulty curve.
	/// </summary>
	private bool ConfigureRoundsMatch(SinglePlayerEventMatch _singlePlayerEventMatch, SerializableChainedMatch.Stage _stage, string _eventSkinColorConfigOverride, int _hqLevel)
	{
		bool configurationSuccessful = true;

		RoundsCombatMode roundsCombatMode = ScriptableObject.CreateInstance<RoundsCombatMode>();
		_singlePlayerEventMatch.combatModeSO = roundsCombatMode;
		
		if(!string.IsNullOrEmpty (_stage.trapPreset))
		{
			// Unlike random mode, the trap preset is not checked for compatibility with any enemy
			// preset here.
			roundsCombatMode.trapsPresets = new ScenarioTrapPreset[1];
			ScenarioTrapPreset stageTrapPreset = LoadTrapPreset(_stage.trapPreset);
			roundsCombatMode.trapsPresets[0] = stageTrapPreset;
	
			configurationSuccessful = configurationSuccessful && stageTrapPreset != null;
		}

        // Reads the mode that ConfigureBaseMatch copied from the stage.
        if (_singlePlayerEventMatch.mode == MatchMode.ROUNDS_SURVIVAL)
        {
            roundsCombatMode.survival = true;
        }
        else if (_singlePlayerEventMatch.mode == MatchMode.ROUNDS_HORDE)
        {
            roundsCombatMode.infinite = true;
        }

		// Each combat becomes one round. With no combats, the rounds array is never created; that
		// counts as a failure only for plain ROUNDS, because survival and horde accept it.
		int numRounds = 0;
		if (_stage.combats != null && _stage.combats.Length > 0)
		{
			numRounds = _stage.combats.Length;
			roundsCombatMode.rounds = new RoundParameters[numRounds];
		}
		else if (!roundsCombatMode.survival && !roundsCombatMode.infinite)
		{
			configurationSuccessful = false;
		}

		for (int roundIndex = 0; roundIndex < numRounds; roundIndex ++)
		{
			SerializableChainedMatch.StageCombat currentServerRound = _stage.combats[roundIndex];

			string combatLevelPresetName = currentServerRound.combatPreset;
		
			// Check if we can find a skin config color override
			string skinColorConfigOverride = null;
			if (currentServerRound != null && !string.IsNullOrEmpty(currentServerRound.combatSkinConfigColorOverride))
			{
				skinColorConfigOverride = currentServerRound.combatSkinConfigColorOverride;
			}
			else if (!string.IsNullOrEmpty(_stage.stageSkinConfigColorOverride))
			{
				skinColorConfigOverride = _stage.stageSkinConfigColorOverride;
			}
			else if (!string.IsNullOrEmpty(_eventSkinColorConfigOverride))
			{
				skinColorConfigOverride = _eventSkinColorConfigOverride;
			}

			bool combatPresetConfigSuccessful = true;

			SerializableChainedMatch.StageFighter[] stageFighters = currentServerRound.stageFighters;
			
			CombatLevelPreset enemiesCombatLevelPreset = LoadAndConfigureCombatLevelPreset(stageFighters, combatLevelPresetName, skinColorConfigOverride, out combatPresetConfigSuccessful);
			
			// The loop stops at the first round whose preset fails. Later entries in rounds are
			// left null.
			if (!combatPresetConfigSuccessful)
			{
				configurationSuccessful = false;
				break;
			}
			
			roundsCombatMode.rounds[roundIndex] = new RoundParameters();
			roundsCombatMode.rounds[roundIndex].enemiesPreset = enemiesCombatLevelPreset;
			roundsCombatMode.rounds[roundIndex].powerTweakModifier = currentServerRound.powerTweakModifier;
			
			// A zero tweak is treated as 1 so that an unset value does not cancel the round's
			// power. For example, 0 becomes 1, and a table value of 1.2 then gives 1.2.
			if (roundsCombatMode.rounds[roundIndex].powerTweakModifier == 0f)
			{
				roundsCombatMode.rounds[roundIndex].powerTweakModifier = 1f;
			}

			// Unlike random mode, the lookup uses the round count and the round index rather than
			// the stage's consecutiveStages and indexInSequence.
			float powerMod = ConsecutiveMatchesTables.Instance.GetMatchDifficultyModifier(numRounds, _hqLevel, roundIndex);
			
			if (powerMod != 0f && powerMod != -1f)
			{
				roundsCombatMode.rounds[roundIndex].powerTweakModifier *= powerMod;
			}

			roundsCombatMode.rounds[roundIndex].extraLootForFixedRewards = currentServerRound.lootTweakModifier;
		}

		CurveScriptableObject difficultyCurve = null;
		// A named curve is loaded from the round-matches folder, and a failed load leaves the
		// curve null and fails the stage. With no name, defaultDifficultyCurveForRonds is used.
		if (!string.IsNullOrEmpty(_stage.roundsDifficultyCurve))
		{
			difficultyCurve = LoadDifficultyCurveForRounds(_stage.roundsDifficultyCurve);

			if (difficultyCurve == null)
			{
				configurationSuccessful = false;
			}
		}
		else
		{
			difficultyCurve = defaultDifficultyCurveForRonds;
		}
		
		roundsCombatMode.difficultyCurve = difficultyCurve;
		
		// Rounds matches hand out fixed rewards even when the player loses.
		_singlePlayerEventMatch.giveFixedRewardsWhenLose = true;

		return configurationSuccessful;
	}

	/// <summary>
	/// Returns an enemy preset, either a copy of a named asset or one built from the stage
	/// fighters. It then applies per-fighter overrides and skin overrides position by position. Any
	/// asset that fails to load clears _configurationSuccessful, but the partly configured preset
	/// is still returned.
	/// </summary>
	private CombatLevelPreset LoadAndConfigureCombatLevelPreset (	SerializableChainedMatch.StageFighter[] _stageFighters, 
																	string _stageCombatPreset, 
																	string _stageSkinConfigOverride, 
																	out bool _configurationSuccessful)
	{
		CombatLevelPreset combatLevelPreset = null;

		_configurationSuccessful = true;
		// If there was a CombatLevelPreset specified try to load and use it
		if (!string.IsNullOrEmpty(_stageCombatPreset))
		{
			// Returns an instantiated copy, so the per-fighter edits below never touch the shared
			// asset.
			combatLevelPreset = LoadAndCopyCombatLevelPreset(_stageCombatPreset);
			
			_configurationSuccessful = _configurationSuccessful && combatLevelPreset != null;
		}
		
		// If there was specified no CombatLevelPreset, try to construct one form this serializableMatch.StageFighter information
		int fightersCount = 0;
		// A dynamic preset is built whenever no named preset loaded, including when a named one
		// failed. In that case the success flag stays false.
		if (combatLevelPreset == null && _stageFighters != null && _stageFighters.Length > 0)
		{
			combatLevelPreset = ScriptableObject.CreateInstance<CombatLevelPreset>();
			combatLevelPreset.name = "DynamicallyCreated_CombatLevelPreset";

			// Inside this branch _stageFighters is non-null, so fightersCount equals its length.
			fightersCount = _stageFighters == null ? DEFAULT_FIGHTERS_QUANTITY : _stageFighters.Length;

			combatLevelPreset.fighterPositions = new List<CombatLevelPreset.FighterPosition>();
			for (int i = 0; i < fightersCount; i ++)
			{
				combatLevelPreset.fighterPositions.Add(new CombatLevelPreset.FighterPosition());
				// Every generated position starts with type ALL. A stage fighter may override this
				// below.
				combatLevelPreset.fighterPositions[i].type = FighterTypes.ALL;

				// If there was a skinColorConfigOverride defined try to load it. If loading fails, mark configuration as not successful
				if(!string.IsNullOrEmpty(_stageSkinConfigOverride))
				{
					SkinConfigScriptableObject skinConfigOverrideSO = LoadSkinConfigForColorOverride(_stageSkinConfigOverride);

					combatLevelPreset.fighterPositions[i].skinColorConfigOverride = skinConfigOverrideSO;

					_configurationSuccessful = _configurationSuccessful && skinConfigOverrideSO != null;
				}
			}
			// Positions are not fixed for a generated preset.
			combatLevelPreset.randomPositions = true; 
		}
		else if(combatLevelPreset != null)
		{
			// For a loaded preset, the count comes from its own positions.
			fightersCount = combatLevelPreset.fighterPositions.Count;
		}

		// Check if the fighters in this position need to be customized
		for (int i = 0; i < fightersCount; i ++)
		{
			// Runs over every position of either kind of preset. With no preset at all,
			// fightersCount is 0 and null is returned.
			CombatLevelPreset.FighterPosition currentFighterPosition = combatLevelPreset.fighterPositions[i];
			
			SerializableChainedMatch.StageFighter stageFighter = null;
			// Stage fighter i applies to position i only if it exists and has
			// useThisAndNotFromPreset set. Stage fighters beyond the number of positions are
			// ignored.
			if (_stageFighters != null && _stageFighters.Length > i && _stageFighters[i].useThisAndNotFromPreset)
			{
				stageFighter = _stageFighters[i]; 							// This has a one to one correspondence with fighters and stage fighters
				if (stageFighter.overrideFighterPreset)
				{
					FighterPresetSO fighterPresetSO = null;
					if (!string.IsNullOrEmpty(stageFighter.fighterPreset))
					{
						fighterPresetSO = LoadFighterPreset(stageFighter.fighterPreset);
					}
					// An override with an empty name or a failed load marks failure and keeps the
					// preset's own fighter preset.
					_configurationSuccessful = _configurationSuccessful && fighterPresetSO != null;

					if (fighterPresetSO != null)
					{
						currentFighterPosition.fighterPreset = fighterPresetSO;
					}
				}

				if (stageFighter.overrideFighterType)
				{
					currentFighterPosition.type = stageFighter.fighterTypeOverride;
				}
					
				if (stageFighter.overrideIsABoss)
				{
					currentFighterPosition.isBoss = stageFighter.isBoss;
				}
					
				if (stageFighter.overrideScale)
				{
					currentFighterPosition.fighterScale = stageFighter.scaleOverride;
				}
					
				// Replaces the whole skill array with one slot per name. An empty name leaves its
				// slot null and marks failure.
				if (stageFighter.overrideActiveSkills && stageFighter.activeSkillsOverride != null && stageFighter.activeSkillsOverride.Length > 0)
				{
					currentFighterPosition.activeSkills = new ActiveSkillSO.ActiveSkillSOSerializable[stageFighter.activeSkillsOverride.Length];
					
					for (int j = 0; j < stageFighter.activeSkillsOverride.Length; j ++)
					{
						string skillName = stageFighter.activeSkillsOverride[j];
						if (string.IsNullOrEmpty(skillName))
						{
							_configurationSuccessful = false;
							continue;
						}
						
						currentFighterPosition.activeSkills[j] = new ActiveSkillSO.ActiveSkillSOSerializable();
						
						// The "as" cast yields null for a skill of the wrong type, which counts as
						// failure. The passive branch below uses a direct cast, which throws
						// instead.
						ActiveSkillSO skillSO = FighterManager.Instance.LoadSkill(skillName, false) as ActiveSkillSO;
						_configurationSuccessful = _configurationSuccessful && skillSO != null;

						currentFighterPosition.activeSkills[j].skill = skillSO;
						currentFighterPosition.activeSkills[j].skillLevel = -1;
					}
				}
					
				if (stageFighter.overridePassiveSkills && stageFighter.passiveSkillsOverride != null && stageFighter.passiveSkillsOverride.Length > 0)
				{
					currentFighterPosition.passiveSkills = new PassiveSkillSO.PassiveSkillSOSerializable[stageFighter.passiveSkillsOverride.Length];
					for (int j = 0; j < stageFighter.passiveSkillsOverride.Length; j ++)
					{
						string skillName = stageFighter.passiveSkillsOverride[j];
						if (string.IsNullOrEmpty(skillName))
						{
							_configurationSuccessful = false;
							continue;
						}
						
						currentFighterPosition.passiveSkills[j] = new PassiveSkillSO.PassiveSkillSOSerializable();
						
						PassiveSkillSO skillSO = (PassiveSkillSO) FighterManager.Instance.LoadSkill(skillName, true);
						_configurationSuccessful = _configurationSuccessful && skillSO != null;

						currentFighterPosition.passiveSkills[j].skill = skillSO;
						currentFighterPosition.passiveSkills[j].skillLevel = -1;
					}
				}
					
				if (stageFighter.overrideName && !string.IsNullOrEmpty(stageFighter.nameOverride))
				{
					currentFighterPosition.nameOverride = stageFighter.nameOverride;
				}
			}
				
			// Check if we can find a skin config color override
			string skinColorConfigOverride = null;
			// A per-fighter override wins over the stage-level value. The caller has already
			// resolved that value from combat, then stage, then event.
			if (stageFighter != null && stageFighter.overrideSkinColorConfig && !string.IsNullOrEmpty(stageFighter.skinConfigColorOverride))
			{
				skinColorConfigOverride = stageFighter.skinConfigColorOverride;
			}
			else if (!string.IsNullOrEmpty(_stageSkinConfigOverride))
			{
				skinColorConfigOverride = _stageSkinConfigOverride;
			} 

			if(!string.IsNullOrEmpty(skinColorConfigOverride))
			{
			
				// A failed load stores null, replacing any skin override the preset position
				// already had.
				currentFighterPosition.skinColorConfigOverride = LoadSkinConfigForColorOverride(skinColorConfigOverride);
				
				_configurationSuccessful = _configurationSuccessful && currentFighterPosition.skinColorConfigOverride != null;
			}
		}

		return combatLevelPreset;
	}
	/// <summary>
	/// Resources.Load returns null when nothing exists at the path. Callers treat that null as a
	/// failed load.
	/// </summary>
	public GameObject LoadRandomRewardLootTable (string _tableName)
	{
		GameObject lootTable = null;

		string path = null;
		if (absoluteLootTablesFolder)
		{
			path = string.Format("{0}", _tableName);
		}
		else
		{
			path = string.Format("{0}{1}", LOOT_TABLES_RESOURCES_FOLDER, _tableName);
		}
		
		lootTable = Resources.Load<GameObject>(path);

		return lootTable;
	}
	
	/// <summary>
	/// The loaded asset is cloned with Instantiate, so callers can edit the result without changing
	/// the project asset.
	/// </summary>
	public CombatLevelPreset LoadAndCopyCombatLevelPreset (string _combatLevelPresetName)
	{
		CombatLevelPreset combatLevelPreset = null;

		string path = null;
		if (absoluteCombatresetsFolder)
		{
			path = string.Format("{0}", _combatLevelPresetName);
		}
		else
		{
			path = string.Format("{0}{1}", COMBAT_PRESETS_RESOURCES_FOLDER, _combatLevelPresetName);
		}
		combatLevelPreset = Resources.Load <CombatLevelPreset>(path);
		
		if(combatLevelPreset != null)
		{
			combatLevelPreset = Instantiate<CombatLevelPreset>(combatLevelPreset);
		}

		return combatLevelPreset;
	}
	
	/// <summary>
	/// Returns the asset itself, not a copy, and null if it is not found.
	/// </summary>
	public ScenarioTrapPreset LoadTrapPreset (string _trapPresetName)
	{
		ScenarioTrapPreset trapPreset = null;

		string path = null;
		if (absoluteTrapPresetsFolder)
		{
			path = string.Format("{0}", _trapPresetName);
		}
		else
		{
			path = string.Format("{0}{1}", TRAPS_PRESETS_RESOURCES_FOLDER, _trapPresetName);
		}
		trapPreset = Resources.Load <ScenarioTrapPreset>(path);
		
		return trapPreset;
	}
	
	/// <summary>
	/// Returns the asset itself, not a copy, and null if it is not found.
	/// </summary>
	public FighterPresetSO LoadFighterPreset (string _fighterPresetName)
	{
		FighterPresetSO fighterPreset = null;

		string path = null;
		if (absoluteFighterPresetsFolder)
		{
			path = string.Format("{0}", _fighterPresetName);
		}
		else
		{
			path = string.Format("{0}{1}", FIGHTER_PRESETS_RESOURCES_FOLDER, _fighterPresetName);
		}
		fighterPreset = Resources.Load <FighterPresetSO>(path);

		return fighterPreset;
	}
	
	/// <summary>
	/// Called once per fighter position, so the same name may be loaded many times for one preset.
	/// </summary>
	public SkinConfigScriptableObject LoadSkinConfigForColorOverride (string _skinConfigPresetName)
	{
		SkinConfigScriptableObject skinConfigPreset = null;

		string path = null;
		if (absoluteSkinConfigsfolder)
		{
			path = string.Format("{0}", _skinConfigPresetName);
		}
		else
		{
			path = string.Format("{0}{1}", SKIN_CONFIGS_RESOURCES_FOLDER, _skinConfigPresetName);
		}
		skinConfigPreset = Resources.Load <SkinConfigScriptableObject> (path);
		
		return skinConfigPreset;
	}

	/// <summary>
	/// Always prefixes the round-matches folder; there is no absolute-path option.
	/// </summary>
	public CurveScriptableObject LoadDifficultyCurveForRounds(string _difficultyCurveName)
	{
		CurveScriptableObject difficultyCurve = null;

		string path = string.Format("{0}{1}", DIFFICULTY_CURVE_RESOURCES_FOLDER, _difficultyCurveName);
		difficultyCurve = Resources.Load<CurveScriptableObject>(path);

		return difficultyCurve;
	}

	/// <summary>
	/// Stage restrictions replace event restrictions entirely rather than merging with them.
	/// Specific fighter classes the player's HQ has not unlocked are dropped. Every remaining class
	/// that is not already listed is added with quantity 0.
	/// </summary>
	public void ConfigureFighterRestrictions(ref SinglePlayerEventMatch _baseMatch, SerializableSinglePlayerEvent _singlePlayerEvent, SerializableChainedMatch.Stage _stage)
	{
		FighterClassRestrictionsSV[] fighterRestrictions = null;

		// Fill out restrictions array. Stage restrictions have priority over event restrictions
		if (_stage.fighterClassRestrictions != null && _stage.fighterClassRestrictions.Length > 0)
		{
			fighterRestrictions = _stage.fighterClassRestrictions;
		}
		else if (_singlePlayerEvent.fighterClassRestrictions != null && _singlePlayerEvent.fighterClassRestrictions.Length > 0)
		{
			fighterRestrictions = _singlePlayerEvent.fighterClassRestrictions;
		}
		
		// With no restrictions at either level, the match keeps whatever restrictions it already
		// had.
		if (fighterRestrictions != null)
		{
			int hqLevel = 0;
			
			// The HQ level is read from game data, not from the _hqLevel passed to ConfigureEvent.
			// It is 0 if no HQ building is found.
			BuildingData[] hqBuildings = GameFSM.gameData.GetBuildingsByName(HQ_BUILDING_NAME);
			if (hqBuildings != null && hqBuildings.Length > 0)
			{
				hqLevel = hqBuildings[0].level;
			}

			List<FighterClassRestrictionsSV> finalFighterClassRestrictions = new List<FighterClassRestrictionsSV>();

			for (int i = 0; i < fighterRestrictions.Length; i ++)
			{
				FighterClassRestrictionsSV originalRestriction = fighterRestrictions[i];
				
				// ALL entries are always kept. A specific class is kept only if its unlock level
				// is at most the HQ level; for example, an unlock level of 5 with an HQ at level 3
				// is dropped.
				if (originalRestriction.fighterType == FighterTypes.ALL)
				{
					// Each kept entry is a new restriction built from the type and quantity, not
					// the original object.
					FighterClassRestrictionsSV restrictionEntry = FighterClassRestrictionsSV.CreateRestriction(originalRestriction.fighterType, originalRestriction.quantity);
					finalFighterClassRestrictions.Add(restrictionEntry);
				}
				else
				{
					int requiredHqLevelForFighterClass = FighterManager.Instance.GetFighterHqUnlockLevel(originalRestriction.fighterType);
					
					if (requiredHqLevelForFighterClass <= hqLevel)
					{
						FighterClassRestrictionsSV restrictionEntry = FighterClassRestrictionsSV.CreateRestriction(originalRestriction.fighterType, originalRestriction.quantity);
						finalFighterClassRestrictions.Add(restrictionEntry);
					}
				}
				
				
			}

			// Add default (unlocked) fighters restrictions
			Array types = Enum.GetValues(typeof(FighterTypes));
			// The Exists check guards only these added entries. Duplicate types in the source list
			// are all kept. For example, [ALL:3, X:1] with X unlocked yields ALL:3 and X:1, plus a
			// quantity-0 entry for every other non-ALL type.
			for (int i = 0; i < types.Length; i ++)
			{
				FighterTypes fighterType = (FighterTypes) types.GetValue(i);
				FighterClassRestrictionsSV newRestriction = FighterClassRestrictionsSV.CreateRestriction(fighterType, 0);
				
				if (fighterType == FighterTypes.ALL)
				{
					continue;
				}

				if (!finalFighterClassRestrictions.Exists(x => x.fighterType == fighterType))
				{
					finalFighterClassRestrictions.Add(newRestriction);
				}
			}

			_baseMatch.fighterClassRestrictions = finalFighterClassRestrictions.ToArray();
		}
	}

	/// <summary>
	/// Names the match index_mode_eventId. For example, stage 2 in ROUNDS mode gives "2_ROUNDS_"
	/// followed by the event id.
	/// </summary>
	private SinglePlayerEventMatch CreateSinglePlayerEventMatch(SerializableSinglePlayerEvent _event, int _stageIndex, SerializableChainedMatch.Stage _stage)
	{
		SinglePlayerEventMatch spEventMatch = ScriptableObject.CreateInstance<SinglePlayerEventMatch>();
		spEventMatch.name = string.Format("{0}_{1}_{2}", _stageIndex, _stage.matchMode, _event.GetId());
		spEventMatch.type = MatchTypes.SINGLE_PLAYER_EVENT;
		
		return spEventMatch;
	}
}

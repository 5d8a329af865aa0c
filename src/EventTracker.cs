/*
 * Every public method forwards to Record, giving the event name and then its arguments as
 * alternating name/value pairs in the order of its parameters. Record folds those pairs into a new
 * dictionary and hands the event to DeltaDNA.DDNA.Instance.RecordEvent. No method checks or
 * converts its arguments, so nulls, enums, arrays and game objects go into the dictionary exactly
 * as passed. Apart from m_analyticsData, which ResetAnalyticsData swaps for a new instance, the
 * class keeps no state between calls, so the tracking methods can be called in any order.
 */
using System.Collections.Generic;
using DRAVOLIN;

/// <summary>
/// The game's analytics: each tracking method records one event, named after the method, whose
/// parameters are the method's arguments as given, through DeltaDNA. It also holds the
/// player's analytics markers (AnalyticsData), which the save game stores.
/// </summary>
public class EventTracker : Singleton<EventTracker>
{
	/// <summary>What a resource was gained or spent on.</summary>
	public enum ResourcesEventsTypes
	{
		/// <summary>
		/// A value of this enum goes in as the eventType parameter of AddResource, AddResources,
		/// RemoveResource, both RemoveResources overloads and AddOrbs.
		/// </summary>
		Alchemist,
		Build,
		City,
		Collect,
		Combat,
		Construction_Cancel,
		Gladiator,
		Hero,
		Merchant,
		Purchase,
		RewardChangeDefense,
		SeasonMerchant,
		Sell,
		SkipBuild,
		SpeedUp
	}

	/// <summary>Step of a timed action: its window opened, the action started, or it completed.</summary>
	public enum ProcessStatus
	{
		/// <summary>
		/// A value of this enum is the status parameter of BuildingActionDDNA, both
		/// GladiatorActionDDNA overloads and ForgeWeapon, so each step of one action is recorded as
		/// its own event.
		/// </summary>
		OPEN,
		START,
		COMPLETE
	}

	/// <summary>
	/// This field is created with the tracker, so AnalyticsData is never null. Within this class it
	/// is only read or replaced, never filled.
	/// </summary>
	private UserAnalyticsData m_analyticsData = new UserAnalyticsData();

	/// <summary>
	/// This returns the live instance, not a copy, so changes made through it stay with the tracker
	/// until ResetAnalyticsData replaces it.
	/// </summary>
	public UserAnalyticsData AnalyticsData
	{
		get
		{
			return m_analyticsData;
		}
	}

	/// <summary>Starts the player's analytics markers afresh.</summary>
	public void ResetAnalyticsData()
	{
		// This replaces the instance rather than clearing it. A reference taken earlier from
		// AnalyticsData still points at the old markers and no longer reaches the tracker.
		m_analyticsData = new UserAnalyticsData();
	}

	#region UI
	public void UIInteraction(string _action, string _name, string _type)
	{
		// These string literals are the recorded parameter names. A typo or rename in any of them
		// changes what is recorded, and nothing checks it at compile time.
		Record("UIInteraction", "action", _action, "name", _name, "type", _type);
	}

	public void OptionChanged(string _option, string _value)
	{
		Record("OptionChanged", "option", _option, "value", _value);
	}

	public void TabViewed(string _tab)
	{
		Record("TabViewed", "tab", _tab);
	}

	public void SimpleEvent(string _name)
	{
		Record("SimpleEvent", "name", _name);
	}

	public void FighterShared()
	{
		// With no pairs, Record still sends a dictionary, an empty one rather than null.
		Record("FighterShared");
	}

	public void FeatureUnlocked(string _feature, string _featureType)
	{
		Record("FeatureUnlocked", "feature", _feature, "featureType", _featureType);
	}

	public void SetAvailableBuildings(int _count)
	{
		Record("SetAvailableBuildings", "count", _count);
	}

	public void VisitOtherCityEvent(string _actionDetail)
	{
		Record("VisitOtherCityEvent", "actionDetail", _actionDetail);
	}

	public void LastApplicationEnd(string _feedback)
	{
		Record("LastApplicationEnd", "feedback", _feedback);
	}
	#endregion

	#region Resources
	public void AddResource(ResourceTypes _type, int _quantity, ResourcesEventsTypes _eventType, string sceneName)
	{
		// This parameter lacks the underscore the others carry, but it is recorded under the same
		// "sceneName" key as in the other resource methods.
		Record("AddResource", "type", _type, "quantity", _quantity, "eventType", _eventType, "sceneName", sceneName);
	}

	public void AddResources(GFFResourcesCollection[] _resources, ResourcesEventsTypes _eventType, string _sceneName)
	{
		Record("AddResources", "resources", _resources, "eventType", _eventType, "sceneName", _sceneName);
	}

	public void RemoveResource(ResourceTypes _type, int _quantity, ResourcesEventsTypes _eventType, string _sceneName)
	{
		Record("RemoveResource", "type", _type, "quantity", _quantity, "eventType", _eventType, "sceneName", _sceneName);
	}

	public void RemoveResources(GFFResourcesCollection[] _resources, ResourcesEventsTypes _eventType, string _sceneName)
	{
		Record("RemoveResources", "resources", _resources, "eventType", _eventType, "sceneName", _sceneName);
	}

	public void RemoveResources(OrbCollection[] _orbs, ResourcesEventsTypes _eventType, string _sceneName)
	{
		// This overload shares the event name "RemoveResources" with the one above but puts its
		// array under "orbs" instead of "resources". The same event name can therefore carry
		// either key.
		Record("RemoveResources", "orbs", _orbs, "eventType", _eventType, "sceneName", _sceneName);
	}

	public void AddOrbs(OrbCollection _orbs, ResourcesEventsTypes _eventType, string _sceneName)
	{
		Record("AddOrbs", "orbs", _orbs, "eventType", _eventType, "sceneName", _sceneName);
	}

	public void RegisterResourceFromReward(RewardCollection _reward, string _context)
	{
		Record("RegisterResourceFromReward", "reward", _reward, "context", _context);
	}

	public void ResourceStatus()
	{
		Record("ResourceStatus");
	}

	public void FillRewards(string _eventName, string _source, RewardsRegistry _rewards)
	{
		Record("FillRewards", "eventName", _eventName, "source", _source, "rewards", _rewards);
	}

	public void CityLevelUpRewardClaim(RewardsRegistry _rewards)
	{
		Record("CityLevelUpRewardClaim", "rewards", _rewards);
	}
	#endregion

	#region Purchases and shop
	public void TryingToBuyInApp(string _productId)
	{
		Record("TryingToBuyInApp", "productId", _productId);
	}

	public void InAppReceived(string _productId)
	{
		Record("InAppReceived", "productId", _productId);
	}

	/// <summary>
	/// The event name keeps its lower-case first letter, because it is the method name as written.
	/// </summary>
	public void purchaseVerification(string _verificationMessage)
	{
		Record("purchaseVerification", "verificationMessage", _verificationMessage);
	}

	public void ProductViewed(BravoShopItem _item)
	{
		Record("ProductViewed", "item", _item);
	}

	public void EngageCustom(GameOfferProperties _offer)
	{
		Record("EngageCustom", "offer", _offer);
	}

	public void GladiatorClassShowInOffer(string _gladiatorClass)
	{
		Record("GladiatorClassShowInOffer", "gladiatorClass", _gladiatorClass);
	}

	public void OpenMerchantWindow()
	{
		Record("OpenMerchantWindow");
	}

	public void OpenMerchantPreviewWindow(string _currency, int _price, string _chestName)
	{
		Record("OpenMerchantPreviewWindow", "currency", _currency, "price", _price, "chestName", _chestName);
	}

	public void OpenTintMerchant()
	{
		Record("OpenTintMerchant");
	}

	public void VIPChestOpened()
	{
		Record("VIPChestOpened");
	}

	public void EventSeasonMerchant()
	{
		Record("EventSeasonMerchant");
	}

	public void EventSeasonChest(string _chestType)
	{
		Record("EventSeasonChest", "chestType", _chestType);
	}
	#endregion

	#region City and gladiators
	public void BuildingActionDDNA(BuildingData _building, string _action, ProcessStatus _status, float _duration, int _hardCoins, GFFResourcesCollection[] _costs)
	{
		Record("BuildingActionDDNA", "building", _building, "action", _action, "status", _status, "duration", _duration, "hardCoins", _hardCoins, "costs", _costs);
	}

	/// <summary>
	/// _skill defaults to null, so callers that have no skill still record a "skill" parameter,
	/// with a null value.
	/// </summary>
	public void GladiatorActionDDNA(FighterData _fighter, string _action, ProcessStatus _status, float _duration, Building _building, int _hardCoins, GFFResourcesCollection[] _rewards, GFFResourcesCollection[] _costs, SkillScriptableObject _skill = null)
	{
		Record("GladiatorActionDDNA", "fighter", _fighter, "action", _action, "status", _status, "duration", _duration, "building", _building, "hardCoins", _hardCoins, "rewards", _rewards, "costs", _costs, "skill", _skill);
	}

	public void GladiatorActionDDNA(FighterData _fighter, string _action, ProcessStatus _status, float _duration, Building _building, int _hardCoins, GFFResourcesCollection[] _rewards, GFFResourcesCollection _cost)
	{
		// The single cost is wrapped in a one-element array and skill is passed as null. Both
		// overloads therefore record the same parameter names, with costs always an array.
		Record("GladiatorActionDDNA", "fighter", _fighter, "action", _action, "status", _status, "duration", _duration, "building", _building, "hardCoins", _hardCoins, "rewards", _rewards, "costs", new GFFResourcesCollection[] { _cost }, "skill", null);
	}

	public void GladiatorSell(FighterData _fighter, GFFResourcesCollection[] _price)
	{
		Record("GladiatorSell", "fighter", _fighter, "price", _price);
	}

	public void GladiatorEquip(FighterData _fighter, EquipableItemDefinition _item)
	{
		Record("GladiatorEquip", "fighter", _fighter, "item", _item);
	}

	public void GladiatorStatueOpen(StatueSO _statue, FighterData _fighter)
	{
		Record("GladiatorStatueOpen", "statue", _statue, "fighter", _fighter);
	}

	public void LevelUpGladiator_OLD(FighterData _fighter)
	{
		Record("LevelUpGladiator_OLD", "fighter", _fighter);
	}

	public void EventSkillRevealed(UnlockTypes _unlockType, int _cost, string _openedWindow, int _metaLevel, string _firstSkill)
	{
		Record("EventSkillRevealed", "unlockType", _unlockType, "cost", _cost, "openedWindow", _openedWindow, "metaLevel", _metaLevel, "firstSkill", _firstSkill);
	}

	public void ItemActioned(string _action, string _item, string _itemType)
	{
		Record("ItemActioned", "action", _action, "item", _item, "itemType", _itemType);
	}

	public void UseBoosterObject(ConsumableBoosterPrefab _booster)
	{
		Record("UseBoosterObject", "booster", _booster);
	}

	public void ForgeWeapon(ProcessStatus _status, GFFResourcesCollection[] _costs, int _hardCoins, EquipableItemData _mainItem, EquipableItemPrefab _mainItemPrefab, int _secondaryItemsUsed, int _secondaryItemsAvailable)
	{
		Record("ForgeWeapon", "status", _status, "costs", _costs, "hardCoins", _hardCoins, "mainItem", _mainItem, "mainItemPrefab", _mainItemPrefab, "secondaryItemsUsed", _secondaryItemsUsed, "secondaryItemsAvailable", _secondaryItemsAvailable);
	}
	#endregion

	#region Tutorial
	public void TutorialStartEvent(string _tutorial)
	{
		Record("TutorialStartEvent", "tutorial", _tutorial);
	}

	public void TutorialStepEvent(string _tutorial, int _step, bool _skipped)
	{
		// Each call records one step, so a tutorial of n steps gives n of these events between its
		// start and end events.
		Record("TutorialStepEvent", "tutorial", _tutorial, "step", _step, "skipped", _skipped);
	}

	public void TutorialEndEvent(string _tutorial, int _stage)
	{
		Record("TutorialEndEvent", "tutorial", _tutorial, "stage", _stage);
	}
	#endregion

	#region Combat
	public void CombatStarted(MatchSnapshot _match, BaseMatch _baseMatch, CombatManager _combat)
	{
		Record("CombatStarted", "match", _match, "baseMatch", _baseMatch, "combat", _combat);
	}

	public void CombatEnd(CombatManager _combat, MatchResult _result)
	{
		Record("CombatEnd", "combat", _combat, "result", _result);
	}

	public void MissionOpened(MatchSnapshot _match)
	{
		Record("MissionOpened", "match", _match);
	}

	public void SkillUsed(FighterData _fighter, MatchSnapshot _match, SkillScriptableObject _skill, CombatManager _combat, string _error)
	{
		Record("SkillUsed", "fighter", _fighter, "match", _match, "skill", _skill, "combat", _combat, "error", _error);
	}

	public void PowerUpUsed(MatchSnapshot _match, CombatPowerUpManager.PowerUpDefinition _powerUp, int _price, int _round)
	{
		Record("PowerUpUsed", "match", _match, "powerUp", _powerUp, "price", _price, "round", _round);
	}

	public void MultiChestOpened(MatchSnapshot _match)
	{
		Record("MultiChestOpened", "match", _match);
	}

	public void MultiChestClosed(int _usedKeys, bool _videoWatched, List<RewardCollectionMonobehavior> _rewards, MatchSnapshot _match, RewardsRegistry _combatRewards)
	{
		Record("MultiChestClosed", "usedKeys", _usedKeys, "videoWatched", _videoWatched, "rewards", _rewards, "match", _match, "combatRewards", _combatRewards);
	}

	public void KeysPurchased(CombatManager _combat, bool _moreKeys, bool _allKeys, int _cards, bool _videoAvailable)
	{
		Record("KeysPurchased", "combat", _combat, "moreKeys", _moreKeys, "allKeys", _allKeys, "cards", _cards, "videoAvailable", _videoAvailable);
	}

	public void ReplayStartedEvent(MatchResult _result)
	{
		Record("ReplayStartedEvent", "result", _result);
	}

	public void ReplayCompletedEvent(MatchResult _result, int _lengthInSeconds)
	{
		// ReplayCompletedEvent, ReplayFailedEvent and ReplayAbandonedEvent all carry result and
		// lengthInSeconds. Only the failed event adds whether auto and speed mode were used.
		Record("ReplayCompletedEvent", "result", _result, "lengthInSeconds", _lengthInSeconds);
	}

	public void ReplayFailedEvent(MatchResult _result, int _lengthInSeconds, bool _autoModeUsed, bool _speedModeUsed)
	{
		Record("ReplayFailedEvent", "result", _result, "lengthInSeconds", _lengthInSeconds, "autoModeUsed", _autoModeUsed, "speedModeUsed", _speedModeUsed);
	}

	public void ReplayAbandonedEvent(MatchResult _result, int _lengthInSeconds)
	{
		Record("ReplayAbandonedEvent", "result", _result, "lengthInSeconds", _lengthInSeconds);
	}
	#endregion

	#region Multiplayer and clans
	public void EndOfMultiplayerTournament(int _ranking)
	{
		Record("EndOfMultiplayerTournament", "ranking", _ranking);
	}

	public void DivisionUp(string _division)
	{
		Record("DivisionUp", "division", _division);
	}

	public void DivisionDown(string _division)
	{
		Record("DivisionDown", "division", _division);
	}

	public void DonateRequestFinish(float _percentDonated)
	{
		Record("DonateRequestFinish", "percentDonated", _percentDonated);
	}

	public void DonateOrbs(int _quantity, OrbManager.OrbColor _color, OrbManager.OrbSize _size)
	{
		Record("DonateOrbs", "quantity", _quantity, "color", _color, "size", _size);
	}

	public void ActivateClanBonus(int _quantity, ResourceTypes _type)
	{
		Record("ActivateClanBonus", "quantity", _quantity, "type", _type);
	}

	public void ClanWarActivated()
	{
		Record("ClanWarActivated");
	}

	public void ClanWarEnded(bool _won)
	{
		Record("ClanWarEnded", "won", _won);
	}

	public void ClanWarInteraction(ClanWarsCapturePoint _capturePoint, bool _opened = false)
	{
		// _opened defaults to false, so calls that omit it still record "opened" as false.
		Record("ClanWarInteraction", "capturePoint", _capturePoint, "opened", _opened);
	}

	public void ClanWarFightOrdered()
	{
		Record("ClanWarFightOrdered");
	}
	#endregion

	#region Minigames
	public void RouletteEvent(string _theme, int _tickets)
	{
		Record("RouletteEvent", "theme", _theme, "tickets", _tickets);
	}

	public void SpinRouletteEvent(int _round, string _result, int _retries)
	{
		// SpinRouletteEvent and EndRoulette record the same three parameters and differ only in
		// event name.
		Record("SpinRouletteEvent", "round", _round, "result", _result, "retries", _retries);
	}

	public void EndRoulette(int _round, string _result, int _retries)
	{
		Record("EndRoulette", "round", _round, "result", _result, "retries", _retries);
	}
	#endregion

	/// <summary>Records _eventName with the given name/value pairs as its parameters.</summary>
	private void Record(string _eventName, params object[] _nameValuePairs)
	{
		// A new dictionary is built for each call, so no event shares or keeps the parameters of
		// another.
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		// The loop steps two at a time over name/value pairs, and the i + 1 bound drops a trailing
		// unpaired name. For ("tab", "Shop"), i = 0 adds tab = Shop, then i = 2 fails 3 < 2 and
		// the loop stops. For ("a", 1, "b"), a = 1 is added and "b" is ignored.
		for (int i = 0; i + 1 < _nameValuePairs.Length; i += 2)
		{
			// Indexer assignment is used rather than Add, so a repeated name keeps its last value
			// instead of throwing. A name that is not a string throws InvalidCastException, and a
			// null name throws ArgumentNullException from the dictionary.
			parameters[(string)_nameValuePairs[i]] = _nameValuePairs[i + 1];
		}
		// Nothing in this class catches an exception from RecordEvent, so one would reach the
		// caller of the tracking method.
		DeltaDNA.DDNA.Instance.RecordEvent(_eventName, parameters);
	}
}

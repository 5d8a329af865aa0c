/*
 * Keeps the city HUD's notification buttons showing counts for armory overflow, better weapons,
 * healing, level-ups, pending rewards and gift rewards, and sends their clicks to the matching
 * windows. When a scene starts it checks that the city belongs to the saved user; if so it
 * refreshes every count and subscribes to task, armory, forge, fighter, HUD, reward and sale
 * events that re-run the matching count, otherwise it hides each button. OnSceneExit removes those
 * subscriptions. The weapon count reads GFFEquipableItemManager.volatileItems, which the clear
 * methods prune as items are viewed, removed or handed to a forge as secondary items.
 */
using UnityEngine;
using System.Collections.Generic;
using Reborn.TaskManaging;

public class GFFCityNotifications : MonoBehaviour
{

	public NotificationButton armory;
	public NotificationButton weapon;
	public NotificationButton infirmary;
	public NotificationButton level;
	public NotificationButton pendingRewards;
	public NotificationButton pendingGiftRewards;

	/// <summary>
	/// Set while counting weapons to the fighter the first counted item improves, and nulled once
	/// an item improves a different fighter; the weapon button then opens that fighter directly.
	/// </summary>
	FighterData fighterToEquip;
	/// <summary>
	/// Computed by the two gladiator openers just before OpenGladiators reads it to pick the heroes
	/// or the gladiator residence.
	/// </summary>
	private bool onlyHeroes;

	private void Awake()
	{
		GameFSM.SceneInitialized += SubscribeToEvents;
		GameFSM.SceneExit += OnSceneExit;
	}

    private void OnDestroy()
    {
		GameFSM.SceneInitialized -= SubscribeToEvents;
		GameFSM.SceneExit -= OnSceneExit;
	}

    void SubscribeToEvents(UserInfo _userInfo)
	{
		if (CityManager.Instance != null)
		{
			// Only the saved user's own city gets live counts and subscriptions; any other city
			// gets every button hidden.
			if (_userInfo.GetUserId() == GameFSM.userSaveGame.user.GetUserId())
			{
                UpdateArmoryNotifications();
                UpdateGladiatorLevelNotification();
                UpdateWeaponNotifications();
                UpdateInfirmaryNotifications();
                UpdatePendingRewards(false);

                TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleTaskAdded;
                TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleTaskComplete;

                GameFSM.gameData.armory.OnItemAdded += UpdateArmoryNotifications;
                GameFSM.gameData.armory.OnItemRemoved += UpdateArmoryNotifications;
				// Both handlers run on removal in subscription order, so the armory and weapon
				// recount happens before the removed item is pruned from the volatile list.
				GameFSM.gameData.armory.OnItemRemoved += WeaponNotifications_ItemRemoved;

				Forge.OnItemForged += Forge_OnItemForged;

				FighterManager.Instance.OnAddExpHandler += UpdateGladiatorLevelNotification;
				FighterManager.Instance.OnHealthModified += UpdateInfirmaryNotifications;
				CityHud.Instance.armoryWindow.OnArmoryOpen += ClearVolatileArmory;
				FighterDetailItemsOverlay.OnWeaponsViewed += ClearVolatileWeapons;
                GameFSM.gameData.OnPendingRewardsModified += UpdatePendingRewards;
                CityManager.Instance.OnGladiatorSold += CityManager_Instance_OnGladiatorSold;

				armory.button.OnClickEvent += OpenArmory;
				level.button.OnClickEvent += OpenGladiatorsLevel;
				weapon.button.OnClickEvent += OpenGladiatorsEquipment;
				infirmary.button.OnClickEvent += OpenInfirmary;
				pendingRewards.button.OnClickEvent += OpenRewardsWindow;
				pendingGiftRewards.button.OnClickEvent += OpenGiftRewardsWindow;
			}
			else
			{
				if (weapon != null)
					weapon.Initialize(false, "!");

				if (infirmary != null)
					infirmary.Initialize(false, "!");

				if (level != null)
					level.Initialize(false, "!");

				if (armory != null)
					armory.Initialize(false, "!");

				if (pendingRewards != null)
					pendingRewards.Initialize(false, "!");
				// Uses Unity's object truth test, which is also false for a destroyed button.
				if (pendingGiftRewards)
					pendingGiftRewards.Initialize(false, "!");
			}
		}


	}

	private void OnSceneExit()
    {

		GameFSM.gameData.armory.OnItemAdded -= UpdateArmoryNotifications;
		GameFSM.gameData.armory.OnItemRemoved -= UpdateArmoryNotifications;
		GameFSM.gameData.armory.OnItemRemoved -= WeaponNotifications_ItemRemoved;
        GameFSM.gameData.OnPendingRewardsModified -= UpdatePendingRewards;

        Forge.OnItemForged -= Forge_OnItemForged;


		if (FighterManager.Instance != null)
		{
			FighterManager.Instance.OnAddExpHandler -= UpdateGladiatorLevelNotification;
			FighterManager.Instance.OnHealthModified -= UpdateInfirmaryNotifications;

		}
		if (CityHud.Instance != null)
		{
			CityHud.Instance.armoryWindow.OnArmoryOpen -= ClearVolatileArmory;
			FighterDetailItemsOverlay.OnWeaponsViewed -= ClearVolatileWeapons;
		}
		if (TaskManager<TaskTypes>.Instance != null)
		{
			TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleTaskComplete;
        }
		if (CityManager.Instance != null)
		{
            CityManager.Instance.OnGladiatorSold -= CityManager_Instance_OnGladiatorSold;
		}

		armory.button.OnClickEvent -= OpenArmory;
		level.button.OnClickEvent -= OpenGladiatorsLevel;
		weapon.button.OnClickEvent -= OpenGladiatorsEquipment;
		infirmary.button.OnClickEvent -= OpenInfirmary;
		pendingRewards.button.OnClickEvent -= OpenRewardsWindow;
		pendingGiftRewards.button.OnClickEvent -= OpenGiftRewardsWindow;
	}

	public void ClearVolatileArmory()
	{
		GFFEquipableItemManager.volatileItems.Clear();
	}

	public void ClearVolatileWeapons(EquipableType type = EquipableType.NONE)
	{
		// Items are pruned only for weapon, utility or helmet types; the default NONE prunes
		// nothing but still recounts the weapon badge.
		if (GFFEquipableItemManager.IsWeaponUtilOrHelmet(type))
		{
			// Removes every volatile item whose prefab equipment type equals the viewed type.
			GFFEquipableItemManager.volatileItems.RemoveAll(x => type == GFFEquipableItemManager.Instance.GetItemPrefabObjectData(x.objPath).equipmentInfo.type);
		}

		UpdateWeaponNotifications();
	}

    public void ClearVolatileWeaponsList(List<EquipableItemData> _itemsList)
    {
		// Prunes only qualifying types and leaves the weapon badge as it is; the caller recounts
		// if needed.
		foreach (var item in _itemsList)
        {
			var type = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath).equipmentInfo.type;
			var typeResult = GFFEquipableItemManager.IsWeaponUtilOrHelmet(type);
			if (typeResult)
			{
				GFFEquipableItemManager.volatileItems.Remove(item);
			}
		}
    }

	public void ClearVolatileWeapon(GenericItemData _item)
    {
        if(_item != null)
        {
			var type = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath).equipmentInfo.type;
			var typeResult = GFFEquipableItemManager.IsWeaponUtilOrHelmet(type);
			if (typeResult)
			{
				GFFEquipableItemManager.volatileItems.Remove(_item);
			}
		}
	}

	private void HandleTaskAdded(Task<TaskTypes> _task)
	{
		// A leveling-up task also changes the infirmary count, since fighters with that task are
		// left out of it.
		if (_task.type == TaskTypes.HEALING)
		{
			UpdateInfirmaryNotifications();
		}
		else if (_task.type == TaskTypes.LEVELING_UP)
		{
			UpdateGladiatorLevelNotification();
			UpdateInfirmaryNotifications();
		}
	}

    private void HandleTaskComplete(Task<TaskTypes> _task)
    {
		if(_task.type == TaskTypes.LEVELING_UP)
        {
			UpdateGladiatorLevelNotification();
		}
    }

    /// <summary>
    /// A sold fighter can change all three fighter-based counts, so each is recounted.
    /// </summary>
    private void CityManager_Instance_OnGladiatorSold(FighterData _fighter)
    {
		UpdateWeaponNotifications();
		UpdateInfirmaryNotifications();
		UpdateGladiatorLevelNotification();
    }

    private void WeaponNotifications_ItemRemoved(ItemSlot<EquipableItemData> _item)
	{
        if(_item != null)
        {
			ClearVolatileWeapon(_item.itemData);
		}
	}

	private void Forge_OnItemForged(EquipableItemData _item, List<EquipableItemData> _secondaryItems)
    {
		// Only the secondary items are pruned; the forged item itself stays in the volatile list.
		ClearVolatileWeaponsList(_secondaryItems);
	}

	public void OpenArmory(GameObject _sender)
	{
		EventTracker.Instance.UIInteraction("Button", "Armory", "Notification");
		var building = CityManager.Instance.FindBuilding(UniqueBuildingTypes.ARMORY);
		// A building at level 0 counts as not built.
		if (building != null && building.GetLevel() > 0)
		{
			CityHud.Instance.armoryWindow.Open(building);
		}
		else
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("_BUILD_ARMORY"), true);
		}
	}

	public void OpenGladiatorsLevel(GameObject _sender)
	{
		onlyHeroes = true;
		// onlyHeroes stays true only if every fighter able to level up or promote without a
		// leveling task is a hero; with no such fighter it stays true and opens the heroes
		// residence.
		foreach (var fighter in CityManager.Instance.fighterEntities)
		{
			if (fighter.Data.CanLevelUp() || fighter.Data.CanPromote())
			{
				if (!TaskManager<TaskTypes>.Instance.HasTaskType(fighter, TaskTypes.LEVELING_UP))
				{
					if (fighter.Data.type != FighterTypes.HERO)
					{
						onlyHeroes = false;
						break;
					}
				}
			}
		}
		OpenGladiators(_sender);
	}

	void OpenGladiators(GameObject _sender)
	{
		if (onlyHeroes)
		{
			EventTracker.Instance.UIInteraction("Button", "HeroesResidence", "Notification");
			var building = CityManager.Instance.FindBuilding(UniqueBuildingTypes.HEROES_RESIDENCE);
			if (building != null && building.GetLevel() > 0)
			{
				CityHud.Instance.heroesResidenceWindow.Open();
			}
			else
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("_BUILD_RESIDENCE"), true);
			}
		}
		else
		{
			EventTracker.Instance.UIInteraction("Button", "GladiatorResidence", "Notification");
			var building = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
			if (building != null && building.GetLevel() > 0)
			{
				CityHud.Instance.userFightersWindow.Open(building, null, "Notification Button");
			}
			else
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("_BUILD_RESIDENCE"), true);
			}
		}
	}

	public void OpenInfirmary(GameObject _sender)
	{
		EventTracker.Instance.UIInteraction("Button", "Infirmary", "Notification");
		var building = CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY);
		// The same infirmary building is looked up a second time for the window.
		if (building != null && building.GetLevel() > 0)
			CityHud.Instance.infirmaryWindow.Open(CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY), null, "Notification Button");
		else
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("_BUILD_INFIRMARY"), true);
		}
	}

	public void OpenGladiatorsEquipment(GameObject _sender)
	{
		EventTracker.Instance.UIInteraction("Button", "BetterEquipment", "Notification");
		// A single fighter improved by every counted item opens straight into that fighter's
		// window.
		if (fighterToEquip != null)
		{
			CityHud.Instance.FighterWindow.OpenWithOwnedFighter((CityFighter)CityManager.Instance.GetEntity(fighterToEquip.id));
		}
		else
		{
			// Here the choice depends on all fighters regardless of equipment: any non-hero opens
			// the gladiator residence, and an empty roster opens the heroes residence.
			onlyHeroes = true;
			foreach (var fighter in CityManager.Instance.fighterEntities)
			{
				if (fighter.Data.type != FighterTypes.HERO)
				{
					onlyHeroes = false;
					break;
				}
			}
			OpenGladiators(_sender);
		}
	}

	void OpenRewardsWindow(GameObject _source)
    {
		EventTracker.Instance.UIInteraction("Button", "ClaimRewards", "Notification");
		RewardsRegistry reward = GameFSM.gameData.GetFirstPendingReward();
		CityHud.Instance.OpenPendingRewardsWindow(reward);
	}

	void OpenGiftRewardsWindow(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", "ClaimGiftRewards", "Notification");
        // The true argument takes the first reward from the gift queue rather than the normal one.
        RewardsRegistry reward = GameFSM.gameData.GetFirstPendingReward(true);
		CityHud.Instance.OpenPendingGiftsRewardsWindow(reward);
	}

	public void UpdateArmoryNotifications(ItemSlot<EquipableItemData> _item = null)
	{
		// The armory badge shows how many overflow items the armory holds.
		int notificationsActive = GameFSM.gameData.armory.GetAllOverflowItems().Count;

		if (armory != null)
		{
			armory.Initialize(notificationsActive > 0, notificationsActive.ToString()); ;
		}

		// Also refreshes the weapon badge, so every armory change updates both counts.
		UpdateWeaponNotifications();

	}
	public void UpdateWeaponNotifications()
	{
        if(CityManager.Instance == null)
        {
			return;
        }

		int notificationsActive = 0;
		foreach (EquipableItemData item in GFFEquipableItemManager.volatileItems)
		{
			// Exact type match, so subclasses of EquipableItemData are never counted.
			if (item.GetType() == typeof(EquipableItemData))
			{
				EquipableItemPrefab itemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
				List<CityFighter> allFighters = CityManager.Instance.GetAllFighters();
				bool foundFighter = false;
				foreach (CityFighter fighter in allFighters)
				{
					// Only the first slot of the item's slot type is compared; a fighter with no
					// such slot is skipped.
					ItemSlot<EquipableItemData>[] gladItemSlots = fighter.Data.inventory.GetSlotsByType(itemPrefab.equipmentInfo.slotType, false).ToArray();
					if (gladItemSlots == null || gladItemSlots.Length == 0)
					{
						continue;
					}

					ItemSlot<EquipableItemData> slot = gladItemSlots[0];

					if (!fighter.Data.CanEquip(itemPrefab))
					{
						continue;
					}
					var fighterBetter = false;
					if (slot.itemData != null)
					{
						// A positive result from the comparison means this item would improve the
						// fighter's current gear.
						fighterBetter = FighterManager.Instance.IsFighterBetterEquipped(fighter.Data, fighter.GladiatorStats, itemPrefab.equipmentInfo, item) > 0;
					}
					else
					{
						// An empty slot always counts as an improvement.
						fighterBetter = true;
					}
					if (fighterBetter)
					{
						// Example: item 1 improves fighter A, so A is stored; item 2 improves A
						// and keeps it; item 3 improves B and clears it, and later items cannot
						// set it again since the count is above zero.
						if (fighterToEquip == null && notificationsActive == 0)
						{
							fighterToEquip = fighter.Data;
						}
						else if (fighterToEquip != fighter.Data)
						{
							fighterToEquip = null;
						}
						foundFighter = true;
						// Stops at the first fighter improved, so each volatile item adds at most
						// one to the count.
						break;
					}
				}
				if (foundFighter)
				{
					notificationsActive++;
				}
			}
		}

		if (weapon != null)
		{
			weapon.Initialize(notificationsActive > 0, notificationsActive.ToString());
		}
	}

	public void UpdateInfirmaryNotifications(FighterData _fighter = null, float _newHealth = 0)
	{
        if(CityManager.Instance == null)
        {
			return;
        }

		int notificationsActive = 0;

		foreach (CityFighter fighter in CityManager.Instance.fighterEntities)
		{
			// Counted only if the fighter is hurt and has neither a healing nor a leveling-up task
			// queued.
			if (!fighter.Data.IsHealed() && !TaskManager<TaskTypes>.Instance.HasTaskType(fighter, TaskTypes.HEALING) && !TaskManager<TaskTypes>.Instance.HasTaskType(fighter, TaskTypes.LEVELING_UP))
			{
				notificationsActive++;
			}
		}

		if (infirmary != null)
			infirmary.Initialize(notificationsActive > 0, notificationsActive.ToString());

	}

	public void UpdateGladiatorLevelNotification(FighterData _gladiator = null, int _addedXP = 0)
	{
		// Total notifications
		int notificationsActive = 0;

        if(CityManager.Instance == null)
        {
			return;
        }

		foreach (var fighter in CityManager.Instance.fighterEntities)
		{
			if (fighter.Data.CanLevelUp() || fighter.Data.CanPromote())
			{
				// Fighters already leveling up are left out, so the badge shows only actions still
				// to start.
				if (!TaskManager<TaskTypes>.Instance.HasTaskType(fighter, TaskTypes.LEVELING_UP))
				{
					notificationsActive++;
				}
			}
		}

		if (level != null)
		{
			level.Initialize(notificationsActive > 0, notificationsActive.ToString());
		}

	}

	public void UpdatePendingRewards(bool _removed)
	{
        // The argument is not read; both reward queues are always recounted in full.
        int count = GameFSM.gameData.pendingRewards.Count;

        if (pendingRewards != null)
        {
			pendingRewards.Initialize(count > 0, count.ToString());
		}

        int giftCount = GameFSM.gameData.pendingRewardsFromGifts.Count;

        if(pendingGiftRewards)
        {
			pendingGiftRewards.Initialize(giftCount > 0, giftCount.ToString());
		}

	}





}

/*
 * Combines a main weapon with secondary weapons. The secondaries' experience becomes forge levels
 * on the main weapon, gold and forge stones are charged, and the secondaries leave the armory.
 * ForgeWeapon drives the sequence: GetNewLevelFromExp gives the new level and leftover experience,
 * and GetCostToForgeWeapon gives the price, using GetMaxResourceCapacity and GetFinalCost. The
 * other getters serve selection and preview: which items may be forged, the main stat at a level,
 * and whether the result would pass the weapon's maximum. Per-level limits come from arrays
 * indexed by the building level minus one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Forge : Building
{	
	/// <summary>
	/// Highest item metalevel the forge accepts, one entry per building level; index 0 is building
	/// level 1.
	/// </summary>
	public int[] maxWeaponForgeMetalevel;
	public bool[] legendaryForgeAvailable;
	public ForgeWeaponSO forgeWeaponsScriptable;
	public bool isTutorial;

	public delegate void ForgeDelegate(EquipableItemData _item, List<EquipableItemData> _secondaryItems);
	/// <summary>
	/// Static, so it is shared by every Forge instance; it is raised before the secondaries are
	/// removed.
	/// </summary>
	public static event ForgeDelegate OnItemForged;

	public void ForgeWeapon(EquipableItemData _mainWeapon, List<EquipableItemData> _secondaryWeapons)
	{
		// Exp
		int totalExpToAdd = forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryWeapons, _mainWeapon);
		// The ref overload leaves totalExpToAdd holding the experience left inside the new level,
		// which is stored on the weapon below.
		int newLevel = GetNewLevelFromExp(ref totalExpToAdd, _mainWeapon);
		
		// Cost
		GFFResourcesCollection[] cost = GetCostToForgeWeapon(_mainWeapon, _secondaryWeapons);		
		
		// The cost was computed before the secondaries are removed because it is derived from
		// them. In tutorial mode no event fires and nothing leaves the armory, but resources are
		// still charged and the level still changes.
		if(!isTutorial)
		{
			// Send Delegate
			if(OnItemForged != null)
				OnItemForged(_mainWeapon, _secondaryWeapons);
			
			// Remove weapon from armory
			for(int x = 0; x < _secondaryWeapons.Count; x++) {
				EquipableItemPrefab item = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_secondaryWeapons[x].objPath);

				if(item.equipmentInfo.isForgeWildCard) {
					// forge wildcard special behavior, do not remove from armory
					GameFSM.gameData.RemoveForgeWildCard(_secondaryWeapons[x], false);
				} else {
					// remove a normal item
					GameFSM.gameData.RemoveArmoryItem(_secondaryWeapons[x], false);
				}
			}
		}

		// Substract resources
		GFFResourcesManager.Instance.TrySubstract(cost, null);

        // Level and leftover experience are applied only after the charge. The selection is
        // cleared and the game saved last, so the save includes the new level.
        _mainWeapon.SetLevel(newLevel);
		_mainWeapon.SetExp(totalExpToAdd);
		CityHud.Instance.forgeSecondaryItemWindow.selectedItems.Clear();
        
        SaveGameManager.Instance.SaveGame();
	}

    #region GETTERS

	public int GetMaxWeaponLevel(int _level)
	{
		return maxWeaponForgeMetalevel[_level];
	}

	public int GetMaxWeaponLevel()
	{
		// GetLevel is one-based and the array is zero-based.
		return GetMaxWeaponLevel(GetLevel() - 1);
	}

	public List<EquipableItemData> GetItemListForForgeItems(bool _isMainItem) {
		List<EquipableItemData> items = null;

		if (_isMainItem) {
			// The main item are all armory items
			items = GameFSM.gameData.armory.GetAllItems(false);
		}
		else {
			// Secondary candidates also include forge wildcards, appended after the armory items.
			items = GameFSM.gameData.armory.GetAllItems(false);
			items.AddRange(GameFSM.gameData.forgeWildcards.GetAllItems(false));
		}

		return items;
	}

    public List<CityFighter> GetAllFighters()
    {
        return CityManager.Instance.GetAllFighters();
    }

	public int GetExpFromWeapon(EquipableItemData _weapon)
	{
        return _weapon.xp;
	}

	public int GetMaxLevelFromWeapon(EquipableItemData _weapon)
	{
        EquipableItemPrefab equipableItemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath);
		return equipableItemPrefab.equipmentInfo.maxForgeLevel;
	}

	public GFFResourcesCollection[] GetCostToForgeWeapon(EquipableItemData _mainWeapon, List<EquipableItemData> _weapons)
	{
		int cost = 0;
        int playerForgeStonsNeeded = 0;

        // Each secondary adds gold equal to its experience to next level times the gold multiplier
        // of its metalevel, truncated to int after each addition. It also adds a forge stone count
        // for its metalevel.
        for (int i = 0; i < _weapons.Count; i++)
        {
            int totalCurrentXP = forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_weapons[i]);
            var weaponPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_weapons[i].objPath);
            float golMultiplier = forgeWeaponsScriptable.GetGoldMultiplier(weaponPrefab.equipmentInfo.metalevel);
            cost = (int)(cost + totalCurrentXP * golMultiplier);
            playerForgeStonsNeeded += (int)forgeWeaponsScriptable.GetForgeStone(forgeWeaponsScriptable.GetMetaLevelFromWeapon(_weapons[i]));
            
        }

        // Gold beyond what the player could ever store becomes forge stones. The excess is priced
        // in hard coin and divided by the hard-coin price of one stone, then rounded. For example,
        // an excess worth 40 hard coin with stones at 8 each adds 5 stones, and gold is capped at
        // the maximum.
        int maxCapacity = GetMaxResourceCapacity(ResourceTypes.GOLD);
        if (cost > maxCapacity)
        {
            int difference = cost - maxCapacity;
            int hardCoir = GFFResourcesManager.Instance.ConvertToHardCoin(ResourceTypes.GOLD, difference);
            int forgeStonCost = GFFResourcesManager.Instance.ConvertToHardCoin(ResourceTypes.FORGESTONE, 1);
            int forgeStoneQuantity = Mathf.RoundToInt((float)hardCoir / (float)forgeStonCost);
            playerForgeStonsNeeded += forgeStoneQuantity;
            cost = maxCapacity;
        }

        // Gold comes first and forge stones second; GetFinalCost reads the array in this order.
        GFFResourcesCollection[] cost2 =
        {
            new GFFResourcesCollection(ResourceTypes.GOLD, cost),
            new GFFResourcesCollection(ResourceTypes.FORGESTONE, playerForgeStonsNeeded)
        };

        return GetFinalCost(cost2, _mainWeapon, _weapons);
	}

    public int GetMainStatFromWeapon(EquipableItemData _weapon)
    {
        EquipableItemPrefab equipableItemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath);

        FighterStatModifierSO.SerializableFighterStatModifier mainStat = equipableItemPrefab.equipmentInfo.GetMainStat();

        // Value of the main stat at the weapon's current forge level, truncated toward zero.
        float mainStatValue = mainStat.GetValue(_weapon.GetForgeLevel(false));
		return (int) mainStatValue;
    }

    public int GetLevelFromWeapon(EquipableItemData _weapon)
    {
        return _weapon.GetForgeLevel(false);
    }

    /// <summary>
    /// Adds the weapon's experience within its current level to _exp, then subtracts the cost of
    /// each next level while the remainder stays non-negative. _exp ends as the experience left
    /// inside the reached level. Example: level 3 with 40 stored, 150 added, 100 to level 4 and 120
    /// to level 5. 190 minus 100 leaves 90, giving level 4; 90 minus 120 is negative, so the loop
    /// stops with _exp 90. The returned level is capped at the weapon's maximum, but _exp is not
    /// adjusted for the cap.
    /// </summary>
    public int GetNewLevelFromExp(ref int _exp, EquipableItemData _weapon)
    {
        int newLevel =  _weapon.GetForgeLevel(false);
        int weaponLevelExp = forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_weapon);
        int totalCurrentExp = _exp + _weapon.GetXpCurrentLevel();
        while(totalCurrentExp >= 0)
        {
            _exp = totalCurrentExp;
            totalCurrentExp = totalCurrentExp - weaponLevelExp;

            if(totalCurrentExp >= 0)
            {
                newLevel++;
                weaponLevelExp = forgeWeaponsScriptable.GetExpToASelectLevel(_weapon, newLevel);
            }
        }
        
        
        int maxWeaponLevel = GetMaxLevelFromWeapon(_weapon);
        if(newLevel > maxWeaponLevel)
        {
            return maxWeaponLevel;
        }
        return newLevel; 
    }

    /// <summary>
    /// Preview variant: same climb, but nothing is written back, and the loop stops at a remainder
    /// of zero, which yields the same level. With realNewLevel the uncapped level is returned,
    /// which WillForgeAtMaxLevel needs to tell whether the experience goes past the maximum.
    /// </summary>
    public int GetNewLevelFromExp(int _exp, EquipableItemData _weapon, bool realNewLevel = false)
    {
        int newLevel =  _weapon.GetForgeLevel(false);
        int weaponLevelExp = forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_weapon);
        int totalCurrentExp = _exp + _weapon.GetXpCurrentLevel();
        

        int levelsUsed = 0;
        while(totalCurrentExp > 0)
        {

            _exp = totalCurrentExp;
            totalCurrentExp = totalCurrentExp - weaponLevelExp;

            if (totalCurrentExp >= 0)
            {
                newLevel++;
                weaponLevelExp = forgeWeaponsScriptable.GetExpToASelectLevel(_weapon, newLevel);
            }

			levelsUsed++;
        }
        
        int maxWeaponLevel = GetMaxLevelFromWeapon(_weapon);

		if (realNewLevel)
			return newLevel;

        if (newLevel > maxWeaponLevel)
        {
            return maxWeaponLevel;
        }
        return newLevel; 
    }

    /// <summary>
    /// Main stat at any given level, for showing the result of a forge before it happens.
    /// </summary>
    public int GetNewStatsFromLevel(int _nextLevel, EquipableItemData _weapon)
    {
        EquipableItemPrefab equipableItemPrefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_weapon.objPath);
        FighterStatModifierSO.SerializableFighterStatModifier mainStat = equipableItemPrefab.equipmentInfo.GetMainStat();
        float mainStatValue = mainStat.GetValue(_nextLevel);

        return (int)mainStatValue;
    }
	
	public bool CanForge(EquipableItemData _item) {
		bool _ret = false;

		// Check successful
		int maxForgeLevel = GetForgeMaxLevel();
		
		if (maxForgeLevel < 50) { // Until maxLvl is 50, it continues working like always
			// Get the item pref
			EquipableItemPrefab ei = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
			
			// Check if it has the required Forge lvl to be forgeable
			int itemForgeLevel = ei.equipmentInfo.lootMetalevel;
			
			// Equal metalevels are allowed: an item at metalevel 4 qualifies when the forge
			// maximum is 4.
			if(itemForgeLevel > maxForgeLevel)
				_ret = false;
			else
				_ret = true;
		}
		else
			_ret = true;

		return _ret;
	}

	public bool HasWeaponsToForgeAsMain(EquipableItemData _item) {
		bool _ret = false;

		// Check successful
		int maxForgeLevel = GetForgeMaxLevel();

		// Get the item pref
		EquipableItemPrefab ei = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
		
		// Check if it has the required Forge lvl to be forgeable
		int itemForgeLevel = ei.equipmentInfo.lootMetalevel;

		//Sure it has a main stat? Or is considered to be a relic
		EquipableItemPrefab item = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
		FighterStatModifierSO.SerializableFighterStatModifier mainStat = item.equipmentInfo.GetMainStat();

		// Items with no main stat are never offered as the main item, whatever their metalevel.
		if(mainStat != null)
		{
			if(itemForgeLevel > maxForgeLevel)
				_ret = false;
			else
				_ret = true;
		}
		else
			_ret = false;

		return _ret;
	}

	public int GetForgeMaxLevel(){	
		// One-based building level mapped to the zero-based array; gives the same value as
		// GetMaxWeaponLevel().
		return maxWeaponForgeMetalevel[GetLevel() - 1]; // Max weapon you can produce
	}

	public bool WillForgeAtMaxLevel(EquipableItemData _mainWeapon, List<EquipableItemData> _secondaryWeapons)
	{
        // Exp
        int totalExpToAdd = forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryWeapons, _mainWeapon);
        int newLevel = GetNewLevelFromExp(totalExpToAdd, _mainWeapon, true);

		// Check if levels to forge is the result of max level
		int maxWeaponLevel = GetMaxLevelFromWeapon(_mainWeapon);
        // Strictly greater: reaching exactly the maximum level returns false.
        if(newLevel > maxWeaponLevel)
        {
            return true;
        }

		return false; 
	}

	public GFFResourcesCollection[] GetFinalCost(GFFResourcesCollection[] _cost, EquipableItemData _mainItem, List<EquipableItemData> _secondaryWeapons){


        int totalExpToAdd = forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryWeapons, _mainItem);
        // Recomputes the level the main item would reach from the same experience ForgeWeapon
        // uses.
        int newLevel = GetNewLevelFromExp(ref totalExpToAdd, _mainItem);

		// Has the Level 
		int DiffLevels = newLevel - _mainItem.GetForgeLevel(false);
		if(DiffLevels > 0){
			GFFResourcesCollection transmutationCosts = new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R1, 0);
			
			// Get the item pref
			EquipableItemPrefab ei = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(_mainItem.objPath);
			Rarity rarity = ei.equipmentInfo.rarity;
			
			switch(rarity){
				case Rarity.R2:
					transmutationCosts = new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R2, DiffLevels);
					break;
				case Rarity.R3:
					transmutationCosts = new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R3, DiffLevels);
					break;
				case Rarity.R4:
					transmutationCosts = new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R4, DiffLevels);
					break;
				case Rarity.R5:
					transmutationCosts = new GFFResourcesCollection(ResourceTypes.FORGE_TRANSMUTATION_STONE_R5, DiffLevels);
					break;
			}
			
			GFFResourcesCollection[] finalCosts = { _cost[0], _cost[1] };
			return finalCosts;
		}
		else
			return _cost;
	}

	private int GetMaxResourceCapacity(ResourceTypes _resource) 
	{
		// Stays int.MaxValue when no building is a warehouse for this resource, so
		// GetCostToForgeWeapon never converts gold in that case.
		int capacity = int.MaxValue;
		
		foreach(Building builder in CityManager.Instance.availableBuildings)
		{
			Warehouse warehouse = builder.GetComponent<Warehouse>();
            // A capacity above zero at level 1 marks a warehouse that stores this resource; only
            // the first such building is used.
            if (warehouse != null && warehouse.GetCapacity(_resource,1) > 0)
            {
                int warehouseLevels = warehouse.buildTaskProperty.levels.Length - 1;
                int maxCount = warehouse.GetMaxBuildings(CityManager.Instance.GetMaxHqLevel() - 1);
                int buildingCapacity = warehouse.GetCapacity(_resource, warehouseLevels);
                
                int initialCapacity = GFFResourcesManager.Instance.GetResourceOption(_resource).initialCapacity;

                // Theoretical maximum: warehouses allowed at the highest headquarters level times
                // one warehouse's capacity at its top level, plus the resource's initial capacity.
                // For example, 4 warehouses of 5000 with an initial 1000 give 21000.
                capacity = (maxCount *  buildingCapacity) + initialCapacity;
                break;
			}
			
		}
		
		return capacity;
	}

    #endregion

}

/*
 * Turns CSV tables into per-level configuration for the Building on the same GameObject and for
 * whichever specialised building component sits beside it. csvDictionary maps each column header
 * to that column's values, one entry per level, and csvDictionaryAllowed holds the build limits
 * per HQ level; both are filled from outside before ApplyConfig runs. ApplyConfig sizes the
 * per-level arrays from the LVL column and fills the shared costs, XP and upgrade time. It then
 * fills only the first matching component in a fixed else-if order. GetInt and GetFloat read
 * through GetString, so a missing column or a column that is too short yields 0 instead of an
 * exception.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

[RequireComponent(typeof(Building))]
public class BuildingConfigurator : MonoBehaviour {
    /// <summary>
    /// Keyed by CSV column header; each array holds that column's value for every level, with index
    /// 0 being the first level. ApplyConfig requires an LVL key here.
    /// </summary>
    public Dictionary<string, string[]> csvDictionary; // Contiene los datos del CSV
    /// <summary>
    /// Optional; when null, the max-allowed limits are left untouched. It needs an HQ LVL key, plus
    /// a key for each prefab name in upper case whose array holds the limit per HQ level.
    /// </summary>
    public Dictionary<string, string[]> csvDictionaryAllowed; // Contiene los datos del CSV

    /// <summary>
    /// Inicializa todos los valores del edificio que corresponda a partir de los valores que hay en los CSV
    /// </summary>
    /// <param name="segmentType"></param>
    public BuildingTaskProperty ApplyConfig(SegmentTypes segmentType) {
        // Any of these lookups may return null. Only the non-null component reached first in the
        // else-if chains below is configured, so branch order decides which one wins if several
        // are attached.
        Building building = GetComponent<Building>();
        Armory armory = GetComponent<Armory>();
        Storehouse storeHouse = GetComponent<Storehouse>();
        Caravan caravan = GetComponent<Caravan>();
        Forge forge = GetComponent<Forge>();
        GladiatorResidence gladiatorResidence = GetComponent<GladiatorResidence>();
        Warehouse warehouse = GetComponent<Warehouse>();
        Infirmary infirmary = GetComponent<Infirmary>();
        ProductionBuilding productionBuilding = GetComponent<ProductionBuilding>();
        CityResidence cityResidence = GetComponent<CityResidence>();
        Sculptor sculptor = GetComponent<Sculptor>();
        TrainingBuilding trainingBuilding = GetComponent<TrainingBuilding>();
        ClanBuilding clanBuilding = GetComponent<ClanBuilding>();
        Alchemist alchemist = GetComponent<Alchemist>(); 
        int amountOfLevels = 0;
        // CSV Allowed
        if (csvDictionaryAllowed != null) {
            // The HQ LVL column only supplies the count. The limits come from the row keyed by
            // this building's upper-cased prefab name, so three HQ levels give three entries read
            // from indices 0 to 2, and a missing key gives 0 for each.
            building.buildTaskProperty.maxAllowedForHQLevel = new int[csvDictionaryAllowed["HQ LVL"].Length];
            for (int i = 0; i < building.buildTaskProperty.maxAllowedForHQLevel.Length; i++) {
                building.buildTaskProperty.maxAllowedForHQLevel[i] = GetInt(csvDictionaryAllowed, "MaxAllowed", building.GetOriginalPrefabName().ToUpper(), i, false);
            }
        }
        // Non-null only when the building's task property is the headquarters subtype, which
        // selects the last branch of the allocation chain.
        HeadquaterTaskProperty headquaterTask = building.buildTaskProperty as HeadquaterTaskProperty;

        // The LVL column fixes how many levels exist; a missing LVL key throws
        // KeyNotFoundException before the per-level arrays are replaced.
        amountOfLevels = csvDictionary["LVL"].Length;
        // Per-level data is written into the property chosen for this segment type, and that same
        // object is returned at the end.
        BuildingTaskProperty buildingTaskProperty = building.GetBuildTaskProperty(segmentType);
        buildingTaskProperty.levels = new BuildingTaskProperty.BuildingTaskPropertyLevels[amountOfLevels];

        // Each per-level array is allocated once here, sized to the level count, so the loop below
        // can assign by index.
        if (productionBuilding != null) {
            productionBuilding.productionLevels = new ProductionBuilding.ProductionBuildingLevel[amountOfLevels];
        } else if (warehouse != null) {
            warehouse.storageLevels = new Warehouse.WarehouseLevels[amountOfLevels];
        } else if (armory != null) {
            armory.maxItemsAllowed = new int[amountOfLevels];
        } else if (storeHouse != null) {
            storeHouse.maxItemsAllowed = new int[amountOfLevels];
        } else if (infirmary != null) {
            infirmary.maxGladiatorsHealing = new int[amountOfLevels];
            infirmary.timeFactor = new float[amountOfLevels];
        } else if (gladiatorResidence != null) {
            gladiatorResidence.maxGladiatorsAllowed = new int[amountOfLevels];
        } else if (cityResidence != null) {
            cityResidence.buildTimeModLevels = new float[amountOfLevels];
        } else if (caravan != null) {
            caravan.travelDistanceLevels = new int[amountOfLevels];
        } else if (forge != null) {
            forge.maxWeaponForgeMetalevel = new int[amountOfLevels];
            forge.legendaryForgeAvailable = new bool[amountOfLevels];
        } else if (sculptor != null) {
            sculptor.maxStatuesAllowed = new int[amountOfLevels];
            sculptor.maxColorStatuesAtLevel = new int[amountOfLevels];
        } else if (trainingBuilding != null) {
            trainingBuilding.maxGladiators = new int[amountOfLevels];
            trainingBuilding.maxGladiatorLevelLevels = new int[amountOfLevels];
            trainingBuilding.timeFactor = new float[amountOfLevels];
            // The training time factor defaults to 1.0 for every level; no CSV column overrides it
            // in the loop.
            for (int i = 0; i < trainingBuilding.timeFactor.Length; i++) {
                trainingBuilding.timeFactor[i] = 1.0f;
            }
        } else if (clanBuilding != null) {
            clanBuilding.maxCapacityForLevel = new int[amountOfLevels];
        } else if (alchemist != null) {
            alchemist.resourcesConvertionRates = new Alchemist.ConversionRateAndResource[3]; // We need three element, one for each resource
            Alchemist.ConversionRateAndResource wood = new Alchemist.ConversionRateAndResource();
            Alchemist.ConversionRateAndResource stone = new Alchemist.ConversionRateAndResource();
            Alchemist.ConversionRateAndResource iron = new Alchemist.ConversionRateAndResource();
            wood.convertionRate = new float[amountOfLevels];
            stone.convertionRate = new float[amountOfLevels];
            iron.convertionRate = new float[amountOfLevels];
            alchemist.resourcesConvertionRates[0] = wood;
            alchemist.resourcesConvertionRates[1] = iron;
            alchemist.resourcesConvertionRates[2] = stone;
        }
        else if(headquaterTask != null)
        {
            headquaterTask.neededCityLevels = new int[amountOfLevels];
        }

        for (int i = 0; i < amountOfLevels; i++) {
            BuildingTaskProperty.BuildingTaskPropertyLevels property = new BuildingTaskProperty.BuildingTaskPropertyLevels();
            // Each lookup reads entry i of the named column; an absent column, or a column shorter
            // than the level count, gives 0.
            property.hqLevel = GetInt(csvDictionary, name, "HQ_LVL", i, false);
            property.xpGain = GetInt(csvDictionary, name, "XP_GAIN", i);
            property.time = GetInt(csvDictionary, name, "UPGRADE_TIME", i);

            GFFResourcesCollection woodCollection = new GFFResourcesCollection();
            GFFResourcesCollection stoneCollection = new GFFResourcesCollection();
            GFFResourcesCollection ironCollection = new GFFResourcesCollection();
            GFFResourcesCollection goldCollection = new GFFResourcesCollection();

            woodCollection.type = ResourceTypes.WOOD;
            woodCollection.quantity = GetInt(csvDictionary, name, "COST_WOOD", i, false);
            stoneCollection.type = ResourceTypes.STONE;
            stoneCollection.quantity = GetInt(csvDictionary, name, "COST_STONE", i, false);
            ironCollection.type = ResourceTypes.IRON;
            ironCollection.quantity = GetInt(csvDictionary, name, "COST_IRON", i, false);
            goldCollection.type = ResourceTypes.GOLD;
            goldCollection.quantity = GetInt(csvDictionary, name, "COST_GOLD", i, false);
            // Costs are stored in the fixed order wood, stone, iron, gold, always as four entries
            // even when a cost is 0.
            property.resources = new GFFResourcesCollection[] { woodCollection, stoneCollection, ironCollection, goldCollection };
            buildingTaskProperty.levels[i] = property;

            if (productionBuilding != null) {
                string resourceLog = string.Empty;
                // The produced resource is the first CAPACITY_ column present, checked as wood,
                // iron, stone, gold. With none present, resourceLog stays empty, and both lookups
                // below read the missing CAPACITY_ and PRODUCTION_ keys, giving 0.
                if (csvDictionary.ContainsKey("CAPACITY_WOOD")) {
                    productionBuilding.resource = ResourceTypes.WOOD;
                    resourceLog = "WOOD";
                } else if (csvDictionary.ContainsKey("CAPACITY_IRON")) {
                    productionBuilding.resource = ResourceTypes.IRON;
                    resourceLog = "IRON";
                } else if (csvDictionary.ContainsKey("CAPACITY_STONE")) {
                    productionBuilding.resource = ResourceTypes.STONE;
                    resourceLog = "STONE";
                } else if (csvDictionary.ContainsKey("CAPACITY_GOLD")) {
                    productionBuilding.resource = ResourceTypes.GOLD;
                    resourceLog = "GOLD";
                }

                productionBuilding.productionLevels[i] = new ProductionBuilding.ProductionBuildingLevel();
                productionBuilding.productionLevels[i].maxCapacity = GetInt(csvDictionary, name, "CAPACITY_" + resourceLog, i);
                // The CSV gives production per hour; dividing by 3600 gives a per-second rate, so
                // 7200 becomes 2.0 per second.
                productionBuilding.productionLevels[i].ratioPerSecond = GetFloat(csvDictionary, name, "PRODUCTION_" + resourceLog, i) / 3600.0f;
            } else if (warehouse != null) {
                warehouse.storageLevels[i] = new Warehouse.WarehouseLevels();

                GFFResourcesCollection _warehouseWood = null, _warehouseStone = null, _warehouseIron = null, _warehouseGold = null;
                _warehouseWood = new GFFResourcesCollection();
                _warehouseWood.type = ResourceTypes.WOOD;
                // Each warehouse level stores all four capacities in the same wood, stone, iron,
                // gold order as the costs, with absent columns read as 0.
                _warehouseWood.quantity = GetInt(csvDictionary, name, "CAPACITY_WOOD", i, false);
                _warehouseStone = new GFFResourcesCollection();
                _warehouseStone.type = ResourceTypes.STONE;
                _warehouseStone.quantity = GetInt(csvDictionary, name, "CAPACITY_STONE", i, false);
                _warehouseIron = new GFFResourcesCollection();
                _warehouseIron.type = ResourceTypes.IRON;
                _warehouseIron.quantity = GetInt(csvDictionary, name, "CAPACITY_IRON", i, false);
                _warehouseGold = new GFFResourcesCollection();
                _warehouseGold.type = ResourceTypes.GOLD;
                _warehouseGold.quantity = GetInt(csvDictionary, name, "CAPACITY_GOLD", i, false);
                warehouse.storageLevels[i].resources = new GFFResourcesCollection[] { _warehouseWood, _warehouseStone, _warehouseIron, _warehouseGold };
            }
            else if (armory != null)
            {
                armory.maxItemsAllowed[i] = GetInt(csvDictionary, name, "MAX_ITEMS", i);
            }
            else if(storeHouse != null)
            {
                storeHouse.maxItemsAllowed[i] = GetInt(csvDictionary, name, "MAX_ITEMS", i);
            }
            else if(infirmary != null)
            {
                infirmary.maxGladiatorsHealing[i] = GetInt(csvDictionary, name, "MAX_HEALING_FIGHTERS", i);
                infirmary.timeFactor[i] = GetFloat(csvDictionary, name, "HEALING_TIME_MULTIPLIER", i);
            }
            else if(gladiatorResidence != null)
            {
                gladiatorResidence.maxGladiatorsAllowed[i] = GetInt(csvDictionary, name, "MAX_GLADIATORS", i);                
            }
            else if(cityResidence != null) {
                cityResidence.buildTimeModLevels[i] = GetFloat(csvDictionary, name, "MOD_BUILD_TIME_GLOBAL", i);
            }
            else if(caravan != null) {
                caravan.travelDistanceLevels[i] = GetInt(csvDictionary, name, "TRAVEL_DISTANCE", i);
            }
            else if(forge != null) {
                forge.maxWeaponForgeMetalevel[i] = GetInt(csvDictionary, name, "MAX_WEAPON_METALEVEL", i);
                string legendaryForgeAvailable = GetString(csvDictionary, name, "CAN_LEGENDARY_FORGE", i);
                bool canLegendaryForge = false;
                // Only the exact upper-case text YES enables legendary forging; yes, Yes, an empty
                // cell or a missing column all give false.
                if (legendaryForgeAvailable == "YES") {
                    canLegendaryForge = true;
                }
                forge.legendaryForgeAvailable[i] = canLegendaryForge;
            }
            else if(sculptor != null) {
                sculptor.maxStatuesAllowed[i] = GetInt(csvDictionary, name, "MAX_ORNAMENTS", i);
                sculptor.maxColorStatuesAtLevel[i] = GetInt(csvDictionary, name, "MAX_COLOR_ORNAMENTS", i);
            }
            else if(trainingBuilding != null) {
                // Capacity is fixed at one gladiator per level rather than read from the CSV.
                trainingBuilding.maxGladiators[i] = 1;
                trainingBuilding.maxGladiatorLevelLevels[i] = GetInt(csvDictionary, name, "MAX_GLADIATOR_LVL", i);
            }
            else if (headquaterTask != null)
            {
                headquaterTask.neededCityLevels[i] = GetInt(csvDictionary, name, "LVL_NEEDED", i);
            }
            else if(clanBuilding != null) {
                clanBuilding.maxCapacityForLevel[i] = GetInt(csvDictionary, name, "MAX_CAPACITY", i);
            }
            else if(alchemist != null) {
                // Guards the indexing into the three entries allocated before the loop.
                if(alchemist.resourcesConvertionRates.Length == 3) {
                    alchemist.resourcesConvertionRates[0].m_resource = ResourceTypes.WOOD;
                    // Each resource's rate comes from the column named after it, parsed as a float
                    // with either a comma or a dot as the decimal separator.
                    alchemist.resourcesConvertionRates[0].convertionRate[i] = GetFloat(csvDictionary, name, "WOOD", i);
                    alchemist.resourcesConvertionRates[1].m_resource = ResourceTypes.STONE;
                    alchemist.resourcesConvertionRates[1].convertionRate[i] = GetFloat(csvDictionary, name, "STONE", i);
                    alchemist.resourcesConvertionRates[2].m_resource = ResourceTypes.IRON;
                    alchemist.resourcesConvertionRates[2].convertionRate[i] = GetFloat(csvDictionary, name, "IRON", i);
                }
            }
        }
        
        // The caller receives the segment's task property with its levels filled; the component
        // arrays were written directly on the components.
        return buildingTaskProperty;
    }

    /// <summary>
    /// Parses the cell as an integer. An empty cell, a missing column or unparseable text such as
    /// 12.5 leaves the result at 0, since TryParse sets it to 0 on failure.
    /// </summary>
    private int GetInt(Dictionary<string, string[]> _csv, string _name, string _key, int _index, bool _showError = true) {
        int result = 0;
        string value = GetString(_csv, _name, _key, _index, _showError);
        if (!string.IsNullOrEmpty(value)) {
            int.TryParse(value, out result);
        }
        return result;
    }

    private float GetFloat(Dictionary<string, string[]> _csv, string _name, string _key, int _index, bool _showError = true) {
        float floatValue = 0f;
        string value = GetString(_csv, _name, _key, _index, _showError);
        if (!string.IsNullOrEmpty(value)) {
            // Commas become dots before an invariant-culture parse, so both 1,5 and 1.5 read as
            // 1.5 whatever the device locale; text that still fails to parse gives 0.
            value = value.Replace(',','.');
            float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue);
        }
        return floatValue;
    }

    private string GetString(Dictionary<string, string[]> _csv, string _name, string _key, int _index, bool _showError = true) {
        // Returns an empty string rather than throwing when the column is absent or the level
        // index is past the end of the column; the numeric readers turn that into 0.
        if (!_csv.ContainsKey(_key)) {
            return string.Empty;
        }
        if (_index >= _csv[_key].Length) {
            return string.Empty;
        }
        return _csv[_key][_index];
    }
}

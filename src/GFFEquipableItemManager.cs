/*
 * Turns rows of equipment CSV tables into EquipableItemDefinition records, keeps a quick lookup of
 * the prefabs assigned in the inspector, and restyles spawned items by skin.
 * ProcessEquipableItemCSV maps each row's columns to type, slot, model path, stat modifiers and
 * damage conditions, and LoadCSVs runs it over the tables held by the ItemManager base. Awake sets
 * the static Instance and fills a path-keyed dictionary from the inspector lists, which
 * GetItemPrefabObjectData checks before falling back to the base lookup. AttachItem applies skin
 * materials after the base attach. The remaining methods filter the inspector lists or turn the
 * best fighters' equipped rarities into one rarity per slot.
 */
using static CSVReader;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GFFEquipableItemManager : ItemManager<EquipableItem, EquipableItemData, EquipableItemPrefab, EquipableItemDefinition>
{

    /// <summary>
    /// Folder names under Resources: statsFolder and damageConditionsFolder prefix the
    /// Resources.Load paths in ProcessEquipableItemCSV, while the model folders prefix model paths
    /// built from CSV cells.
    /// </summary>
    public static string statsFolder = "Stat Modifiers";
    public static string damageConditionsFolder = "Damage Conditions";
    public static string weaponModelsFolder = "Weapons";
    public static string utilsModelsFolder = "Utils";
    public static string helmetsModelsFolder = "Helmets";
    public static List<GenericItemData> volatileItems = new List<GenericItemData>();
    /// <summary>
    /// Skin materials swapped onto weapon, scrap and forge wild card renderers in AttachItem; only
    /// the shader properties are taken from them, and the item keeps its own _MainTex, _MOSE and
    /// _BumpMap textures.
    /// </summary>
    public Material woodMaterial;
    public Material rustMaterial;
    public Material goldMaterial;
    public Material damascusMaterial;
    /// <summary>
    /// Helmet counterparts, used when the slot is Head; the helmet keeps its own _MainTex, _MES and
    /// _NormalTex.
    /// </summary>
    public Material cheapHelmetMaterial;
    public Material helmetSilverMaterial;
    public Material helmetBronzeMaterial;
    public Material helmetGoldMaterial;
    /// <summary>
    /// Searched by skin in AttachItem for utility items; each entry whose skin matches is passed to
    /// UtilsVisualConfiguration.ConfigureSkin.
    /// </summary>
    public SkinTypeMaterialForUtils[] skinMaterialsForUtils;
    /// <summary>
    /// Indexed by rarity in GetColorForRarity and GetSoundForRarity; both arrays need at least one
    /// element, since out-of-range indices are clamped to the last one.
    /// </summary>
    public Color[] colorsByRarity;
    public AudioClip[] soundsByRarity;
    /// <summary>
    /// Inspector lists copied into directAccesItemList in Awake and also read directly by
    /// GetWeapons, GetUtils, GetHelmets and GetAllWeaponsAndItems.
    /// </summary>
    public EquipableItemPrefab[] helmetsList;
    public EquipableItemPrefab[] weaponsList;
    public EquipableItemPrefab[] utils1List;
    public EquipableItemPrefab[] utils2List;
    public EquipableItemPrefab[] scrapList;
    public EquipableItemPrefab[] specialWeapons;
    public EquipableItemPrefab forgeWildCardItem;

    public string[] defaultWeaponsPaths;
    public NewOffersScrollWeaponsSO scrollWeaponsSo;
    /// <summary>
    /// Model cells containing this text are used as full paths instead of being prefixed with a
    /// model folder.
    /// </summary>
    private const string SEASON_EVENTS_FOLDER = "Season Events";

    /// <summary>
    /// Pairs a skin with the materials for a utility item; Serializable so arrays of it can be
    /// edited in the inspector.
    /// </summary>
    [Serializable]
    public class SkinTypeMaterialForUtils
    {
        public Skin skin;
        public Material mainMaterial;
        public Material secondaryMaterial;
        public Material gemMaterial;
    }

    public ForgeWeaponSO forgeWeaponDataScriptable;
    /// <summary>
    /// Backing methods for FILTER_WEAPON and FILTER_UTILS, which classify a definition only by its
    /// type.
    /// </summary>
    static bool Filter(EquipableItemDefinition x) { return IsWeapon(x.type); }
    static bool FilterUtils(EquipableItemDefinition x) { return IsUtilOrHelmet(x.type); }

    /// <summary>
    /// Set in Awake; hides the base class Instance with the derived type, so it stays null until
    /// this component has awoken.
    /// </summary>
    public new static GFFEquipableItemManager Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Predicate forms of the filters: FILTER_WEAPON keeps the five weapon types and FILTER_UTILS
    /// keeps utilities and helmets.
    /// </summary>
    public static System.Predicate<EquipableItemDefinition> FILTER_WEAPON = Filter;
    public static System.Predicate<EquipableItemDefinition> FILTER_UTILS = FilterUtils;

    /// <summary>
    /// Keyed by infoPrefabPath; filled once in Awake and consulted first by
    /// GetItemPrefabObjectData.
    /// </summary>
    private Dictionary<string, EquipableItemPrefab> directAccesItemList = new Dictionary<string, EquipableItemPrefab>();


    /// <summary>
    /// True for the five weapon types DUAL, SPEAR, ONEHAND, TWOHANDS and SHIELD; every other type,
    /// including SCRAP and FORGEWILDCARD, gives false.
    /// </summary>
    public static bool IsWeapon(EquipableType _type)
    {
        bool value = false;
        switch (_type)
        {
            case EquipableType.DUAL:
                value = true;
                break;
            case EquipableType.SPEAR:
                value = true;
                break;
            case EquipableType.ONEHAND:
                value = true;
                break;
            case EquipableType.TWOHANDS:
                value = true;
                break;
            case EquipableType.SHIELD:
                value = true;
                break;
        }
        return value;
    }

    /// <summary>
    /// True only for UTIL1, UTIL2 and HELMET.
    /// </summary>
    public static bool IsUtilOrHelmet(EquipableType _type)
    {
        bool value = false;
        switch (_type)
        {
            case EquipableType.UTIL1:
                value = true;
                break;
            case EquipableType.UTIL2:
                value = true;
                break;
            case EquipableType.HELMET:
                value = true;
                break;

        }
        return value;
    }

    /// <summary>
    /// Union of IsWeapon and IsUtilOrHelmet: the same eight types give true.
    /// </summary>
    public static bool IsWeaponUtilOrHelmet(EquipableType _type)
    {
        bool value = false;

        switch (_type)
        {
            case EquipableType.DUAL:
                value = true;
                break;
            case EquipableType.SPEAR:
                value = true;
                break;
            case EquipableType.ONEHAND:
                value = true;
                break;
            case EquipableType.TWOHANDS:
                value = true;
                break;
            case EquipableType.SHIELD:
                value = true;
                break;
            case EquipableType.UTIL1:
                value = true;
                break;
            case EquipableType.UTIL2:
                value = true;
                break;
            case EquipableType.HELMET:
                value = true;
                break;

        }
        return value;
    }

    /// <summary>
    /// Registers the lists in a fixed order: helmets, weapons, utils1, utils2, scrap, special
    /// weapons, then the forge wild card. Since AddToDirectAccestItemList keeps the first entry per
    /// path, an earlier list wins when two prefabs share a path.
    /// </summary>
    void Awake()
    {
        Instance = this;

        //Añade direct acces items a la lista para accesarlos inmediatamente
        for (int i = 0; i < helmetsList.Length; i++)
            AddToDirectAccestItemList(helmetsList[i].infoPrefabPath, helmetsList[i]);
        for (int i = 0; i < weaponsList.Length; i++)
            AddToDirectAccestItemList(weaponsList[i].infoPrefabPath, weaponsList[i]);
        for (int i = 0; i < utils1List.Length; i++)
            AddToDirectAccestItemList(utils1List[i].infoPrefabPath, utils1List[i]);
        for (int i = 0; i < utils2List.Length; i++)
            AddToDirectAccestItemList(utils2List[i].infoPrefabPath, utils2List[i]);
        for (int i = 0; i < scrapList.Length; i++)
            AddToDirectAccestItemList(scrapList[i].infoPrefabPath, scrapList[i]);
        for (int i = 0; i < specialWeapons.Length; i++)
            AddToDirectAccestItemList(specialWeapons[i].infoPrefabPath, specialWeapons[i]);

        AddToDirectAccestItemList(forgeWildCardItem.infoPrefabPath, forgeWildCardItem);
    }

    /// <summary>
    /// Ignores duplicate keys instead of letting Dictionary.Add throw, so the first registered
    /// prefab for a path stays.
    /// </summary>
    void AddToDirectAccestItemList(string key, EquipableItemPrefab item)
    {
        if (!directAccesItemList.ContainsKey(key))
            directAccesItemList.Add(key, item);
    }

    /// <summary>
    /// csvs comes from the ItemManager base; a null or empty collection skips parsing.
    /// </summary>
    public override void LoadCSVs()
    {
        if (csvs != null && csvs.Count > 0)
        { 
            foreach (CSVDictionary dictionaty in csvs)
            {
                List<string[]> args = null;
                ProcessEquipableItemCSV(dictionaty, out args);
            }
        }
    }

    /// <summary>
    /// Builds one definition per row, in row order, from the named columns of the table. _args
    /// holds one array per helmet row, in row order, and stays null when the table has no helmet
    /// rows, so its index follows helmet rows only, not row i.
    /// </summary>
    public static List<EquipableItemDefinition> ProcessEquipableItemCSV(CSVDictionary _dictionary, out List<string[]> _args)
    {
        List<EquipableItemDefinition> itemList = new List<EquipableItemDefinition>();

        _args = null;

        for (int i = 0; i < _dictionary.valuesLength; ++i)
        {
            EquipableItemDefinition item = new EquipableItemDefinition();

            #region STANDARD_INFO
            item.itemName = _dictionary.GetString("NAME", i);
            // Enum.Parse after ToUpper makes the TYPE, SUBTYPE and Skin cells case-insensitive,
            // but an empty or unknown name throws and stops the whole table.
            item.type = (EquipableType)Enum.Parse(typeof(EquipableType), _dictionary.GetString("TYPE", i).ToUpper());
            item.subType = (EquipableSubType)Enum.Parse(typeof(EquipableSubType), _dictionary.GetString("SUBTYPE", i).ToUpper());
            item.skin = (Skin)Enum.Parse(typeof(Skin), _dictionary.GetString("Skin",i).ToUpper());

            // Weapons go to the right hand except SHIELD, which takes the left; types outside
            // these eight, such as SCRAP, keep the definition's default slot.
            switch (item.type)
            {
                case EquipableType.DUAL:
                    item.slotType = SlotType.RightWeapon;
                    break;
                case EquipableType.SPEAR:
                    item.slotType = SlotType.RightWeapon;
                    break;
                case EquipableType.ONEHAND:
                    item.slotType = SlotType.RightWeapon;
                    break;
                case EquipableType.TWOHANDS:
                    item.slotType = SlotType.RightWeapon;
                    break;
                case EquipableType.SHIELD:
                    item.slotType = SlotType.LeftWeapon;
                    break;

                case EquipableType.HELMET:
                    item.slotType = SlotType.Head;
                    break;
                case EquipableType.UTIL1:
                    item.slotType = SlotType.Utility1;
                    break;
                case EquipableType.UTIL2:
                    item.slotType = SlotType.Utility2;
                    break;
            }

            // A fresh ObjectPath per row; the type branches below fill its path, and a row whose
            // type fits none of them keeps it unset.
            item.model = new GenericItemDefinition.ObjectPath();
            if (IsWeapon(item.type))
            {
                item.is2D = false;
                string modelPath = _dictionary.GetString("Model", i);

               

                // Example: a Model cell "Sword01" becomes "Weapons/Sword01", while a cell already
                // containing the season folder name is kept as written.
                bool isSeasonEvent = modelPath.Contains(SEASON_EVENTS_FOLDER);
                if (!isSeasonEvent)
                {
                    item.model.path = weaponModelsFolder + "/" +  modelPath;
                }
                else
                {
                    item.model.path = modelPath;
                }

                // ONEHAND and SHIELD share SWORD_SHIELD, so both halves of that loadout are usable
                // by the same fighter type.
                switch (item.type)
                {
                    case EquipableType.DUAL:
                        item.canBeUsedBy = FighterTypes.DUAL_WEAPON;
                        break;
                    case EquipableType.ONEHAND:
                        item.canBeUsedBy = FighterTypes.SWORD_SHIELD;
                        break;
                    case EquipableType.SHIELD:
                        item.canBeUsedBy = FighterTypes.SWORD_SHIELD;
                        break;
                    case EquipableType.SPEAR:
                        item.canBeUsedBy = FighterTypes.SPEAR;
                        break;
                    case EquipableType.TWOHANDS:
                        item.canBeUsedBy = FighterTypes.TWO_HANDED;
                        break;
                }
            }
            else if (IsUtilOrHelmet(item.type))
            {
                // For utilities and helmets the user class comes from the CLASS column rather than
                // from the type, and for helmets it also becomes part of the model paths.
                item.canBeUsedBy = (FighterTypes)Enum.Parse(typeof(FighterTypes), _dictionary.GetString("CLASS", i).ToUpper());
                if (item.type == EquipableType.HELMET)
                {
                    item.skin = (Skin)Enum.Parse(typeof(Skin), _dictionary.GetString("Skin", i).ToUpper());
                    item.is2D = false;

                    if (_args == null)
                        _args = new List<string[]>();

                    // Models and Fighters are parallel '#'-separated lists: Fighters needs at
                    // least as many entries as Models, since entry j of both is combined below.
                    string[] modelStrings = _dictionary.GetString("Models", i).Split('#');
                    string [] fightersNeccesities = _dictionary.GetString("Fighters", i).Split('#');
                    string[] argsNames = new string[modelStrings.Length];

                    // Only the first model decides whether the row uses season-event paths, and
                    // that choice is applied to every variant.
                    bool isSeasonEvent = modelStrings[0].Contains(SEASON_EVENTS_FOLDER);
                    if (!isSeasonEvent)
                    {
                        item.model.path = helmetsModelsFolder + "/" + item.canBeUsedBy.ToString() + "/" + modelStrings[0];
                    }
                    else
                    {
                        item.model.path = modelStrings[0];
                    }


                    // Each variant becomes "fighter#path"; e.g. Models "a#b", Fighters "X#Y" and
                    // class SPEAR give "X#Helmets/SPEAR/a" and "Y#Helmets/SPEAR/b". The first
                    // model is also the item's own model path.
                    for (int j = 0; j < modelStrings.Length; j++)
                    {
                        if (!isSeasonEvent)
                        {
                            argsNames[j] = string.Format("{0}#{1}/{2}/{3}", fightersNeccesities[j], helmetsModelsFolder, item.canBeUsedBy.ToString(), modelStrings[j]);
                        }
                        else
                        {
                            argsNames[j] = string.Format("{0}#{1}", fightersNeccesities[j],modelStrings[j]);
                        }
                    }

                    _args.Add(argsNames);
                }
                else
                {
                    // Non-helmet utilities are filed by type, e.g. a UTIL2 row with Model "Ring"
                    // gets "Utils/UTIL2/Ring".
                    string modelStrings = _dictionary.GetString("Model", i);

                    bool isSeasonEvent = modelStrings.Contains(SEASON_EVENTS_FOLDER);
                    if (!isSeasonEvent)
                    {
                        item.model.path = utilsModelsFolder + "/" + item.type.ToString() + "/" + modelStrings;
                    }
                    else
                    {
                        item.model.path = modelStrings;
                    }

                    
                }
            }
            else if (item.type == EquipableType.SCRAP)
            {
                // Scrap uses the Model cell as the full path with no folder prefix and is usable
                // by every fighter type.
                item.is2D = false;
                item.model.path = _dictionary.GetString("Model", i);

                item.skin = (Skin)Enum.Parse(typeof(Skin), _dictionary.GetString("Skin", i).ToUpper());
                item.canBeUsedBy = FighterTypes.ALL;
            }

            // The numeric and localization columns apply to every row whatever its type.
            item.metalevel = _dictionary.GetInt("Metalvl", i);
            item.lootMetalevel = _dictionary.GetInt("LootMetalevel", i);
            // RankNeeded and Rarity are 1-based in the sheet and stored 0-based: RankNeeded 1
            // gives 0, and Rarity 1 gives the enum value 0.
            item.minimumRankForEquip = _dictionary.GetInt("RankNeeded", i) - 1;
            item.rarity = (Rarity)(_dictionary.GetInt("Rarity", i) - 1);
            item.sellPrice = _dictionary.GetInt("Sell Price", i);
            item.maxForgeLevel = _dictionary.GetInt("Max Forge Level", i);
            item.itemKey = _dictionary.GetString("LocalizationKey", i);
            item.itemDescriptionKey = _dictionary.GetString("DescriptionKey", i);
            #endregion

            // Every row gets the same six modifiers in this order, even when the column value is
            // zero; the first four pass true as the last argument and the two critical multipliers
            // pass false.
            item.stats = new List<FighterStatModifierSO.SerializableFighterStatModifier>();
            FighterStatModifierSO modifier = Resources.Load<FighterStatModifierSO>(statsFolder + "/DamageModifier");
            item.stats.Add(new FighterStatModifierSO.SerializableFighterStatModifier(modifier, _dictionary.GetFloat("DAMAGE", i), true));

            modifier = Resources.Load<FighterStatModifierSO>(statsFolder + "/ArmorModifier");
            item.stats.Add(new FighterStatModifierSO.SerializableFighterStatModifier(modifier, _dictionary.GetFloat("ARMOR", i), true));

            modifier = Resources.Load<FighterStatModifierSO>(statsFolder + "/AttackModifier");
            item.stats.Add(new FighterStatModifierSO.SerializableFighterStatModifier(modifier, _dictionary.GetFloat("ATTACK", i), true));

            modifier = Resources.Load<FighterStatModifierSO>(statsFolder + "/DefenseModifier");
            item.stats.Add(new FighterStatModifierSO.SerializableFighterStatModifier(modifier, _dictionary.GetFloat("DEFENSE", i), true));

            modifier = Resources.Load<FighterStatModifierSO>(statsFolder + "/CriticalChanceModifier");
            item.stats.Add(new FighterStatModifierSO.SerializableFighterStatModifier(modifier, _dictionary.GetFloat("CRITICAL CHANCE MULTIPLIER", i), false));

            modifier = Resources.Load<FighterStatModifierSO>(statsFolder + "/CriticalDamageModifier");
            item.stats.Add(new FighterStatModifierSO.SerializableFighterStatModifier(modifier, _dictionary.GetFloat("CRITICAL DAMAGE MULTIPLIER", i), false));

            // Damage conditions, by contrast, are added only for columns with a value above zero,
            // and that value is stored as the condition's time; e.g. BLEED 3 with STUN 0 yields
            // only a bleed entry with time 3.
            item.damageModifiers = new List<DamageCondition.DamageConditionSerializable>();
            DamageCondition dCondition = null;
            DamageCondition.DamageConditionSerializable serializedDamageCondition = null; 
            float time = _dictionary.GetFloat("BLEED", i);
            if (time > 0)
            {
                dCondition = Resources.Load<DamageCondition>(damageConditionsFolder + "/BleedDamageCondition");
                serializedDamageCondition = new DamageCondition.DamageConditionSerializable(dCondition);
                serializedDamageCondition.time = time;
                item.damageModifiers.Add(serializedDamageCondition);
            }

            time = _dictionary.GetFloat("STUN", i);
            if (time > 0)
            {
                dCondition = Resources.Load<DamageCondition>(damageConditionsFolder + "/StunDamageCondition");
                serializedDamageCondition = new DamageCondition.DamageConditionSerializable(dCondition);
                serializedDamageCondition.time = time;
                item.damageModifiers.Add(serializedDamageCondition);
            }

            time = _dictionary.GetFloat("ADD HEALTH", i);
            if (time > 0)
            {
                dCondition = Resources.Load<DamageCondition>(damageConditionsFolder + "/AddHealthCondition");
                serializedDamageCondition = new DamageCondition.DamageConditionSerializable(dCondition);
                serializedDamageCondition.time = time;
                item.damageModifiers.Add(serializedDamageCondition);
            }

            time = _dictionary.GetFloat("POISON", i);
            if (time > 0)
            {
                dCondition = Resources.Load<DamageCondition>(damageConditionsFolder + "/PoisonDamageCondition");
                serializedDamageCondition = new DamageCondition.DamageConditionSerializable(dCondition);
                serializedDamageCondition.time = time;
                item.damageModifiers.Add(serializedDamageCondition);
            }

            time = _dictionary.GetFloat("CRIPPLE", i);
            if (time > 0)
            {
                dCondition = Resources.Load<DamageCondition>(damageConditionsFolder + "/CrippleDamageCondition");
                serializedDamageCondition = new DamageCondition.DamageConditionSerializable(dCondition);
                serializedDamageCondition.time = time;
                item.damageModifiers.Add(serializedDamageCondition);
            }

            time = _dictionary.GetFloat("BLINDNESS", i);
            if (time > 0)
            {
                dCondition = Resources.Load<DamageCondition>(damageConditionsFolder + "/BlindnessDamageCondition");
                serializedDamageCondition = new DamageCondition.DamageConditionSerializable(dCondition);
                serializedDamageCondition.time = time;
                item.damageModifiers.Add(serializedDamageCondition);
            }

            time = _dictionary.GetFloat("ARMOR BREAK", i);
            if (time > 0)
            {
                dCondition = Resources.Load<DamageCondition>(damageConditionsFolder + "/ArmorBreakCondition");
                serializedDamageCondition = new DamageCondition.DamageConditionSerializable(dCondition);
                serializedDamageCondition.time = time;
                item.damageModifiers.Add(serializedDamageCondition);
            }

            itemList.Add(item);
        }

        return itemList;
    }

    /// <summary>
    /// Returns null for a null object without calling the base; otherwise restyles the attached
    /// item from its prefab's skin and slot. Weapons, scrap and forge wild cards react only to
    /// GOLD, RUST, WOOD and DAMASCUS, helmets only to CHEAP, BRONZE, SILVER and GOLD; other skins
    /// leave the prefab's materials unchanged.
    /// </summary>
    public override EquipableItem AttachItem(GameObject _obj, EquipableItemData _itemData)
    {
        if (_obj == null)
            return (null);

        EquipableItem returnObject = base.AttachItem(_obj,_itemData);

        // Skin and slot come from the prefab's definition, not from _itemData.
        Skin skin = returnObject.itemPrefab.equipmentInfo.skin;
        EquipableItemDefinition defData = returnObject.itemPrefab.equipmentInfo;
        SlotType currentSlot = defData.slotType;

        bool isWeapon = IsWeapon(defData.type);
        bool isScrapOrForgeWildCard = defData.type == EquipableType.SCRAP || defData.type == EquipableType.FORGEWILDCARD;
        bool isUtilOrHelmet = IsUtilOrHelmet(defData.type);
        if ((isWeapon || isScrapOrForgeWildCard)) //Weapon
        {
            switch (skin)
            {
                case Skin.GOLD:
                    ChangeMaterialToWeapons(returnObject, goldMaterial);
                    break;
                case Skin.RUST:
                    ChangeMaterialToWeapons(returnObject, rustMaterial);
                    break;
                case Skin.WOOD:
                    ChangeMaterialToWeapons(returnObject, woodMaterial);
                    break;
                case Skin.DAMASCUS:
                    ChangeMaterialToWeapons(returnObject, damascusMaterial);
                    break;
            }
        }
        else if (isUtilOrHelmet)
        {
            // NONE and NORMAL skip all restyling for helmets and utilities.
            if (skin != Skin.NONE && skin != Skin.NORMAL)
            {
                if (currentSlot == SlotType.Head) //Helmets
                {
                    switch (skin)
                    {
                        case Skin.CHEAP:
                            ChangeMaterialToHelmets(returnObject, cheapHelmetMaterial);
                            break;
                        case Skin.BRONZE:
                            ChangeMaterialToHelmets(returnObject, helmetBronzeMaterial);
                            break;
                        case Skin.SILVER:
                            ChangeMaterialToHelmets(returnObject, helmetSilverMaterial);
                            break;
                        case Skin.GOLD:
                            ChangeMaterialToHelmets(returnObject, helmetGoldMaterial);
                            break;
                    }
                }
                else //Utils
                {
                    // Utilities restyle through their own component instead of a material copy;
                    // without UtilsVisualConfiguration nothing changes, and ConfigureSkin runs
                    // once for each matching entry in array order.
                    UtilsVisualConfiguration utilConfiguration = returnObject.GetComponent<UtilsVisualConfiguration>();
                    if (utilConfiguration != null)
                    {
                        for (int i = 0; i < skinMaterialsForUtils.Length; i++)
                        {
                            if (skinMaterialsForUtils[i].skin == skin)
                            {
                                utilConfiguration.ConfigureSkin(skinMaterialsForUtils[i]);
                            }
                        }
                    }
                }
            }
        }
        return returnObject;
    }


    /// <summary>
    /// Wraps the base enumerator in a SmartCoroutine; _start is passed to its constructor and
    /// _model goes to the base call.
    /// </summary>
    public SmartCoroutine CreateItemAsync(EquipableItemData _item, System.Action<EquipableItem> _callback, bool _start = true, string _model = "")
    {
        return new SmartCoroutine(base.CreateItemAsync(_item, _callback, _model), _start);
    }


    /// <summary>
    /// Renderer.material gives this renderer its own material instance, so the shared asset is not
    /// edited. A copy is taken first because CopyPropertiesFromMaterial overwrites every property;
    /// the item's three textures are then restored from the copy and the copy is destroyed. Items
    /// without a Renderer on the same GameObject are left as they are.
    /// </summary>
    void ChangeMaterialToWeapons(EquipableItem _item ,Material _materialToChangeTo)
    {
        Renderer currentRenderer = _item.GetComponent<Renderer>();
        if (currentRenderer != null)
        {
            Material oldMaterial = new Material(currentRenderer.material);

            Material newMat = currentRenderer.material;

            newMat.CopyPropertiesFromMaterial(_materialToChangeTo);
            newMat.SetTexture("_MainTex", oldMaterial.GetTexture("_MainTex"));
            newMat.SetTexture("_MOSE", oldMaterial.GetTexture("_MOSE"));
            newMat.SetTexture("_BumpMap", oldMaterial.GetTexture("_BumpMap"));

            GameObject.Destroy(oldMaterial);
        }
    }

    /// <summary>
    /// Same sequence as ChangeMaterialToWeapons, but it restores the texture properties used by
    /// helmet materials: _MainTex, _MES and _NormalTex.
    /// </summary>
    void ChangeMaterialToHelmets(EquipableItem _item, Material _materialToChangeTo)
    {
        Renderer currentRenderer = _item.GetComponent<Renderer>();
        if (currentRenderer != null)
        {
            Material oldMaterial = new Material(currentRenderer.material);

            Material newMat = currentRenderer.material;

            newMat.CopyPropertiesFromMaterial(_materialToChangeTo);
            newMat.SetTexture("_MainTex", oldMaterial.GetTexture("_MainTex"));
            newMat.SetTexture("_MES", oldMaterial.GetTexture("_MES"));
            newMat.SetTexture("_NormalTex", oldMaterial.GetTexture("_NormalTex"));

            GameObject.Destroy(oldMaterial);
        }
    }

    /// <summary>
    /// NONE maps to index 0 and indices past the end clamp to the last entry; e.g. with four
    /// colors, rarity value 6 reads index 3.
    /// </summary>
    public Color GetColorForRarity(Rarity _rarity)
    {
        Color color = Color.white;

        int rarityIndex = _rarity != Rarity.NONE ? (int)_rarity : 0;
        if (rarityIndex >= colorsByRarity.Length)
            rarityIndex = colorsByRarity.Length - 1;

        color = colorsByRarity[rarityIndex];

        return color;
    }

    /// <summary>
    /// Same indexing and clamping as GetColorForRarity, applied to soundsByRarity.
    /// </summary>
    public AudioClip GetSoundForRarity(Rarity _rarity)
    {
        AudioClip clip = null;

        int rarityIndex = _rarity != Rarity.NONE ? (int)_rarity : 0;
        if (rarityIndex >= soundsByRarity.Length)
            rarityIndex = soundsByRarity.Length - 1;

        clip = soundsByRarity[rarityIndex];

        return clip;
    }
	

    /// <summary>
    /// Checks the inspector-assigned prefabs first and asks the base loader only on a miss, so
    /// paths registered in Awake never reach the base lookup.
    /// </summary>
    public override EquipableItemPrefab GetItemPrefabObjectData(string _itemPath)
    {
        EquipableItemPrefab item = null;

        bool result = directAccesItemList.TryGetValue(_itemPath, out item);

        if (!result)
            item = base.GetItemPrefabObjectData(_itemPath);

        return item;
    }

    /// <summary>
    /// _fighterType ALL and _slotType Generic act as wildcards, and both tests must pass. E.g.
    /// (SWORD_SHIELD, LeftWeapon) returns only the shields in weaponsList, while the defaults
    /// return the whole list.
    /// </summary>
    public List<EquipableItemPrefab> GetWeapons(FighterTypes _fighterType = FighterTypes.ALL, SlotType _slotType = SlotType.Generic)
    {
        List<EquipableItemPrefab> returnList = new List<EquipableItemPrefab>();

        foreach (EquipableItemPrefab equipable in weaponsList)
        {
            bool fighterTypeCorrect = _fighterType == FighterTypes.ALL || equipable.equipmentInfo.canBeUsedBy == _fighterType;
            bool slotTypeIsCorrect = _slotType == SlotType.Generic || equipable.equipmentInfo.slotType == _slotType;

            if (fighterTypeCorrect)
            {
                if (slotTypeIsCorrect)
                    returnList.Add(equipable);
            }
        }

        return returnList;
    }

    /// <summary>
    /// Utility1 or Utility2 picks that single list; any other slot searches both lists joined, and
    /// the slot test then still requires an exact match unless the slot is Generic.
    /// </summary>
    public List<EquipableItemPrefab> GetUtils(FighterTypes _fighterType = FighterTypes.ALL, SlotType _slotType = SlotType.Generic)
    {
        EquipableItemPrefab[] listToUse = null;
        if (_slotType == SlotType.Utility1)
            listToUse = utils1List;
        else if (_slotType == SlotType.Utility2)
            listToUse = utils2List;
        else
            listToUse = utils1List.Concat(utils2List).ToArray();

        List<EquipableItemPrefab> returnList = new List<EquipableItemPrefab>();
        foreach (EquipableItemPrefab equipable in listToUse)
        {
            bool fighterTypeCorrect = _fighterType == FighterTypes.ALL || equipable.equipmentInfo.canBeUsedBy == _fighterType;
            bool slotTypeIsCorrect = _slotType == SlotType.Generic || equipable.equipmentInfo.slotType == _slotType;

            if (fighterTypeCorrect)
            {
                if (slotTypeIsCorrect)
                    returnList.Add(equipable);
            }
        }

        return returnList;
    }

    /// <summary>
    /// Filters helmetsList by fighter type only; ALL returns every helmet.
    /// </summary>
    public List<EquipableItemPrefab> GetHelmets(FighterTypes _fighterType = FighterTypes.ALL)
    {
        List<EquipableItemPrefab> returnList = new List<EquipableItemPrefab>();

        for(int i = 0; i < helmetsList.Length; ++i)
        {
            EquipableItemPrefab equipable = helmetsList[i];
            bool fighterTypeCorrect = _fighterType == FighterTypes.ALL || equipable.equipmentInfo.canBeUsedBy == _fighterType;

            if (fighterTypeCorrect)
            {
                returnList.Add(equipable);
            }
        }

        return returnList;
    }


    /// <summary>
    /// Joins weapons, utils1, utils2 and helmets in that order; scrap, special weapons and the
    /// forge wild card are not included.
    /// </summary>
    public List<EquipableItemPrefab> GetAllWeaponsAndItems()
    {
        List<EquipableItemPrefab> returnList = new List<EquipableItemPrefab>();

        for (int i = 0; i < weaponsList.Length; ++i)
        {
            EquipableItemPrefab equipable = weaponsList[i];
            returnList.Add(equipable);
        }
        for (int i = 0; i < utils1List.Length; ++i)
        {
            EquipableItemPrefab equipable = utils1List[i];
            returnList.Add(equipable);
        }
        for (int i = 0; i < utils2List.Length; ++i)
        {
            EquipableItemPrefab equipable = utils2List[i];
            returnList.Add(equipable);
        }
        for (int i = 0; i < helmetsList.Length; ++i)
        {
            EquipableItemPrefab equipable = helmetsList[i];
            returnList.Add(equipable);
        }

        return returnList;
    }

    public ForgeWeaponSO GetWeaponScriptable()
    {
        return forgeWeaponDataScriptable;
    }

    /// <summary>
    /// Returns five rarities in slot order: right weapon, left weapon, utility 1, utility 2,
    /// helmet, taken from the fighters returned by GetBest3Fighters. Each equipped item adds its
    /// stored rarity plus one (NONE adds 0), so the sums are on the sheet's 1-based scale; with no
    /// fighters, all five are NONE.
    /// </summary>
    public Rarity[] GetAverageItemRarityOfBestPlayerFighters()
    {
        List<FighterData> _fighters = GameFSM.gameData.GetBest3Fighters();

        if (_fighters.Count == 0)
        {
            return new Rarity[] { Rarity.NONE, Rarity.NONE, Rarity.NONE, Rarity.NONE, Rarity.NONE };
        }
        else
        {
            float[] averages = new float[5] { 0, 0, 0, 0, 0 };
            float[] countList = new float[5] { 0, 0, 0, 0, 0 };
            // The counts decide which fighters a slot averages over: the right hand counts every
            // fighter, the left hand only SWORD_SHIELD fighters, and the utility and helmet slots
            // only fighters with the matching unlock. An empty slot on a counted fighter adds 0
            // and so lowers the average.
            for (int i = 0; i < _fighters.Count; i++)
            {
                EquipableItemData right = _fighters[i].GetItem(SlotType.RightWeapon);
                if (right != null)
                {
                    EquipableItemPrefab data = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(right.objPath);
                    int rarityValue = 0;
                    if (data.GetRarity() != Rarity.NONE)
                    {
                        rarityValue = (int)data.GetRarity() + 1;
                    }
                    averages[0] += rarityValue;

                }
                countList[0] += 1;

                EquipableItemData left = _fighters[i].GetItem(SlotType.LeftWeapon);
                if (left != null)
                {
                    EquipableItemPrefab data = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(left.objPath);
                    int rarityValue = 0;
                    if (data.GetRarity() != Rarity.NONE)
                    {
                        rarityValue = (int)data.GetRarity() + 1;
                    }
                    averages[1] += rarityValue;

                }
                if (_fighters[i].type == FighterTypes.SWORD_SHIELD)
                {
                    countList[1] += 1;
                }

                EquipableItemData util1 = _fighters[i].GetItem(SlotType.Utility1);
                if (util1 != null)
                {
                    EquipableItemPrefab data = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(util1.objPath);
                    int rarityValue = 0;
                    if (data.GetRarity() != Rarity.NONE)
                    {
                        rarityValue = (int)data.GetRarity() + 1;
                    }
                    averages[2] += rarityValue;

                }
                if (_fighters[i].HasUnlock(UnlockTypes.UtilSlot, 0))
                {
                    countList[2] += 1;
                }

                EquipableItemData util2 = _fighters[i].GetItem(SlotType.Utility2);
                if (util2 != null)
                {
                    EquipableItemPrefab data = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(util2.objPath);
                    int rarityValue = 0;
                    if (data.GetRarity() != Rarity.NONE)
                    {
                        rarityValue = (int)data.GetRarity() + 1;
                    }
                    averages[3] += rarityValue;

                }
                if (_fighters[i].HasUnlock(UnlockTypes.UtilSlot, 1))
                {
                    countList[3] += 1;
                }

                EquipableItemData helmet = _fighters[i].GetItem(SlotType.Head);
                if (helmet != null)
                {
                    EquipableItemPrefab data = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(helmet.objPath);
                    int rarityValue = 0;
                    if (data.GetRarity() != Rarity.NONE)
                    {
                        rarityValue = (int)data.GetRarity() + 1;
                    }
                    averages[4] += rarityValue;

                }
                if (_fighters[i].HasUnlock(UnlockTypes.Helmet, 0))
                {
                    countList[4] += 1;
                }
            }

            // With exactly three fighters a slot divides by its own count; with fewer, it divides
            // by 3, so missing fighters act as empty slots. E.g. two SWORD_SHIELD fighters whose
            // left items add 2 and 4 give 6/2 = 3 among three fighters, but 6/3 = 2 when they are
            // the only two. A slot that no fighter counted becomes -1.
            for (int i = 0; i < averages.Length; i++)
            {
                if (countList[i] != 0)
                {
                    float countDivision = 1;
                    if (_fighters.Count == 3)
                    {
                        countDivision = countList[i];
                    }
                    else
                    {
                        countDivision = 3;
                    }
                    averages[i] = averages[i] / countDivision;
                }
                else
                {
                    // -1 falls below every band in AuxGetRarityFromAverage, so the slot comes back
                    // as NONE.
                    averages[i] = -1;
                }
            }
            Rarity weaponRight = AuxGetRarityFromAverage(averages[0]);
            Rarity weaponLeft = AuxGetRarityFromAverage(averages[1]);
            Rarity util1Rarity = AuxGetRarityFromAverage(averages[2]);
            Rarity util2Rarity = AuxGetRarityFromAverage(averages[3]);
            Rarity helmetRarity = AuxGetRarityFromAverage(averages[4]);
            return new Rarity[] { weaponRight, weaponLeft, util1Rarity, util2Rarity, helmetRarity };
        }
    }

    /// <summary>
    /// Rounds an average on the 1-based scale to the nearest rarity, with halves rounding up:
    /// anything from 0 up to 1.5 gives R1, from 1.5 up to 2.5 gives R2, and so on up to R5 for 4.5
    /// through 5.0. Negative values and values above 5.0 give NONE. E.g. 2.4 gives R2 and 2.5 gives
    /// R3.
    /// </summary>
    Rarity AuxGetRarityFromAverage(float _averageRarity)
    {
        Rarity returnRarity = Rarity.NONE;
        if (_averageRarity >= 0 && _averageRarity < 0.5f)
        {
            returnRarity = Rarity.R1;
        }
        else if (_averageRarity >= 0.5f && _averageRarity < 1)
        {
            returnRarity = Rarity.R1;
        }
        else if (_averageRarity >= 1 && _averageRarity < 1.5f)
        {
            returnRarity = Rarity.R1;
        }
        else if (_averageRarity >= 1.5f && _averageRarity < 2.5f)
        {
            returnRarity = Rarity.R2;
        }
        else if (_averageRarity >= 2.5f && _averageRarity < 3.5f)
        {
            returnRarity = Rarity.R3;
        }
        else if (_averageRarity >= 3.5f && _averageRarity < 4.5f)
        {
            returnRarity = Rarity.R4;
        }
        else if (_averageRarity >= 4.5f && _averageRarity <= 5.0f)
        {
            returnRarity = Rarity.R5;
        }
        return returnRarity;
    }
}

/*
 * Shows a developer panel for editing one fighter's data. Open takes a FighterData and the
 * DeveloperMenu, spawns a spinning preview of the fighter under fighterAnchor, fills the labels,
 * dropdowns and sliders, and subscribes the controls to handlers that write straight into
 * MyFighterData. Edits that change equipment, skills or level end in the static Reset, which
 * closes the window and reopens it on the same data so the preview and slots are rebuilt. Close
 * undoes Open by destroying the preview and removing the listeners, so each Open needs a Close
 * before the next Open. Hero fighters get fewer controls: no item slots, no rarity, no skill fill
 * or clear buttons, and a read-only name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterDeveloperWindow : MonoBehaviour
{
    public Thumbnail thumbnail;
    public Text levelRankLabel;
    public Text powerLabel;
    public Text rarity;
    public Text pendingSkills;
    public InputField fighterName;

    
    /// <summary>
    /// Thumbnails for the equipment slots, paired in ConfigureWeaponsSlotsAndSkills with the slot
    /// buttons below: 1 is the right weapon, 2 the left weapon, 3 the helmet, and 4 and 5 the two
    /// utility slots.
    /// </summary>
    public Thumbnail slot1Th;
    public Thumbnail slot2Th;
    public Thumbnail slot3Th;
    public Thumbnail slot4Th;
    public Thumbnail slot5Th;

    public Button rightSlotButton;
    public Button leftSlotButton;
    public Button helmetSlotButton;
    public Button util1SlotButton;
    public Button util2SlotButton;
    public Button fillSkills;
    public Button clearSkills;
    public Button fillItems;
    public Button setSkillsLevel;

    /// <summary>
    /// Overlays shown in place of a slot button while that slot is locked. The right weapon slot
    /// has none because it is configured for every non-hero fighter.
    /// </summary>
    public GameObject leftSlotLocked;
    public GameObject helmetSlotLocked;
    public GameObject util1SlotLocked;
    public GameObject util2SlotLocked;

    public Dropdown rankDropdown;
    public Dropdown levelDropdown;
    public Dropdown initialRankDropDown;
    public Dropdown rarityDropdown;

    public Button changeLevelButton;
    public Button removeFighterButton;

    public Slider healthBar;
    public Slider trainingBar;
    public Slider xpBar;
    
    public Transform fighterAnchor;

    public GameObject slots;

    /// <summary>
    /// Skill rows set up by ConfigureWeaponsSlotsAndSkills and closed in Close. FillSkills maps the
    /// active skills to indexes 0 and 1 and the passive skills to indexes 0, 1 and 2.
    /// </summary>
    public SkillDevelopmentInfo activeSkill1;
    public SkillDevelopmentInfo activeSkill2;
    public SkillDevelopmentInfo passiveSkill1;
    public SkillDevelopmentInfo passiveSkill2;
    public SkillDevelopmentInfo passiveSkill3;

    public ItemsDeveloperWindow itemsWindow;
    public SkillSelectionDevelopmentWindow skillsWindow;

    public Button closeButton;

    /// <summary>
    /// Preview fighter spawned by Open and destroyed by Close; it is null after Close.
    /// </summary>
    private CityFighter myCityFighter;

    public FighterData MyFighterData
    {
        get; private set;
    }

    public DeveloperMenu MyDeveloperMenu
    {
        get; private set;
    }
    
    // Instance.
    private static FighterDeveloperWindow instance;

    // Creates the singleton instance.
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Rebuilds the window for the fighter it shows now. The data is read before Close and then
    /// reopened with the menu's static instance, so the preview, labels, slots and listeners
    /// reflect any change to MyFighterData. Close runs first so the listeners added by Open are not
    /// added a second time.
    /// </summary>
    public static void Reset()
    {
        FighterData data = instance.MyFighterData;
        instance.Close();
        instance.Open(data, DeveloperMenu.instance);
    }

    public void Open(FighterData _fighter, DeveloperMenu _developerMenu)
    {
        MyDeveloperMenu = _developerMenu;
        MyDeveloperMenu.heroesPanel.Close();

        gameObject.SetActive(true);
        MyFighterData = _fighter;

        // Instantiates the fighter from its data. The CityFighter component on the result supplies
        // both the preview and the power shown in powerLabel.
        GameObject fighterPrefab = FighterManager.Instance.InstantiateFighter(MyFighterData, true, null, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.CITY, FIGHTER_PREFABS.VISUAL);
        myCityFighter = fighterPrefab.GetComponent<CityFighter>();
        
        // The preview keeps its world pose while it is parented, then is placed 15 units back
        // along the anchor's local z axis and aligned with the anchor.
        myCityFighter.transform.SetParent(fighterAnchor, true);
        myCityFighter.transform.localPosition = Vector3.forward * -15;
        myCityFighter.transform.localRotation = Quaternion.identity;

        // Adds an auto-rotating behaviour so the preview turns by itself; Close destroys it along
        // with the fighter.
        OrbitalObject orb = myCityFighter.gameObject.AddComponent<OrbitalObject>();
        orb.ToggleRotateArroundCenterOfMass();
        orb.autoRotation = true;
        
        // Captures the menu passed in, so closing refreshes that menu's fighter list.
        closeButton.onClick.AddListener(() =>
        {
            Close();
            _developerMenu.RefreshFightersInfos();
        });

        // Hero names are passed through RebornLocalization; other fighters show their stored name
        // unchanged.
        if(_fighter.type != FighterTypes.HERO)
        {
            fighterName.text = _fighter.name;
        }
        else
        {
            fighterName.text = RebornLocalization.Get(_fighter.name);
        }

        levelRankLabel.text = FighterManager.Instance.GetReadableRankAndMetaLevel(MyFighterData.GetMetaLevel());

        if(MyFighterData.type != FighterTypes.HERO)
        {
            rarity.gameObject.SetActive(true);
            pendingSkills.gameObject.SetActive(true);
            rarityDropdown.gameObject.SetActive(true);
            fillSkills.gameObject.SetActive(true);
            clearSkills.gameObject.SetActive(true);
            fillItems.gameObject.SetActive(true);
            fighterName.interactable = true;
            setSkillsLevel.gameObject.SetActive(false);
            // Rarity enum values start at zero, so the label counts from one: rarity 0 shows as
            // Rarity 1.
            int readableRarity = (int)MyFighterData.rarity + 1;
            rarity.text = "Rarity " + readableRarity;

            string[] pendingSkillsArray = GameFSM.gameData.GetPendingSkills(MyFighterData.id);
            int pendingSkillsLevel = GameFSM.gameData.GetPendingSkillsLevel();

            // Adds one entry per pending skill, each followed by the shared pending level. With
            // skills X and Y at level 3 the text is "Pending:  X 3 Y 3", with two spaces after the
            // colon because each entry starts with one. A null or empty array shows "Pending: NO".
            if (pendingSkillsArray != null && pendingSkillsArray.Length > 0)
            {
                string pendingSkillsString = "Pending: ";
                foreach (string pSkill in pendingSkillsArray)
                {
                    pendingSkillsString += (" " + pSkill + " " + pendingSkillsLevel);
                }
                pendingSkills.text = pendingSkillsString;
            }
            else
            {
                pendingSkills.text = ("Pending: " + "NO");
            }

            // The dropdown index equals the integer value of the Rarity enum, which the
            // rarityDropdown listener casts back.
            rarityDropdown.value = (int)_fighter.rarity;
        }
        else
        {
            rarity.gameObject.SetActive(false);
            pendingSkills.gameObject.SetActive(false);
            rarityDropdown.gameObject.SetActive(false);
            fillSkills.gameObject.SetActive(false);
            clearSkills.gameObject.SetActive(false);
            fillItems.gameObject.SetActive(false);
            fighterName.interactable = false;
            setSkillsLevel.gameObject.SetActive(true);
        }        

        ConfigureWeaponsSlotsAndSkills();

        powerLabel.text = myCityFighter.GladiatorStats.GetPower().ToString();
        // The dropdowns are set before their listeners are added below, so filling them in does
        // not write back into MyFighterData.
        rankDropdown.value = _fighter.GetCurrentRank();
        levelDropdown.value = _fighter.GetRelativeLevel();
        initialRankDropDown.value = _fighter.initialRank;

        // The level button reads both dropdowns only when pressed, so rank and level can be picked
        // in any order before applying them.
        changeLevelButton.onClick.AddListener(() => ChangeFighterLevel(rankDropdown.value, levelDropdown.value));
        // Written at once with no Reset. It takes effect on the next level change, because
        // ChangeFighterLevel reads initialRank to pick the unlocks.
        initialRankDropDown.onValueChanged.AddListener((int _arg0) => ChangeInitialFighterRank(_arg0));
        rarityDropdown.onValueChanged.AddListener((_rarityIndex) =>
        {
            MyFighterData.rarity = (Rarity)_rarityIndex;
        });

        fillSkills.onClick.AddListener(() => FillSkills(MyFighterData, true));
        // For heroes this button replaces fillSkills and runs the same fill, followed by a
        // rebuild.
        setSkillsLevel.onClick.AddListener(() => FillSkills(MyFighterData, true));
        clearSkills.onClick.AddListener(()=> ClearSkills());

        // Replaces the inventory with a new one, initializes it and applies a random
        // customization. Reset then rebuilds the slots and the preview to show the result.
        fillItems.onClick.AddListener(() =>
        {
            FighterData temp = MyFighterData;
            MyFighterData.inventory = new Inventory<EquipableItemData>();
            MyFighterData.InitializeInventory();
            FighterManager.Instance.RandomCustomizationForFighterData(ref temp);

            Reset();
        });

        // The sliders are also filled before their listeners are attached, for the same reason as
        // the dropdowns.
        healthBar.value = _fighter.normalizedHealth;
        trainingBar.value = _fighter.training;
        xpBar.value = _fighter.GetExpProgress();

        healthBar.onValueChanged.AddListener((float arg0) =>
        {
            MyFighterData.normalizedHealth = healthBar.value;           
        });

        trainingBar.onValueChanged.AddListener((float arg0) =>
        {
            // The slider value is truncated to an int, so 7.9 is stored as 7. ResetTrainingLost
            // runs after every change.
            MyFighterData.training = (int)trainingBar.value;
            FighterManager.Instance.ResetTrainingLost(MyFighterData);            
        });

        xpBar.onValueChanged.AddListener((float arg0) =>
        {
            // The raw slider value is handed to the fighter data as its progress within the
            // current metalevel, the same quantity GetExpProgress supplied to fill the slider.
            MyFighterData.SetCurrentMetalevelXPToLevelPercentaje(arg0);
        });

        // Removes the fighter from the game data, closes the window and refreshes the list through
        // the static DeveloperMenu instance rather than the menu passed to Open.
        removeFighterButton.onClick.AddListener(() =>
        {
            GameFSM.gameData.RemoveFighter(MyFighterData);
            Close();
            DeveloperMenu.instance.RefreshFightersInfos();
        });
        
        // Registered as a method group so Close can remove exactly this listener.
        fighterName.onEndEdit.AddListener(ChangeFighterName);
    }

    public void Close()
    {
        // The null check lets Close run before any Open, or twice in a row, without destroying
        // anything.
        if(myCityFighter != null)
        {
            Destroy(myCityFighter.gameObject);
            myCityFighter = null;
        }

        // The listeners added by Open and ConfigureSlotButton are removed here. If one were left,
        // the next Open would run its handler twice.
        closeButton.onClick.RemoveAllListeners();
        changeLevelButton.onClick.RemoveAllListeners();
        leftSlotButton.onClick.RemoveAllListeners();
        rightSlotButton.onClick.RemoveAllListeners();
        helmetSlotButton.onClick.RemoveAllListeners();
        util1SlotButton.onClick.RemoveAllListeners();
        util2SlotButton.onClick.RemoveAllListeners();
        fillSkills.onClick.RemoveAllListeners();
        setSkillsLevel.onClick.RemoveAllListeners();
        clearSkills.onClick.RemoveAllListeners();
        fillItems.onClick.RemoveAllListeners();

        // Each skill row is closed to match its Initialize call in ConfigureWeaponsSlotsAndSkills.
        activeSkill1.Close();
        activeSkill2.Close();
        passiveSkill1.Close();
        passiveSkill2.Close();
        passiveSkill3.Close();

        healthBar.onValueChanged.RemoveAllListeners();
        trainingBar.onValueChanged.RemoveAllListeners();
        xpBar.onValueChanged.RemoveAllListeners();
        removeFighterButton.onClick.RemoveAllListeners();
        fighterName.onEndEdit.RemoveListener(ChangeFighterName);

        rankDropdown.onValueChanged.RemoveAllListeners();
        initialRankDropDown.onValueChanged.RemoveAllListeners();
        rarityDropdown.onValueChanged.RemoveAllListeners();
        levelDropdown.onValueChanged.RemoveAllListeners();
        
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows one equipment slot. It starts loading the equipped item's thumbnail and makes the
    /// button open the item picker with the matching items for this fighter type.
    /// </summary>
    private void ConfigureSlotButton(Thumbnail _slotTh, Button _slotButton, SlotType _slotType)
    {
        _slotButton.gameObject.SetActive(true);
        EquipableItemData item = MyFighterData.GetItem(_slotType);
        if (item != null)
        {
            // The thumbnail is filled in later by this callback; a null result leaves it
            // unchanged.
            GFFEquipableItemManager.Instance.CreateItemAsync(item, (obj) =>
            {
                if (obj == null)
                    return;

                // A 2D item is captured from its sprite texture and the loaded object is
                // discarded. A 3D item is snapshotted from the object itself, under a key made of
                // the item path plus _Inventory.
                if (obj.itemPrefab.equipmentInfo.is2D)
                {
                    _slotTh.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture);
                    Destroy(obj.gameObject);
                }
                else
                {
                    _slotTh.TakeSnapshot(item.objPath + "_Inventory", obj.gameObject);
                }

            }, true);
        }

        // Close removes this listener, so each Open adds it only once.
        _slotButton.onClick.AddListener(() =>
        {
            List<EquipableItemPrefab> items = null;
            // The weapon and utility lists depend on the slot as well as the fighter type; the
            // helmet list depends only on the type.
            if (_slotType == SlotType.LeftWeapon || _slotType == SlotType.RightWeapon)
            {
                items = GFFEquipableItemManager.Instance.GetWeapons(MyFighterData.type, _slotType);
            }
            else if (_slotType == SlotType.Utility1 || _slotType == SlotType.Utility2)
            {
                items = GFFEquipableItemManager.Instance.GetUtils(MyFighterData.type, _slotType);
            }
            else if (_slotType == SlotType.Head)
            {
                items = GFFEquipableItemManager.Instance.GetHelmets(MyFighterData.type);
            }
            // Sorts by loot metalevel and then by rarity, both ascending. Items at loot levels 2,
            // 1, 1 with rarities 0, 3, 1 come out as level 1 rarity 1, then level 1 rarity 3, then
            // level 2 rarity 0.
            items.Sort((x, y) => {
                if (x.equipmentInfo.lootMetalevel == y.equipmentInfo.lootMetalevel)
                {
                    return x.equipmentInfo.rarity - y.equipmentInfo.rarity;
                }
                else
                {
                    return x.equipmentInfo.lootMetalevel - y.equipmentInfo.lootMetalevel;
                }
            });
            itemsWindow.Open(MyFighterData, _slotType, items);
        });
    }

    /// <summary>
    /// Sets the fighter to a rank and a level within that rank, resets the level data, experience
    /// and unlocks to match, then rebuilds the window.
    /// </summary>
    private void ChangeFighterLevel(int _rank, int _level)
    {
        // Rank and in-rank level combine into one metalevel. If LEVELS_PER_RANK were 10, rank 2
        // and level 3 would give 23.
        int metalevel = _rank * FighterManager.LEVELS_PER_RANK + _level;
        MyFighterData.lvlData = new FighterData.LevelData();
        MyFighterData.lvlData.lvl = _level;
        MyFighterData.lvlData.rank = _rank;
        MyFighterData.lvlData.metaLvl = metalevel;
        // heroNumberOfPackagesPayed goes back to 0 on every level change, for heroes and other
        // fighters alike.
        MyFighterData.heroNumberOfPackagesPayed = 0;
        if(MyFighterData.type != FighterTypes.HERO)
        {
            // Total experience is the experience module's total for the new metalevel, taken from
            // the hero or the non-hero module and truncated to an int.
            MyFighterData.totalExperience = (int)GameFSM.Instance.prefabs.fighterExperienceModule.GetLevelTotalExp(metalevel);
        }
        else
        {
            MyFighterData.totalExperience = (int)GameFSM.Instance.prefabs.fighterExperienceModuleHero.GetLevelTotalExp(metalevel);
        }
        
        //Unlock stuff
        MyFighterData.unlocks.Clear();
        // Unlocks are cleared and then replayed for every metalevel from 0 up to and including the
        // new one, so lowering the level also drops the later unlocks. Each entry depends on
        // initialRank and on whether the fighter is a hero, and goes through AddOrUpgradeUnlock.
        for (int i = 0; i <= metalevel; i++)
        {
            FighterManager.UnlockInfo.UnlockEntry[] unlocks = FighterManager.Instance.GetUnlocks(MyFighterData.initialRank, i, MyFighterData.type == FighterTypes.HERO);
            if (unlocks != null && unlocks.Length > 0)
            {
                UnlockTypes unlockType;
                FighterManager.UnlockInfo.UnlockEntry unlock;
                for (int j = 0; j < unlocks.Length; j++)
                {
                    unlock = unlocks[j];
                    unlockType = unlock.unlockType;
                    MyFighterData.AddOrUpgradeUnlock(unlockType, unlock.value);
                }
            }
        }

        Reset();
    }

    private void ChangeInitialFighterRank(int _rank)
    {
        MyFighterData.initialRank = _rank;
    }

    private void ChangeFighterName(string _newName)
    {
        MyFighterData.name = _newName;
    }

    /// <summary>
    /// Empties both skill lists, then rebuilds so the skill rows show them empty.
    /// </summary>
    private void ClearSkills()
    {
        MyFighterData.activeSkills.Clear();
        MyFighterData.passiveSkills.Clear();

        Reset();
    }
    
    /// <summary>
    /// Gives the fighter a skill for each skill unlock it holds and raises existing skills to that
    /// unlock's level; other unlock types are ignored. ActiveSkill1 and ActiveSkill2 map to active
    /// indexes 0 and 1, and PassiveSkill1 to PassiveSkill3 map to passive indexes 0 to 2. Passing
    /// false for the reset flag skips the rebuild.
    /// </summary>
    public void FillSkills(FighterData _fighter, bool _reset)
    {
        foreach (var unlock in _fighter.unlocks)
        {
            if (unlock.Key == UnlockTypes.ActiveSkill1)
            {
                FixSkill(_fighter, UnlockTypes.ActiveSkill1, unlock.Value, 0, false);
            }
            else if (unlock.Key == UnlockTypes.ActiveSkill2)
            {
                FixSkill(_fighter, UnlockTypes.ActiveSkill2, unlock.Value, 1, false);
            }
            else if (unlock.Key == UnlockTypes.PassiveSkill1)
            {
                FixSkill(_fighter, UnlockTypes.PassiveSkill1, unlock.Value, 0, true);
            }
            else if (unlock.Key == UnlockTypes.PassiveSkill2)
            {
                FixSkill(_fighter, UnlockTypes.PassiveSkill2, unlock.Value, 1, true);
            }
            else if (unlock.Key == UnlockTypes.PassiveSkill3)
            {
                FixSkill(_fighter, UnlockTypes.PassiveSkill3, unlock.Value, 2, true);
            }
        }

        if (_reset)
        {
            Reset();
        }
    }

    /// <summary>
    /// Fills one skill slot. An empty slot gets the first random skill at the unlock level. A
    /// filled slot is levelled up only when it is below that level, so a skill at level 4 stays at
    /// 4 for an unlock value of 3.
    /// </summary>
    private void FixSkill(FighterData _fighter, UnlockTypes _type, int _unlockLevel, int _skillIndex, bool _passive)
    {
        string skill = _fighter.GetSkillAtIndex(_skillIndex, _passive);
        if (string.IsNullOrEmpty(skill))
        {
            SkillScriptableObject[] mySkills = FighterManager.Instance.GetRandomSkills(_passive, _fighter, 2);
            string[] strings = new string[mySkills.Length];
            for (int j = 0; j < mySkills.Length; j++)
            {
                strings[j] = mySkills[j].name;
            }

            string skillToUnlock = strings[0];
            _fighter.AddNewSkill(skillToUnlock, _passive, _unlockLevel);
        }
        else
        {
            int currentLvl = _fighter.GetSkillLevel(skill, _passive);
            if (currentLvl < _unlockLevel)
            {
                _fighter.LevelUpSkill(skill, _passive, _unlockLevel);
            }
        }
    }

    /// <summary>
    /// For non-heroes, enables the slots, shows each one as unlocked or locked, and initializes the
    /// skill rows with true. For heroes, hides the slots and initializes every skill row with
    /// false.
    /// </summary>
    public void ConfigureWeaponsSlotsAndSkills()
    {
        if (MyFighterData.type != FighterTypes.HERO)
        {
            slots.gameObject.SetActive(true);
            bool rightWeapon = false;
            bool leftWeapon = false;
            bool util1 = false;
            bool util2 = false;
            bool helmet = false;
            // Only leading gladiators get the left weapon slot; no unlock enables it.
            if (MyFighterData.type == FighterTypes.LEADING_GLADIATOR)
            {
                leftWeapon = true;
            }

            // A Helmet unlock of any value opens the helmet slot. A Skill_Slots unlock of 0 opens
            // the first utility slot and 1 opens both; any other value opens neither.
            foreach (var unlock in MyFighterData.unlocks)
            {
                if (unlock.Key == UnlockTypes.Helmet)
                {
                    helmet = true;
                }
                else if (unlock.Key == UnlockTypes.Skill_Slots && unlock.Value == 0)
                {
                    util1 = true;
                }
                else if (unlock.Key == UnlockTypes.Skill_Slots && unlock.Value == 1)
                {
                    util1 = true;
                    util2 = true;
                }
            }

            // The right weapon slot is configured for every non-hero fighter.
            ConfigureSlotButton(slot1Th, rightSlotButton, SlotType.RightWeapon);

            if (leftWeapon)
            {
                ConfigureSlotButton(slot2Th, leftSlotButton, SlotType.LeftWeapon);
                leftSlotLocked.SetActive(false);
            }
            else
            {
                leftSlotLocked.SetActive(true);
                leftSlotButton.gameObject.SetActive(false);
            }

            if (helmet)
            {
                ConfigureSlotButton(slot3Th, helmetSlotButton, SlotType.Head);
                helmetSlotLocked.SetActive(false);
            }
            else
            {
                helmetSlotLocked.SetActive(true);
                helmetSlotButton.gameObject.SetActive(false);
            }

            if (util1)
            {
                ConfigureSlotButton(slot4Th, util1SlotButton, SlotType.Utility1);
                util1SlotLocked.SetActive(false);
            }
            else
            {
                util1SlotLocked.SetActive(true);
                util1SlotButton.gameObject.SetActive(false);
            }

            if (util2)
            {
                ConfigureSlotButton(slot5Th, util2SlotButton, SlotType.Utility2);
                util2SlotLocked.SetActive(false);
            }
            else
            {
                util2SlotLocked.SetActive(true);
                util2SlotButton.gameObject.SetActive(false);
            }

            activeSkill1.Initialize(MyFighterData, this, true);
            activeSkill2.Initialize(MyFighterData, this, true);
            passiveSkill1.Initialize(MyFighterData, this, true);
            passiveSkill2.Initialize(MyFighterData, this, true);
            passiveSkill3.Initialize(MyFighterData, this, true);
        }
        else
        {
            slots.gameObject.SetActive(false);
            activeSkill1.Initialize(MyFighterData, this, false);
            activeSkill2.Initialize(MyFighterData, this, false);
            passiveSkill1.Initialize(MyFighterData, this, false);
            passiveSkill2.Initialize(MyFighterData, this, false);
            passiveSkill3.Initialize(MyFighterData, this, false);
        }
    }
}

/*
 * Shows the detail window for one selected building: a title, one row per stat its components
 * provide (current level, next level and the top level), a rendered 3D preview, and, when an
 * upgrade task may be created, a resource-pay button and an instant-finish button. Open drives all
 * of it. It stores the building in myBuilding, builds rows through CreateRows and GetNewRow, and
 * creates the buttons with TryToUpgrade and UpgradeBuildingInmediately as their callbacks. It also
 * hands the instantiated model to ObjectRenderer. The callbacks read costs, time and hard cost
 * back from fields and button instances set during Open, so they only work after it. Close undoes
 * Open: it restores tone mapping, closes the renderer and destroys the rows and buttons Open
 * created.
 */
using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class GFFBuildingSelectedWindow : GFFWindow
{
    public RawImage buildingImg;
    /// <summary>
    /// Template row that GetNewRow clones next to itself. CreateRows shows it only while cloning,
    /// so the copies start active and the template stays hidden.
    /// </summary>
    public BuildingPropertyRow referenceSlate;
    /// <summary>
    /// Holds canUpgradeError. It is shown when no upgrade task can be created and hidden again in
    /// spectator mode.
    /// </summary>
    public GameObject errorGrp;
    public Text title, canUpgradeError;


    /// <summary>
    /// Instantiated under multiResourceButtonAnchor only during an Open where an upgrade is
    /// allowed.
    /// </summary>
    public GFFMultiResourceButton multiResourcesButtonPrefab;
    public Transform multiResourceButtonAnchor;

    /// <summary>
    /// Parent for the instant-finish button. Like multiResourceButtonAnchor, it is hidden for
    /// spectators.
    /// </summary>
    public Transform hardButtonAnchor;
    public GFFBuyHardButton hardButtonPrefab;

    // Ingameicons
    public Sprite weaponsSp, caravanSp, forgeSp, gladiatorSp, infirmarySp, residenceSp, sculptorSp, expSprite, storehouseSp, clanBuildingSp;
    /// <summary>
    /// Used only by the three alchemist rows.
    /// </summary>
    public Sprite woodSp, ironSp, stoneSp;

    public BuildingTooltipButton tooltip;

    /// <summary>
    /// Every row cloned by GetNewRow. Close destroys them and replaces the list.
    /// </summary>
    private List<BuildingPropertyRow> rowsList = new List<BuildingPropertyRow>();
    protected Building myBuilding;
    /// <summary>
    /// Result of CanCreateTask from the last Open. It decides whether the buttons are created and
    /// whether errorGrp shows.
    /// </summary>
    protected bool canCreateTask;

    /// <summary>
    /// Null until an Open where an upgrade is allowed. The callbacks read Costs, ActiveTasks and
    /// TotalHardCost from these instances.
    /// </summary>
    GFFMultiResourceButton multiResourcesButtonInstance = null;
    GFFBuyHardButton hardButtonInstance = null;
    private bool isMaxLevel;
    /// <summary>
    /// Upgrade duration in seconds for the value passed as nextLevel. It is sent again with the
    /// start event in UpgradeBuilding.
    /// </summary>
    private float time;
    private GFFResourcesCollection[] buildCosts;

    public virtual void Open(Building _selectedBuilding)
    {
        Open();
        EventTracker.Instance.UIInteraction("View", _selectedBuilding.GetOriginalPrefabName(), "Window");
        errorGrp.SetActive(false);
        myBuilding = _selectedBuilding;

        // Despite the name, this holds the building's current GetLevel value. CreateRows subtracts
        // one for the current index and uses this value as the next index, and the same value
        // selects costs, time and the preview model. For example, GetLevel 3 gives current index 2
        // and next index 3.
        int nextLevel = myBuilding.GetLevel();
        tooltip.building = myBuilding;

        isMaxLevel = myBuilding.IsAtMaxLevel();

        if (isMaxLevel)
        {
            title.text = RebornLocalization.Get(myBuilding.nameKey).ToUpper();
            RebornLocalizationExt.ArabicFix(title);
        }
        else
        {
            // Below max level the title names the level GetLevel()+1 as the upgrade target.
            title.text = RebornLocalization.Get("UPGRADE_BUILDING_TO_LEVEL", RebornLocalization.Get(myBuilding.nameKey), (myBuilding.GetLevel() + 1).ToString()).ToUpper();
            RebornLocalizationExt.ArabicFix(title);
        }

        CreateRows(nextLevel);
        string whyCantCreateUpgradeTask = String.Empty;
        // The out string carries the reason shown in canUpgradeError when this returns false.
        canCreateTask = myBuilding.buildTaskProperty.CanCreateTask(myBuilding, myBuilding.BuildingData.level, out whyCantCreateUpgradeTask);
        if (canCreateTask)
        {
            buildCosts = myBuilding.GetLevelCosts(nextLevel);
            time = myBuilding.GetTimeCostInSeconds(nextLevel);

            //Show Resource to pay for {Upgrade} button
            multiResourcesButtonInstance = Instantiate(multiResourcesButtonPrefab);
            multiResourcesButtonInstance.transform.SetParent(multiResourceButtonAnchor, false);
            multiResourcesButtonInstance.transform.localPosition = Vector3.zero;
            // TryToUpgrade becomes the click callback. The active upgrade tasks given here are
            // read back later through ActiveTasks.
            multiResourcesButtonInstance.Initialize(buildCosts, time, TryToUpgrade, "_UPGRADE", TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE));

            //Show {Hard} button
            hardButtonInstance = Instantiate(hardButtonPrefab);
            hardButtonInstance.transform.SetParent(hardButtonAnchor, false);
            hardButtonInstance.transform.localPosition = Vector3.zero;
            // UpgradeBuildingInmediately becomes the callback for this button. It gets the same
            // time, costs and active upgrade tasks as the resource button.
            hardButtonInstance.Initialize(time, myBuilding.nameKey, "Building Window Quick Complete", UpgradeBuildingInmediately, TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE), buildCosts);

            EventTracker.Instance.UIInteraction("BuildingInfoWindow", "User can upgrade", "Window");
        }
        else
        {
            //The building cannot be upgraded, therefore the headquarters need to be upgraded.
            EventTracker.Instance.UIInteraction("BuildingInfoWindow", "HQ Needs to be upgraded", "Window");
            errorGrp.SetActive(true);
            canUpgradeError.text = whyCantCreateUpgradeTask;
            RebornLocalizationExt.ArabicFix(canUpgradeError);
        }

        // The model for the shown level is instantiated only to be rendered into buildingImg.
        GameObject go = Instantiate(myBuilding.LoadOriginalPrefab(nextLevel));
        Animation anim = go.GetComponent<Animation>();

        if (anim != null && anim.clip != null)
        {
            string animName = anim.clip.name;
            // Clamping keeps the index inside levels, so any nextLevel outside 0..levels.Length-1
            // reads the nearest end entry.
            int index = Mathf.Clamp(nextLevel, 0, myBuilding.levels.Length - 1);
            // A non-empty idleClipName for that level replaces the default clip name.
            if (!String.IsNullOrEmpty(myBuilding.levels[index].idleClipName))
            {
                animName = myBuilding.levels[index].idleClipName;
            }

            // The Animation indexer yields null for a name with no state, so a missing clip skips
            // the speed change instead of throwing.
            if (anim[animName] != null)
                anim[animName].speed = 0.25f;
        }
        myBuilding.InstantiateVisualizerPlane(go);

        ObjectRenderer.Instance.ShowPlane = false;
        RectTransform rt = buildingImg.GetComponent<RectTransform>();
        // The render texture is sized to the raw image's on-screen pixel size as seen by the HUD
        // camera.
        Vector2 size = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, rt);
        buildingImg.texture = ObjectRenderer.Instance.OpenInstantiated(go, myBuilding.GetIconRenderPosition(nextLevel), myBuilding.GetIconRenderRotation(nextLevel), (int)size.x, (int)size.y);
        // Tone mapping stays off while the window is open; Close turns it back on.
        ObjectRenderer.Instance.ToggleToneMapoping(false);

        // Spectators get only the preview and the rows: both button anchors and the error group
        // are hidden. In either branch the title ends as the plain uppercased localized name.
        if (GameFSM.Instance.isSpectator)
        {
            multiResourceButtonAnchor.gameObject.SetActive(false);
            hardButtonAnchor.gameObject.SetActive(false);
            errorGrp.SetActive(false);

            title.text = RebornLocalization.Get(myBuilding.nameKey).ToUpper();
            RebornLocalizationExt.ArabicFix(title);
        }
        else
        {
            multiResourceButtonAnchor.gameObject.SetActive(true);
            hardButtonAnchor.gameObject.SetActive(true);

            // Shows the error group again for non-spectators when no upgrade task can be created.
            if (!canCreateTask)
                errorGrp.SetActive(true);

            title.text = RebornLocalization.Get(myBuilding.nameKey).ToUpper();
            RebornLocalizationExt.ArabicFix(title);
        }
    }

    /// <summary>
    /// Call only after Open, since it closes the shared ObjectRenderer and turns its tone mapping
    /// back on.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        ObjectRenderer.Instance.ToggleToneMapoping(true);
        ObjectRenderer.Instance.Close();

        //Remove rows
        for (int i = 0; i < rowsList.Count; i++)
        {
            Destroy(rowsList[i].gameObject);
        }

        // A fresh list, so the next Open starts with no rows.
        rowsList = new List<BuildingPropertyRow>();

        // The button instances are only created during an Open where an upgrade was possible, so
        // either may be null here.
        if (hardButtonInstance != null)
        {
            Destroy(hardButtonInstance.gameObject);
        }

        if (multiResourcesButtonInstance != null)
        {
            Destroy(multiResourcesButtonInstance.gameObject);
        }
    }

    /// <summary>
    /// Adds one row for each applicable stat of every building component present, then an XP row.
    /// Most rows pass three values: the stat at the current index, at the next index, and at the
    /// last index of that component's level array as the maximum.
    /// </summary>
    protected virtual void CreateRows(int _nextLevel)
    {
        // At max level the next index is pulled back to the current one, so the current and next
        // columns show the same value.
        int currentLevel = _nextLevel - 1;
        if (myBuilding.IsAtMaxLevel())
        {
            _nextLevel = currentLevel;
        }

        Alchemist alchemist = myBuilding.GetComponent<Alchemist>();
        Armory armory = myBuilding.GetComponent<Armory>();
        Caravan caravan = myBuilding.GetComponent<Caravan>();
        Forge forge = myBuilding.GetComponent<Forge>();
        GladiatorResidence gladRes = myBuilding.GetComponent<GladiatorResidence>();
        Warehouse warehouse = myBuilding.GetComponent<Warehouse>();
        Infirmary infirmary = myBuilding.GetComponent<Infirmary>();
        ProductionBuilding production = myBuilding.GetComponent<ProductionBuilding>();
        CityResidence residence = myBuilding.GetComponent<CityResidence>();
        Sculptor sculptor = myBuilding.GetComponent<Sculptor>();
        TrainingBuilding training = myBuilding.GetComponent<TrainingBuilding>();
        Storehouse consumables = myBuilding.GetComponent<Storehouse>();
        ClanBuilding clanBuilding = myBuilding.GetComponent<ClanBuilding>();

        // Activated so that the clones made below start active. It is deactivated again at the
        // end.
        referenceSlate.gameObject.SetActive(true);

        //Setup Weapons Capacities based on current Level Building and next level
        if (armory != null)
        {
            // These capacity getters take the index plus one, unlike the getters used in the
            // blocks below.
            int lastLevel = armory.GetLevelTotalCapacity(currentLevel + 1);
            int nextLevelValue = armory.GetLevelTotalCapacity(_nextLevel + 1);
            int maxLevel = armory.GetMaxLevelCapacity();

            BuildingPropertyRow row = GetNewRow();
            row.InitializeIntRow(myBuilding, "WEAPONS_CAPACITY", weaponsSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_WEAPONS_CAPACITY");
        }

        // Consumables capacity
        if (consumables != null)
        {
            int lastLevel = consumables.GetLevelTotalCapacity(currentLevel + 1);
            int nextLevelValue = consumables.GetLevelTotalCapacity(_nextLevel + 1);
            int maxLevel = consumables.GetMaxLevelCapacity();

            BuildingPropertyRow row = GetNewRow();
            row.InitializeIntRow(myBuilding, "STOREHOUSE_CAPACITY", storehouseSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_CONSUMABLE_CAPACITY");
        }

        //Setup travel range based on current Level Building and next level
        if (caravan != null)
        {
            int lastLevel = caravan.GetTravelDistance(currentLevel);
            int nextLevelValue = caravan.GetTravelDistance(_nextLevel);
            int maxLevel = caravan.GetTravelDistance(caravan.travelDistanceLevels.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeIntRow(myBuilding, "TRAVEL_DISTANCE", caravanSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_TRAVEL_DISTANCE");
        }

        //Setup Max Forge able to create Level based on current Level Building and next level
        if (forge != null)
        {
            int lastLevel = forge.GetMaxWeaponLevel(currentLevel);
            int nextLevelValue = forge.GetMaxWeaponLevel(_nextLevel);
            int maxLevel = forge.GetMaxWeaponLevel(forge.maxWeaponForgeMetalevel.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeLvlRow(myBuilding, "WEAPON_MAX_LEVEL", forgeSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_WEAPON_MAX_LEVEL");
        }

        // Clan Building Clan Quota Capacity
        if (clanBuilding != null)
        {
            int lastLevel = clanBuilding.GetMaxCapacity(currentLevel);
            int nextLevelValue = clanBuilding.GetMaxCapacity(_nextLevel);
            int maxLevel = clanBuilding.GetMaxCapacity(clanBuilding.maxCapacityForLevel.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeIntRow(myBuilding, "MAX_CLANBUILDING_CAPACITY", clanBuildingSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_MAX_CLANBUILDING_CAPACITY");
        }

        //Setup Max Gladiators allowed based on current level and next level
        if (gladRes != null)
        {
            int lastLevel = gladRes.GetMaxGladiatorsAllowed(currentLevel);
            int nextLevelValue = gladRes.GetMaxGladiatorsAllowed(_nextLevel);
            int maxLevel = gladRes.GetMaxGladiatorsAllowed(gladRes.maxGladiatorsAllowed.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeIntRow(myBuilding, "MAX_GLADIATORS", gladiatorSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_MAX_GLADIATORS");
        }

        //Setup Max resources stored based on current level and next level
        if (warehouse != null)
        {
            // Adds one row per resource type. A type is skipped when its capacity at the current
            // level is zero or less, so types this warehouse does not store show nothing.
            foreach (ResourceTypes rt in Enum.GetValues(typeof(ResourceTypes)))
            {
                int lastLevel = warehouse.GetCapacity(rt, currentLevel);
                if (lastLevel > 0)
                {
                    int nextLevelValue = warehouse.GetCapacity(rt, _nextLevel);
                    int maxLevel = warehouse.GetCapacity(rt, warehouse.storageLevels.Length - 1);

                    BuildingPropertyRow row = GetNewRow();
                    row.InitializeIntRow(myBuilding, "WAREHOUSE_CAPACITY", GFFResourcesManager.Instance.GetResourceIcon(rt).sprite, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_CAPACITY");
                }
            }
        }

        //Setup Healing capacity based on current level and next level
        if (infirmary != null)
        {
            int lastLevel = infirmary.GetMaxGladiatorsHealing(currentLevel);
            int nextLevelValue = infirmary.GetMaxGladiatorsHealing(_nextLevel);
            int maxLevel = infirmary.GetMaxGladiatorsHealing(infirmary.maxGladiatorsHealing.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeIntRow(myBuilding, "MAX_GLADIATORS_HEALING", infirmarySp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_MAX_GLADIATORS_HEALING");

            float lastLevelFloat = infirmary.GetTimeFactor(currentLevel);
            float nextLevelValueFloat = infirmary.GetTimeFactor(_nextLevel);
            float maxLevelFloat = infirmary.GetTimeFactor(infirmary.timeFactor.Length - 1);

            BuildingPropertyRow row2 = GetNewRow();
            row2.InitializeFloatRow(myBuilding, "INFIRMARY_TIME_FACTOR", infirmarySp, lastLevelFloat, nextLevelValueFloat, maxLevelFloat, "TOOLTIP_INFIRMARY_TIME_FACTOR", true, true, true);

            // The out value replaces this 1f default. The row then shows one minus it, so an
            // output of 0.8 displays 0.2.
            float infirmaryBonus = 1f;
            myBuilding.GetBonus(BonusTypes.HEALING_TRAINING_TIME, true, false, out infirmaryBonus);
            row2.SetBonus(1f - infirmaryBonus);
        }

        //Setup production info based on current level and next level
        if (production != null)
        {
            Sprite resourceIconForRows = GFFResourcesManager.Instance.GetResourceIcon(production.resource).sprite;

            int lastLevel = production.GetCapacity(currentLevel);
            int nextLevelValue = production.GetCapacity(_nextLevel);
            int maxLevel = production.GetCapacity(production.productionLevels.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeIntRow(myBuilding, "MAX_CAPACITY", resourceIconForRows, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_CAPACITY");
            // The same production bonus is applied to both the capacity row and the per-hour row.
            float bonusProdManager = 1;
            myBuilding.GetBonus(BonusTypes.PRODUCTION, true, true, out bonusProdManager);

            row.SetBonus(bonusProdManager);

            lastLevel = production.GetProductionRatioInHours(currentLevel);
            nextLevelValue = production.GetProductionRatioInHours(_nextLevel);
            maxLevel = production.GetProductionRatioInHours(production.productionLevels.Length - 1);

            BuildingPropertyRow row2 = GetNewRow();
            row2.InitializeIntRow(myBuilding, "RESOURCES_PER_HOUR", resourceIconForRows, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_PRODUCTION", true, false, false);

            row2.SetBonus(bonusProdManager);
        }

        //Setup Training time modifier level and next level
        if (residence != null)
        {
            float lastLevel = residence.GetBuildTimeMod(currentLevel);
            float nextLevelValue = residence.GetBuildTimeMod(_nextLevel);
            float maxLevel = residence.GetBuildTimeMod(residence.buildTimeModLevels.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeFloatRow(myBuilding, "RESIDENCE_TIME_MODIFIER", residenceSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_RESIDENCE_TIME_MODIFIER", false, true, true);
        }

        //Setup Max Statues based on current level and next level
        if (sculptor != null)
        {
            int lastLevel = sculptor.GetMaxStatues(currentLevel);
            int nextLevelValue = sculptor.GetMaxStatues(_nextLevel);
            int maxLevel = sculptor.GetMaxStatues(sculptor.maxStatuesAllowed.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeIntRow(myBuilding, "MAX_ORNAMENTS", sculptorSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_MAX_ORNAMENTS");
        }

        //Setup Max Gladiator Level based on current level and next level
        if (training != null)
        {
            int lastLevel = training.GetMaxGladiatorLevel(currentLevel);
            int nextLevelValue = training.GetMaxGladiatorLevel(_nextLevel);
            int maxLevel = training.GetMaxGladiatorLevel(training.maxGladiatorLevelLevels.Length - 1);

            BuildingPropertyRow row = GetNewRow();
            row.InitializeLvlRow(myBuilding, "MAX_GLADIATOR_LEVEL", gladiatorSp, lastLevel, nextLevelValue, maxLevel, "TOOLTIP_MAX_GLADIATOR_LEVEL");
        }

        if (alchemist != null)
        {
            //Setup % information for resources

            BuildingPropertyRow rowWood = GetNewRow();
            // All three rows are cloned before any is filled, so they appear as wood, stone, iron
            // in that order.
            BuildingPropertyRow rowStone = GetNewRow();
            BuildingPropertyRow rowIron = GetNewRow();

            // Alchemist rows don't use currentLevel or _nextLevel. The three value slots get the
            // ratio from the overload without a level, the ratio at the alchemist's own GetLevel,
            // and the ratio at GetMaxLevel.
            int value = alchemist.GetReadableConversionRatio(ResourceTypes.WOOD);
            int lastLevel = alchemist.GetReadableConversionRatio(ResourceTypes.WOOD, alchemist.GetLevel());
            int nextLevelValue = alchemist.GetReadableConversionRatio(ResourceTypes.WOOD, alchemist.GetMaxLevel());

            rowWood.InitializeIntRow(myBuilding, "ALCHEMIST_DISCOUNT", woodSp, value, lastLevel, nextLevelValue, "ALCHEMIST_DISCOUNT_TOOLTIP");

            value = alchemist.GetReadableConversionRatio(ResourceTypes.STONE);
            lastLevel = alchemist.GetReadableConversionRatio(ResourceTypes.STONE, alchemist.GetLevel());
            nextLevelValue = alchemist.GetReadableConversionRatio(ResourceTypes.STONE, alchemist.GetMaxLevel());

            rowStone.InitializeIntRow(myBuilding, "ALCHEMIST_DISCOUNT", stoneSp, value, lastLevel, nextLevelValue, "ALCHEMIST_DISCOUNT_TOOLTIP");

            value = alchemist.GetReadableConversionRatio(ResourceTypes.IRON);
            lastLevel = alchemist.GetReadableConversionRatio(ResourceTypes.IRON, alchemist.GetLevel());
            nextLevelValue = alchemist.GetReadableConversionRatio(ResourceTypes.IRON, alchemist.GetMaxLevel());

            rowIron.InitializeIntRow(myBuilding, "ALCHEMIST_DISCOUNT", ironSp, value, lastLevel, nextLevelValue, "ALCHEMIST_DISCOUNT_TOOLTIP");
        }

        var taskLevels = myBuilding.buildTaskProperty.levels;
        int currentXp = 0;
        int levelXp = 0;
        if (myBuilding.IsAtMaxLevel())
        {
            // At max level, -1 is passed to InitializeXpRow in place of the next level's XP.
            levelXp = -1;
        }
        else
        {
            levelXp = taskLevels[_nextLevel].GetLevelExp();
        }

        int totalExp = 0;
        // currentXp sums entries 0 through currentLevel, and totalExp sums every entry. With level
        // XP [10, 20, 30] and GetLevel 2: currentLevel is 1, currentXp is 30, levelXp is 30 from
        // entry 2, and totalExp is 60.
        for (int i = 0; i < taskLevels.Length; i++)
        {
            int levelExp = taskLevels[i].GetLevelExp();
            if (i <= currentLevel)
            {
                currentXp += levelExp;
            }

            totalExp += levelExp;
        }

        BuildingPropertyRow row3 = GetNewRow();
        row3.InitializeXpRow(myBuilding, "XP_POINTS", expSprite, currentXp, levelXp, totalExp, "TOOLTIP_EXPERIENCE");

        referenceSlate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clones the template into the same parent, so rows stack there in creation order. Each clone
    /// is recorded so Close can destroy it.
    /// </summary>
    private BuildingPropertyRow GetNewRow()
    {
        BuildingPropertyRow newRow = Instantiate(referenceSlate);
        newRow.transform.SetParent(referenceSlate.transform.parent, false);
        rowsList.Add(newRow);
        return newRow;
    }

    /// <summary>
    ///Button Listener
    /// </summary>
    /// <param name="_paid"></param>
    //Make sure the player has enough resources to upgrade the city
    public void TryToUpgrade(bool _paid)
    {
        // _paid is not read here. CityManager gets the costs and active tasks held by the resource
        // button and calls UpgradeBuilding back with the outcome.
        CityManager.Instance.TryToUpgradeBuilding(myBuilding, multiResourcesButtonInstance.Costs, multiResourcesButtonInstance.ActiveTasks, UpgradeBuilding);
        EventTracker.Instance.UIInteraction("StartAction", myBuilding.GetOriginalPrefabName(), "Building");
    }

    /// <summary>
    /// Callback from CityManager.TryToUpgradeBuilding. Only a paid result starts the upgrade from
    /// the current level and logs the start event with the stored time and the button's costs. The
    /// window closes in both cases.
    /// </summary>
    public void UpgradeBuilding(bool _paid, int _hardCoins)
    {
        if (_paid)
        {
            myBuilding.UpgradeBuilding(myBuilding.GetLevel());
            EventTracker.Instance.BuildingActionDDNA(myBuilding.BuildingData, "buildingLevelUp", EventTracker.ProcessStatus.START, time, _hardCoins, multiResourcesButtonInstance.Costs);

        }

        Close();
    }

    /// <summary>
    /// Buy hard coins button listener
    /// </summary>
    /// <param name="_paid"></param>
    //Make sure the player has hard coins to get it done now
    public void UpgradeBuildingInmediately(bool _paid)
    {
        // The click is logged before the paid check, so it is recorded even when payment fails.
        // Only a paid result upgrades with the extra true flag and logs removal of the button's
        // TotalHardCost hard coins. The window closes either way.
        EventTracker.Instance.UIInteraction("FinishNow", myBuilding.GetOriginalPrefabName(), "Building");
        if (_paid)
        {
            myBuilding.UpgradeBuilding(myBuilding.GetLevel(), true);
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hardButtonInstance.TotalHardCost, EventTracker.ResourcesEventsTypes.SkipBuild, myBuilding.GetOriginalPrefabName());
        }
        Close();
    }
}

/*
 * Lists the buildings that can be constructed in a chosen tab. LoadGrid fetches that category's
 * buildings from CityManager, orders them so creatable ones come first, and clones the tab's slate
 * prefab for each. The clones are kept in constructionsInfo for lookup by name through
 * SearchBuildingInfo. It also shows the global build-time bonus as a percentage when that bonus is
 * non-zero. CleanGrid destroys the slates and empties the list, and must run before a reload
 * because LoadGrid only appends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GFFBuildingsWindow : GFFGridWindow
{
    /// <summary>
    /// One entry per tab index: the slate prefab cloned for that tab and the building category it
    /// lists.
    /// </summary>
    [Serializable]
    public class BuildInfo
    {
        public GFFConstructionInfo predeterminateBuild;
        public BuildingCategories buildCategory;
    }

    #region Fields

    public BuildInfo[] tabsCategories;
    public UnityEngine.UI.Text bonusText;

    private Building[] availableBuildings;
    private List<GFFConstructionInfo> constructionsInfo;
    #endregion

    #region Mono

    protected override void Awake()
    {
        base.Awake();
        // Created in Awake so that LoadGrid and CleanGrid can use it.
        constructionsInfo = new List<GFFConstructionInfo>();
    }

    #endregion

    #region Methods

    public override void Open()
    {
        base.Open();
        EventTracker.Instance.UIInteraction("View", name, "Window");
    }

    public override void LoadGrid(int _category)
    {
        availableBuildings = CityManager.Instance.GetAvailableBuildings(tabsCategories[_category].buildCategory);
        SortBuildings(availableBuildings);

        GFFConstructionInfo pred = tabsCategories[_category].predeterminateBuild;

        foreach (Building build in availableBuildings)
        {
            bool maxBuildingsReached = CityManager.Instance.GetCountBuildingInCity(build) >= build.GetMaxBuildings();

            // A Headquarters is left out once its count in the city reaches its max. Other
            // buildings are listed even at their max.
            if ( build.GetOriginalPrefabName().Contains("Headquarters") && maxBuildingsReached != false)
            {
                continue;
            }

            GFFConstructionInfo constructionInfo = Instantiate(pred);
            constructionInfo.transform.SetParent(gridTransform, false);
            constructionInfo.Initialize(build);
            constructionsInfo.Add(constructionInfo);
        }

        float bonus = GameFSM.gameData.GetGlobalAccumulatedBonus(BonusTypes.BUILD_TIME);

        if (bonus != 0)
        {
            // The bonus is a fraction, so 0.15 displays as 15.
            int displayBonus = Mathf.RoundToInt(bonus * 100);
            string bonusString = RebornLocalization.Get("_BONUS", displayBonus.ToString());
            bonusText.gameObject.SetActive(true);
            bonusText.text = bonusString;
            RebornLocalizationExt.ArabicFix(bonusText);
            bonusText.color = CityHud.Instance.bonusTextColor;
        }
        else
        {
            bonusText.gameObject.SetActive(false);
        }
    }

    public override void CleanGrid()
    {
        // Clear old slates
        for (int i = 0; i < gridTransform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so the children stay in place and the
            // index loop reaches each one.
            Destroy(gridTransform.GetChild(i).gameObject);
        }

        // Only the references are dropped here; the objects were destroyed above.
        while (constructionsInfo.Count > 0)
        {
            constructionsInfo.RemoveAt(0);
        }
    }

    public GFFConstructionInfo SearchBuildingInfo(string _buildingName)
    {
        foreach (GFFConstructionInfo constructionInfo in constructionsInfo)
        {
            // Both sides are uppercased, so case is ignored. The first match wins, and null is
            // returned when nothing matches.
            if(constructionInfo.GetUnlocalizedBuildingName().ToUpper() == _buildingName.ToUpper())
            {
                return constructionInfo;
            }
        }
        return null;
    }

    private void SortBuildings(Building[] availableBuildings)
    {
        // Array.Sort is unstable, so buildings in the same group may not keep CityManager's order.
        System.Array.Sort(availableBuildings, ((Building x, Building y) => {

            // A building counts as creatable when the HQ level allows at least one and the city
            // holds fewer than its max. Creatable buildings sort first.
            bool xcreationAllowed = (x.buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel()) > 0 &&
            CityManager.Instance.GetCountBuildingInCity(x) < x.GetMaxBuildings());

            bool ycreationAllowed = (y.buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel()) > 0 &&
            CityManager.Instance.GetCountBuildingInCity(y) < y.GetMaxBuildings());

            if (xcreationAllowed==ycreationAllowed) return 0;
            else if (xcreationAllowed && !ycreationAllowed) {
                return -1;
            } else
            {
                return 1;
            }
        }));
    }

    #endregion
}

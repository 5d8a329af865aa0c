/*
 * Headquarters variant of the building window that also lists the buildings unlocked at the next
 * HQ level, or at the current level once the HQ is maxed. One entry is cloned from a template per
 * unlocked building, and Close destroys the clones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GFFHeadquarterSelectedWindow : GFFBuildingSelectedWindow
{
    public ScrollFitter scrollFitter;
    public GameObject unlockGrp;
    public GFFUnlockHqBuilding defaultUnlockBuilding;

    private List<GFFUnlockHqBuilding> unlocksHqBuildings = new List<GFFUnlockHqBuilding>();

    public override void Open(Building _building)
    {
        base.Open(_building);
        int currentLvl = _building.GetLevel();
        if (!_building.IsAtMaxLevel())
        {
            // Shows what the next upgrade unlocks, unless there is none.
            currentLvl += 1;
        }
        if (canCreateTask)
        {
	        // The template is enabled while cloning so the clones start active, then hidden again.
	        this.defaultUnlockBuilding.gameObject.SetActive( true );
            foreach (var _unlockedBuilding in CityManager.Instance.GetUnlockedBuildings(currentLvl))
            {
                GFFUnlockHqBuilding _unlockedHqBuilding = Instantiate(defaultUnlockBuilding);
                _unlockedHqBuilding.transform.SetParent(defaultUnlockBuilding.transform.parent, false);

                int maxAllowed = _unlockedBuilding.buildTaskProperty.GetMaxAllowed(currentLvl);
                int maxOnPreviousHqLevel = _unlockedBuilding.buildTaskProperty.GetMaxAllowed(currentLvl - 1); 
                // The difference gives how many extra copies this level allows. For example, a
                // limit of 3 here and 2 one level below shows +1. A limit of exactly 1 marks the
                // building's first unlock.
                bool _isFirstLevelToUnlockHq = (maxAllowed == 1);

                //tooltip
                _unlockedHqBuilding.GetComponent<BuildingTooltipButton>().building = _unlockedBuilding;
                //Set building up to date info
                _unlockedHqBuilding.Initialize(_unlockedBuilding, (maxAllowed - maxOnPreviousHqLevel), _isFirstLevelToUnlockHq);
                unlocksHqBuildings.Add(_unlockedHqBuilding);
            }
            this.defaultUnlockBuilding.gameObject.SetActive( false );
        }

        // The list is emptied only in Close, so the count reflects the clones made by this Open.
        if (unlocksHqBuildings.Count == 0)
        {
            unlockGrp.SetActive(false);
        }
        else
        {
            unlockGrp.SetActive(true);
            scrollFitter.UpdateBounds();
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close();

        // Destroys the clones so the next Open starts with an empty list.
        foreach (GFFUnlockHqBuilding _hqBuilding in unlocksHqBuildings)
        {
            Destroy(_hqBuilding.gameObject);
        }
        unlocksHqBuildings = new List<GFFUnlockHqBuilding>();
    }
}

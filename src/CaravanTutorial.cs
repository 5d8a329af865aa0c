/*
 * Starts only while the caravan building has no levels, the first path's last mission shows its
 * left star and the second path is still locked. Once the building has any level, the stage is
 * skipped instead. Stage 0 shows dialog 0, and stage 1 reports the step and ends the module.
 */
using UnityEngine;

public class CaravanTutorial : TutorialConsumableStage
{
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!this.consumed)
        {
            int[] buildingLvl = GameFSM.gameData.GetBuildingLevels(MapManager.Instance.generateAndUnlockPathsState.caravan.GetOriginalPrefabName());
            // A null or empty level list means no caravan is built. If the star or path check then
            // fails, the stage stays unconsumed and is tested again on the next Init.
            if (buildingLvl == null || buildingLvl.Length == 0)
            {
                CampaignMapMission mission = MapManager.Instance.paths[0].campaignMissions[MapManager.Instance.paths[0].campaignMissions.Length - 1];

                if (((CampaignMissionButton)mission.uiBtn).leftStarImg.gameObject.activeInHierarchy && 
                    !MapManager.Instance.paths[1].isUnlocked)
                {
                    this.StartTutorial();
                }
            }
            else
            {           
                this.Skip();
            }
        }
    }

    protected override void UpdateStages()
    {
        switch (this.CurrentStage)
        {
            case 0:
                // show dialog
                this.ShowDialog(0);
                break;
            case 1:
                // fire event
                this.RaiseEvent(1);

                // end
                this.EndTutorialModule();
                break;
        }
    }
}

/*
 * Starts a city tutorial when the player holds at least one tint and a CustomizationBuilding
 * exists in the scene. Stage 0 shows a dialog. Stage 1 moves the camera to that building, points
 * an arrow at it, clears the current selection and waits for OnBuildingSelected. Stage 2 points at
 * the special button and stage 3 ends the module. UpdateStages does nothing once consumed is true.
 */
using UnityEngine;

public class TintBottleTutorial : CityTutorial
{
    private Building m_building;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        if (!consumed && GameFSM.gameData.inventoryOfTints.Count > 0)
        {
            m_building = Object.FindObjectOfType<CustomizationBuilding>();
            if (m_building != null)
                StartTutorial();
        }
    }

    protected override void UpdateStages()
    {
        if (consumed == false)
        {
            int stage = CurrentStage;
            
            switch (stage)
            {
                case 0:
                    ShowDialog(-1);
                    break;
                case 1:
                    const float distanceFromCenter = 1f;

                    CameraBehaviour.Instance.GoTo(m_building.gameObject.transform.position, 0.2f, true, distanceFromCenter);
                    GameFSM.tutorialHelper.ShowArrow3D(m_building.gameObject, this, 0f);
                    m_building.onSelectBuilding += OnBuildingSelected;

                    // OnBuildingSelected ignores deselection events, so clearing the selection
                    // here cannot resume the flow even if it raises one.
                    CityManager.Instance.UnselectBuilding();
                    CityHud.Instance.buildingSelectedButtons.Close();
                    break;
                case 2:
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 40);
                    break;
                case 3:

                    EndTutorialModule(false);

                    break;
            }
        }
    }

    void OnBuildingSelected(Building building, bool isSelected)
    {
        // Only an actual selection counts; the handler stays subscribed through deselections.
        if (isSelected)
        {
            m_building.onSelectBuilding -= OnBuildingSelected;
            Resume();
        }
    }
}

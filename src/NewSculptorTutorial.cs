/*
 * Makes the player remove statues when one orb colour has more statues than the sculptor allows.
 * Init takes the first Sculptor found and runs CheckStatues, which skips the tutorial when no
 * colour is over the limit and starts it otherwise. Stage 1 focuses the first statue of the
 * over-limit colour and arms the remove-statue button with a callback that checks again one frame
 * end later. If the count is still over the limit, stage 1 repeats; otherwise stage 2's dialog
 * follows and stage 3 ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewSculptorTutorial : CityTutorial
{
    Sculptor sculptorBuilding;

    /// <summary>
    /// Statues of the first colour found over the limit; replaced on every check.
    /// </summary>
    List<SculptorStatue> m_sculptorStatues;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        var allSculptors = CityManager.Instance.GetEntitiesOfType<Sculptor>();

        if (allSculptors != null && allSculptors.Count > 0)
        {
            sculptorBuilding = allSculptors[0];
        }

        // With no sculptor, the tutorial is neither started nor skipped.
        if (sculptorBuilding != null)
        {
            CheckStatues(true);
        }
    }

    private void CheckStatues(bool isFirstCheck)
    {
        if (!consumed)
        {
            m_sculptorStatues = GetSomeListOfExceededStatues();
            if (m_sculptorStatues == null || m_sculptorStatues.Count <= sculptorBuilding.GetMaxColorStatues())
            {
                if (isFirstCheck)
                {
                    Skip();
                }
                else
                {
                    // Back within the limit, stage 1 moves to 2 by direct increment. For example,
                    // with a maximum of 3, four red statues reduced to three end the removal step.
                    CurrentStage += 1;
                    UpdateStages();
                }
            }
            else
            {
                if (isFirstCheck)
                {
                    StartTutorial();
                }
                else
                {
                    // Still over the limit, stage 1 runs again on the new list, which may now
                    // belong to another colour.
                    UpdateStages();
                }
            }
        }
    }

    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                ShowDialog();
                break;

            case 1:
                {
                    RaiseEvent(1);
                    CityManager.Instance.UnselectBuilding();
                    CameraBehaviour.Instance.GoTo(m_sculptorStatues[0].transform.position, 0.5f);
                    CityManager.Instance.SelectBuildingManually(m_sculptorStatues[0]);

                    CityHud.Instance.buildingSelectedButtons.UpdateButtonForRemoveStatue(m_sculptorStatues, () =>
                    {
                        Tutorial.Instance.StartCoroutine(CheckStatuesAsync());
                    });
                }

                break;

            case 2:
                {
                    RaiseEvent(2);
                    ShowDialog();
                 
                }
                break;
            case 3:
                {
                    RaiseEvent(3);
                    EndTutorialModule();
                }
                break;
        }
    }

    IEnumerator CheckStatuesAsync()
    {
        yield return new WaitForEndOfFrame();
        CheckStatues(false);
    }

    List<SculptorStatue> GetSomeListOfExceededStatues()
    {
        // Enum.GetValues returns colours in order of their underlying values, so the lowest
        // over-limit colour is handled first.
        var orbs = System.Enum.GetValues(typeof(OrbManager.OrbColor));
        foreach (OrbManager.OrbColor orb in orbs)
        {
            var statues = CityManager.Instance.GetAllSculpturesOfType(orb);
            if (statues.Count > sculptorBuilding.GetMaxColorStatues())
            {
                return statues;
            }
        }
        return null;
    }
}

/*
 * Shows a one-dialog tutorial when the player holds any hero resource. Init starts it if any
 * resource key from GFFResourcesManager contains HERO with a positive amount: such a key with
 * value 2 starts it, while value 0 does not. Stage 0 closes all windows and shows the dialog;
 * stage 1 ends the module.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class HeroesTutorialHeroToken : CityTutorial
{
    #region Variables

    #endregion

    #region Functions
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (!consumed)
        {

            Dictionary<string, int> resources = GFFResourcesManager.Instance.GetAllResources(true);
            foreach (KeyValuePair <string,int> pair in resources)
            {
                // This is a case-sensitive substring test on the key, and the first match is
                // enough.
                if (pair.Key.Contains("HERO") && pair.Value > 0)
                {
                    StartTutorial();
                    break;
                }
            }
        }
    }
    #endregion

    #region Virtual Functions
    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                {
                    RaiseEvent(0);

                    GFFWindow.CloseAll();
                    ShowDialog();
                }
                break;
            case 1:
                {
                    EndTutorialModule();
                }
                break;
        }
    }
    #endregion

    #region Other Functions

    #endregion
}

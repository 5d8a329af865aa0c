/*
 * Shows a single dialog urging the player to hire more fighters after a lost fight. Init skips the
 * tutorial when the player has more than one fighter. Otherwise it starts only if the last combat
 * result exists, is a loss and was not a surrender. Stage 0 closes all windows and shows dialog 0;
 * stage 1 ends the module.
 */
using UnityEngine;

public class HireMoreGladiatorsTutorial : CityTutorial
{
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

        if (!consumed)
        {
            if (GameFSM.gameData.fighters.Count > 1)
            {
                Skip();
            }
            else
            {
                // A missing combat result, a win or a surrender leaves the tutorial neither
                // started nor skipped, so a later Init can still start it.
                if (GameFSM.Instance.combatState.lastCombatResult != null && GameFSM.Instance.combatState.lastCombatResult.IAmTheWinner() == false && GameFSM.Instance.combatState.lastCombatResult.surrender == false)
                {
                    StartTutorial();
                }
            }
        }
	}

	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
			case 0:
				{
					GFFWindow.CloseAll();

					ShowDialog(0);
				}
				break;
			case 1:
				{
					EndTutorialModule();
				}
				break;
		}
	}
}

/*
 * Walks the player through using one chosen skill in combat, as a tutorial split into stages.
 * UpdateStages acts on CurrentStage. Stage 0 turns off automatic turn steps, shows a dialog and
 * points an arrow at the on-screen button of the skill equal to skillToActive. Stage 1 points at
 * the first fighter and listens for that skill being applied or cancelled. Stage 2 clears text and
 * arrows and ends the module. Both handlers drop both subscriptions before acting: a cancel asks
 * for stage 0 again through GoToStage, and an application calls Resume.
 */
using UnityEngine;

public class AddHealthTutorial : TutorialConsumableStage
{

    /// <summary>
    /// Compared by reference with each SkillCombatInfo.Skill in the scene to choose which button
    /// gets the arrow.
    /// </summary>
    public ActiveSkillSO skillToActive;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
    }

    protected override void UpdateStages()
    {
        int stage = CurrentStage;

        switch (stage)
        {
            case 0:
                CombatManager.Instance.TurnsManager.autoStepsIncrease = false;
                ShowDialog(0);
                // If no SkillCombatInfo in the scene holds skillToActive, button stays null and is
                // passed to ShowArrowUI as it is.
                RebornButton button = null;
                SkillCombatInfo[] allSkillInfos = GameObject.FindObjectsOfType<SkillCombatInfo>();
                foreach(SkillCombatInfo skillInfo in allSkillInfos)
                {
                    if (skillInfo.Skill == skillToActive)
                    {
                        button = skillInfo.rebornButton;
                        break;
                    }
                }
                GameFSM.tutorialHelper.ShowArrowUI(button, this, 50);

                break;

            case 1:
                
                ShowDialog(1);

                GameFSM.tutorialHelper.ShowArrow3D(CombatManager.Instance.GetFighters()[0].gameObject);
                // Both events are added together here and removed together in either handler, so
                // coming back to stage 1 after a cancel does not stack a second copy of each
                // handler.
                CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
                CombatManager.Instance.SkillsManager.OnSkillCancelled += HandleOnSkillCancelled;
                break;

            case 2:

                GameFSM.tutorialHelper.CleanText();
                GameFSM.tutorialHelper.EndArrowAndResume(null);
                EndTutorialModule(false);

                break;

        }
    }

    private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action)
    {
        CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;

        // Going back to stage 0 shows the first dialog and the button arrow again, so the player
        // can retry the skill.
        GoToStage(0);
    }

    private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action,bool _duplicated,bool _interrupted,bool _inmediate)
    {

        CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;

        Resume();
    }
}

/*
 * Teaches activating skillToActive in combat. Stage 0 shows dialog 0 and points at the reborn
 * button of the SkillCombatInfo holding that skill. Stage 1 shows dialog 1, marks the first
 * fighter and waits for the skill to be applied or cancelled. Applied moves on to stage 2, which
 * clears text and ends the module; cancelled returns to stage 0.
 */
using UnityEngine;

public class StunJumpTutorial : TutorialConsumableStage
{
    public ActiveSkillSO skillToActive;

    private NewCombatHud combatHud;

    /// <summary>
    /// Looks up the combat HUD only when the match snapshot loads a BaseMatch, then queues the
    /// start as usual.
    /// </summary>
    public override void StartTutorial(bool _skipQueue = false)
    {                 
        // check if it's first fight
        BaseMatch match = CombatManager.Instance.MatchSnapshot.LoadBaseMatch<BaseMatch>();
        if (match != null)
        {
            combatHud = GameObject.FindObjectOfType<NewCombatHud>();
        }

        base.StartTutorial(_skipQueue);
    }

    protected override void UpdateStages()
    {
        int stage = this.CurrentStage;

        switch (stage)
        {           
            case 0:
                this.ShowDialog(0);

                // Stays null when no SkillCombatInfo holds skillToActive, and that null is what
                // the arrow receives.
                RebornButton btn = null;
                SkillCombatInfo[] skillsCombatsInfo = FindObjectsOfType<SkillCombatInfo>();
                foreach(SkillCombatInfo skillCombatInfo in skillsCombatsInfo)
                {
                    if (skillCombatInfo.Skill == this.skillToActive)
                    {
                        btn = skillCombatInfo.rebornButton;
                        break;
                    }
                }

                GameFSM.tutorialHelper.ShowArrowUI(btn, this, 75);     
                break;
            case 1:
                this.ShowDialog(1);

                GameFSM.tutorialHelper.ShowArrow3D(CombatManager.Instance.GetFighters()[0].gameObject, null, 2f, true, false);

                // listen for skill applied
                CombatManager.Instance.SkillsManager.OnSkillApplied += this.HandleOnSkillApplied;
                // Each handler removes both subscriptions, so whichever fires first leaves neither
                // registered.
                CombatManager.Instance.SkillsManager.OnSkillCancelled += this.HandleOnSkillCancelled;
                break;
            case 2:
                GameFSM.tutorialHelper.CleanText();
                GameFSM.tutorialHelper.EndArrowAndResume();
                this.EndTutorialModule();              
                break;
        }
    }

    private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, 
        bool _interrupted, bool _inmediate)
    {
        //  stop listening
        CombatManager.Instance.SkillsManager.OnSkillApplied -= this.HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= this.HandleOnSkillCancelled;

        this.Resume();
    }

    /// <summary>
    /// GoToStage(0) re-shows dialog 0 and the arrow instead of advancing.
    /// </summary>
    private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action)
    {
        //  stop listening
        CombatManager.Instance.SkillsManager.OnSkillApplied -= this.HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= this.HandleOnSkillCancelled;

        // back to selecting skill to activate
        this.GoToStage(0);
    }

    /// <summary>
    /// Relies on combatHud from StartTutorial; resumes once the HUD enters combatState,
    /// unsubscribing first.
    /// </summary>
    private void HandleOnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if(_newState == this.combatHud.combatState)
        {
            this.combatHud.Fsm.OnStateChange -= this.HandleOnStateChange;
            this.Resume();
        }
    }
}

/*
 * Guides the first combat through stages 0 to 6. Stage 0 waits for a click caught in Update. Stage
 * 1 sets the player's target, starts the player's next step and waits for the player's pre-attack
 * hook. Stage 2 points at two enemies, switches to Tap mode and freezes time until an order
 * arrives. Stage 3 restores time and waits for any fighter to die. Stages 4 and 5 point at the
 * skill button and then at the first enemy, with a cancel sending the flow back to stage 5. Stage
 * 6 restores the saved order mode and ends the module. Each event handler removes its own
 * subscription before calling Resume.
 */
using UnityEngine;
using DG.Tweening;

public class FirstCombatTapOrderTutorial : TutorialConsumableStage
{

    public ActiveSkillSO skillToActive;
    private AbstractFighter player;
    private TutorialArrow m_enemy2Arrow;
    /// <summary>
    /// Found in stage 0 and reused in stage 1 to turn touch-to-continue back off.
    /// </summary>
    private FirstCombatIntroWithOrderSystem m_firstCombatIntroWithOrderSystem;
    /// <summary>
    /// Saved in stage 2 before the switch to Tap mode and restored in stage 6.
    /// </summary>
    private SoftOrderSystem.OrderSystemMode m_originalOrderMode;

    protected override void UpdateStages()
    {
        int stage = CurrentStage;

        switch (stage)
        {
            case 0:

                GameFSM.tutorialHelper.BlockAllButtons();
                ShowDialog(0);
                m_firstCombatIntroWithOrderSystem = FindObjectOfType<FirstCombatIntroWithOrderSystem>();
                m_firstCombatIntroWithOrderSystem.EnableTouchToContinue();
                break;
            case 1:

                m_firstCombatIntroWithOrderSystem.DisableTouchToContinue();
                GameFSM.tutorialHelper.EndTutorialDialog();
                player = CombatManager.Instance.GetFighters()[0];

                // The manual position is set on selectingTarget before StartNextStep, so it is
                // already in place when the player's step begins.
                player.selectingTarget.SetManualPosition(new Zalrinix.Hexagons.HexCoord(0, 1));
                CombatManager.Instance.TurnsManager.StartNextStep(player);
                GameFSM.tutorialHelper.BlockAllButtons();
                // The pre-attack hook is used only as a signal: the handler returns the
                // AttackResult it receives unchanged.
                player.OnPreAttack += PlayerOnOnPreAttack;
                break;
            case 2:
                GameFSM.tutorialHelper.BlockAllButtons();

                ShowDialog(1);
                AbstractFighter enemy1 = CombatManager.Instance.GetFighters(false)[0];
                GameFSM.tutorialHelper.ShowArrow3D(enemy1.gameObject, null, 2.5f);

                // Index 1 needs GetFighters(false) to return at least two fighters, or this line
                // throws.
                AbstractFighter enemy2 = CombatManager.Instance.GetFighters(false)[1];
                // Kept in a field so stage 3 can deactivate this second arrow directly.
                m_enemy2Arrow = GameFSM.tutorialHelper.ShowArrow3D(enemy2.gameObject, null, 2.5f, true, true);

                SoftOrderSystem orderSystem = CombatManager.Instance.SoftOrderSystem;
                m_originalOrderMode = orderSystem.GetMode();
                orderSystem.ChangeMode(SoftOrderSystem.OrderSystemMode.Tap);

                // A time scale of 0 stops scaled time in Unity, so combat stays still while the
                // player taps an order; stage 3 sets it back to 1.
                Time.timeScale = 0.0f;

                SoftOrderSystem.NewOrderRegistered += NewOrderRegistered;

                break;
            case 3:
                Time.timeScale = 1.0f;
                m_enemy2Arrow.gameObject.SetActive(false);
                GameFSM.tutorialHelper.EndArrowAndResume(null);
                GameFSM.tutorialHelper.EndTutorialDialog();
                GameFSM.tutorialHelper.BlockAllButtons();

                // OnKilled is static, so the death of any fighter on either side resumes the
                // tutorial.
                AbstractFighter.OnKilled += AbstractFighterOnOnKilled;
                break;
            case 4:

                ShowDialog(2);

                RebornButton button = null;
                SkillCombatInfo[] allSkillInfos = GameObject.FindObjectsOfType<SkillCombatInfo>();
                foreach (SkillCombatInfo skillInfo in allSkillInfos)
                {
                    if (skillInfo.Skill == skillToActive)
                    {
                        button = skillInfo.rebornButton;
                        break;
                    }
                }
                GameFSM.tutorialHelper.ShowArrowUI(button, this, 50);

                break;

            case 5:

                ShowDialog(3);

                // The first fighter from GetFighters(false) is the target shown for the skill.
                GameFSM.tutorialHelper.ShowArrow3D(CombatManager.Instance.GetFighters(false)[0].gameObject);
                CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
                CombatManager.Instance.SkillsManager.OnSkillCancelled += HandleOnSkillCancelled;
                break;

            case 6:
                GameFSM.tutorialHelper.EndTutorialDialog();
                GameFSM.tutorialHelper.EndArrowAndResume(null);
                CombatManager.Instance.SoftOrderSystem.ChangeMode(m_originalOrderMode);
                GameFSM.tutorialHelper.BlockAllButtons();
                EndTutorialModule(false);
                break;
        }
    }

    /// <summary>
    /// Returns the result untouched, so the attack proceeds as it would without the tutorial.
    /// </summary>
    private AbstractFighter.AttackResult PlayerOnOnPreAttack(AbstractFighter.AttackResult _attackresult)
    {
        player.OnPreAttack -= PlayerOnOnPreAttack;
        Resume();
        return _attackresult;
    }

    private void AbstractFighterOnOnKilled(AbstractFighter obj)
    {
        AbstractFighter.OnKilled -= AbstractFighterOnOnKilled;
        Resume();
    }

    public override void Update()
    {
        base.Update();

        // GetMouseButtonDown(0) is true only in the frame the primary button goes down, so holding
        // the button does not call Resume again.
        if (CurrentStage == 0 && Input.GetMouseButtonDown(0))
        {
           
            Resume();
        }
    }

    private void NewOrderRegistered(AbstractFighter fighter, SoftOrderSystem.OrderData data)
    {
        SoftOrderSystem.NewOrderRegistered -= NewOrderRegistered;
        Resume();
    }


    private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action)
    {
        CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;

        // Stage 5 shows dialog 3 and the target arrow again and subscribes both skill events
        // afresh.
        GoToStage(5);
    }

    private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate)
    {

        CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;

        Resume();
    }
}

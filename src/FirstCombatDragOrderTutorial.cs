/*
 * Teaches drag-to-order in combat. Stage 0 saves the order system's mode and the auto-step flag,
 * then switches to Drag mode. It also shows a finger-sprite arrow and a looping skill line running
 * from the first fighter to the enemy whose name equals m_enemyNameForTutorial.
 * SoftOrderSystemOnNewOrderRegistered listens on the static NewOrderRegistered event and removes
 * every order not aimed at that enemy. On a matching order it unsubscribes and goes to stage 1.
 * Stage 1 destroys the line, restores the saved mode, flag and arrow sprite, blocks buttons and
 * ends the module, so it reads fields that only stage 0 fills in.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class FirstCombatDragOrderTutorial : TutorialConsumableStage
{
    /// <summary>
    /// Matched against the GameObject names of fighters from GetFighters(false) and against the
    /// name of each order's Enemy.
    /// </summary>
    [SerializeField]
    private string m_enemyNameForTutorial;
    [SerializeField]
    private Sprite m_fingerSprite;
    [SerializeField]
    private SkillLineController m_dragLineController;
    /// <summary>
    /// Holds the arrow's own sprite while stage 0 swaps in m_fingerSprite, so stage 1 can put it
    /// back.
    /// </summary>
    private Sprite m_originalArrowSprite;
    private TutorialArrow m_tutorialArrow;

    private SkillLineController m_skillLineController;
    /// <summary>
    /// Both values are captured in stage 0 before being changed and are written back in stage 1.
    /// </summary>
    private SoftOrderSystem.OrderSystemMode originalOrderSystemMode;
    private bool originalAutoStepsIncrease;

    protected override void UpdateStages()
    {
        int stage = CurrentStage;

        switch (stage)
        {
            // Explain Drag and Drops
            case 0:
                // Reading the mode before ChangeMode lets stage 1 restore whatever mode the fight
                // was using, not a fixed one.
                originalOrderSystemMode = CombatManager.Instance.SoftOrderSystem.GetMode();

                CombatManager.Instance.SoftOrderSystem.ChangeMode(SoftOrderSystem.OrderSystemMode.Drag);
                // Needed to avoid attacks and movements in casuistry
                originalAutoStepsIncrease = CombatManager.Instance.TurnsManager.autoStepsIncrease;
                CombatManager.Instance.TurnsManager.autoStepsIncrease = false;

                ShowDialog(0);

                // The subscription is made before the enemy search, so order filtering is active
                // even when the return below skips the arrow and line.
                SoftOrderSystem.NewOrderRegistered += SoftOrderSystemOnNewOrderRegistered;

                GameObject player = CombatManager.Instance.GetFighters()[0].gameObject;

                GameObject enemy2 = null;
                foreach (var t in CombatManager.Instance.GetFighters(false))
                {
                    if (t.name == m_enemyNameForTutorial)
                    {
                        enemy2 = t.gameObject;
                        break;
                    }
                }

                // With no fighter of that name, stage 0 stops here and neither the arrow nor the
                // drag line is created.
                if (enemy2 == null) return;

                m_tutorialArrow = GameFSM.tutorialHelper.ShowArrow3DDrag(player, enemy2, this);

                m_originalArrowSprite = m_tutorialArrow.arrow.sprite;
                m_tutorialArrow.arrow.sprite = m_fingerSprite;

                // Works on an instantiated copy of the serialized prefab, which stage 1 destroys
                // through m_skillLineController.
                m_skillLineController = Instantiate(m_dragLineController);
                FighterWorldMarker marker = CombatManager.Instance.GetCombatHud().GetFighterMarker(player.GetComponent<AbstractFighter>());

                m_skillLineController.SetCustomColor(marker.neutralVars.color);
                DG.Tweening.Tween t2 = m_skillLineController.Enable(marker, enemy2.transform, 1.7f);
                // In DOTween a loop count of -1 repeats the tween without end, so the line keeps
                // replaying until its object is destroyed.
                t2.SetLoops(-1);
                break;
            case 1:
                Destroy(m_skillLineController.gameObject);
                GameFSM.tutorialHelper.EndArrowAndResume(null);
                GameFSM.tutorialHelper.EndTutorialDialog();
                CombatManager.Instance.SoftOrderSystem.ChangeMode(originalOrderSystemMode);
                CombatManager.Instance.TurnsManager.autoStepsIncrease = originalAutoStepsIncrease;
                GameFSM.tutorialHelper.BlockAllButtons();
                EndTutorialModule(false, false);
                // Puts back the sprite saved in stage 0 on the same arrow instance that had the
                // finger sprite.
                m_tutorialArrow.arrow.sprite = m_originalArrowSprite;
                break;
        }
    }

    private void SoftOrderSystemOnNewOrderRegistered(AbstractFighter fighter, SoftOrderSystem.OrderData order)
    {
        // Orders against any other enemy or at a position are removed, so only the named enemy
        // moves the tutorial on.
        if (order.Enemy != null && order.Enemy.name == m_enemyNameForTutorial)
        {
            // The event is static, so it would keep calling this instance after the step unless
            // removed here, before moving to stage 1.
            SoftOrderSystem.NewOrderRegistered -= SoftOrderSystemOnNewOrderRegistered;
            GoToStage(1);
        }
        else
        {
            order.RemoveOrder();
        }
    }

    private IEnumerator DelayedRemoveOrder(SoftOrderSystem.OrderData orderData)
    {
        yield return new WaitForEndOfFrame();
        
    }
}

public class DotTween
{
}

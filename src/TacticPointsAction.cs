/*
 * Adds Action.value, truncated to int, to the skill point pool of the executer's side at start and
 * again on each next-round setup. It subtracts the value once when the action is removed, which
 * also happens when the executer leaves combat.
 */
using UnityEngine;

public class TacticPointsAction : PassiveActionController
{
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        CombatManager.Instance.OnFighterRemoved += HandleOnFighterRemoved;
        CombatManager.Instance.OnNextRoundConfigured += CombatManager_Instance_OnNextRoundConfigured;

        AddSkillPoints();
    }

    private void AddSkillPoints()
    {
        // Player and enemy sides keep separate pools; the executer's side picks which one is used.
        if (Executer.IsPlayer)
        {
            CombatManager.Instance.skillPointsManagerPlayer.AddSkillPoints((int)Action.value);
        }
        else
        {
            CombatManager.Instance.skillPointsManagerEnemy.AddSkillPoints((int)Action.value);
        }

        // Shows the passive's icon over the executer each time points are granted.
        GFFLabelManager.Instance.ShowIcon(Executer.transform, this.PassiveSkillSO.spriteIcon);
    }

    private void CombatManager_Instance_OnNextRoundConfigured(bool _gameOver)
    {
        AddSkillPoints();
    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);

        CombatManager.Instance.OnFighterRemoved -= HandleOnFighterRemoved;
        CombatManager.Instance.OnNextRoundConfigured -= CombatManager_Instance_OnNextRoundConfigured;

        if (Executer.IsPlayer)
        {
            CombatManager.Instance.skillPointsManagerPlayer.SubstractSkillPoints((int)Action.value);
        }
        else
        {
            CombatManager.Instance.skillPointsManagerEnemy.SubstractSkillPoints((int)Action.value);
        }
    }

    private void HandleOnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        // The removal of any other fighter is ignored.
        if (_fighter == this.Executer)
        {
            RemoveAction(true);
        }
    }
}

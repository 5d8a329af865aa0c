/*
 * Base for passive skill actions: holds the passive skill asset, the UI widget that subclasses
 * draw into in Refresh and a refreshed flag, and lets subclasses limit where the passive applies.
 * Lifecycle calls pass straight through to ActionController.
 */
using UnityEngine;

public class PassiveActionController : ActionController
{
    protected static bool SHOW_STAT_TEXT = false;

    public PassiveSkillSO PassiveSkillSO { get; set; }

    /// <summary>
    /// Set by SetAsRefreshed; StatModifyWithHealthAction skips its initial stat update when this is
    /// true.
    /// </summary>
    protected bool refreshed = false;

    protected SkillUiFeedback m_assignedUIFeedback;

    public override void InitializeAction(SerializableAction _action, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        base.InitializeAction(_action, level, _executer, _target, _targetPosition);
    }


    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
    }

    protected override void EndAction()
    {
        base.EndAction();
    }

    /// <summary>
    /// Both checks allow every fighter by default; subclasses narrow them, for example by equipped
    /// weapon.
    /// </summary>
    public virtual bool CanApplyActionForCombat(AbstractFighter _fighter)
    {
        return true;
    }

    public virtual bool CanApplyActionForCity(FighterData _fighter)
    {
        return true;
    }

    public void SetAsRefreshed()
    {
        refreshed = true;
    }

    public virtual void SetUIFeedback(SkillUiFeedback uiFeedback)
    {
        this.m_assignedUIFeedback = uiFeedback;
    }
}

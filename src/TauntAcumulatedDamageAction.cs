/*
 * Runs the base taunt behaviour, then has the skills manager apply the configured passive skill to
 * the executer when the action starts.
 */
using UnityEngine;


public class TauntAcumulatedDamageAction : TauntAction
{
    #region Exposed Attributes

    public PassiveSkillSO accumulateDamageSkill;

    #endregion Exposed Attributes

    #region Methods

    /// <summary>
    /// Starts the executing action.
    /// </summary>
    /// <param name="_callback">Callback.</param>
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        CombatManager.Instance.SkillsManager.ApplyPassiveSkill(accumulateDamageSkill, Executer);
    }

    #endregion Methods
}

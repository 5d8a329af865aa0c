/*
 * Runs the base taunt, then applies a multiplicative modifier of 1 to the executer's back-defense
 * multiplier stat.
 */
using UnityEngine;


public class TauntBackDefenseAction : TauntAction
{
    #region Methods

    /// <summary>
    /// Starts the executing action.
    /// </summary>
    /// <param name="_callback">Callback.</param>
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Executer.MyStats.GetStat(StatType.BACK_DEFENSE_MULTIPLIER).MultiplicativeModifier(1);
    }

    #endregion Methods
}

/*
 * Gives two-handed fighters their own tables that turn a success count into attack type, pushed
 * cells and flee points, then hands the adjusted result to the base class. Defense counts are
 * negative and attack counts positive; any count outside a table's listed cases is treated as a
 * critical that also calls RegisterDamageCondition with damageModifierOnCritic.
 */
using UnityEngine;

public class TwoHandFighter : AbstractFighter
{
    public DamageCondition.DamageConditionSerializable damageModifierOnCritic;

    #region Public functions

    #region Results

    public override void CheckDefenseResultTable(ref AttackResult _attackResult)
    {
        // COUNTER is the starting type, so every case except -1 yields a counter.
        _attackResult.attackType = AttackTypes.COUNTER;
        switch (_attackResult.successes)
        {
            case -1:
                _attackResult.attackType = AttackTypes.BLOCK;
                break;

            case -2:
                _attackResult.attackType = AttackTypes.COUNTER;
                break;

            case -3:
                _attackResult.attackType = AttackTypes.COUNTER;
                _attackResult.pushedCells = 1;
                break;

            case -4:
                _attackResult.attackType = AttackTypes.COUNTER;
                _attackResult.pushedCells = 2;
                break;

            case -5:
                _attackResult.attackType = AttackTypes.COUNTER;
                _attackResult.pushedCells = 2;
                _attackResult.fleePoints = 1;
                break;

            // Catches -6 and below, and also zero or positive counts, giving the strongest
            // counter.
            default:
                _attackResult.attackType = AttackTypes.COUNTER;
                _attackResult.pushedCells = 2;
                _attackResult.fleePoints = 1;
                RegisterDamageCondition(damageModifierOnCritic);
                break;
        }
        // The base table runs after these fields are set, so it sees the adjusted result.
        base.CheckDefenseResultTable(ref _attackResult);
    }

    public override void CheckAttackResultTable(ref AttackResult _attackResult) //this is the attacker table
    {
        switch (_attackResult.successes)
        {
            // Case 1 leaves pushedCells and fleePoints as they arrived.
            case 1:
                // normal hit
                break;
            case 2:
                // normal hit
                _attackResult.pushedCells = 1;
                break;

            case 3:
 // normal hit
                _attackResult.pushedCells = 1;
                _attackResult.fleePoints = 1;
                break;

            case 4:
                _attackResult.pushedCells = 2;
                _attackResult.fleePoints = 1;
                break;

            // Catches 5 and above, and also zero or negative counts.
            default:
                _attackResult.pushedCells = 2;
                _attackResult.fleePoints = 1;
                RegisterDamageCondition(damageModifierOnCritic);
                break;
        }
        base.CheckAttackResultTable(ref _attackResult);
    }

    #endregion Results

    #endregion Public functions
}

using UnityEngine;

public class ShieldFighter : AbstractFighter {
  public DamageCondition.DamageConditionSerializable damageModifierOnCritic;

  public override void CheckDefenseResultTable(ref AttackResult _attackResult) {
    // Default covers zero, positives and anything below -5. It gets the largest push, a flee point
    // and the damage condition.
    switch (_attackResult.successes) {
      //negative successes
      case -1://block
        _attackResult.attackType = AttackTypes.BLOCK;
        break;
      case -2://no push
        _attackResult.attackType = AttackTypes.COUNTER;
        break;
      case -3://push from one to zero
        _attackResult.attackType = AttackTypes.COUNTER;
        _attackResult.pushedCells = 1;
        break;
      case -4://push from two to zero
        _attackResult.attackType = AttackTypes.COUNTER;
        _attackResult.pushedCells = 2;
        break;
      case -5://push and plus one flee point
        _attackResult.attackType = AttackTypes.COUNTER;
        _attackResult.pushedCells = 2;
        _attackResult.fleePoints = 1;
        break;
      default://failed punch
        _attackResult.attackType = AttackTypes.COUNTER;
        _attackResult.pushedCells = 2;
        _attackResult.fleePoints = 1;
        RegisterDamageCondition(damageModifierOnCritic);
        break;
    }

    base.CheckDefenseResultTable(ref _attackResult);
  }

  public override void CheckAttackResultTable (ref AttackResult _attackResult) {
    switch (_attackResult.successes) {
      //positive successes
      case 0://normal punch
        break;
      case 1://no effect
        break;
      case 2://push from zero to one
        _attackResult.pushedCells = 1;
        break;
      case 3://push from zero to two
        _attackResult.pushedCells = 2;
        break;
      case 4://push from zero to two and plus one flee point
        _attackResult.pushedCells = 2;
        _attackResult.fleePoints = 1;
        break;
      default://failed punch
        _attackResult.pushedCells = 2;
        _attackResult.fleePoints = 1;
        RegisterDamageCondition(damageModifierOnCritic);
        break;
    }
    base.CheckAttackResultTable(ref _attackResult);
  }
}

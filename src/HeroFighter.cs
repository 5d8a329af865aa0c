/*
 * Hero attack and defense outcomes are set by the signed success count of an AttackResult, which
 * chooses one of six inspector-configured AttackResponse entries for each side. Both sides use
 * ApplyDefenseResultTable to merge the chosen entry's push cells, flee points and optional damage
 * condition into the result. AbstractFighter's handling then runs on the modified result.
 */
using UnityEngine;

public class HeroFighter : AbstractFighter {
  

  [System.Serializable]
  public class AttackResponse {
    public AttackTypes attackType;
    public int fleePoints;
    public int pushedCells;
    public bool adittionFleePoints = false;
    public bool registerDamageConditions = false;
    public DamageCondition.DamageConditionSerializable damageModifierOnCritic;
  }

  public AttackResponse attackResultResponseDefault;
  public AttackResponse attackResultResponse1;
  public AttackResponse attackResultResponse2;
  public AttackResponse attackResultResponse3;
  public AttackResponse attackResultResponse4;
  public AttackResponse attackResultResponse5;

  public AttackResponse defenseResultResponseDefault;
  public AttackResponse defenseResultResponse1;
  public AttackResponse defenseResultResponse2;
  public AttackResponse defenseResultResponse3;
  public AttackResponse defenseResultResponse4;
  public AttackResponse defenseResultResponse5;
  
  public override void CheckDefenseResultTable(ref AttackResult _attackResult) {
    // Set before the switch, so every hero defense result is a counter.
    _attackResult.attackType = AttackTypes.COUNTER;
    // Only -1 to -5 have their own entries. Zero, positive counts and counts below -5 all use the
    // default entry.
    switch (_attackResult.successes) {
      //negative successes
      case -1://scratch (damage)
        ApplyDefenseResultTable(ref _attackResult, defenseResultResponse1);
        break;
      case -2://bleeding (damage)
        ApplyDefenseResultTable(ref _attackResult, defenseResultResponse2);
        break;
      case -3://cracked skull (damage)
        ApplyDefenseResultTable(ref _attackResult, defenseResultResponse3);
        break;
      case -4://shaking tremor (adittional flee points and damage)
        ApplyDefenseResultTable(ref _attackResult, defenseResultResponse4);
        break;
      case -5://twisted fracture (double flee points and damage)
        ApplyDefenseResultTable(ref _attackResult, defenseResultResponse5);
        break; 
      default://failed punch
        ApplyDefenseResultTable(ref _attackResult, defenseResultResponseDefault);
        break;
    }

    base.CheckDefenseResultTable(ref _attackResult);
  }

  public override void CheckAttackResultTable (ref AttackResult _attackResult) {
    // Only 1 to 5 have their own entries. Zero, negative counts and counts above 5 all use the
    // default entry.
    switch (_attackResult.successes) {
      //positive successes
      case 1://pain (damage)
        ApplyDefenseResultTable(ref _attackResult, attackResultResponse1);
        break;
      case 2://brain shake (damage)
        ApplyDefenseResultTable(ref _attackResult, attackResultResponse2);
        break;
      case 3://sleepy (damage)
        ApplyDefenseResultTable(ref _attackResult, attackResultResponse3);
        break;
      case 4://knockout (adittional flee points and damage)
        ApplyDefenseResultTable(ref _attackResult, attackResultResponse4);
        break;
      case 5://total knockout (double flee points and damage)
        ApplyDefenseResultTable(ref _attackResult, attackResultResponse5);
        break; 
      default://failed punch
        ApplyDefenseResultTable(ref _attackResult, attackResultResponseDefault);
        break;
    }
    base.CheckAttackResultTable(ref _attackResult);
  }

  private void ApplyDefenseResultTable (ref AttackResult attackResult, AttackResponse attackResponse) {
    // A push already present wins. A result with 1 cell stays at 1, and one with 0 takes the
    // entry's value.
    if(attackResult.pushedCells == 0){
      attackResult.pushedCells = attackResponse.pushedCells;
      }
    // With result 1 and entry 2, the additive flag gives 3. Without it, the result becomes 2.
    if(attackResponse.adittionFleePoints){
      attackResult.fleePoints += attackResponse.fleePoints;
    }else{
      attackResult.fleePoints = attackResponse.fleePoints;
    }
    if(attackResponse.registerDamageConditions){
      RegisterDamageCondition(attackResponse.damageModifierOnCritic);
    }
  }
}

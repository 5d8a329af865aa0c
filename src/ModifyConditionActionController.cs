/*
 * Shortens the remaining turns of every damage condition on the target by the action's value,
 * showing a particle burst and the skill icon once for each shortened condition. It refuses to
 * apply when the target has no active condition. For the AI it scores fighters on the executer's
 * side (chosen by its IsPlayer flag) within the skill's area by the turns their conditions have
 * left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ModifyConditionActionController : ActionController {

  private const string NO_CONDITION_ERROR = "NO_CONDITION_ERROR";
  [UnityEngine.SerializeField] private UnityEngine.GameObject m_reduceConditionParticles;

  public override string DoErrorsCheckBeforeApply()
  {
    string error = null;
    if (!Target.IsSomeConditionActive())
    {
      error = RebornLocalization.Get(NO_CONDITION_ERROR);   
    }
    return error;
  }

  public override void StartExecutingAction(System.Action _callback)
  {
    base.StartExecutingAction(_callback);

    ActionController.TryPlayAnimHelper(this, false);

    ParticleSystemManager.Instance.CacheParticleSystem(m_reduceConditionParticles, false);

    // Action.value is truncated to whole turns, so 2.7 removes 2.
    int remove = (int)Action.value;

    Dictionary< DamageTypes, List<ConditionController>> cond = Target.GetAllDamageConditionControllers();

    foreach (KeyValuePair<DamageTypes, List<ConditionController>> p in cond)
    {
      for (int i = 0; i < p.Value.Count;i++)
      {
        ConditionController cc = p.Value[i];

        cc.DecreaseTurns(remove);

        ParticleSystemManager.Instance.Emit(m_reduceConditionParticles, Target.transform.position);

        ActiveSkillSO skill = GetContextEntry<ActiveSkillSO>("Skill");

        GFFLabelManager.Instance.ShowIcon(Target.transform, skill.spriteIcon);
      }
    }
  }
  public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, UnityEngine.Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
  {
    int weight = 0;

    // Level 0 is used when the executer has no data, and the skill's area at that level bounds the
    // hex distance used in the filter below.
    int level = _executer.HasData() ? _executer.Data.GetSkillLevel(_activeSkill.ID()) : 0;
    int area = (int)_activeSkill.GetArea(level);
    int conditionsWithNoTurns = 0;
    bool conditionWillDisappear = false;

    List<AbstractFighter> affectedFighters = CombatManager.Instance.GetFighters(_executer.IsPlayer, null).Where(n =>
    {
      int distance = Zalrinix.Hexagons.HexCoord.Distance(n.GetPoint(), _executer.GetPoint());
      bool inRange = distance <= area; 

      return inRange && n.IsSomeConditionActive();

    }).ToList();


    // Scanning stops at the first condition whose turns are at or below Action.value, so
    // conditions after it are not counted.
    foreach (AbstractFighter f in affectedFighters)
    {
      Dictionary<DamageTypes, List<ConditionController>> cond = f.GetAllDamageConditionControllers();

      foreach (KeyValuePair<DamageTypes, List<ConditionController>> p in cond)
      {
        foreach (ConditionController c in p.Value)
        {
          int turns = (int)c.GetTurns();

          if (turns > 0) {
            conditionsWithNoTurns++;
          }

          if(turns <= Action.value)
          {
            conditionWillDisappear = true;
            break;
          }

        }

        if(conditionWillDisappear)
        {
          break;
        }
      }
    }

    // If no condition was counted, the weight is int.MinValue. A condition that will vanish gives
    // 2, as do two or more counted ones, and exactly one gives 1. Example: with Action.value 1, a
    // condition with 3 turns followed by one with 1 turn counts 2, breaks, and weighs 2.
    if(conditionsWithNoTurns == 0)
    {
      weight = int.MinValue;
    }else if(conditionWillDisappear)
    {
      weight = 2;
    }
    else if(conditionsWithNoTurns >= 2)
    {
      weight = 2;
    }else if (conditionsWithNoTurns == 1)
    {
      weight = 1;
    }

    return weight;
  }
}

/*
 * Plays a skill attack and resolves its damage on the skill-hit animation event. That event counts
 * the attack, computes skill damage with Action.value, applies it with the target's hit animation
 * and ends the action. Receiving an attack also ends the action. EvaluateWeightForAI scores the
 * skill for the AI from the target's facing, turn and life.
 */
using UnityEngine;

public class HitSkillsActionController : ActionController
{
    public override void StartExecutingAction(System.Action _endCallback)
    {
        PlayActionAnim(false);
        Executer.Fx.OnFighterAttack();

        Executer.AnimationNotifier.OnDummyHit += HandleOnDummyHit;
        Executer.OnAttackReceived += Executer_OnAttackReceived;
        Executer.GetComponent<AnimationNotifier>().RegistreSkillHitCallback(() => {
            if (this == null)
                return;

            Executer.MyCombatStatistics.attacksDone ++;
            var damage = Target.CalculateDamage(Executer, AttackTypes.SKILL, false, Action.value);
            var hitAnim = Target.GetHitAnimation(Target, AttackTypes.SKILL, 0);
            Target.ApplyDamage(Executer, AttackTypes.SKILL, damage, false, true, hitAnim);
            EndAction();
        });

        base.StartExecutingAction(_endCallback);
    }

    void Executer_OnAttackReceived (AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        EndAction();
    }

    protected override void Update()
    {
        base.Update();

        if (HasFinished())
            return;
    }

    private void HandleOnDummyHit() {
        if (this == null) return;

        Executer.Fx.OnDummyHit();
    }

    protected override void EndAction()
    {
        // Listeners are removed only on the first end, matching the single subscription made in
        // Start.
        if (!HasFinished())
        {
            Executer.OnAttackReceived -= Executer_OnAttackReceived;
            Executer.AnimationNotifier.OnDummyHit -= HandleOnDummyHit;
        }

        base.EndAction();
    }

    protected override void Interrupt()
    {
        // Interrupting drops the skill-hit callback, so damage is not applied after the interrupt.
        Executer.GetComponent<AnimationNotifier>().RemoveSkillHitCallbacks();
        base.Interrupt();
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        int weight = 0;

        // This weight applies when _executer.IsBack(_target) holds and it is the target's turn;
        // the damage-condition check is then skipped.
        if (_executer.IsBack(_target) && _target.IsMyTurn())
        {
            weight = (int)Weights.JUST_ATTACK_BACK;
        }

        if (weight != (int)Weights.JUST_ATTACK_BACK)
        {
            // An executer without data evaluates at skill level 0.
            int skillLevel = !_executer.HasData() ? 0 : _executer.Data.GetSkillLevel(_activeSkill.ID(), false, false);

            var modifiers = _activeSkill.GetDamageModifiers(skillLevel);

            if (modifiers != null && modifiers.Length > 0)
            {
                var damageType = modifiers[0].damageCondition.damageType;
                var isConditionActive = _target.IsConditionActive(damageType);

                // Only the first modifier's condition is checked; for example, a target at 50%
                // life with that condition active gets int.MinValue, while a target at 5% life
                // keeps weight 0.
                if (_target.MyLifeModule.GetPercentage() > 0.1f)
                {
                    if (isConditionActive) //If its already applied, avoid using the attack to waste the card
                    {
                        weight = int.MinValue;
                    }
                }
            }
        }

        return weight;
    }
}

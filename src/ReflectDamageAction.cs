/*
 * Gives its executer a chance to send part of each incoming hit back at the attacker. It listens
 * to the executer's OnAttackReceived from the start of the action until the action is removed.
 */
using DRAVOLIN;
using Zalrinix.Hexagons;
using UnityEngine;

public class ReflectDamageAction : PassiveActionController
{
    /// <summary>
    /// Fraction of the received damage sent back: 40 damage at 0.25 returns 10.
    /// </summary>
    public float percentOfDamageReflected = 0;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        Executer.OnAttackReceived += HandleOnAttackReceived;
    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);
        Executer.OnAttackReceived -= HandleOnAttackReceived;
    }

    private void HandleOnAttackReceived(AbstractFighter _attacker, AttackTypes _attackType, float _totalDamage)
    {
        if (_attacker == null)
        {
            return;
        }

        if (_attackType == AttackTypes.DAMAGE_CONDITION)
        {
            return;
        }

        // Skill hits are reflected only when the attacker is at hex distance 1 or 0.
        if (_attackType == AttackTypes.SKILL)
        {
            int destination = HexCoord.Distance(_attacker.GetPoint(), Executer.GetPoint());

            if (destination > 1)
            {
                // The skill is not close enough to reflect it.
                return;
            }
        }

        // The proc chance is Action.value, rolled through DependentRandom keyed by the executer's
        // instance id.
        bool canFireReflect = DependentRandom.instance.IsProcked(Executer.gameObject.GetInstanceID().ToString(), Action.value,false);

        if (canFireReflect)
        {
            GFFLabelManager.Instance.SetNextImageForLabel(_attacker.transform, this.PassiveSkillSO.spriteIcon, GFFLabelManager.NextLabelImageType.DAMAGE);
            
            _attacker.ApplyDamage(Executer, AttackTypes.SKILL, _totalDamage* percentOfDamageReflected, false, true);
            Refresh(true);
        }

    }

    public override string GetReadableEffect(bool _positive)
    {
        string readableEffect = string.Empty;

        if (!_positive)
        {
            // Negative changes return SKIP_LABEL and positive ones an empty string.
            readableEffect = "SKIP_LABEL";
        }

        return readableEffect;
    }
}

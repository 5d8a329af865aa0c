/*
 * Passive boost that ends itself when its Target's life module raises OnKill or when combat
 * reaches the last death state. It reports its bonus from the skill's first stat modifier.
 */
using UnityEngine;

public class StatBoostForPowerUpsPassiveAction : PassiveActionController
{
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Target.MyLifeModule.OnKill += Target_MyLifeModule_OnKill;
        CombatManager.Instance.OnLastDeathState += OnLastDeath;
    }

    private void OnDestroy()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnLastDeathState -= OnLastDeath;
        }
    }

    protected override void EndAction()
    {
        base.EndAction();
        Target.MyLifeModule.OnKill -= Target_MyLifeModule_OnKill;
    }

    private void Target_MyLifeModule_OnKill(GameObject _who)
    {
        EndAction();
    }
    private void OnLastDeath(bool _gameOver, bool _surrender, bool _moreRounds)
    {
        EndAction();
    }

    public override string GetReadableEffect(bool _positive)
    {
        return GetValue(_positive).ToString();
    }

    private float GetValue(bool _positive)
    {
        float damage = 0.0f;
        if (_positive)
        {
            // Uses the first modifier at level 0: an additive one is shown as its base value and a
            // multiplicative one as the excess over 1, so 1.2 shows about 0.2; negative changes
            // show 0.
            FighterStatModifierSO.SerializableFighterStatModifier modif = this.PassiveSkillSO.GetStatsModifiers(0)[0];
            if (modif.isAdditive)
            {
                damage = modif.baseValue;
            }
            else
            {
                damage = modif.baseValue - 1;
            }
        }
        return damage;
    }
}

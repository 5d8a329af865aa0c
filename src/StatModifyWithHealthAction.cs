/*
 * Multiplies a stat of its executer by a factor that follows the executer's missing health through
 * an animation curve. The factor is applied at start unless already refreshed and recomputed on
 * each life change. Every update cancels the previous factor with its reciprocal before applying
 * the new one, and RemoveAction cancels the last one.
 */
using UnityEngine;

public class StatModifyWithHealthAction : PassiveActionController
{
    public FighterStatModifierSO.SerializableFighterStatModifier statModifier;
    public FighterStatSO stat;


    [Tooltip("Inverse Multiplier: Max Life = 0, 0 Life = Max")]
    public AnimationCurve inverseMultiplierForHealth;

    /// <summary>
    /// Factor currently applied to the stat; 0 means none is applied.
    /// </summary>
    private float currentValue = 0f;

    public override void InitializeAction(SerializableAction _action, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        base.InitializeAction(_action, level, _executer, _target, _targetPosition);
    }

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        Executer.MyLifeModule.OnLifeChange += HandleOnLifeChange;

        if (!refreshed)
        {
            UpdateStats(Executer.MyLifeModule.GetCurrentLife(), Executer.MyLifeModule.maxLife);
        }
    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);
        Executer.MyLifeModule.OnLifeChange -= HandleOnLifeChange;

        if (currentValue != 0f)
        {
            Executer.MyStats.ModifyStat(this.stat.statType, 1.0f / currentValue, false);
            currentValue = 0f;
        }
    }

    private void HandleOnLifeChange(LifeModule _who, float _currentLife, float _previous, float _percentage)
    {
        if (_currentLife <= 0)
        {
            EndAction();
        }
        else
        {
            // The local currentValue shadows the field and holds the factor at the new life; stats
            // change only when the factor actually moves.
            float newValue = CalculateValue(_previous);
            float currentValue = CalculateValue(_currentLife);

            if (newValue != currentValue)
            {
                // Losing life counts as a positive change for the refresh.
                bool positiveChange = _currentLife < _previous;
                Refresh(positiveChange);

                UpdateStats(_currentLife, _previous);
            }
        }
    }

    private void UpdateStats(float _currentLife, float _previous)
    {
        if (currentValue != 0f)
        {
            Executer.MyStats.ModifyStat(this.stat.statType, 1.0f / currentValue, false);
        }

        currentValue = CalculateValue(_currentLife);

        Executer.MyStats.ModifyStat(this.stat.statType, (currentValue), false);
    }

    private float CalculateValue(float _life)
    {
        float maxLife = Executer.MyLifeModule.maxLife;
        float remainingPercentage = _life / maxLife;

        // The curve input is the missing fraction: max 100 and life 25 give 0.75, and a curve
        // value of 0.5 with Action.value 0.4 returns 1.2.
        remainingPercentage = 1 - remainingPercentage;

        float inverseMultiplierForLife = inverseMultiplierForHealth.Evaluate(remainingPercentage);
        return (1f + inverseMultiplierForLife * Action.value);
    }

    public override string GetReadableEffect(bool _positive)
    {
        return (CalculateValue(Executer.MyLifeModule.GetCurrentLife()) - 1f).ToString();
    }
}

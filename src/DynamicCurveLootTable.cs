using System;
using UnityEngine;

/// <summary>
/// 
/// In theory, this class selects a random item from a list of items with associated chances based on a curve,
/// which in turn depends on different variables that may affect the odds of an item being popular.
/// 
/// For example: in a consumable loot generator we could make a system where we can check, by enemy power,
/// the item chance to appear on an enemy drop or an item generator.
/// 
/// </summary>
public class DynamicCurveLootTable : GenericLootTable<DynamicCurveLootItem>
{
    public override DynamicCurveLootItem RandomItem(RandomItemOptions _options, float _var, Predicate<GenericLootInfo> _filter = null, bool _reduceChance = true)
    {
        return base.RandomItem(_options, _var, _filter, _reduceChance);
    }

    /// <summary>
    /// Evaluates an item based on the RNG system and the curve.
    /// </summary>
    /// <param name="_item"></param>
    /// <param name="_variable"></param>
    /// <returns></returns>
    public float EvaluateChance(DynamicCurveLootItem _item, float _variable)
    {
        float evaluatedChance = 0;

        // normalize value between the max value the curve supports, even if the item level is higher
        float lerpValue = 0f;

        // Zero would divide by zero, so the curve is read at 0 instead.
        if (_item.lvlForCurveCenter == 0f)
        {
            lerpValue = 0f;
        }
        else
        {
            // Example: variable 15 with center 10 gives 0.5; the result is clamped to the curve's
            // key range.
            lerpValue = Mathf.Clamp((_variable / _item.lvlForCurveCenter) - 1, _item.chanceCurve.curve.keys[0].time, _item.chanceCurve.curve.keys[_item.chanceCurve.curve.length - 1].time);
        }

        float maxChance = _item.maxChance;

        if(_item.limiterLoot != null)
        {
            maxChance *= _item.limiterLoot.GetLimiterChance();
        }

        // Kept between 0 and maxChance, so negative curve values become 0.
        evaluatedChance = Mathf.Clamp(_item.chanceCurve.curve.Evaluate(lerpValue), 0f, maxChance);

        return evaluatedChance;
    }

    public override float CalculateFinalChance(DynamicCurveLootItem _item, float _variable)
    {
        return EvaluateChance(_item, _variable);
    }
}

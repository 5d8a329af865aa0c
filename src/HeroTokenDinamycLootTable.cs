/*
 * Weights hero-token loot by the item's chance curve, based on how far the given level sits from
 * the item's curve centre. Tokens that can no longer be received get zero weight.
 */
using UnityEngine;

public class HeroTokenDinamycLootTable : GenericLootTable<HeroTokenLootItem>
{

    /// <summary>
    /// Forwards to the base unchanged, but _var has no default here, so calls made through this
    /// type must pass it.
    /// </summary>
    public override HeroTokenLootItem RandomItem(RandomItemOptions _options, float _var, System.Predicate<GenericLootInfo> _filter = null, bool _reduceChance = true)
    {
        return base.RandomItem(_options, _var, _filter, _reduceChance);
    }

    public float EvaluateChance(HeroTokenLootItem _item, float _variable){
        float _chance = 0.0f;
        if (_item.CanReceibe())
        {
            float _curveTime = 0.0f;
            if (_item.lvlForCurveCenter == 0){
                _curveTime = 0;
            }else{
                // Maps the level to an offset from the centre: centre 10 and level 15 give 15/10 -
                // 1 = 0.5, which is then clamped to the curve's first and last key times.
                _curveTime = Mathf.Clamp((_variable / _item.lvlForCurveCenter) - 1, _item.chanceCurve.curve.keys[0].time, _item.chanceCurve.curve.keys[_item.chanceCurve.curve.length - 1].time);
            }
            _chance = Mathf.Clamp(_item.chanceCurve.curve.Evaluate(_curveTime), 0, _item.maxChance);
        }


        return _chance;
    }

    public override float CalculateFinalChance(HeroTokenLootItem _item, float _variable)
    {

        return EvaluateChance(_item, _variable);
    }
}

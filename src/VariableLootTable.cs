/*
 * Weights each item by a chance array indexed by the draw variable.
 */
using UnityEngine;

public class VariableLootTable : GenericLootTable<VariableLootItem>
{
    /// <summary>
    /// Forwards to the base; _var has no default here.
    /// </summary>
    public override VariableLootItem RandomItem(RandomItemOptions _options, float _var, System.Predicate<GenericLootInfo> _filter = null, bool _reduceChance = true)
    {
        return base.RandomItem(_options, _var, _filter, _reduceChance);
    }

    public override float CalculateFinalChance (VariableLootItem _item, float _variable){
        if (!_item.zeroBased)
        {
            _variable--;
        }
        // When not zero-based, a value of 1 maps to index 0. Indices are truncated and clamped to
        // the array, so with three chances a value of 5 reads index 2 and -1 reads index 0.
        int _index = Mathf.Clamp((int)_variable, 0, _item.chances.Length - 1);
        return _item.chances[_index];
    }


}

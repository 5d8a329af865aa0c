/*
 * Fixed-chance table in which chances[i] is the weight of itemList[i], and draws never reduce any
 * chance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FixedLootTable : GenericLootTable<GenericLootInfo>
{
    public List<float> chances;

    protected override void ReduceChance(GenericLootInfo _item)
    {
        return;
    }

    public override float CalculateFinalChance(GenericLootInfo _item, float _variable = -1)
    {
        return chances[itemList.IndexOf(_item)];
    }
}

/*
 * Abstract base for equipment tables. It scores each equipment candidate by the distance between
 * its loot level and the requested level, mapped through the shared curve. Subclasses supply the
 * candidate list.
 */
using UnityEngine;

public abstract class AutoEquipableLootTable : AutoDynamicLootTable<EquipableItemPrefab>
{

    public override bool Evaluate(EquipableItemPrefab _item, float _variable)
    {
        AutoDynamicLootItem lootInfo = _item.GetComponent<AutoDynamicLootItem>();

        // Equipment reads its level from equipmentInfo rather than from an item definition.
        float itemLootMetalevel = _item.equipmentInfo.lootMetalevel;

        float varDiff = itemLootMetalevel - _variable;

        float lerpValue;

        if (varDiff > 0f)
        {
            lerpValue = varDiff / upperCurveClamp;
        }
        else
        {
            lerpValue = varDiff / lowerCurveClamp;
        }

        lerpValue = Mathf.Clamp(lerpValue, generalCurve.curve.keys[0].time, generalCurve.curve.keys[generalCurve.curve.length - 1].time);

        float normalized = generalCurve.curve.Evaluate(lerpValue);
        lootInfo.finalChance = normalized * lootInfo.baseLootWeight;

        return normalized > 0;
    }
}

/*
 * Restricts a passive to fighters whose right-hand weapon has the subtype set in applyForSubtype.
 * It checks live equipment in combat and stored item data in the city.
 */
using UnityEngine;

public class WeaponSpecializationPassiveAction : PassiveActionController
{
    public EquipableSubType applyForSubtype;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
    }

    public override bool CanApplyActionForCombat(AbstractFighter _fighter)
    {
        EquipableItem item = _fighter.Equipment.GetItem(SlotType.RightWeapon);
        bool canApply = false;

        // With no weapon in that slot the passive does not apply.
        if (item != null)
        {
            EquipableSubType subtype = _fighter.Equipment.GetItem(SlotType.RightWeapon).itemPrefab.equipmentInfo.subType;
            canApply = CommonCanApplyAction(subtype);
        }

        return canApply;
    }

    public override bool CanApplyActionForCity(FighterData _fighter)
    {
        bool canApply = false;

        EquipableItemData item = _fighter.GetItem(SlotType.RightWeapon);

        if (item != null)
        {
            // City data holds only a path, so the subtype is read from the item prefab that the
            // path resolves to.
            EquipableItemPrefab prefab = GFFEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath);

            EquipableSubType subtype = prefab.equipmentInfo.subType;
            canApply = CommonCanApplyAction(subtype);
        }

        return canApply;
    }

    private bool CommonCanApplyAction(EquipableSubType _subtype)
    {
        bool canApply = false;
        if (_subtype == applyForSubtype)
        {
            canApply = true;
        }

        return canApply;
    }
}

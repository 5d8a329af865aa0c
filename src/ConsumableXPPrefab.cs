/*
 * Applies an XP consumable to a fighter. CopyInfo wraps the incoming definition in a ConsumableXP,
 * and CanBeUsed returns ERROR_XP or null as a gate. UseConsumable grants the consumable's value as
 * experience, capped when the fighter is at the final level. It then records the achievement,
 * sends the tracking event and raises the used event.
 */
using UnityEngine;

public class ConsumableXPPrefab : ConsumableItemPrefab {

    public const string ERROR_XP = "ERROR_XP";

    public ConsumableXP consumableDef;

    public override void CopyInfo (GenericItemDefinition _info) {
        // The cast throws InvalidCastException if the definition passed in is not a
        // ConsumableItemDefinition.
        consumableDef = new ConsumableXP((ConsumableItemDefinition)_info);
    }

    public override GenericItemDefinition GetItemDefinition () {
        return consumableDef;
    }

    public override ConsumableItemDefinition GetConsumableItemDefinition () {
        return consumableDef;
    }

    public override void UseConsumable (CityFighter _fighter) {
        // The float value is truncated toward zero, so 149.9 becomes 149 XP.
        int expToAdd = (int)consumableDef.value;
        int neededXPtoNextLevel = _fighter.Data.GetNeededExpToNextLevel();
        int relativeXPToNextLevel = _fighter.Data.GetRelativeExpToNextLevel();
        // This is the gap between the two level figures and serves as the cap. For example, 500 -
        // 200 gives 300, so at the final level a 450 XP item grants only 300.
        int relativeXPNeeded = relativeXPToNextLevel - neededXPtoNextLevel;
        if (_fighter.Data.IsFinalLevelReached() && relativeXPNeeded < expToAdd) {
            expToAdd = relativeXPNeeded;
        }
        FighterManager.Instance.AddExp (_fighter.Data, expToAdd, true);
        AchievementConsumables.AddConsumable (ConsumableType.XP);
        EventTracker.Instance.ItemActioned ("FighterWindow", infoPrefabPath, consumableDef.type.ToString ());
        TriggerUsedEvent (consumableDef.type, _fighter);
    }

    public override string CanBeUsed(CityFighter _fighter) {
        string error = null;
        int actualXP = _fighter.Data.GetNeededExpToNextLevel();
        int relativeXP = _fighter.Data.GetRelativeExpToNextLevel();
        int relativeNeededXP = relativeXP - actualXP;
        // Below max level, a fighter at the final level is blocked only when the gap is zero or
        // negative. An error of null means the item may be used.
        if (_fighter.Data.IsMaxLevelReached() || ((_fighter.Data.IsFinalLevelReached()) && relativeNeededXP <= 0)) {
            error = ERROR_XP;
        }
        return error;
    }


}

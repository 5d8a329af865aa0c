/// <summary>
/// A match restriction that asks for a given quantity of fighters of one type, or of any type when
/// fighterType is ALL. GetFightersTypeDiff counts the fighters returned by CombatManager's
/// GetFighters(true), adds the fighter currently being placed if it matches, and returns how many
/// are still missing, never below zero. IsMeetingRestriction reports true while that count is above
/// zero. After Initialize subscribes to the placement and removal events, each player-side change
/// calls Refresh.
/// </summary>
[System.Serializable]
public class FighterClassRestrictionsSV : MatchRestrictionSerializedValues
{
    public FighterTypes fighterType;
    public int quantity;

    public static FighterClassRestrictionsSV CreateRestriction(FighterTypes _fighter, int _quantity)
    {
        FighterClassRestrictionsSV restriction = new FighterClassRestrictionsSV();
        restriction.quantity = _quantity;
        restriction.fighterType = _fighter;
        return restriction;
    }

    /// <summary>
    /// Until this runs, placements and removals do not trigger Refresh.
    /// </summary>
    public override void Initialize()
    {
        CombatManager.Instance.placeFighterState.OnFighterPlaced += CombatManager_Instance_placeFighterState_OnFighterPlaced;
        CombatManager.Instance.OnFighterRemoved += HandleOnFighterRemoved;
    }

    public override bool IsMeetingRestriction()
    {
        int missingFightersCount = GetFightersTypeDiff();
        return missingFightersCount > 0;
    }

    /// <summary>
    /// Example: quantity 3, two matching fighters on the field and a matching one being placed
    /// gives 3 - 3 = 0; with four matching fighters the result of -1 is clamped to 0.
    /// </summary>
    public int GetFightersTypeDiff()
    {
        bool isPlacingFighter = CombatManager.Instance.placeFighterState.FighterBeingPlaced != null;
        var fighters = CombatManager.Instance.GetFighters(true);
        int counter = 0;
        if (fighterType == FighterTypes.ALL)
        {
            counter = fighters.Length;
        }
        else
        {
            for (int i = 0; i < fighters.Length; i++)
            {
                if (fighters[i].type == fighterType)
                {
                    counter++;
                }
            }
        }

        // The fighter still being placed is counted as well, so the result already reflects the
        // placement in progress.
        if (isPlacingFighter)
        {
            if (CombatManager.Instance.placeFighterState.FighterBeingPlaced.type == fighterType
                || fighterType == FighterTypes.ALL)
            {
                counter++;
            }
        }

        int missingFighterQuantity = quantity - counter;
        return UnityEngine.Mathf.Clamp(missingFighterQuantity, 0, int.MaxValue);
    }

    /// <summary>
    /// Enemy placements are ignored; only player placements refresh the restriction.
    /// </summary>
    private void CombatManager_Instance_placeFighterState_OnFighterPlaced(FighterData _fighter, bool _isPlayer)
    {
        if (_isPlayer)
        {
            Refresh();
        }
    }

    private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        if (_isPlayer)
        {
            Refresh();
        }
    }

    void HandleOnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        if (_isPlayer)
        {
            Refresh();
        }
    }
}

/*
 * Caravan building whose travel distance per level is read from travelDistanceLevels, where level
 * 1 maps to index 0.
 */
using UnityEngine;

public class Caravan : Building {
    
    public int[] travelDistanceLevels;

	public Caravan() { }

	public int GetTravelDistance(int _level) {
        // Out-of-range levels yield 0.
        if (_level >= travelDistanceLevels.Length || _level < 0)
        {
            return 0;
        }
        return travelDistanceLevels[_level];
	}

    public int GetTravelDistance() {
        return GetTravelDistance(GetLevel()-1);
    }
}

/*
 * Supplies the sculptor's level-dependent limits on statues and looks up statue definitions by orb
 * color and size; the level tables are indexed by building level minus one.
 */
using UnityEngine;
using LoadingScreenUtils;

public class Sculptor : Building
{
	public OrbsDefinition orbsDefition;

	public int[] maxStatuesAllowed;

	public SculptorStatue[] statues;

	public int[] maxColorStatuesAtLevel;

	public int GetMaxStatues (int _level)
	{
		if (_level >= maxStatuesAllowed.Length || _level < 0) {
			return 0;
		}
		return maxStatuesAllowed [_level];
	}

	public int GetMaxColorStatues ()
	{
		int sculptorLevel = GetLevel () - 1;
		// Levels past the end of the table reuse its last entry, so with three entries a
		// level-five sculptor reads index 2.
		if (sculptorLevel < maxColorStatuesAtLevel.Length)
			return maxColorStatuesAtLevel [sculptorLevel];
		else {
			int last = maxColorStatuesAtLevel.Length - 1;
			sculptorLevel = last;
			return maxColorStatuesAtLevel [sculptorLevel];
		}
	}

	public int GetMaxStatues ()
	{
		return GetMaxStatues (GetLevel () - 1);
	}

	public SculptorStatue GetStatue (OrbManager.OrbColor _color, OrbManager.OrbSize _size)
	{
		SculptorStatue statueForOrbs = null;
		// Returns the first statue whose color and size both match, or null when none does.
		foreach (SculptorStatue statue in statues) {
			if (statue.orbColor == _color && statue.orbSize == _size) {
				statueForOrbs = statue;
				break;
			}
		}
		return statueForOrbs;
	}
}

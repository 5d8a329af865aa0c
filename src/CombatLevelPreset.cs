/*
 * ScriptableObject listing fighter placements for a combat level, with a check that the placements
 * fit a trap layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatLevelPreset : ScriptableObject
{
	[System.Serializable]
	public class FighterPosition
	{
		public FighterPresetSO fighterPreset;

		public FighterTypes type;

		public Vector3 position;

		public Quaternion orientation;

		public bool isBoss;

		[Range(1f, 2f)]
		public float fighterScale = 1f;

		public ActiveSkillSO.ActiveSkillSOSerializable[] activeSkills;

		public PassiveSkillSO.PassiveSkillSOSerializable[] passiveSkills;

		public SkinConfigScriptableObject skinColorConfigOverride;

		public string nameOverride;
	}

	public bool randomPositions;

	public List<FighterPosition> fighterPositions = new List<FighterPosition>();

	/// <summary>
	/// Returns true for a null preset, random positions, a null trap preset or no positions.
	/// Otherwise every position must be at least 1.5 units from every trap and within 1.5 of some
	/// safe cell. For example, a fighter 1.0 from a trap, or 2.0 from the nearest safe cell, gives
	/// false. Scanning stops at the first failing position.
	/// </summary>
	public static bool CheckCompatibility(CombatLevelPreset _combatPreset, ScenarioTrapPreset _trapPreset)
	{
		if (_combatPreset == null)
		{
			return true;
		}
		if (_combatPreset.randomPositions)
		{
			return true;
		}
		bool compatible = true;
		foreach (FighterPosition fighterPosition in _combatPreset.fighterPositions)
		{
			if (!(_trapPreset != null))
			{
				continue;
			}
			foreach (ScenarioTrapPreset.TrapConfig scenarioTrap in _trapPreset.scenarioTraps)
			{
				if ((fighterPosition.position - scenarioTrap.position).magnitude < 1.5f)
				{
					compatible = false;
					break;
				}
			}
			if (compatible)
			{
				bool nearSafeCell = false;
				foreach (ScenarioTrapPreset.TrapSafeCell safeCell in _trapPreset.safeCellList)
				{
					if ((fighterPosition.position - safeCell.position).magnitude < 1.5f)
					{
						nearSafeCell = true;
						break;
					}
				}
				compatible &= nearSafeCell;
			}
			if (!compatible)
			{
				break;
			}
		}
		return compatible;
	}
}

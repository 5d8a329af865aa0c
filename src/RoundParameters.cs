/*
 * Serializable per-round settings: extra fixed-reward loot, enemy preset, and a power multiplier
 * that defaults to 1.
 */
using System;

using UnityEngine;
[Serializable]
public class RoundParameters
{
	public int extraLootForFixedRewards;

	public CombatLevelPreset enemiesPreset;
	public float powerTweakModifier = 1;
}

/*
 * Concrete CombatModule that adds nothing, so it keeps the base Initialize behaviour.
 */
using UnityEngine;

public class DefaultCombatModule : CombatModule
{
	
}

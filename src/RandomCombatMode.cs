/*
 * Declares an empty multiplayer combat mode and a random one holding an enemy preset and trap
 * presets, one picked at random.
 */
using UnityEngine;

public class MultiplayerCombatMode : CombatModeSO
{
}

public class RandomCombatMode : CombatModeSO
{
    public CombatLevelPreset enemiesPreset;
    public ScenarioTrapPreset[] trapsPresets;

    public ScenarioTrapPreset GetRandomTrapPreset(out int _index)
    {
        ScenarioTrapPreset preset = null;
        _index = -1;
        if (trapsPresets != null && trapsPresets.Length > 0)
        {
            // With int arguments the upper bound is excluded, giving 0..Length-1.
            _index = Random.Range(0, trapsPresets.Length);
            preset = trapsPresets[_index];
        }
        return preset;
    }
}

using UnityEngine;

/// <summary>
/// This class is the model related to this mission, this class is shared between all missions in the game so be careful if you have to delete, insert, update any info it must not affect other missions.
/// </summary>
public class DefaultCombatMode : CombatModeSO
{
    /// <summary>
    /// CopyMission replaces both presets from the parsed mission when the mode is default.
    /// </summary>
    public CombatLevelPreset enemiesPreset;
    public ScenarioTrapPreset trapsPreset;
}

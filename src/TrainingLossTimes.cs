/*
 * Gives a training loss time by interpolating between the min and max times stored for a meta
 * level.
 */
using UnityEngine;

public class TrainingLossTimes : ScriptableObject
{
    public MinMaxTimeBundle[] times;

    [System.Serializable]
    public class MinMaxTimeBundle
    {
        public float minTime;
        public float maxTime;
    }

    public float GetLossTime(int _metalevel, float _trainingLevel)
    {
        // _metalevel indexes times directly, so it must lie within the array.
        float minTime = times[_metalevel].minTime;
        float maxTime = times[_metalevel].maxTime;
        // With min 10, max 30, a training level of 5 and maxTraining 10, the fraction is 0.5 and
        // the result is 20. Mathf.Lerp clamps fractions outside 0 to 1.
        float lerpValue = _trainingLevel / FighterManager.Instance.maxTraining;
        
        return Mathf.Lerp(minTime, maxTime, lerpValue);
    }
}

/*
 * Returns a multiplier from a serialized table by index, clamping out-of-range indices, so index 7
 * on three entries reads the last one.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StackTable", menuName = "Table/StackTable")]
public class StackSkillMultiplicatorTable : ScriptableObject
{
    [SerializeField]
    private float[] multiplicatorStack;

    public float GetMultiplicator(int _index)
    {
        int idx = Mathf.Clamp(_index, 0, multiplicatorStack.Length - 1);
        return multiplicatorStack[idx];
    }
}

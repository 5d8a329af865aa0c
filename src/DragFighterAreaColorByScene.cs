/*
 * Holds only a public OriginalColor value that can be set per instance.
 */
using UnityEngine;
using RangeAttribute = UnityEngine.RangeAttribute;

public class DragFighterAreaColorByScene : MonoBehaviour
{
    public Color OriginalColor;
}

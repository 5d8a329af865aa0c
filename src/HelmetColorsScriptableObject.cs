/*
 * Asset holding four helmet colors, created from the ScriptableObjects menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HelmetColors", menuName = "ScriptableObjects/HelmetColors")]
public class HelmetColorsScriptableObject : ScriptableObject
{
    public Color color1;
    public Color color2;
    public Color color3;
    public Color color4;
}

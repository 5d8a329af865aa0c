/*
 * Holds a texture and the material swap groups for snow, with no behavior.
 */
using UnityEngine;

public class CitySkin : MonoBehaviour
{
    public Texture2D texture1;
    public CityMaterialSwapGroup[] snowSwapGroups;
}

/*
 * Switches the attached Light to cast no shadows as soon as it wakes.
 */
using UnityEngine;

public class AndroiWorldMapLightsDisabled : MonoBehaviour
{
    private Light realTimeLigth;

    public void Awake()
    {
        realTimeLigth = GetComponent<Light>();
        realTimeLigth.shadows = LightShadows.None;
    }
}

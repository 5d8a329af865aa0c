/*
 * On Awake, sets the assigned skybox material and makes the given cubemap the scene's custom
 * reflection source.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SkyboxConfigurator : MonoBehaviour
{
    public Material gladiatorsSkyboxMaterial;

    public Cubemap reflectionCube;

    void Awake()
    {
        RenderSettings.skybox = gladiatorsSkyboxMaterial;
        RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
        RenderSettings.customReflection = reflectionCube;
    }
}

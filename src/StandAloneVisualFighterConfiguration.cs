/*
 * Skins this fighter at Start: with fixedConfig assigned its skin config is applied, otherwise a
 * random one is generated and applied, in both cases together with the head item. Children whose
 * names contain "Helmet" or "helmet" then get that config's four helmet colours.
 */
using UnityEngine;

public class StandAloneVisualFighterConfiguration : MonoBehaviour
{
    public SkinConfigScriptableObject fixedConfig;
    void Start()
    {
        UpdateFixedConfig();
    }

    private void UpdateFixedConfig()
    {
        if (fixedConfig != null)
        {
            GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig( fixedConfig.skinConfig, GetComponent<FighterEquipment>().GetItem(SlotType.Head ));
            CheckForHelemtTint(fixedConfig.skinConfig);
        }
        else
        {

            SkinManager.SkinConfig _config = GetComponent<FighterVisualAspectConfigurator>().GenerateRandomSkinConfig();
            GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig(_config,GetComponent<FighterEquipment>().GetItem(SlotType.Head ));

            CheckForHelemtTint(_config);
        }

    }

    /// <summary>
    /// GetComponentsInChildren includes this object itself, and the match is case-sensitive:
    /// "HelmetMesh" and "iron_helmet" match but "HELMET" does not.
    /// </summary>
    private void CheckForHelemtTint(SkinManager.SkinConfig _skinconfig)
    {
        Transform[] _children = GetComponentsInChildren<Transform>();

        foreach(Transform child  in _children)
        {
            if (child.name.Contains("Helmet") || child.name.Contains("helmet"))
            {
                Renderer chidlRenderer = child.gameObject.GetComponent<Renderer>();
                if(chidlRenderer !=null)
                {
                    // Reading .material gives each helmet renderer its own material instance.
                    Material mat = chidlRenderer.material;
                    mat.SetColor("_Color1", _skinconfig.helmetColor1);
                    mat.SetColor("_Color2", _skinconfig.helmetColor2);
                    mat.SetColor("_Color3", _skinconfig.helmetColor3);
                    mat.SetColor("_Color4", _skinconfig.helmetColor4);
                }
            }
        }
    }

    
}

/*
 * On start, gives the fighter a skin: the assigned fixed configuration if one is set, otherwise a
 * randomly generated one, applied in both cases together with the item in the head slot.
 */
using UnityEngine;

public class GladitorSkinConfigForMarketing : MonoBehaviour
{
    public SkinConfigScriptableObject fixedConfig;

    void Start()
    {
        if (fixedConfig != null)
        {
            this.gameObject.GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig(fixedConfig.skinConfig, this.gameObject.GetComponent<FighterEquipment>().GetItem(SlotType.Head));
        }
        else
        {
            SkinManager.SkinConfig skinConfig = this.gameObject.GetComponent<FighterVisualAspectConfigurator>().GenerateRandomSkinConfig();
            this.gameObject.GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig(skinConfig, this.gameObject.GetComponent<FighterEquipment>().GetItem(SlotType.Head));
        }
    }
}

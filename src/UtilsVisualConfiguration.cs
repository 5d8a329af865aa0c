using UnityEngine;

/// <summary>
/// Contains the list of renderer to turn a UTIL GameObject into a skin UTIL.
/// </summary>
public class UtilsVisualConfiguration : MonoBehaviour
{
    /// <summary> Main renderers. </summary>
    public Renderer[] mainRenderers;
    /// <summary> Gem renderers. </summary>
    public Renderer[] gemsRenderers;
    /// <summary> Secondary renderers used for decoration of the skins. </summary>
    public Renderer[] secondaryRenderers;

    /// <summary> Configure the utils Skin for this GameObject. </summary>
    public void ConfigureSkin(GFFEquipableItemManager.SkinTypeMaterialForUtils _skinInfo)
    {
        if (mainRenderers != null)
        {
            for (int i = 0; i < mainRenderers.Length; i++)
            {
                AssginMaterial(mainRenderers[i], _skinInfo.mainMaterial);
            }
        }

        if (secondaryRenderers != null)
        {
            for (int i = 0; i < secondaryRenderers.Length; i++)
            {
                AssginMaterial(secondaryRenderers[i], _skinInfo.secondaryMaterial);
            }
        }

        if (gemsRenderers != null)
        {
            for (int i = 0; i < gemsRenderers.Length; i++)
            {
                AssginMaterial(gemsRenderers[i], _skinInfo.gemMaterial);
            }
        }
    }

    private void AssginMaterial(Renderer _renderer, Material _materialReference)
    {
        if (_renderer != null)
        {
            // This copy keeps the renderer's own textures before the skin's properties overwrite
            // them. It is destroyed afterwards to avoid leaking the temporary material.
            Material copyFromOldpositions = new Material(_renderer.material);
            // Renderer.material makes this renderer's own instance, so other objects that share
            // the material are not changed.
            Material newMaterial = _renderer.material;
            newMaterial.CopyPropertiesFromMaterial(_materialReference);
            // Only the main, MOSE and normal textures are kept from the item. Every other property
            // comes from the skin material.
            newMaterial.SetTexture("_MainTex", copyFromOldpositions.GetTexture("_MainTex"));
            newMaterial.SetTexture("_MOSE", copyFromOldpositions.GetTexture("_MOSE"));
            newMaterial.SetTexture("_BumpMap", copyFromOldpositions.GetTexture("_BumpMap"));


            Destroy(copyFromOldpositions);
        }
    }
}

/*
 * Builds and applies a fighter's look. It rolls random skin configs, or picks fixed or premium
 * presets with a fallback order of premium, then fixed, then random. ApplySkinConfig instantiates
 * beard, hair and eyebrow prefabs under this transform, combines meshes, and then passes the
 * resulting materials and textures to SkinManager. The skinConfig field is shared state that both
 * generating and applying overwrite. originalMaterial is kept so OnDestroy can release it.
 */
using System;
using UnityEngine;

public class FighterVisualAspectConfigurator : MonoBehaviour
{
    /// <summary>
    /// Only works in the editor
    /// </summary>
    [Tooltip("Only works in the editor")]
    public bool keepOriginalTexture = false;
    private const string DEFAULT_POSE_NAME = "ThumbnailPose";
    /// <summary>
    /// Prefix for prefab loads in LoadInstanitateAndParent. For example, a beard name "B1" resolves
    /// to "Fighters/Visual/B1".
    /// </summary>
    private const string DEFAULT_MISC_ROUTE = "Fighters/Visual/";
    /// <summary>
    /// Prefix shared by the mask, tattoo and diffuse texture loads.
    /// </summary>
    private const string DEFAULT_TEXTURE_PATH = "Fighters Texures/";
    private Texture originalTexture;

    /// <summary>
    /// Must be non-empty. Random.Range(0, 0) returns 0, so an empty array throws
    /// IndexOutOfRangeException when a random config is generated.
    /// </summary>
    public SkinHSLScriptableObject[] possibleSkinHSLColors;
    [Tooltip("Chances of having beard when random is roll")]
    [Range(0f, 1f)]
    public float beardChance = 0.5f;
    /// <summary>
    /// Must be non-empty whenever beardChance is above 0, for the same indexing reason.
    /// </summary>
    public string[] beards;
    [Tooltip("Chances of having hair when random is roll")]
    [Range(0f, 1f)]
    public float hairChance = 0.5f;
    public string[] hairs;
    public string maskTexture;
    public string customizationDiffuseTextureResourcesPath;
    [Tooltip("Chances of tatoos when random is roll")]
    [Range(0f, 1f)]
    public float tattooChances = 0.5f;
    /// <summary>
    /// Indexed on every random generation, regardless of tattooChances, so it must be non-empty.
    /// </summary>
    public string[] tattooTextures;
    /// <summary>
    /// Used as the beardName when no beard is rolled. It is also loaded separately in
    /// ApplySkinConfig when no beard material results.
    /// </summary>
    public string eyebrows;
    public Color[] baseColorsForRandom;
    public Color[] baseColorForRandomHair;
    public SkinConfigScriptableObject[] fixedSkinConfigs;
    public SkinConfigScriptableObject[] premiumSkinConfigs;
    /// <summary>
    /// Overwritten by GenerateRandomSkinConfig and by ApplySkinConfig. ApplySkinConfig also passes
    /// it by ref to SkinManager.
    /// </summary>
    private SkinManager.SkinConfig skinConfig;
    /// <summary>
    /// Taken from Renderer.material, which gives the renderer its own material instance. OnDestroy
    /// destroys that instance and its main texture.
    /// </summary>
    private Material originalMaterial;

    public Avatar avatar;

    public SkinManager.SkinConfig GenerateRandomSkinConfig()
    {
        this.skinConfig = new SkinManager.SkinConfig();
        // Random.Range(0f, 1f) includes both ends, so a chance of 0 never passes because 0 < 0 is
        // false.
        if (UnityEngine.Random.Range(0f, 1f) < this.beardChance)
        {
            this.skinConfig.beardName = this.GetRandomBeardPath();
        }
        else
        {
            // Eyebrows occupy the beard slot, so a config never has both a beard and a separate
            // eyebrows entry here.
            this.skinConfig.beardName = this.eyebrows;
        }
        if (UnityEngine.Random.Range(0f, 1f) < this.hairChance)
        {
            this.skinConfig.hairName = this.GetRandomHairPath();
        }
        // A tattoo name is always picked. The chance roll below only decides detailIndex.
        this.skinConfig.tattooName = this.tattooTextures[UnityEngine.Random.Range(0, this.tattooTextures.Length)];
        if (UnityEngine.Random.Range(0f, 1f) < this.tattooChances)
        {
            // The integer Range excludes its maximum, so this gives 1 to 4. A failed roll gives 0.
            this.skinConfig.detailIndex = UnityEngine.Random.Range(1, 5);
        }
        else
        {
            this.skinConfig.detailIndex = 0;
        }
        // Writes the HSL color into the config created above. It must run after that config is
        // created and before SkinManager receives the config by ref.
        this.ChooseRandomSkinHSLColor();
        SkinManager.Instance.CreateRandomSkinConfig(ref this.skinConfig, this.tattooChances, this.baseColorsForRandom, this.baseColorForRandomHair);
        return this.skinConfig;
    }

    public SkinManager.SkinConfig RandomFixedSkinConfig()
    {
        // With no fixed presets, falls back to a freshly rolled random config.
        if (this.fixedSkinConfigs.Length == 0) return GenerateRandomSkinConfig();
        return this.fixedSkinConfigs[UnityEngine.Random.Range(0, this.fixedSkinConfigs.Length)].skinConfig;
    }

    public SkinManager.SkinConfig RandomPremiumSkinConfig()
    {
        // Falls back first to fixed presets, and from there possibly to a random config.
        if(this.premiumSkinConfigs.Length == 0) return RandomFixedSkinConfig();
        return this.premiumSkinConfigs[UnityEngine.Random.Range(0, this.premiumSkinConfigs.Length)].skinConfig;
    }

    public void ApplySkinConfig(SkinManager.SkinConfig _config, EquipableItem _helmet)
    {
        this.skinConfig = new SkinManager.SkinConfig();
        this.skinConfig = _config;

        // to separate the data in the scriptableobject with the real changes
        if (_config.skinHSLScriptableObject != null)
        {
            this.skinConfig.SaveHSLConfig(_config.skinHSLScriptableObject);
        }

        Material content = null;
        Material material = null;
        Material material2 = null;
        // The variable named content holds the beard material. When beardName holds the eyebrows
        // name, it holds the eyebrows material instead.
        content = this.LoadInstanitateAndParent(this.skinConfig.beardName);
        material = this.LoadInstanitateAndParent(this.skinConfig.hairName);

        // Loads eyebrows separately only when no beard material was produced, either because
        // beardName was empty or because its prefab is missing.
        if (content == null)
        {
            material2 = this.LoadInstanitateAndParent(this.eyebrows);
        }
        // Runs after the prefabs are parented here. GetOriginalMaterial then searches the
        // renderers as they are after combining.
        base.GetComponent<SkinnedMeshCombiner>().Combine(true);
        this.originalMaterial = this.GetOriginalMaterial();
        // Mask and tattoo textures are loaded fresh from Resources on each apply. The tattoo comes
        // from _config.tattooName.
        SkinManager.Instance.ConfigureSkin(this.originalMaterial, material, content, material2, _helmet, this.LoadMaskTexture(), this.LoadTattooTexture(_config.tattooName), ref this.skinConfig, null);
    }

    public void ApplyHelmetSkinConfig(SkinManager.SkinConfig _config, EquipableItem _helmet)
    {
        Material content = null;
        Material material = null;
        Material material2 = null;

        // Uses the first SkinnedMeshRenderer found in children. Materials whose names match none
        // of the three substrings are ignored.
        SkinnedMeshRenderer skinMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

        foreach (Material newMat in skinMeshRenderer.materials)
        {
            // Matching is by substring in this order. A later material that matches the same slot
            // overwrites the earlier one, and any slot with no match stays null.
            if (newMat.name.Contains("Hair"))
            {
                material = newMat;
            }
            else if (newMat.name.Contains("Beard"))
            {
                content = newMat;
            }
            else if (newMat.name.Contains("Eyebrows"))
            {
                material2 = newMat;
            }
        }
        SkinManager.Instance.ConfigureHelmetAndHair(material, content, material2, _helmet, _config);
    }

    private Material LoadInstanitateAndParent(string _objectToLoad)
    {
        // Empty or null names mean "no part", which ApplySkinConfig treats as an absent material.
        if( string.IsNullOrEmpty(_objectToLoad) )
        {
            return null;
        }

        string path = string.Format("{0}{1}", DEFAULT_MISC_ROUTE, _objectToLoad);
        GameObject original = Resources.Load<GameObject>(path);

        if (original == null)
        {
            return null;
        }

        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original);
        // Resetting the name removes the "(Clone)" suffix that Instantiate adds.
        gameObject.name = original.name;
        // Parenting and then zeroing local position and rotation puts the part at this fighter's
        // origin.
        gameObject.transform.parent = base.transform;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        // Throws if the prefab has no SkinnedMeshRenderer. The .material accessor returns an
        // instance owned by the new renderer.
        return gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material;
    }

    public Texture LoadMaskTexture()
    {
        // Returns null when no texture exists at the prefix plus maskTexture.
        Texture texture = Resources.Load<Texture>(string.Format("{0}{1}", DEFAULT_TEXTURE_PATH, this.maskTexture));
        if (texture == null)
        {
        }
        return texture;
    }

    public Texture LoadTattooTexture(string _name)
    {
        // No tattoo name yields a null texture instead of a Resources lookup.
        if(string.IsNullOrEmpty(_name))
        {
            return null;
        }

        Texture texture = Resources.Load<Texture>(string.Format("{0}{1}", DEFAULT_TEXTURE_PATH, _name));
        if (texture == null)
        {
        }
        return texture;
    }

    public Texture LoadDiffuseTexture()
    {
        string path = string.Format("{0}{1}", DEFAULT_TEXTURE_PATH, this.customizationDiffuseTextureResourcesPath);
        Texture texture = Resources.Load<Texture>(path);
        if (texture == null)
        {
        }
        return texture;
    }

    private string GetRandomBeardPath()
    {
        string result = string.Empty;
        // An empty beards array throws here, because Random.Range(0, 0) returns index 0.
        result = this.beards[UnityEngine.Random.Range(0, this.beards.Length)];
        return result;
    }

    private string GetRandomHairPath()
    {
        string result = string.Empty;
        // Same non-empty requirement as the beard list.
        result = this.hairs[UnityEngine.Random.Range(0, this.hairs.Length)];
        return result;
    }

    /// <summary>
    /// Search the original skin material inside the combatter model.
    /// </summary>
    /// <returns>Original skin material of the model</returns>
    private Material GetOriginalMaterial()
    {
        Material result = null;
        // Returns the material of the first renderer whose name contains "Skin". If there is none
        // it returns null, and OnDestroy then does nothing.
        SkinnedMeshRenderer[] componentsInChildren = base.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in componentsInChildren)
        {
            if (skinnedMeshRenderer.name.Contains("Skin"))
            {
                result = skinnedMeshRenderer.material;
                break;
            }
        }
        return result;
    }

    private void ChooseRandomSkinHSLColor()
    {
        // Picks one asset uniformly, and SaveHSLConfig writes its values into the shared
        // skinConfig.
        this.skinConfig.SaveHSLConfig(this.possibleSkinHSLColors[UnityEngine.Random.Range(0, this.possibleSkinHSLColors.Length)]);
    }

    private void OnDestroy()
    {
        if (this.originalMaterial != null)
        {
            // Destroys the main texture and the material instance after 0.1 seconds.
            Destroy(this.originalMaterial.GetTexture("_MainTex"), 0.1f);
            Destroy(this.originalMaterial, 0.1f);
        }
    }
}

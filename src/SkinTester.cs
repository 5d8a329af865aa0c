/*
 * Test component that swaps a cloned gladiator from input: Space builds a random skin, F or a left
 * click builds the fixed config, and H cycles test helmet colours. The original gladiator stays
 * hidden as the template, and each rebuild destroys the previous clone first. An optional
 * auto-update rebuilds from fixedConfig every fifth frame so edits to the asset show live, and
 * unused assets are unloaded every 200 frames.
 */
using UnityEngine;

public class SkinTester : MonoBehaviour
{
    /// <summary>
    /// Asset whose skinConfig drives fixed rebuilds and the helmet tint.
    /// </summary>
    public SkinConfigScriptableObject fixedConfig;

    /// <summary>
    /// Set after each fixed rebuild to the material of the child named "Skin"; with several matches
    /// the last one wins.
    /// </summary>
    [HideInInspector]
    public Material instantiatedSkinMaterial;

    public GameObject helmet;
    public HelmetColorsScriptableObject[] helmetColorToTest; 
    public GameObject originalGladiator;
    private GameObject currentGladiator;
    public bool enableFixedConfigAutoUpdate;

    /// <summary>
    /// Next index into helmetColorToTest; it wraps to 0 after the last entry.
    /// </summary>
    private int lastHelmetColor;
    void Update()
    {
       if(Input.GetKeyDown(KeyCode.Space))
       {
           ChangeRandomSkinConfig();
       }

       if(Input.GetKeyDown(KeyCode.F) || Input.GetMouseButtonDown(0))
       {
           ChangeFixedSkinConfig();
       }

       // Runs on frames 1, 6, 11 and so on.
       if(enableFixedConfigAutoUpdate && Time.frameCount % 5 == 1)
       {
           UpdateFixedConfig();
       }

        // periodically unload unused assets
        if (Time.frameCount % 200 == 1)
        {
            Resources.UnloadUnusedAssets();
        }

        if (Input.GetKeyDown(KeyCode.H))
       {
           // Reading Renderer.material gives this renderer its own material instance, so the
           // shared asset is not changed.
           Material mat = helmet.GetComponent<Renderer>().material;
           mat.SetColor("_Color1",helmetColorToTest[lastHelmetColor].color1);
           mat.SetColor("_Color2", helmetColorToTest[lastHelmetColor].color2);
           mat.SetColor("_Color3",helmetColorToTest[lastHelmetColor].color3 );
           mat.SetColor("_Color4",helmetColorToTest[lastHelmetColor].color4 );
           // With three test entries the index goes 0, 1, 2, 0.
           lastHelmetColor++;
           if (lastHelmetColor >= helmetColorToTest.Length)
               lastHelmetColor = 0;
       }

    }

    public void ChangeRandomSkinConfig()
    {
        // The template is hidden so only the clone is visible.
        originalGladiator.SetActive(false);

        // destroy current gladiator.
        Destroy(currentGladiator);

        // clone a new one.
        currentGladiator = Instantiate(originalGladiator, originalGladiator.transform.position, originalGladiator.transform.rotation);
        // The clone is copied from an inactive template, so it must be activated explicitly.
        currentGladiator.SetActive(true);

        SkinManager.SkinConfig _config = currentGladiator.GetComponent<FighterVisualAspectConfigurator>().GenerateRandomSkinConfig();
        currentGladiator.GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig( _config, currentGladiator.GetComponent<FighterEquipment>().GetItem(SlotType.Head ));

    }

    public void ChangeFixedSkinConfig()
    {
        UpdateFixedConfig();
    }

    private void UpdateFixedConfig()
    {
        originalGladiator.SetActive(false);
        SkinManager.SkinConfig temporary = new SkinManager.SkinConfig();
        temporary.Clone(fixedConfig.skinConfig);
        // destroy current gladiator.
        Destroy(currentGladiator);
        currentGladiator = null;
        currentGladiator = Instantiate(originalGladiator, originalGladiator.transform.position, originalGladiator.transform.rotation);
        currentGladiator.SetActive(true);
        // Applies fixedConfig's skin directly, together with the clone's head item.
        currentGladiator.GetComponent<FighterVisualAspectConfigurator>().ApplySkinConfig( fixedConfig.skinConfig, currentGladiator.GetComponent<FighterEquipment>().GetItem(SlotType.Head ));

        SkinnedMeshRenderer[] meshes = currentGladiator.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach(SkinnedMeshRenderer mesh in meshes)
        {
            if (mesh.name == "Skin")
            {
                instantiatedSkinMaterial = mesh.material;
            }
        }
        temporary = null;

        // The helmet is tinted with the config's four colours only when one is assigned.
        if (helmet != null)
        {
            Material mat = helmet.GetComponent<Renderer>().material;
            mat.SetColor("_Color1", fixedConfig.skinConfig.helmetColor1);
            mat.SetColor("_Color2", fixedConfig.skinConfig.helmetColor2);
            mat.SetColor("_Color3", fixedConfig.skinConfig.helmetColor3);
            mat.SetColor("_Color4", fixedConfig.skinConfig.helmetColor4);

        }
    }

   
}

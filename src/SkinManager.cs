/*
 * Builds each character's appearance: it picks random colors for the body masks, hair, beard and
 * helmet, then applies them to materials. SkinConfig holds the colors as the inspector edits them.
 * SavableSkinConfig mirrors it with Vector4 fields for JSON, copying either everything at once or
 * the masks and helmet first and the rest later behind a flag. ConfigureSkin hands the diffuse,
 * mask and tattoo textures to the SkinTextureGenerator on the same GameObject, which stores the
 * baked result in SkinConfig.skinTexture. It then puts that texture and a few values on the skin
 * material, and ConfigureHelmetAndHair swaps shaders and colors on hair, beard, eyebrows and
 * helmet.
 */
using UnityEngine;
using Gamelogic.Colors;

public class SkinManager : MonoBehaviour
{
    /// <summary>
    /// Hue, saturation and lightness inputs for the skin bake, defaulting to 0, 1, 1;
    /// SkinTextureGenerator sends them to _HueShiftSkin, _SatSkin and _LightSkin.
    /// </summary>
    [System.Serializable]
    public class SkinHSLConfig
    {
        public float skinHue = 0;
        public float skinSaturation = 1;
        public float skinLight = 1;

        /// <summary>
        /// Uses exact float equality, so 0.5 and 0.50001 count as different; a null argument
        /// throws.
        /// </summary>
        public bool IsTheSame(SkinHSLConfig other)
        {
            return (skinHue == other.skinHue) && (skinSaturation == other.skinSaturation) && (skinLight == other.skinLight);
        }
    }

    /// <summary>
    /// Full appearance of one character; mask, detail and skin HSL values feed the baked texture,
    /// while hair, beard and helmet colors go straight onto their materials.
    /// </summary>
    [System.Serializable]
    public class SkinConfig
    {
        /// <summary>
        /// The 1–1.4 clamp applies only in the inspector; ConfigureSkin passes the value unchanged
        /// to _SmoothnessModifier.
        /// </summary>
        [Range(1, 1.4f)]
        public float smoothnessModifier = 1;
        public SkinHSLScriptableObject skinHSLScriptableObject;

        public Color colorMask1;
        public Color colorMask2;
        public Color colorMask3;
        public Color colorMask4;
        public Color colorMask5;

        public Color colorDetail;
        public Color colorBandage;
        public int detailIndex = 0;

        public Color hairColor1;
        public Color hairColor2;
        public Color beardColor1;
        public Color beardColor2;

        public string hairName;
        public string beardName;
        public string tattooName;

        public Color helmetColor1;
        public Color helmetColor2;
        public Color helmetColor3;
        public Color helmetColor4;

        /// <summary>
        /// Filled by SaveHSLConfig and must be set before ConfigureSkin, because the texture
        /// generator reads its fields without a null check.
        /// </summary>
        [HideInInspector]
        public SkinHSLConfig skinHSLConfig;

        [HideInInspector]
        public RenderTexture skinTexture;

        public void SaveHSLConfig(SkinHSLScriptableObject _scriptableObject)
        {
            SaveHSLConfig(_scriptableObject.skinHSLConfig);
        }

        /// <summary>
        /// Copies the three values into this config's own instance, creating it on first use, so
        /// later edits to the source don't reach this config.
        /// </summary>
        public void SaveHSLConfig(SkinHSLConfig _skinConfig)
        {
            if (skinHSLConfig == null)
            {
                skinHSLConfig = new SkinHSLConfig();
            }
            skinHSLConfig.skinHue = _skinConfig.skinHue;
            skinHSLConfig.skinSaturation = _skinConfig.skinSaturation;
            skinHSLConfig.skinLight = _skinConfig.skinLight;
        }

        /// <summary>
        /// Copies every field except skinTexture, which keeps its value. SkinHSLConfig is a class,
        /// so the reference is shared, and a later SaveHSLConfig on either config changes both.
        /// </summary>
        public void Clone(SkinConfig _origin)
        {
            skinHSLScriptableObject = _origin.skinHSLScriptableObject;
            colorMask1 = _origin.colorMask1;
            colorMask2 = _origin.colorMask2;
            colorMask3 = _origin.colorMask3;
            colorMask4 = _origin.colorMask4;
            colorMask5 = _origin.colorMask5;

            colorDetail = _origin.colorDetail;
            colorBandage = _origin.colorBandage;
            detailIndex = _origin.detailIndex;

            hairColor1 = _origin.hairColor1;
            hairColor2 = _origin.hairColor2;
            beardColor1 = _origin.beardColor1;
            beardColor2 = _origin.beardColor2;

            hairName = _origin.hairName;
            beardName = _origin.beardName;
            tattooName = _origin.tattooName;
            skinHSLConfig = _origin.skinHSLConfig;
            smoothnessModifier = _origin.smoothnessModifier;

            helmetColor1 = _origin.helmetColor1;
            helmetColor2 = _origin.helmetColor2;
            helmetColor3 = _origin.helmetColor3;
            helmetColor4 = _origin.helmetColor4;
        }
    }

    /// <summary>
    /// JSON form of SkinConfig with colors stored as Vector4 (x, y, z, w = r, g, b, a). The
    /// scriptable object and render texture are skipped by JSON, so after loading they stay null
    /// until GetSavableSkinConfig or EndConfiguration sets them.
    /// </summary>
    public class SavableSkinConfig
    {
        [Newtonsoft.Json.JsonIgnore]
        public SkinHSLScriptableObject skinHSLScriptableObject;

        public Vector4 colorMask1;
        public Vector4 colorMask2;
        public Vector4 colorMask3;
        public Vector4 colorMask4;
        public Vector4 colorMask5;

        public Vector4 colorDetail;
        public Vector4 colorBandage;
        public int detailIndex = 0;

        public Vector4 hairColor1;
        public Vector4 hairColor2;
        public Vector4 beardColor1;
        public Vector4 beardColor2;

        public string hairName;
        public string beardName;
        public string tattooName;

        public Vector4 helmetColor1;
        public Vector4 helmetColor2;
        public Vector4 helmetColor3;
        public Vector4 helmetColor4;

        public float smoothnessModifier;
        public SkinHSLConfig skinHSLConfig;

        [Newtonsoft.Json.JsonIgnore]
        public RenderTexture skinTexture;

        public bool endConfigurationNeeded;

        /// <summary>
        /// Overwrites every field, clears the pending flag and returns this instance so the call
        /// can follow construction directly.
        /// </summary>
        public SavableSkinConfig GetSavableSkinConfig(SkinConfig _skinConfig)
        {
            skinHSLScriptableObject = _skinConfig.skinHSLScriptableObject;
            colorMask1 = ColorToVector4(_skinConfig.colorMask1);
            colorMask2 = ColorToVector4(_skinConfig.colorMask2);
            colorMask3 = ColorToVector4(_skinConfig.colorMask3);
            colorMask4 = ColorToVector4(_skinConfig.colorMask4);
            colorMask5 = ColorToVector4(_skinConfig.colorMask5);

            colorDetail = ColorToVector4(_skinConfig.colorDetail);
            colorBandage = ColorToVector4(_skinConfig.colorBandage);
            detailIndex = _skinConfig.detailIndex;

            hairColor1 = ColorToVector4(_skinConfig.hairColor1);
            hairColor2 = ColorToVector4(_skinConfig.hairColor2);
            beardColor1 = ColorToVector4(_skinConfig.beardColor1);
            beardColor2 = ColorToVector4(_skinConfig.beardColor2);

            hairName = _skinConfig.hairName;
            beardName = _skinConfig.beardName;
            tattooName = _skinConfig.tattooName;
            skinHSLConfig = _skinConfig.skinHSLConfig;

            helmetColor1 = ColorToVector4(_skinConfig.helmetColor1);
            helmetColor2 = ColorToVector4(_skinConfig.helmetColor2);
            helmetColor3 = ColorToVector4(_skinConfig.helmetColor3);
            helmetColor4 = ColorToVector4(_skinConfig.helmetColor4);

            smoothnessModifier = _skinConfig.smoothnessModifier;
            skinTexture = _skinConfig.skinTexture;

            endConfigurationNeeded = false;

            return this;
        }

        /// <summary>
        /// First half of a two-step copy, covering only the five masks, detail, bandage and helmet
        /// colors; detailIndex, hair, beard, names, HSL values, smoothness and texture keep their
        /// old values until EndConfiguration.
        /// </summary>
        public void PartialConfiguration(SkinConfig _skinConfig)
        {
            colorMask1 = ColorToVector4(_skinConfig.colorMask1);
            colorMask2 = ColorToVector4(_skinConfig.colorMask2);
            colorMask3 = ColorToVector4(_skinConfig.colorMask3);
            colorMask4 = ColorToVector4(_skinConfig.colorMask4);
            colorMask5 = ColorToVector4(_skinConfig.colorMask5);

            colorDetail = ColorToVector4(_skinConfig.colorDetail);
            colorBandage = ColorToVector4(_skinConfig.colorBandage);

            helmetColor1 = ColorToVector4(_skinConfig.helmetColor1);
            helmetColor2 = ColorToVector4(_skinConfig.helmetColor2);
            helmetColor3 = ColorToVector4(_skinConfig.helmetColor3);
            helmetColor4 = ColorToVector4(_skinConfig.helmetColor4);
        }

        public void ToggleConfigurationNeeded()
        {
            endConfigurationNeeded = true;
        }

        /// <summary>
        /// Copies the fields PartialConfiguration skips, once per ToggleConfigurationNeeded; the
        /// flag is cleared first, so a repeat call without a new toggle returns at once.
        /// </summary>
        public void EndConfiguration(SkinConfig _skinConfig)
        {
            if (!endConfigurationNeeded)
            {
                return;
            }
            endConfigurationNeeded = false;

            skinHSLScriptableObject = _skinConfig.skinHSLScriptableObject;
            detailIndex = _skinConfig.detailIndex;

            hairColor1 = ColorToVector4(_skinConfig.hairColor1);
            hairColor2 = ColorToVector4(_skinConfig.hairColor2);
            beardColor1 = ColorToVector4(_skinConfig.beardColor1);
            beardColor2 = ColorToVector4(_skinConfig.beardColor2);

            hairName = _skinConfig.hairName;
            beardName = _skinConfig.beardName;
            tattooName = _skinConfig.tattooName;
            skinHSLConfig = _skinConfig.skinHSLConfig;
            smoothnessModifier = _skinConfig.smoothnessModifier;

            skinTexture = _skinConfig.skinTexture;
        }

        /// <summary>
        /// Builds a new SkinConfig; skinHSLConfig, the scriptable object and the texture are passed
        /// by reference, not duplicated.
        /// </summary>
        public SkinConfig GetSkinConfig()
        {
            SkinConfig skinConfig = new SkinConfig();

            skinConfig.skinHSLScriptableObject = skinHSLScriptableObject;
            skinConfig.colorMask1 = Vector4ToColor(colorMask1);
            skinConfig.colorMask2 = Vector4ToColor(colorMask2);
            skinConfig.colorMask3 = Vector4ToColor(colorMask3);
            skinConfig.colorMask4 = Vector4ToColor(colorMask4);
            skinConfig.colorMask5 = Vector4ToColor(colorMask5);

            skinConfig.colorDetail = Vector4ToColor(colorDetail);
            skinConfig.colorBandage = Vector4ToColor(colorBandage);
            skinConfig.detailIndex = detailIndex;

            skinConfig.hairColor1 = Vector4ToColor(hairColor1);
            skinConfig.hairColor2 = Vector4ToColor(hairColor2);
            skinConfig.beardColor1 = Vector4ToColor(beardColor1);
            skinConfig.beardColor2 = Vector4ToColor(beardColor2);

            skinConfig.hairName = hairName;
            skinConfig.beardName = beardName;
            skinConfig.tattooName = tattooName;
            skinConfig.skinHSLConfig = skinHSLConfig;

            skinConfig.helmetColor1 = Vector4ToColor(helmetColor1);
            skinConfig.helmetColor2 = Vector4ToColor(helmetColor2);
            skinConfig.helmetColor3 = Vector4ToColor(helmetColor3);
            skinConfig.helmetColor4 = Vector4ToColor(helmetColor4);

            skinConfig.smoothnessModifier = smoothnessModifier;
            skinConfig.skinTexture = skinTexture;

            return skinConfig;
        }

        private Vector4 ColorToVector4(Color _color)
        {
            return new Vector4(_color.r, _color.g, _color.b, _color.a);
        }

        private Color Vector4ToColor(Vector4 _vector)
        {
            return new Color(_vector.x, _vector.y, _vector.z, _vector.w);
        }
    }

    public PaletteGenerator colorPalleteTatoo;

    public bool testMask;
    public Color[] testMaskColors;

    private static SkinManager instance;
    /// <summary>
    /// Runs FindObjectOfType on every access. Only when the scene has no SkinManager is the prefab
    /// loaded from Resources, instantiated and renamed, and the result is null if that load fails.
    /// </summary>
    public static SkinManager Instance
    {
        get
        {
            instance = FindObjectOfType<SkinManager>();
            if (instance == null)
            {
                GameObject resource = Resources.Load("SkinManger") as GameObject;
                if (resource == null)
                {
                    return null;
                }
                instance = Instantiate(resource).GetComponent<SkinManager>();
                instance.name = "SkinManager";
            }
            return instance;
        }
    }

    //Angulos del círculo cromático de HSL usados entre máscaras
    public float mask3AngleOffset = 60;
    /// <summary>
    /// Hue distance in degrees from mask 1 to mask 2; ColorHSLOffset adds up to another tenth and
    /// may mirror it. Mask 4's offset below is measured from mask 2, not mask 1.
    /// </summary>
    public float mask2AngleOffset = 180;
    public float mask4AngleOffset = 60;

    public void ConfigureHelmetAndHair(Material _hair, Material _beard, Material _eyebrows, EquipableItem _helmet, SkinConfig _skinConfig)
    {
        Material helmetMaterial = null;
        HelmetBools helmetBools = null;
        if (_helmet != null)
        {
            helmetBools = _helmet.itemPrefab.GetComponent<HelmetBools>();
        }
        if (_helmet != null)
        {
            // Helmet hiding flags come from the prefab, but colors go only to NORMAL-skinned
            // helmets. Reading .material gives this renderer its own material instance, so other
            // objects sharing the asset keep their colors.
            if (_helmet.itemPrefab.equipmentInfo.skin == Skin.NORMAL)
            {
                if (_helmet.GetComponent<MeshRenderer>() != null)
                {
                    helmetMaterial = _helmet.GetComponent<MeshRenderer>().material;
                }
                else if (_helmet.GetComponent<SkinnedMeshRenderer>() != null)
                {
                    helmetMaterial = _helmet.GetComponent<SkinnedMeshRenderer>().material;
                }
            }
        }
        if (_hair != null)
        {
            if (helmetBools == null || !helmetBools.hideHair)
            {
                _hair.shader = Shader.Find("Reborn/Gladiators/Hair and Beard");
                _hair.SetColor("_Color1", _skinConfig.hairColor1);
                _hair.SetColor("_Color2", _skinConfig.hairColor2);
            }
            else
            {
                _hair.shader = Shader.Find("Unlit/HideObject");
            }
        }
        // Eyebrows are set before the beard block so that a visible beard can then hide them with
        // Unlit/HideObject. With no beard material, or a beard hidden by the helmet, the eyebrows
        // stay shown.
        if (_eyebrows != null)
        {
            _eyebrows.shader = Shader.Find("Reborn/Gladiators/Hair and Beard");
            _eyebrows.SetColor("_Color1", _skinConfig.beardColor1);
            _eyebrows.SetColor("_Color2", _skinConfig.beardColor1);
        }
        if (helmetBools == null || !helmetBools.hideBeard)
        {
            if (_beard != null)
            {
                _beard.shader = Shader.Find("Reborn/Gladiators/Hair and Beard");
                _beard.SetColor("_Color1", _skinConfig.beardColor1);
                _beard.SetColor("_Color2", _skinConfig.beardColor2);

                if (_eyebrows != null)
                {
                    _eyebrows.shader = Shader.Find("Unlit/HideObject");
                }
            }
        }
        else
        {
            if (_beard != null)
            {
                _beard.shader = Shader.Find("Unlit/HideObject");
            }
        }
        if (helmetMaterial != null)
        {
            helmetMaterial.SetColor("_Color1", _skinConfig.helmetColor1);
            helmetMaterial.SetColor("_Color2", _skinConfig.helmetColor2);
            helmetMaterial.SetColor("_Color3", _skinConfig.helmetColor3);
            helmetMaterial.SetColor("_Color4", _skinConfig.helmetColor4);
        }
    }

    /// <summary>
    /// Without _diffuse the source is the material's current _MainTex. If an earlier call already
    /// placed a RenderTexture there, the generator bakes back into that same texture.
    /// </summary>
    public void ConfigureSkin(Material _originalSkin, Material _hair, Material _beard, Material _eyebrows, EquipableItem _helmet, Texture _mask, Texture _tatoos, ref SkinConfig _skinConfig, Texture _diffuse = null)
    {
        SkinTextureGenerator skinTextureGenerator = GetComponent<SkinTextureGenerator>();
        Texture skinTexture = null;
        if (_diffuse == null)
        {
            skinTexture = _originalSkin.GetTexture("_MainTex");
        }
        else
        {
            skinTexture = _diffuse;
        }
        skinTextureGenerator.GetSkinTexture(skinTexture, _mask, _tatoos, ref _skinConfig);

        _originalSkin.mainTexture = _skinConfig.skinTexture;
        _originalSkin.SetFloat("_SmoothnessModifier", _skinConfig.smoothnessModifier);
        _originalSkin.SetColor("_ColorTattoo", _skinConfig.colorDetail);
        _originalSkin.SetColor("_ColorBandages", _skinConfig.colorBandage);

        ConfigureHelmetAndHair(_hair, _beard, _eyebrows, _helmet, _skinConfig);
    }

    /// <summary>
    /// Returns each asset's own SkinHSLConfig object rather than a copy, so edits to the result
    /// change the assets; a null entry throws.
    /// </summary>
    public SkinHSLConfig[] ScriptableToConfig(SkinHSLScriptableObject[] _scriptableConfigs)
    {
        SkinHSLConfig[] result = new SkinHSLConfig[_scriptableConfigs.Length];
        for (int i = 0; i < _scriptableConfigs.Length; i++)
        {
            result[i] = _scriptableConfigs[i].skinHSLConfig;
        }
        return result;
    }

    /// <summary>
    /// Fills the config in place. Both color arrays must be non-empty; Random.Range(0, Length)
    /// excludes the upper bound, so it can pick any index. helmetColor4 is never touched.
    /// </summary>
    public void CreateRandomSkinConfig(ref SkinConfig _config, float _tattooChances, Color[] _baseColorsForRandom, Color[] _hairColors)
    {
        ColorHSL baseMask1Color = new ColorHSL(_baseColorsForRandom[Random.Range(0, _baseColorsForRandom.Length)]);

        // Mask3 = BaseColor + {60°}
        ColorHSL baseMask3Color = ColorHSLOffset(baseMask1Color, mask3AngleOffset);
        // Mask 3 gets ±0.15 luminance jitter, while mask 2 below gets ±0.1 saturation instead.
        baseMask3Color = baseMask3Color.WithLuminanceOffset(Random.Range(-0.15f, 0.15f));
        // Mask2 = BaseColor + {180°}
        ColorHSL baseMask2Color = ColorHSLOffset(baseMask1Color, mask2AngleOffset);
        baseMask2Color = baseMask2Color.WithSaturationOffset(Random.Range(-0.1f, 0.1f));
        // Mask4 = Mask2 + {60°}
        ColorHSL baseMask4Color = ColorHSLOffset(baseMask2Color, mask4AngleOffset);
        baseMask4Color = baseMask4Color.WithLuminanceOffset(Random.Range(-0.15f, 0.15f));
        // Mask5 = Color Blanco
        ColorHSL baseMask5Color = new ColorHSL(Color.white);
        // White has zero saturation, so mask 5 becomes a gray with lightness drawn from 0.1–0.8.
        baseMask5Color = baseMask5Color.WithLuminance(Random.Range(0.1f, 0.8f));

        // Only in development builds does testMaskColors replace all five masks; it needs at least
        // five entries, with index 1 going to mask 2 and index 2 to mask 3.
        if (testMask)
        {
            if (Debug.isDebugBuild)
            {
                // Test
                baseMask1Color = new ColorHSL(testMaskColors[0]);
                baseMask3Color = new ColorHSL(testMaskColors[2]);
                baseMask2Color = new ColorHSL(testMaskColors[1]);
                baseMask4Color = new ColorHSL(testMaskColors[3]);
                baseMask5Color = new ColorHSL(testMaskColors[4]);
            }
        }

        _config.colorMask1 = baseMask1Color.Color;
        _config.colorMask3 = baseMask3Color.Color;
        _config.colorMask2 = baseMask2Color.Color;
        _config.colorMask4 = baseMask4Color.Color;
        _config.colorMask5 = baseMask5Color.Color;

        // Generates a fresh palette on every call and uses its first color as the tattoo color.
        colorPalleteTatoo.Generate();
        _config.colorDetail = colorPalleteTatoo.palette.colors[0];
        ColorHSL baseColorBandage = new ColorHSL(Color.white);
        // Takes mask 5's hue and saturation with a new lightness, so the bandage color is also a
        // gray unless test masks are active.
        baseColorBandage = baseMask5Color.WithLuminance(Random.Range(0.1f, 0.8f));
        _config.colorBandage = baseColorBandage.Color;

        // Hair color 2 is hair color 1 shifted by 17–18.7°, or mirrored to 341.3–343°, with
        // lightness redrawn from 0.2–1; the beard copies both hair colors.
        _config.hairColor1 = _hairColors[Random.Range(0, _hairColors.Length)];
        ColorHSL hairColor2 = new ColorHSL(_config.hairColor1);
        hairColor2 = ColorHSLOffset(hairColor2, 17);
        hairColor2 = hairColor2.WithLuminance(Random.Range(0.2f, 1f));
        _config.hairColor2 = hairColor2.Color;

        _config.beardColor1 = _config.hairColor1;
        _config.beardColor2 = _config.hairColor2;

        // Helmet colors 1 and 2 reuse masks 1 and 3. Helmet color 3 ends up as mask 2 with a small
        // hue shift and lightness drawn from 0.2–1.
        _config.helmetColor1 = _config.colorMask1;
        _config.helmetColor2 = _config.colorMask3;
        _config.helmetColor3 = _config.colorMask2;
        ColorHSL helmetColor3 = baseMask2Color.WithHueOffset(0.042f);
        helmetColor3 = helmetColor3.WithLuminance(Random.Range(0.2f, 1f));
        _config.helmetColor3 = helmetColor3.Color;
    }

    /// <summary>
    /// Adds a random 0–10% of the offset, mirrors the angle around the circle with 49 in 99 odds
    /// (Random.Range(1, 100) yields 1–99), then divides by 360 to get a fraction of the hue circle.
    /// For example, offset 60 with random 0.5 gives 63°, which mirrored becomes 297°, or 0.825.
    /// </summary>
    private ColorHSL ColorHSLOffset(ColorHSL _colorHSL, float _offset)
    {
        float angle = _offset;
        angle += Random.Range(-0.0f, 1.0f) * _offset / 10f;
        if (Random.Range(1, 100) > 50)
        {
            angle = 360 - angle;
        }
        angle /= 360f;
        return _colorHSL.WithHueOffset(angle);
    }
}

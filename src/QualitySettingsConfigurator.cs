/*
 * Stores the graphics settings: a quality level, feature flags read by scene scripts, city crowd
 * caps and a render resolution multiplier. Settings come either from a preset through SetQuality,
 * which also writes them into the user's save, or from that save through ApplySavedConfig, which
 * acts only when the save says the user changed graphic options. Both paths change global state
 * such as the graphics tier, shader LOD ceiling, rim keyword and Unity quality level, then raise
 * OnQualityChange. Initialize registers the instance and keeps its GameObject across scenes, and
 * Instance otherwise falls back to a scene search.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class QualitySettingsConfigurator : MonoBehaviour
{
    public delegate void QualityChangeDelegate(QualitySettingsConfigurator _qualityConfigurator);
    
    /// <summary>
    /// QualityAndroidBase is declared second, so its underlying value is 1. Each numbered level
    /// above Quality0 is therefore one higher than its name, for example Quality5 is 6.
    /// </summary>
    public enum QualitySelector
    {
        Quality0,
        QualityAndroidBase,
        Quality1,
        Quality2,
        Quality3,
        Quality4,
        Quality5
    }

    public QualitySelector debugQuality;
    public QualitySelector Quality { get; private set; }
    public bool UseRTAntialiasing { get; private set; }
    public bool UseMSAA { get; private set; }
    public bool UseFXAA { get; private set; }
    public bool UseHDR { get; private set; }
    public bool UseDOF { get; private set; }
    public bool UseBeautify { get; private set; }
    public int MaxNumberOfSlavesInCity { get; private set; }
    public int MaxNumberOfFightersInCity { get; private set; }
    public bool UseUnlitForScenario { get; private set; }

    /// <summary>
    /// Fraction of the screen width to render at. SetQuality stores it as given, while
    /// ApplySavedConfig clamps it to the pixel bounds below.
    /// </summary>
    public float resolutionMultiplier { get; private set; }

    public event QualityChangeDelegate OnQualityChange;

    public static readonly float HALF_RESOLUTION_MULTIPLIER = 0.50f;

    public static readonly float MID_RESOLUTION_MULTIPLIER = 0.75f;

    public static readonly float IOS_RESOLUTION_MULTIPLIER_FOR_MID_DEVICES = 0.9375f;

    /// <summary>
    /// Bounds in pixels on screen width times the multiplier, enforced by
    /// ClampResolutionMultiplier.
    /// </summary>
    private static readonly float MIN_HORIZONTAL_RESOLUTION = 960;

    private static readonly float MAX_HORIZONTAL_RESOLUTION = 1920;

    /// <summary>
    /// When true, SetQuality ignores the requested level and applies the lowest settings with half
    /// resolution.
    /// </summary>
    private bool unSupported;

    private static QualitySettingsConfigurator instance;

    /// <summary>
    /// Returns the registered instance, or searches the scene when none is registered. It can still
    /// return null.
    /// </summary>
    public static QualitySettingsConfigurator Instance
    {
        get
        {
            if (instance == null)
            {
                var inst = FindObjectOfType<QualitySettingsConfigurator>();
                if (inst != null)
                {
                    instance = inst;
                }
            }

            return instance;
        }
    }

    private bool initialized;

    public bool testModeEnable;
    public float testResolutionMultiplier;

    

    /// <summary>
    /// Runs its body once; later calls return at once.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
        {
            return;
        }
        
        resolutionMultiplier = 1;

        instance = this;
        DontDestroyOnLoad(gameObject);

        instance = Instance;

        // Applies the user's saved choices only if the save marks them as changed. Otherwise the
        // multiplier stays 1 and no preset is applied here.
        ApplySavedConfig();

        initialized = true;
    }

    /// <summary>
    /// Defers to saved settings when the user changed them or test mode is on, and otherwise
    /// applies the QualityAndroidBase preset at full resolution. With test mode on but no changed
    /// options, ApplySavedConfig returns at once, so nothing is applied.
    /// </summary>
    private void DetectQuality()
    {
        resolutionMultiplier = 1;

        if (GameFSM.userSaveGame.hasChangedGraphicOptions || testModeEnable)
        {
            ApplySavedConfig();
            return;
        }

        var quality = QualitySelector.Quality5;

        quality = QualitySelector.QualityAndroidBase;

        SetQuality(quality, resolutionMultiplier);
    }

    public bool isIpad()
    {
        return false;
    }

    /// <summary>
    /// Applies a named preset and stores the multiplier unclamped, then saves and notifies.
    /// </summary>
    public void SetQuality(QualitySelector _quality, float _resolutionMultiplier)
    {
        Quality = _quality;

        resolutionMultiplier = _resolutionMultiplier;

        
        
    // Baseline ceiling; each branch below sets its own value.
    Shader.globalMaximumLOD = int.MaxValue;
        if (unSupported)
        {
            Graphics.activeTier = GraphicsTier.Tier1;

            Shader.globalMaximumLOD = 100;

            // Quality level indices refer to the project's quality list: index 0 here, versus 2 to
            // 4 in the presets below.
            QualitySettings.SetQualityLevel(0, true);

            ToggleRim(false);

            UseRTAntialiasing = false;
            UseMSAA = false;
            UseFXAA = false;
            UseBeautify = false;
            UseHDR = false;
            MaxNumberOfSlavesInCity = 0;

            MaxNumberOfFightersInCity = 0;

            UseDOF = false;

            UseUnlitForScenario = true;

            resolutionMultiplier = HALF_RESOLUTION_MULTIPLIER;
        }
        else
        {
            switch (Quality)
            {
                case QualitySelector.Quality0:
                    {
                        Graphics.activeTier = GraphicsTier.Tier1;

                        Shader.globalMaximumLOD = 550;
                        QualitySettings.SetQualityLevel(2, true);

                        ToggleRim(false);

                        UseRTAntialiasing = false;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = false;
                        MaxNumberOfSlavesInCity = 2;
                        MaxNumberOfFightersInCity = 2;
                        UseDOF = false;
                        UseUnlitForScenario = true;

                        // A texture limit of 1 drops the top mip level. Only Quality0 and Quality1
                        // set this, so other levels keep whatever limit was last set.
                        QualitySettings.masterTextureLimit = 1;
                        break;
                    }
                case QualitySelector.Quality1:
                    {
                        Graphics.activeTier = GraphicsTier.Tier1;

                        Shader.globalMaximumLOD = 550;

                        QualitySettings.SetQualityLevel(2, true);

                        ToggleRim(false);

                        UseRTAntialiasing = false;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = false;
                        MaxNumberOfSlavesInCity = 5;
                        MaxNumberOfFightersInCity = 2;
                        UseDOF = false;
                        UseUnlitForScenario = true;

                        QualitySettings.masterTextureLimit = 1;
                        break;
                    }
                case QualitySelector.QualityAndroidBase:
                    {
                        Graphics.activeTier = GraphicsTier.Tier2;

                        Shader.globalMaximumLOD = 550;

                        QualitySettings.SetQualityLevel(2, true);

                        ToggleRim(false);

                        UseRTAntialiasing = false;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 5;
                        MaxNumberOfFightersInCity = 2;
                        UseDOF = false;
                        UseUnlitForScenario = true;
                        break;
                    }
                case QualitySelector.Quality2:
                    {
                        Graphics.activeTier = GraphicsTier.Tier2;

                        QualitySettings.SetQualityLevel(3, true);

                        Shader.globalMaximumLOD = int.MaxValue;

                        ToggleRim(true);

                        UseRTAntialiasing = false;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 7;
                        MaxNumberOfFightersInCity = 4;
                        UseDOF = false;
                        UseUnlitForScenario = false;
                        break;
                    }
                case QualitySelector.Quality3:
                    {
                        Graphics.activeTier = GraphicsTier.Tier3;

                        Shader.globalMaximumLOD = int.MaxValue;

                        QualitySettings.SetQualityLevel(3, true);

                        ToggleRim(true);

                        UseRTAntialiasing = true;
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 10;
                        MaxNumberOfFightersInCity = 10;
                        UseDOF = true;
                        UseUnlitForScenario = false;
                        break;
                    }
                case QualitySelector.Quality4:
                    {
                        Graphics.activeTier = GraphicsTier.Tier3;

                        QualitySettings.SetQualityLevel(4, true);

                        UseRTAntialiasing = true;
                        ToggleRim(true);
                        UseMSAA = false;
                        UseFXAA = false;
                        UseBeautify = false;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 10;
                        MaxNumberOfFightersInCity = 12;
                        UseDOF = true;
                        Shader.globalMaximumLOD = int.MaxValue;

                        UseUnlitForScenario = false;
                        break;
                    }
                case QualitySelector.Quality5:
                    {
                        Graphics.activeTier = GraphicsTier.Tier3;

                        Shader.globalMaximumLOD = int.MaxValue;

                        QualitySettings.SetQualityLevel(4, true);

                        UseRTAntialiasing = true;
                        ToggleRim(true);
                        UseMSAA = false;
                        UseBeautify = true;
                        UseFXAA = true;
                        UseHDR = true;
                        MaxNumberOfSlavesInCity = 10;

                        MaxNumberOfFightersInCity = 12;

                        UseDOF = true;

                        UseUnlitForScenario = false;
                        break;
                    }
            }
        }

        // Writes the resulting flags into the user's save before listeners hear of the change.
        SaveGraphicSettings();

        if (OnQualityChange != null)
            OnQualityChange(this);
    }

    /// <summary>
    /// Scales the multiplier so the rendered width lands within 960 to 1920 pixels. For example, a
    /// width of 1280 at 0.5 gives 640, which becomes 0.5 × 960/640 = 0.75. A width of 2560 at 1
    /// becomes 0.75. A screen narrower than 960 pushes the multiplier above 1, so 800 at 1 gives
    /// 1.2.
    /// </summary>
    private float ClampResolutionMultiplier()
    {
        var multiplier = resolutionMultiplier;
        var defaultHorizontalResolution = Screen.width;
        var horizontalResolution = defaultHorizontalResolution * resolutionMultiplier;
        if (horizontalResolution < MIN_HORIZONTAL_RESOLUTION)
        {
            var fixMultiplier = MIN_HORIZONTAL_RESOLUTION / horizontalResolution;
            multiplier *= fixMultiplier;
            return multiplier;
        }


        if (horizontalResolution > MAX_HORIZONTAL_RESOLUTION)
        {
            multiplier *= MAX_HORIZONTAL_RESOLUTION / horizontalResolution;
        }
        return multiplier;
    }

    #region SAVE_TO_DISK

    /// <summary>
    /// Returns with no changes and no event unless the user has changed graphic options. Quality
    /// itself is not updated here and keeps its previous value.
    /// </summary>
    public void ApplySavedConfig()
    {
        if (!GameFSM.userSaveGame.hasChangedGraphicOptions)
        {
            return;
        }
        UseRTAntialiasing = GameFSM.userSaveGame.hqShaders;
        UseUnlitForScenario = !GameFSM.userSaveGame.hqShaders;
        // DOF requires both antialiasing options. UseRTAntialiasing and UseDOF are not saved
        // directly but derived on each load.
        UseDOF = GameFSM.userSaveGame.antialiasingCity && GameFSM.userSaveGame.antialiasingCombat;
        UseMSAA = GameFSM.userSaveGame.antialiasingCity;
        UseFXAA = GameFSM.userSaveGame.antialiasingCombat;
        UseBeautify = GameFSM.userSaveGame.beautify;
        UseHDR = GameFSM.userSaveGame.hdr;
        // HDR with high-quality shaders gives Tier3, HDR alone gives Tier2, and anything else
        // gives Tier1.
        if (UseHDR && GameFSM.userSaveGame.hqShaders)
        {
            Graphics.activeTier = GraphicsTier.Tier3;
        }
        else if(UseHDR && !GameFSM.userSaveGame.hqShaders)
        {
            Graphics.activeTier = GraphicsTier.Tier2;
        }else
        {
            Graphics.activeTier = GraphicsTier.Tier1;
        }
        if (GameFSM.userSaveGame.hqShaders)
        {
            ToggleRim(true);
            Shader.globalMaximumLOD = int.MaxValue;
        }
        else
        {
            ToggleRim(false);
            Shader.globalMaximumLOD = 550;
        }

        if (GameFSM.userSaveGame.multipleGladiatorsCity)
        {
            MaxNumberOfSlavesInCity = 10;

            MaxNumberOfFightersInCity = 10;
        }
        else
        {
            MaxNumberOfSlavesInCity = 5;

            MaxNumberOfFightersInCity = 2;
        }

        // Shadow settings 0, 1 and 2 select quality levels 2, 3 and 4. Any other stored value
        // leaves the current level unchanged.
        switch (GameFSM.userSaveGame.shadowQuality)
        {
            case 0:
                QualitySettings.SetQualityLevel(2, true);
                break;
            case 1:
                QualitySettings.SetQualityLevel(3, true);
                break;
            case 2:
                QualitySettings.SetQualityLevel(4, true);
                break;
        }

        if (GameFSM.userSaveGame.hdTextures)
        {
            QualitySettings.masterTextureLimit = 0;
        }
        else
        {
            QualitySettings.masterTextureLimit = 1;
        }

        // The saved level is turned into a multiplier first, then clamped against the current
        // screen width.
        resolutionMultiplier = GetSavedResolutionMultiplier();
        resolutionMultiplier = ClampResolutionMultiplier();

        if (OnQualityChange != null)
            OnQualityChange(this);
    }

    /// <summary>
    /// Maps the stored index 0, 1, 2 to 0.5, 0.75 and 1. Any other stored value gives 0.
    /// </summary>
    public float GetSavedResolutionMultiplier()
    {
        var resolution = 0f;
        switch (GameFSM.userSaveGame.resolutionMultiplier)
        {
            case 0:
                resolution = HALF_RESOLUTION_MULTIPLIER;
                break;
            case 1:
                resolution = MID_RESOLUTION_MULTIPLIER;
                break;
            case 2:
                resolution = 1f;
                break;
        }

        return resolution;
    }

    /// <summary>
    /// Below 0.6 saves as 0, above 0.8 saves as 2, and anything else saves as 1. For example,
    /// 0.9375 saves as 2, and a clamped 0.65 saves as 1 and reloads as 0.75 before clamping.
    /// </summary>
    private int ConvertCurrentResolutionMultiplierToSavable()
    {
        var res = 0;
        if (resolutionMultiplier < .6f)
        {
            res = 0;
        }
        else if (resolutionMultiplier > .8f)
        {
            res = 2;
        }
        else
        {
            res = 1;
        }

        return res;
    }

    /// <summary>
    /// Does nothing when no save is loaded. hqShaders is stored as the inverse of
    /// UseUnlitForScenario, which is how ApplySavedConfig reads it back.
    /// </summary>
    public void SaveGraphicSettings()
    {
        if (GameFSM.userSaveGame != null)
        {
            if (QualitySettings.masterTextureLimit == 0)
            {
                GameFSM.userSaveGame.hdTextures = true;
            }
            else
            {
                GameFSM.userSaveGame.hdTextures = false;
            }

            GameFSM.userSaveGame.antialiasingCity = UseMSAA;
            GameFSM.userSaveGame.antialiasingCombat = UseFXAA;
            GameFSM.userSaveGame.beautify = UseBeautify;
            GameFSM.userSaveGame.hqShaders = !UseUnlitForScenario;
            GameFSM.userSaveGame.hdr = UseHDR;

            // More than 7 fighters counts as multiple gladiators. The presets with 10 or 12 map to
            // true and reload as 10 slaves and 10 fighters.
            if (MaxNumberOfFightersInCity > 7)
                GameFSM.userSaveGame.multipleGladiatorsCity = true;
            else
                GameFSM.userSaveGame.multipleGladiatorsCity = false;
            // Levels 0 to 2 save as shadow 0, level 3 as 1, and level 4 or higher as 2. These
            // reload as levels 2, 3 and 4, so levels 0 and 1 come back as 2.
            switch (QualitySettings.GetQualityLevel())
            {
                case 0:
                    {
                        GameFSM.userSaveGame.shadowQuality = 0;
                    }
                    break;
                case 1:
                    {
                        GameFSM.userSaveGame.shadowQuality = 0;
                    }
                    break;
                case 2:
                    {
                        GameFSM.userSaveGame.shadowQuality = 0;
                    }
                    break;
                case 3:
                    {
                        GameFSM.userSaveGame.shadowQuality = 1;
                    }
                    break;
                case 4:
                    {
                        GameFSM.userSaveGame.shadowQuality = 2;
                    }
                    break;
                default:
                    {
                        GameFSM.userSaveGame.shadowQuality = 2;
                    }
                    break;
            }

            GameFSM.userSaveGame.resolutionMultiplier = ConvertCurrentResolutionMultiplierToSavable();
        }
    }

    #endregion

    /// <summary>
    /// Enables one of the paired global keywords and disables the other, so shaders using them see
    /// exactly one rim variant.
    /// </summary>
    private void ToggleRim(bool _option)
    {
        if (_option)
        {
            Shader.EnableKeyword("USE_RIM_ON");
            Shader.DisableKeyword("USE_RIM_OFF");
        }
        else
        {
            Shader.EnableKeyword("USE_RIM_OFF");
            Shader.DisableKeyword("USE_RIM_ON");
        }
    }
}

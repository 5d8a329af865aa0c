/*
 * On Start, applies the QualitySettingsConfigurator flags to the current scene. These set the MSAA
 * level, camera HDR, which post effects on the main camera run, and which shader the listed
 * materials use. A main camera and the configurator must exist by then.
 */
using BeautifyEffect;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class QualitySceneConfigurator : MonoBehaviour
{
    /// <summary>
    /// Pairs a material with the shaders to put on it for low and high quality.
    /// </summary>
    [System.Serializable]
    public class MaterialShaderQuality
    {
        public Material materialReference;
        public Shader highQualityShader;
        public Shader lowQualityShader;
    }

    [SerializeField]
    private MaterialShaderQuality[] m_materialsQuality;

    private void Start()
    {
        var mainCam = Camera.main;
        // City and WorldMap get 2x MSAA when the configurator allows it and leave camera HDR
        // unchanged. Other scenes get no MSAA, and the camera takes the HDR flag.
        if (SceneManager.GetActiveScene().name == "City" || SceneManager.GetActiveScene().name == "WorldMap")
        {
            if (QualitySettingsConfigurator.Instance.UseMSAA)
            {
                QualitySettings.antiAliasing = 2;
            }
            else
            {
                QualitySettings.antiAliasing = 0;
            }
        }
        else
        {
            QualitySettings.antiAliasing = 0;

            mainCam.allowHDR = QualitySettingsConfigurator.Instance.UseHDR;
        }

        // Each effect is toggled only if it is present on the main camera. Both bloom types follow
        // the HDR flag.
        var bloom = mainCam.GetComponent<BloomOptimized>();
        if (bloom != null)
        {
            bloom.enabled = QualitySettingsConfigurator.Instance.UseHDR;
        }

        var bloomCity = mainCam.GetComponent<Bloom>();
        if (bloomCity != null)
        {
            bloomCity.enabled = QualitySettingsConfigurator.Instance.UseHDR;
        }

        var antialiasing = mainCam.GetComponent<Antialiasing>();
        if (antialiasing != null)
        {
            antialiasing.enabled = QualitySettingsConfigurator.Instance.UseFXAA;
        }

        var beautify = mainCam.GetComponent<Beautify>();
        if (beautify != null)
        {
            beautify.enabled = QualitySettingsConfigurator.Instance.UseBeautify;
        }

        // Swaps the low-quality shader onto each listed material. Without the flag the materials
        // keep whatever shader they have.
        if (QualitySettingsConfigurator.Instance.UseUnlitForScenario && (m_materialsQuality != null && m_materialsQuality.Length > 0))
        {
            for (int i = 0; i < m_materialsQuality.Length; i++)
            {
                m_materialsQuality[i].materialReference.shader = m_materialsQuality[i].lowQualityShader;
            }
        }
    }

    private void OnDestroy()
    {
        // In the editor, shader changes to material assets outlive play mode, so the high-quality
        // shader is put back.
        if (Application.isEditor && m_materialsQuality != null && m_materialsQuality.Length > 0)
        {
            foreach (var materialShaderQuality in m_materialsQuality)
            {
                materialShaderQuality.materialReference.shader = materialShaderQuality.highQualityShader;
            }
        }
    }
}

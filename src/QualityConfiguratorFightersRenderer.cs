/*
 * On Awake, turns the BloomOptimized and Antialiasing components on this object on or off
 * according to the quality level in the QualitySettingsConfigurator instance. Both components and
 * the configurator must already exist when this wakes.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class QualityConfiguratorFightersRenderer : MonoBehaviour
{
    private void Awake()
    {
        var configurator = QualitySettingsConfigurator.Instance;
        var bloomOpt = GetComponent<BloomOptimized>();
        var antialiasing = GetComponent<Antialiasing>();
        // Quality0 and Quality1 turn both effects off, and Quality2 keeps bloom only. Quality3,
        // Quality4, QualityAndroidBase and any other value turn both on.
        switch (configurator.Quality)
        {
            case QualitySettingsConfigurator.QualitySelector.Quality0:
                bloomOpt.enabled = false;
                antialiasing.enabled = false;
                break;
            case QualitySettingsConfigurator.QualitySelector.Quality1:
                bloomOpt.enabled = false;
                antialiasing.enabled = false;
                break;
            case QualitySettingsConfigurator.QualitySelector.Quality2:
                bloomOpt.enabled = true;
                antialiasing.enabled = false;
                break;
            case QualitySettingsConfigurator.QualitySelector.Quality3:
                bloomOpt.enabled = true;
                antialiasing.enabled = true;
                break;
            case QualitySettingsConfigurator.QualitySelector.Quality4:
                bloomOpt.enabled = true;
                antialiasing.enabled = true;
                break;
            case QualitySettingsConfigurator.QualitySelector.QualityAndroidBase:
                bloomOpt.enabled = true;
                antialiasing.enabled = true;
                break;
            default:
                bloomOpt.enabled = true;
                antialiasing.enabled = true;
                break;
        }
    }
}

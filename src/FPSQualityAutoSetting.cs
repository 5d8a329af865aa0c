/*
 * Measures the frame rate over a fixed window after Initialize and maps the average to a
 * QualitySettingsConfigurator level and a resolution multiplier. Initialize resets the counters
 * and enables the component. Update counts frames until the window has passed, then
 * FinishPerformanceTest picks the tier and disables the component. Callers poll HasFinished, then
 * read GetQuality and GetResolutionMulitplier, because this class does not apply the result
 * itself.
 */
using UnityEngine;

[RequireComponent(typeof(QualitySettingsConfigurator))]
public class FPSQualityAutoSetting : MonoBehaviour
{
    public ScreenResolutionChanger screenResolutionChanger;

    /// <summary>
    /// Length of the sampling window in seconds, and also the divisor for the average frame rate.
    /// </summary>
    public float timeToGatherPerformanceInfo = 4;

    private float resolutionMultiplier = 1;

    private float frameCount;

    private float timeToStartGathering;

    private bool enableQualityCheck;

    private QualitySettingsConfigurator.QualitySelector selectedQuality;
    public bool HasFinished { get; private set; }

    /// <summary>
    /// Spawns and initializes a ScreenResolutionChanger only when a main camera exists and has none
    /// beneath it, inactive children included. It then restarts sampling from the current level
    /// time.
    /// </summary>
    public void Initialize()
    {
        if (Camera.main != null)
        {
            var screenResChanger =
                Camera.main.gameObject.GetComponentsInChildren<ScreenResolutionChanger>(true);
            if (screenResChanger.Length == 0)
            {
                Instantiate(screenResolutionChanger).Initialize(null, 1f);
            }
        }

        timeToStartGathering = Time.timeSinceLevelLoad;
        frameCount = 0;
        HasFinished = false;
        enableQualityCheck = true;
        enabled = true;
    }

    private void Update()
    {
        if (!enableQualityCheck)
        {
            return;
        }

        frameCount++;
        // The frame that crosses the window is counted too. The test ends on the first frame where
        // more than the window has elapsed since Initialize.
        if (Time.timeSinceLevelLoad > timeToStartGathering + timeToGatherPerformanceInfo)
        {
            FinishPerformanceTest();
        }
    }

    private void FinishPerformanceTest()
    {
        resolutionMultiplier = .5f;
        // Frames are divided by the nominal window. With the default 4 s, 180 counted frames give
        // 45, which lands in the above-43 band (Quality4 at 0.75).
        var averageFPS = frameCount / timeToGatherPerformanceInfo;
        if (averageFPS > 50)
        {
            resolutionMultiplier = 1;
            selectedQuality = QualitySettingsConfigurator.QualitySelector.Quality5;
        }
        else if (averageFPS > 43)
        {
            resolutionMultiplier = QualitySettingsConfigurator.MID_RESOLUTION_MULTIPLIER;
            selectedQuality = QualitySettingsConfigurator.QualitySelector.Quality4;
        }
        else if (averageFPS > 33)
        {
            resolutionMultiplier = QualitySettingsConfigurator.MID_RESOLUTION_MULTIPLIER;
            selectedQuality = QualitySettingsConfigurator.QualitySelector.Quality3;
        }
        else if (averageFPS > 25)
        {
            resolutionMultiplier = QualitySettingsConfigurator.HALF_RESOLUTION_MULTIPLIER;
            selectedQuality = QualitySettingsConfigurator.QualitySelector.Quality3;
        }
        else if (averageFPS > 15)
        {
            resolutionMultiplier = QualitySettingsConfigurator.HALF_RESOLUTION_MULTIPLIER;
            selectedQuality = QualitySettingsConfigurator.QualitySelector.Quality2;
        }
        else if (averageFPS > 8)
        {
            selectedQuality = QualitySettingsConfigurator.QualitySelector.Quality1;
            resolutionMultiplier = QualitySettingsConfigurator.HALF_RESOLUTION_MULTIPLIER;
        }
        else
        {
            selectedQuality = QualitySettingsConfigurator.QualitySelector.Quality0;
            resolutionMultiplier = QualitySettingsConfigurator.HALF_RESOLUTION_MULTIPLIER;
        }

        // Disabling stops Update. HasFinished stays true until the next Initialize.
        enabled = false;
        HasFinished = true;
    }

    public float GetResolutionMulitplier()
    {
        return resolutionMultiplier;
    }

    public QualitySettingsConfigurator.QualitySelector GetQuality()
    {
        return selectedQuality;
    }
}

/*
 * Shows game initialization progress on a slider, which starts at 0 in Awake and follows GameFSM's
 * static progress event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInitializationLoadingBar : MonoBehaviour
{
    private Slider mySlider;

    void Awake()
    {
        mySlider = GetComponent<Slider>();
        mySlider.value = 0;
    }

    private void OnEnable()
    {
        GameFSM.OnInitializationProgressChange += GameFSM_OnInitializationProgressChange;
    }

    private void OnDisable()
    {
        GameFSM.OnInitializationProgressChange -= GameFSM_OnInitializationProgressChange;
    }

    private void GameFSM_OnInitializationProgressChange(float _percentage)
    {
        // Values outside 0 to 1 are clamped, so 1.2 shows as a full bar.
        mySlider.value = Mathf.Clamp01(_percentage);
    }

    void Update()
    {
    }
}

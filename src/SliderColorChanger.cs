/*
 * Colors the slider's fill image from a gradient sampled at the slider value, and updates it on
 * every value change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderColorChanger : MonoBehaviour
{
    public GradientSO gradientSO;
    private Image fillImg;

    private void Awake()
    {
        var slider = GetComponent<Slider>();
        fillImg = slider.fillRect.GetComponent<Image>();

        slider.onValueChanged.AddListener(OnValueChanged);
        // Applies the starting value once, because onValueChanged fires only on later changes.
        OnValueChanged(slider.value);
    }

    private void OnValueChanged(float _value)
    {
        fillImg.color = gradientSO.gradient.Evaluate(_value);
    }
}

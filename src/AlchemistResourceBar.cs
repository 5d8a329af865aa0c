/*
 * Drives one resource's slider in the alchemist conversion window. The slider counts conversion
 * units, and each unit is worth the building's readable ratio of the resource. Every slider change
 * recomputes the gold for that amount, refreshes the labels and raises OnCalculateGold so a
 * listener can total all bars. The listener keeps the bars in step through SetNewValue,
 * SetPreviousValue and FillGoldWithResource, all of which use the stored last accepted value.
 * Initialize must run before the slider moves, because it sets the building and ratio that every
 * calculation reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlchemistResourceBar : MonoBehaviour {
    public delegate void CalculateGold(AlchemistResourceBar resourceBar);

    [SerializeField]
    private ResourceTypes m_resourceType;
    [SerializeField]
    private Slider m_resourceSlider;
    [SerializeField]
    private RebornText m_goldFromResource;
    [SerializeField]
    private RebornText m_resourceRatio;
    [SerializeField]
    private RebornText m_resourceName;
    [SerializeField]
    private RebornText m_currentResourceQuantity;
    [SerializeField]
    private Image[] m_resourceIcons;

    private Alchemist m_building;
    private int m_ratio;
    private int m_totalGold;
    /// <summary>
    /// Last slider value accepted by the listener; SetPreviousValue rolls the slider back to it.
    /// </summary>
    private float m_previousSliderValue;

    public event CalculateGold OnCalculateGold;

    public void OnEnable() {
        m_resourceSlider.onValueChanged.AddListener(OnSliderChange);
    }

    public void OnDisable() {
        m_resourceSlider.onValueChanged.RemoveListener(OnSliderChange);
    }

    // We get reference to the building and set sliders values and ratio
    public void Initialize(Alchemist building) {
        m_building = building;

        // The localization key is the type name upper-cased behind an underscore, so GOLD looks up
        // "_GOLD".
        m_resourceName.text = RebornLocalization.Get(string.Format("_{0}", m_resourceType.ToString().ToUpper()));

        m_ratio = m_building.GetReadableConversionRatio(m_resourceType);
        m_resourceRatio.text = string.Format("x{0}", m_ratio.ToString());
        m_currentResourceQuantity.text = "0";
        m_goldFromResource.text = "0";
        m_goldFromResource.color = Color.white;

        GFFResourcesIcons resourceIconSprite = GFFResourcesManager.Instance.GetResourceIcon(m_resourceType);
        for (int i = 0; i < m_resourceIcons.Length; ++i) {
            m_resourceIcons[i].sprite = resourceIconSprite.sprite;
        }

        m_resourceSlider.value = 0f;
        // The max is set after the value reset and comes from the current stock.
        SetMaxValue(true);
    }

    // We get the value of a resource and set it as max value for the slider
    public void SetMaxValue(bool storageCapacity) {
        if (storageCapacity) {
            // Gives the whole units the stock covers: with 47 units in stock and ratio 5, the max
            // is 9.
            m_resourceSlider.maxValue = GFFResourcesManager.Instance.GetResource(m_resourceType, true) / m_ratio;
        } else {
            // Locks the top of the slider at its current value so it cannot be dragged higher.
            m_resourceSlider.maxValue = m_resourceSlider.value;
        }
    }

    // We remove resources from manager when a conversion is done
    public void ConsumeSelectedQuantity() {
        GFFResourcesCollection costToRemove = new GFFResourcesCollection();
        costToRemove.type = m_resourceType;
        // The quantity is read before the slider is zeroed below.
        costToRemove.quantity = GetRealValue(m_resourceSlider.value);

        GFFResourcesManager.Instance.TrySubstract(costToRemove);
        EventTracker.Instance.RemoveResource(costToRemove.type, costToRemove.quantity, EventTracker.ResourcesEventsTypes.Alchemist, "Alchemist");
        m_resourceSlider.value = 0;

        // Re-reads the ratio and max so the slider reflects the stock left after the subtraction.
        Initialize(m_building);
    }

    // Returns total gold for current resource
    public int CalculateGoldChange(float value) {
        return m_building.GetGoldFromResource(m_resourceType, GetRealValue(value));
    }

    // We reset the slider to the last value when exceeded the storage resources
    public void SetPreviousValue() {
        m_resourceSlider.value = m_previousSliderValue;
    }

    // We update slider value
    public void SetNewValue() {
        m_previousSliderValue = m_resourceSlider.value;
    }

    public float GetPreviousValue() {
        return m_previousSliderValue;
    }

    public float GetCurrentValue() {
        return m_resourceSlider.value;
    }

    // We set the value of the resource knowing the remaining gold available
    public void FillGoldWithResource(int quantity) {
        // The magnitude is used, so -3 and 3 both set the slider to 3; that value is then stored
        // as the accepted one.
        m_resourceSlider.value = Mathf.Abs(quantity);
        SetNewValue();
    }

    /// <summary>
    /// The argument is ignored and the slider's own value is read instead; subscribers are notified
    /// only after both labels are refreshed.
    /// </summary>
    private void OnSliderChange(float sliderValue) {
        m_totalGold = CalculateGoldChange(m_resourceSlider.value);

        if (m_totalGold > 0) {
            m_goldFromResource.text = string.Format("+{0}", m_totalGold.ToString());
            m_goldFromResource.color = Color.green;
        } else {
            m_goldFromResource.text = string.Format("{0}", m_totalGold.ToString());
            m_goldFromResource.color = Color.white;
        }

        m_currentResourceQuantity.text = GetRealValue(m_resourceSlider.value).ToString();

        if (OnCalculateGold != null) {
            OnCalculateGold(this);
        }
    }

    private int GetRealValue(float value) {
        // The slider value is truncated before multiplying, so 3.7 with ratio 5 gives 3 * 5 = 15.
        return (int)value * m_ratio;
    }
}

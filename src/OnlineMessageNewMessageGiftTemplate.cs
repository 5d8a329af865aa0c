using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// this is a UI element (TemplateMessage) for each gift resource that can be added
/// </summary>
public class OnlineMessageNewMessageGiftTemplate : MonoBehaviour
{
    /// <summary>
    /// the qunatity of this resource to award
    /// </summary>
    public InputField quantity;

    /// <summary>
    /// quantity, int
    /// </summary>
    private int quantityInt;

    public void OnEnable()
    {
        // Registered in OnEnable and removed in OnDisable so the listener is never added twice
        // across enable cycles.
        quantity.onValueChanged.AddListener(OnValueChange);
    }

    public void OnDisable()
    {
        quantity.onValueChanged.RemoveListener(OnValueChange);
    }

    /// <summary>
    /// converts the value to int
    /// </summary>
    /// <param name="_s"></param>
    public void OnValueChange(string _s)
    {
        // Invalid or empty text sets quantityInt to 0 because TryParse writes 0 on failure.
        int.TryParse(_s, out quantityInt);
    }

    /// <summary>
    /// get the value
    /// </summary>
    /// <returns></returns>
    public int GetQuantity()
    {
        // Reflects only edits made while enabled; text set while disabled is not seen.
        return quantityInt;
    }
}

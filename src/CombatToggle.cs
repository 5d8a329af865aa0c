/*
 * Shows one of two objects to reflect an on/off flag: each toggle method swaps which object is
 * active, and Start applies whichever state was set before it, which is off by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatToggle : MonoBehaviour
{
    public GameObject toggleOn;
    public GameObject toggleOff;

    private bool isOn;

    private void Start()
    {
        if (isOn)
        {
            ToggleOn();
        }
        else
        {
            ToggleOff();
        }
    }

    public void ToggleOn()
    {
        isOn = true;
        toggleOn.SetActive(true);
        toggleOff.SetActive(false);
    }

    public void ToggleOff()
    {
        isOn = false;
        toggleOff.SetActive(true);
        toggleOn.SetActive(false);
    }
}

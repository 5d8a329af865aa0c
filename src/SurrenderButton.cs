/*
 * Turns a surrender click into a two-step confirmation. The first click swaps the label key and
 * the button color to a warning state. A click within timeToReset seconds then runs the base click
 * action. Update restores the label and color once the window runs out.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used to avoid misclicks on surrender button
/// </summary>
public class SurrenderButton : RebornButton
{
    public CustomLocalization localizedText;
    public Color sureColor = Color.red;
    public string sureLocalizationKey = "_SURE";
    public float timeToReset = 1f;

    private int clicksCounter = 0;
    private string oldKey;
    private Color oldColor;
    private float timeCounter;

    protected override void OnClick()
    {
        // Only the first click saves the original key and color, so later clicks cannot overwrite
        // them with the warning ones.
        if (clicksCounter == 0)
        {
            clicksCounter++;
            oldKey = localizedText.key;
            oldColor = Button.targetGraphic.color;
            localizedText.SetKey(sureLocalizationKey);
            Button.targetGraphic.color = sureColor;
            timeCounter = 0;
        }
        else
        {
            // Every click while the warning state is active reaches the base action.
            base.OnClick();
        }      
    }

    void Update()
    {
        if (clicksCounter > 0)
        {
            timeCounter += Time.deltaTime;
            // With the default of 1 s, the warning reverts after just over one second, and the
            // counter drops back to 0, so the next click arms the button again.
            if (timeCounter > timeToReset)
            {
                clicksCounter--;
                localizedText.SetKey(oldKey);
                Button.targetGraphic.color = oldColor;
            }   
        }
    }

    public void OnClickFromBackButton()
    {
        // A back-button press goes through the same two-step confirmation as a click.
        OnClick();
    }
}

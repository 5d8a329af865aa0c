/*
 * Couples a Dropdown with previous and next buttons that step through its options with wraparound.
 * After each change it notifies the owning editor window so the window can re-read all selectors.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanFlagEditorWindowSwatchSelector : MonoBehaviour
{
    public Text totalCount;

    public RebornButton previousColor;
    public RebornButton nextColor;

    public Dropdown swatch;

    /// <summary>
    /// Mirrors swatch.value, and the buttons step from this copy.
    /// </summary>
    private int index = 0;
    private ClanFlagEditorWindow window = null;

    public void Initialize(ClanFlagEditorWindow _window = null)
    {
        // Removing before adding keeps repeated Initialize calls from subscribing the button
        // handlers twice.
        previousColor.OnClickEvent -= PreviousColorOnClickHandler;
        previousColor.OnClickEvent += PreviousColorOnClickHandler;

        nextColor.OnClickEvent -= NextColorOnClickHandler;
        nextColor.OnClickEvent += NextColorOnClickHandler;
        swatch.onValueChanged.AddListener(SetColor);
        window = _window;
        index = swatch.value;

        if (totalCount != null)
            totalCount.text = swatch.options.Count.ToString();
    }

    public void SetColor(int i)
    {
        index = i;
        swatch.RefreshShownValue();

        if (window != null)
            window.OnToggleChanged(true);
    }

    public void OnDestroy()
    {
        previousColor.OnClickEvent -= PreviousColorOnClickHandler;
        nextColor.OnClickEvent -= NextColorOnClickHandler;
        swatch.onValueChanged.RemoveAllListeners();
    }

    private void NextColorOnClickHandler(GameObject _source)
    {
        // Wraps from the last option to the first; with five options, index 4 becomes 0.
        if (index == swatch.options.Count - 1)
        {
            index = 0;
        }
        else
        {
            index++;
        }

        // Setting value raises onValueChanged when the value differs, which runs SetColor and so
        // OnToggleChanged; the call below then runs it again.
        swatch.value = index;
        swatch.RefreshShownValue();

        if (window != null)
            window.OnToggleChanged(true);
    }

    private void PreviousColorOnClickHandler(GameObject _source)
    {
        if (index == 0)
        {
            // Wraps from the first option to the last; with five options, index 0 becomes 4.
            index = swatch.options.Count - 1;
        }
        else
        {
            index--;
        }

        swatch.value = index;
        swatch.RefreshShownValue();

        if (window != null)
            window.OnToggleChanged(true);
    }
}

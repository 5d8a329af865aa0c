/*
 * Hosts contained windows that are switched by a parallel array of buttons, where button i opens
 * windows[i]. Awake swaps each window reference for a hidden instance and hooks up the buttons.
 * Open selects tab 0. ButtonClickedHandler closes the previous window and restores its button
 * before highlighting the new pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFTabWindow : GFFWindow
{
    public GFFContainedWindow[] windows;
    public RebornButton[] buttons;
    public Color colorForSelectedButtons;
    private GFFContainedWindow activeWindow;
    private RebornButton activeButton;

    protected override void Awake()
    {
        base.Awake();

        for (int i = 0; i < windows.Length; i++)
        {
            // Each array entry is replaced by its own instance, so later calls work on the
            // instance rather than the original reference.
            windows[i] = Instantiate(windows[i]);
            windows[i].SetparentWindow(this);
            windows[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].OnClickEvent += ButtonClickedHandler;
            buttons[i].GetComponent<Image>().color = Color.white;
        }
    }

    public override void Open()
    {
        base.Open();
        ButtonClickedHandler(GetButton(0).gameObject);
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        activeWindow.Close(_withAnimation);
    }

    public void ButtonClickedHandler(GameObject _gameObject)
    {
        int _index = GetButtonIndex(_gameObject);
        GFFContainedWindow window = GetWindow(_index);

        if (activeWindow != null)
        {
            // The previous window closes without animation, so the tab switch is instant.
            activeWindow.Close(false);
        }
        if (activeButton != null)
        {
            activeButton.GetComponent<Image>().color = Color.white;
            activeButton.interactable = true;
        }

        activeWindow = window;
        activeButton = GetButton(_index);

        activeWindow.Open();
        activeButton.GetComponent<Image>().color = colorForSelectedButtons;
        // The selected button is disabled so the active tab cannot be clicked again.
        activeButton.interactable = false;
    }

    public int GetButtonIndex(GameObject _gameObject)
    {
        // Returns buttons.Length when the clicked object is not one of the buttons.
        int _index = 0;
        RebornButton _btn = _gameObject.GetComponent<RebornButton>();
        foreach (RebornButton button in buttons)
        {
            if (button == _btn)
            {
                break;
            }
            _index++;
        }

        return _index;
    }

    public RebornButton GetButton(int _index)
    {
        return buttons[_index];
    }

    public GFFContainedWindow GetWindow(int _index)
    {
        return windows[_index];
    }
}

/*
 * One selectable row in a template picker. Initialize sets its index and background sprite from
 * dropdown option data. A click raises OnRowSelected, and SelectRow and DeselectRow toggle the
 * highlight image.
 */
using UnityEngine;
using UnityEngine.UI;

public class OffersConfiguratorSelectTemplate : MonoBehaviour
{
    public int index;
    public RebornButton button;
    public Image bg;
    public Image selected;

    // OnRowSelected
    public delegate void ClickedButton(int _index);
    public event ClickedButton OnRowSelected;

    public void OnEnable()
    {
        button.OnClickEvent += OnRowClicked;
    }

    public void OnDisable()
    {
        button.OnClickEvent -= OnRowClicked;
    }

    public void Initialize(Dropdown.OptionData _info, int _index)
    {
        index = _index;
        bg.sprite = _info.image;
    }

    private void OnRowClicked(GameObject _source)
    {
        if (OnRowSelected != null)
        {
            // Reports one less than the stored index. For example, a row initialized with 3
            // reports 2.
            OnRowSelected(index - 1);
        }
    }

    public void DeselectRow()
    {
        selected.gameObject.SetActive(false);
    }

    public void SelectRow()
    {
        selected.gameObject.SetActive(true);
    }
}

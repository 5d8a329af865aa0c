/*
 * Fills a building unlock entry with the building's icon and either a localized new-building label
 * or the text "+quantity".
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFUnlockHqBuilding : MonoBehaviour
{
    [SerializeField]
    public Image icon;
    [SerializeField]
    public Text infoLabel;

    public void Initialize(Building _building, int _quantity, bool _isNew)
    {
        if (_isNew)
        {
            infoLabel.text = RebornLocalization.Get("_NEW");
            infoLabel.ArabicFix();
        }
        else
        {
            infoLabel.text = "+" + _quantity;
        }
        icon.sprite = _building.GetIconBuilding();
    }

}

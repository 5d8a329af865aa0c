/*
 * Shows one orb cost as an icon and an "x{quantity}" label, then activates itself. When
 * checkEnoughOrbs is set, the label turns red if OrbManager reports too few orbs; otherwise it
 * goes back to the color captured in Awake, which must run before Set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFOrbIconPair : MonoBehaviour {
    public Image icon;
    public Text label;
    public bool checkEnoughOrbs;

    OrbCollection orbCost;

    Color originalColor;

    void Awake() {
        originalColor = label.color;
    }

    public void Set(OrbCollection _orb) {
        orbCost = _orb;
        label.text = string.Format("x{0}", orbCost.quantity);
        icon.sprite = OrbManager.Instance.GetSprite(orbCost.orbColor, orbCost.orbSize);
        if(checkEnoughOrbs) {
            bool hasEnoughOrbs = OrbManager.Instance.HasEnoughOrbs(orbCost);
            if(!hasEnoughOrbs) {
                label.color = Color.red;
            } else {
                label.color = originalColor;
            }
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Wraps the three parts in an OrbCollection and shows it.
    /// </summary>
    public void Set(OrbManager.OrbColor _color, OrbManager.OrbSize _size, int _quantity) {
        Set(new OrbCollection(_color, _size, _quantity));
    }
}

/*
 * Shows one reward line. Hard coins use their own icon; any other resource uses a generic icon,
 * whose sprite is replaced by that type's icon from the resources manager when one exists. The
 * amount is shown plain or with a plus sign, so 50 becomes "+50".
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerRewardRow : MonoBehaviour {

    [SerializeField] private Text m_amountLabel;
    [SerializeField] private Image m_hardCoinsIcon;
    [SerializeField] private Image m_resourceIcon;
    [SerializeField] private bool m_showPlusSymbol = true;

    public void Initialize(ResourceTypes resourceType, int amount) {
        m_hardCoinsIcon.enabled = resourceType == ResourceTypes.HARD_COIN;
        m_resourceIcon.enabled = resourceType != ResourceTypes.HARD_COIN;
        m_amountLabel.text = !m_showPlusSymbol ? amount.ToString() : string.Format("+{0}", amount);

        if (resourceType != ResourceTypes.HARD_COIN) {
            GFFResourcesIcons resourceIcon = GFFResourcesManager.Instance.GetResourceIcon(resourceType);
            if (resourceIcon != null && resourceIcon.sprite != null) {
                m_resourceIcon.overrideSprite = resourceIcon.sprite;
            }
        }
    }
}

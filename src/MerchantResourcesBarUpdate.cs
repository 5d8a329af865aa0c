/*
 * Shows one resource's icon and the player's amount of it. The icon comes from the resource icon
 * data or, with packSprite set, is loaded from Resources at the icon's pack texture path. Hard
 * coins show the bare number; other types are prefixed, e.g. "x 12".
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchantResourcesBarUpdate : MonoBehaviour
{
    public Image icon;
    public Text value;
    public ResourceTypes type;
    public bool packSprite = false;
    public void UpdateResourceValues()
    {
        if(packSprite)
        {
            icon.sprite = Resources.Load<Sprite>(GFFResourcesManager.Instance.GetResourceIcon(type).pathToIconPackTexture);
        }
        else
        {
            icon.sprite = GFFResourcesManager.Instance.GetResourceIcon(type).sprite;
        }

        if(type != ResourceTypes.HARD_COIN)
        {
            value.text = string.Format("x {0}", GFFResourcesManager.Instance.GetResource(type));
        }
        else
        {
            value.text = GFFResourcesManager.Instance.GetResource(type).ToString();
        }
    }
}

/*
 * Storehouse item slot with an amount label and a use button; when destroyed, it detaches ShowIcon
 * and RemoveCoroutine from the icon's show and hide events.
 */
using UnityEngine;
using UnityEngine.UI;

public class GFFSlotStorehouse : GFFItemSlotBase {

    #region Public properties

    public Text amount = null;

    public RebornButton use = null;

	#endregion

    #region Public methods

    public void Initialize(ConsumableItemData _item, GFFStorehouseWindow _storehouseWindow)
    {
		if(itemInfoPrefab==null)
		{
			return;
		}
    }

    #endregion

	#region MonoBehaviour callbacks

    void OnDestroy()
    {
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
    }

	#endregion
}

/*
 * Shows one entry of an offer's item scroller. Setup runs the base setup and then the virtual
 * ConfigureTemplate hook. On each index change, the entry asks its manager to snapshot the item
 * data at that index into its thumbnail. The private TakeSnaptshot does the same on its own: it
 * creates the equipable item asynchronously, makes sure the HUD camera exists, and snapshots the
 * item at the thumbnail's pixel size.
 */
using Reborn;
using UnityEngine;

public class FeaturedSpecialItemInfo : UIScrollerItem
{
    public Thumbnail itemThumbnail;
    public GameOfferItemsScroll manager;

    public void SetManager(GameOfferItemsScroll _manager)
    {
        manager = _manager;
    }

    public override void Setup()
    {
        base.Setup();
        ConfigureTemplate();
    }

    protected override void OnIndexChanged(int index)
    {
        base.OnIndexChanged(index);
        // A snapshot is only requested when SetManager has supplied a manager and that manager's
        // object is active in the hierarchy. Otherwise the thumbnail keeps whatever it showed
        // before.
        if (manager != null && manager.gameObject.activeInHierarchy)
        {
            manager.TakeSnaptshot(manager.GetItemDataByIndex(index), itemThumbnail);
        }
    }

    /// <summary>
    /// This does nothing here; subclasses override it, and it runs at the end of Setup.
    /// </summary>
    public virtual void ConfigureTemplate()
    {
    }

    void TakeSnaptshot(EquipableItemData _item, Thumbnail _thumbail)
    {
        GFFEquipableItemManager.Instance.CreateItemAsync(_item, (EquipableItem obj) =>
        {
            if (null != obj)
            {
                if (ThumbnailManager.Instance.hudCamera == null)
                    ThumbnailManager.Instance.Initialize();


                Vector2 realSize = ObjectRenderer.GetRectTransformSizeInPixels(ThumbnailManager.Instance.hudCamera, _thumbail.GetComponent<RectTransform>());
                _thumbail.TakeSnapshot(_item.objPath + "_Inventory", obj.gameObject, "DEFAULT", false, realSize);
            }
        });
    }
}

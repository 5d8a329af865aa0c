/*
 * Builds one row of the consumable developer window from a consumable prefab. Initialize creates
 * ConsumableItemData from the prefab's info path and hides the row when the manager has no prefab
 * data for that path. Otherwise it shows the icon, the rarity colour, the localized description
 * and the booster marker. The add button gives the consumable to GameFSM.gameData; the handler is
 * added in Initialize and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsumableDeveloperInfo : MonoBehaviour
{
    public RebornButton addConsumable;
    public Thumbnail icon;

    public Image bg;
    public Text description;
    public GameObject booster;

    ConsumableItemData consumable;

    public void Initialize(ConsumableItemPrefab _item)
    {
        // Subscribed before the prefab check, so a hidden row still holds the subscription until
        // it is destroyed.
        addConsumable.OnClickEvent += AddConsumable_OnClickEvent;

        consumable = new ConsumableItemData(_item.infoPrefabPath);

        ConsumableItemPrefab prefabData = GFFConsumableItemManager.Instance.GetItemPrefabObjectData(consumable.objPath);

        if (prefabData == null)
        {
            gameObject.SetActive(false);
            return;
        }

        ShowIcon();

        Color rarityColor = GFFConsumableItemManager.Instance.GetColorForRarity(prefabData.GetConsumableItemDefinition().rarity);
        bg.color = rarityColor;

        ConsumableItemDefinition consumableItemDefinition = prefabData.GetConsumableItemDefinition();

        description.text = consumableItemDefinition.GetLocalizedDescription();
        description.ArabicFix();

        booster.SetActive(consumableItemDefinition.IsBooster());
    }

    public void ShowIcon()
    {
        // Item creation is asynchronous; a null result leaves the icon unchanged.
        GFFConsumableItemManager.Instance.CreateItemAsync(consumable, (ConsumableItem obj) => 
        {
            if (obj == null)
            {
                return;
            }

            // 2D items are snapshotted from their sprite texture, and the temporary object is
            // destroyed. 3D items pass the live object under the key objPath + "_Inventory".
            if (obj.itemPrefab.GetConsumableItemDefinition().is2D)
            {
              icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture, 1);
              Destroy(obj.gameObject);
            }
            else
            {
                icon.TakeSnapshot(consumable.objPath + "_Inventory", obj.gameObject, "DEFAULT");
            }
        }, true, string.Empty);
    }

    void AddConsumable_OnClickEvent(GameObject _source)
    {
        GameFSM.gameData.AddConsumableItem(consumable, true);
    }

    public void OnDestroy()
    {
        addConsumable.OnClickEvent -= AddConsumable_OnClickEvent;
    }
}

/*
 * Lists the candidate items for one equipment slot of a fighter, and lets the user equip or
 * unequip them or add them to the armory. ItemsDeveloperWindow.Open clones the row template once
 * per item. Each ItemDeveloperInfo row shows the item's name, stats, rarity colour and loot level,
 * plus a thumbnail that loads asynchronously, and a static field tracks which row is highlighted.
 * Equip and unequip change the fighter's slot, then Close and call FighterDeveloperWindow.Reset so
 * the fighter window shows the change. Close stops pending thumbnail loads, destroys the rows and
 * unloads unused assets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemDeveloperInfo : MonoBehaviour
{
    public Thumbnail thumbnail;
    public Text nameLabel;
    public Text metalevelLabel;

    public StatDetail statDetailTemplate;

    public Button selectItemButton;
    public Button addItemToArmory;

    public Image backgroundImage;

    /// <summary>
    /// Shared by all rows, so selecting a row repaints the previously selected one in its rarity
    /// colour before the new one turns yellow.
    /// </summary>
    private static ItemDeveloperInfo currentSelected;

    /// <summary>
    /// Handle to the thumbnail load, kept so Clean can stop it if the row is destroyed before
    /// loading ends.
    /// </summary>
    SmartCoroutine smartCoroutine;
    EquipableItemPrefab item;

    public void Initialize(EquipableItemPrefab _item)
    {
        item = _item;
        nameLabel.text = _item.equipmentInfo.GetLocalizedName() + " --- " + _item.name;

        // The template is shown only while it is being cloned, so each stat row starts out active;
        // it is hidden again afterwards.
        statDetailTemplate.gameObject.SetActive(true);

        foreach (var stat in _item.equipmentInfo.stats)
        {
            StatDetail detail = Instantiate(statDetailTemplate);
            detail.Initialize(stat.statModifier.fighterStat.sprite, stat.GetStatType(), stat.GetValue(0), !stat.isAdditive);
            detail.transform.SetParent(statDetailTemplate.transform.parent, false);
        }

        statDetailTemplate.gameObject.SetActive(false);

        backgroundImage.color = GFFEquipableItemManager.Instance.GetColorForRarity(_item.equipmentInfo.rarity);

        smartCoroutine = GFFEquipableItemManager.Instance.CreateItemAsync(new EquipableItemData(_item.infoPrefabPath), (obj) =>
        {
            if (obj == null)
                return;

            thumbnail.gameObject.SetActive(true);
            if (obj.itemPrefab.equipmentInfo.is2D)
            {
                thumbnail.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture);
                Destroy(obj.gameObject);
            }
            else
            {
                thumbnail.TakeSnapshot(_item.infoPrefabPath + "_Inventory", obj.gameObject);
            }
        }, true);

        // Shows the item's readable rank and metalevel, followed by its raw loot metalevel.
        metalevelLabel.text = string.Format("{0} LootLevel: {1} ", FighterManager.Instance.GetReadableRankAndMetaLevel(_item.equipmentInfo.metalevel), _item.equipmentInfo.lootMetalevel);
    }

    public void Select()
    {
        if(currentSelected != null)
        {
            currentSelected.backgroundImage.color = GFFEquipableItemManager.Instance.GetColorForRarity(currentSelected.item.equipmentInfo.rarity);
        }

        currentSelected = this;
        currentSelected.backgroundImage.color = Color.yellow;
    }

    public void Clean()
    {
        // ItemsDeveloperWindow.Close calls this for each row before destroying it.
        smartCoroutine.Kill();
    }
}

public class ItemsDeveloperWindow : MonoBehaviour
{
    public ItemDeveloperInfo itemInfoTemplate;
    public Button equipButton;
    public Button unequipButton;
    public Button closeButton;

    /// <summary>
    /// Item of the last clicked row, cleared on each Open; equipping does nothing while it is null.
    /// </summary>
    private EquipableItemPrefab selectedItem;

    private List<ItemDeveloperInfo> createdItems = new List<ItemDeveloperInfo>();

    public void Open(FighterData _fighter, SlotType _slot, IList<EquipableItemPrefab> _items)
    {
        gameObject.SetActive(true);
        selectedItem = null;

        // Uses the same template pattern as the stat rows: active while cloning, hidden
        // afterwards.
        itemInfoTemplate.gameObject.SetActive(true);

        foreach (var item in _items)
        {
            // Each row's listeners capture their own item, so clicking a row selects that row's
            // item.
            EquipableItemPrefab itemIt = item;
            ItemDeveloperInfo newItemRow = Instantiate(itemInfoTemplate);
            newItemRow.transform.SetParent(itemInfoTemplate.transform.parent, false);
            newItemRow.Initialize(itemIt);
            newItemRow.name = itemIt.name;

            newItemRow.selectItemButton.onClick.AddListener(() =>
            {
                newItemRow.Select();
                selectedItem = itemIt;
            });

            newItemRow.addItemToArmory.onClick.AddListener(()=>
            {
                // Adds new item data, built from the prefab path, to the armory; the fighter's
                // slot is not changed.
                GameFSM.gameData.armory.AddItem(new EquipableItemData(itemIt.infoPrefabPath), true);
            });

            createdItems.Add(newItemRow);
        }

        itemInfoTemplate.gameObject.SetActive(false);

        equipButton.onClick.AddListener(() =>
        {
            if (selectedItem == null)
                return;
            // Any item already in the slot is removed first, so the slot ends up holding only the
            // new one.
            EquipableItemData equippedItem = _fighter.GetItem(_slot);
            if(equippedItem != null)
            {
                _fighter.RemoveItem(equippedItem);
            }
            // selectedItem is the item of the row last clicked since the window was opened.
            _fighter.AddItem(new EquipableItemData(selectedItem.infoPrefabPath), _slot, false);

            Close();
            FighterDeveloperWindow.Reset();
        });

        closeButton.onClick.AddListener(() =>
        {
            Close();            
        });

        // Empties the slot if it holds an item; the window is closed and the fighter window
        // rebuilt either way.
        unequipButton.onClick.AddListener(() =>
        {
            EquipableItemData equippedItem = _fighter.GetItem(_slot);
            if (equippedItem != null)
            {
                _fighter.RemoveItem(equippedItem);
            }
            Close();
            FighterDeveloperWindow.Reset();
        });
    }

    // Closes the window
    private void Close()
    {
        equipButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        unequipButton.onClick.RemoveAllListeners();

        foreach (ItemDeveloperInfo infos in createdItems)
        {
            infos.Clean();
            Destroy(infos.gameObject);
        }
        createdItems.Clear();

        gameObject.SetActive(false);

        // Frees the assets left unreferenced once the rows and their thumbnails are destroyed.
        Resources.UnloadUnusedAssets();
    }

}

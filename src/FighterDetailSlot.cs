/*
 * Drives one equipment slot in the fighter detail panel. A locked slot shows its unlock rank and
 * ignores clicks. An unlocked slot shows either a default image or a thumbnail of its item. The
 * item manager builds the thumbnail asynchronously, and it is rebuilt whenever the thumbnail
 * raises onShow. onHide stops any pending build and destroys the snapshot. A click selects the
 * slot and reports its slot type through a static event.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterDetailSlot : MonoBehaviour 
{
    public delegate void OnSlotTouch(SlotType _slot);
    /// <summary>
    /// The event is static, so one subscriber hears touches from every slot instance.
    /// </summary>
    public static event OnSlotTouch onSlotTouch;

    public SlotType slotType;
    public Image selectedImg;
    public Image defaultItemImg;
    public Text unlockAtLevelTxt;
    public Thumbnail itemThumbnail;
    public GameObject unlockedGrp;
	public GameObject lockedGrp;
	public RebornButton btn;

    public bool IsLocked
    {
        get;
        private set;
    }

	private EquipableItemData item;
    private bool isSelected;

	private SmartCoroutine itemCoroutine;

	public void Initialize(EquipableItemData _item, int _unlockAtLvl = 0, bool _unlocked = true)
	{
        IsLocked = !_unlocked;

		bool hasItem = _item != null;

		this.unlockedGrp.SetActive(!IsLocked);
		this.lockedGrp.SetActive(IsLocked);
		this.defaultItemImg.gameObject.SetActive(!hasItem);

		if (!hasItem) 
		{
			// Unhooks handlers left over from an earlier item when the slot is reused empty.
			// Removing a handler that was never added does nothing.
			this.itemThumbnail.onShow -= ShowThumbnail;
            this.itemThumbnail.onHide -= RemoveCoroutine;
            itemThumbnail.gameObject.SetActive (false);
		}

        this.btn.interactable = !IsLocked;

        if (IsLocked)
        {
            this.unlockAtLevelTxt.text = FighterManager.Instance.GetReadableRankAndMetaLevel(_unlockAtLvl);
        }
        else
        {
            this.item = _item;

            if (hasItem)
            {
                itemThumbnail.gameObject.SetActive(true);
                ShowThumbnail();

                // Close and OnDestroy check item before they unhook these handlers.
                this.itemThumbnail.onShow += ShowThumbnail;
                this.itemThumbnail.onHide += RemoveCoroutine;
            }
        }
	}
	public void Close()
	{
        this.Select(false, true);
        this.itemThumbnail.Remove(false);

		if (this.item != null) {
			this.itemThumbnail.onShow -= ShowThumbnail;
            this.itemThumbnail.onHide -= RemoveCoroutine;
		}
	}

	private void OnEnable()
	{
		this.btn.OnClickEvent += this.OnTouch;
	}

	private void OnDisable()
	{
		this.btn.OnClickEvent -= this.OnTouch;
	}

	private void OnDestroy()
	{
		if (this.item != null) {
			this.itemThumbnail.onShow -= ShowThumbnail;
            this.itemThumbnail.onHide -= RemoveCoroutine;
		}
	}

    public void Select(bool _select, bool _force = false)
    {
        if (!_force && _select == this.isSelected)
        {
            return;
        }

        this.isSelected = _select;
        this.selectedImg.gameObject.SetActive(_select);
    }

	private void ShowThumbnail()
	{
        // The build is skipped while the slot is inactive, and a later onShow call retries it.
        if (!gameObject.activeSelf)
            return;

        // Cancels any build still running, so two callbacks cannot both write a snapshot.
        RemoveCoroutine();

		// create asynchronously
		this.itemCoroutine = GFFEquipableItemManager.Instance.CreateItemAsync(this.item, delegate(EquipableItem obj) {

	        // The slot may have been emptied, or the load may have failed, by the time this
	        // callback runs.
	        if (this.item == null || obj == null)
	        {
	            return;
	        }

	        if (obj.itemPrefab.equipmentInfo.is2D)
	        {
	            // 2D items snapshot their sprite texture, with UTIL2 items scaled to 0.6. The
	            // spawned object is then destroyed.
	            float scale = 1.0f;

	            if (obj.itemPrefab.equipmentInfo.type == EquipableType.UTIL2)
	            {
	                scale = 0.6f;
	            }

	            this.itemThumbnail.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture, scale);

	            Destroy(obj.gameObject);
	        }
	        else
	        {
	            this.itemThumbnail.TakeSnapshot(this.item.objPath, obj.gameObject);
	        }
	    }, true, string.Empty);
	}

    private void RemoveCoroutine()
    {
        if(itemCoroutine != null)
            itemCoroutine.Kill();

        this.itemThumbnail.DestroyThumbnail();

        itemCoroutine = null;
    }

	private void OnTouch (GameObject _source)
	{
        this.Select(true);

        if (onSlotTouch != null)
        {
            onSlotTouch(this.slotType);
        }
	}
}

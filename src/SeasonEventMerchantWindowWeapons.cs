/*
 * Loads an equipable item from a path asynchronously and snapshots it into this object's
 * Thumbnail. If this object was destroyed or deactivated in the meantime, the item is destroyed
 * instead.
 */
using UnityEngine;

public class SeasonEventMerchantWindowWeapons : MonoBehaviour
{
	private const string THUMBNAIL_NAME = "DEFAULT_PORTRAIT";
	
	public void Initialize(string _path)
	{
		EquipableItemData data = new EquipableItemData(_path);
		GFFEquipableItemManager.Instance.CreateItemAsync(data, (obj) => 
		{ 
			if (obj == null)
				return;

			if (this == null || !this.gameObject.activeSelf)
			{
				Destroy(obj.gameObject);
				return;
			}
			GetComponent<Thumbnail>().TakeSnapshot(obj.name, obj.gameObject, THUMBNAIL_NAME, false);
		});
	}

	public void OnDestroy()
	{
		StopAllCoroutines();
	}
}

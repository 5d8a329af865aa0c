/*
 * Shows a fighter offered for hire: class, rarity, name, power, rank, price and a snapshot
 * thumbnail. Initialize fills the card and hooks both buttons to open the hiring window with the
 * computed costs. Close unhooks the thumbnail and cancels its pending async fighter load.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterHireInfo : MonoBehaviour
{
	public Image classImg;
	public Image resourceImg;
	public Image[] rarityImgs;

	public Text nameTxt;
	public Text powerTxt;
	public Text rankTxt;
	public Text priceTxt;

	public Thumbnail thumbnail;

	public Image[] imagesToDisable;
	public Material disabledMaterial;
	
	public RebornButton btn;
	public RebornButton infoBtn;

	public CityFighter fighter;
	public GFFResourcesCollection[] hiringCosts;

	private Coroutine fighterCoroutine;
	private GameObject fighterGO;

	public FighterHireInfo Initialize(GladiatorResidence _residence, CityFighter _fighter)
	{
		this.fighter = _fighter;

		classImg.sprite = FighterManager.Instance.GetClassSprite(this.fighter.Data.type);

		// Rarity images past the fighter's rarity index are dimmed, so rarity 1 with 5 images dims
		// indices 2 to 4.
		for (int i = ((int)this.fighter.Data.rarity) + 1; i < rarityImgs.Length; i++)
			rarityImgs[i].Alpha(0.2f);

		hiringCosts = FighterManager.Instance.GetFighterPrice(fighter.Data);

		nameTxt.text = this.fighter.Data.name;
		nameTxt.ArabicFix();

		powerTxt.text = "" + this.fighter.GladiatorStats.GetPower();
		rankTxt.text = "" + this.fighter.Data.GetCurrentRank(true);

		// The amount is written only for a single-cost price, but the icon always comes from the
		// first cost, so the array needs at least one entry.
		if (hiringCosts.Length == 1) { 
			priceTxt.text = "" + hiringCosts[0].quantity;
		}
		resourceImg.sprite = GFFResourcesManager.Instance.resourcesDefinition.GetResource(hiringCosts[0].type).sprite;		
		// Hard coins get a -15 degree tilt on z; other resources are set to no rotation.
		resourceImg.transform.localEulerAngles = hiringCosts[0].type == ResourceTypes.HARD_COIN ? new Vector3(0, 0, -15) : Vector3.zero;

		if (base.gameObject.activeInHierarchy)
		{
			this.SetThumbnail();
		}
		thumbnail.onShow += SetThumbnail;
		btn.OnClickEvent += OnInfoTouch;
		infoBtn.OnClickEvent += OnInfoTouch;

		// Any non-empty string from CanHireFighter switches the card to the disabled material, and
		// the buttons stay hooked.
		if (!string.IsNullOrEmpty(CityManager.Instance.CanHireFighter()))
		{
			ConfigureDisableMode();
		}

		return this;
	}

	public void Close()
	{
		thumbnail.onShow -= SetThumbnail;
		if (FighterManager.Instance != null)
		{
			FighterManager.Instance.RemoveAsyncRequest(GetAsyncId());
		}
	}

	void SetThumbnail()
	{
		// Loads the fighter asynchronously, then snapshots it into the thumbnail under the fighter
		// id, using the visual prefab name with "_FULL" appended.
		FighterManager.Instance.InstantiateAsyncFighter(GetAsyncId(), fighter.Data, true, false,
		(go, data) => {
			this.thumbnail.TakeSnapshot(this.fighter.Data.id, go, data.visualPrefab + "_FULL", true);
		}, null,
		FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
	}

	string GetAsyncId()
	{
		return fighter.Data.id + "_HIRE_FIGHTER";
	}

	void OnInfoTouch(GameObject _source)
	{
		CityHud.Instance.FighterWindow.OpenWithHiringFighter(this.fighter, hiringCosts);
	}

	void GladiatorHired(bool _hired)
	{
	}

	void ConfigureDisableMode()
	{
		foreach (Image img in imagesToDisable) {
			img.material = disabledMaterial;
		}
	}
}

/*
 * Fills one roster card from a CityFighter, or shows an empty slot when the fighter is null. Open
 * sets the labels, sliders and badges from the fighter's data and current task, then hooks the
 * thumbnail's show event and the card button. Close unhooks both and cancels the pending thumbnail
 * request, so each Open with a fighter needs a matching Close before the card is reused.
 * GetAsyncId links the draw started in SetThumbnail to the cancel in Close.
 */
using Reborn.TaskManaging;
using RebornSantaRun;
using UnityEngine;
using UnityEngine.UI;

public class AvailableGladiatorInfo : MonoBehaviour
{
	public Sprite healingSp;
	public Sprite trainingSp;
	public Sprite restingSp;

	public Text gladiatorNameTxt;
	public Text statusTxt;
	public Text powerTxt;
	public Text rankLvlTxt;
	
	public Image gladiatorClassImg;
	public Image statusImg;
	public Thumbnail gladiatorThumb;
	
	public Slider expSlider;
	public Slider healthSlider;
	
	public GameObject levelUpBadge;

	public BetterWeaponAvailableBadge weaponBadge;
	
	public GameObject availableGrp;
	public GameObject statusGrp;
	public GFFEmptySlot emptySlot;
	public RebornButton btn;

	public CityFighter fighter;

	public void Open (CityFighter _fighter, bool _isAvailableSlot, int _unlockAt) 
	{
		bool isFighter = _fighter != null;
		availableGrp.SetActive(isFighter);
		emptySlot.gameObject.SetActive(!isFighter);
		if (!isFighter)
		{

			// The number shown is one past _unlockAt, so _unlockAt 2 reads "3".
			emptySlot.Initialize(!_isAvailableSlot, RebornLocalization.Get("UNLOCKED_AT") + " " + (_unlockAt + 1));
			return;
		}
		// The fighter is stored only on this branch; SetThumbnail, OnFighterTouch and GetAsyncId
		// read it later.
		this.fighter = _fighter;

		//TOP
		FighterStats stats = _fighter.GladiatorStats;
		gladiatorNameTxt.text = fighter.Data.name;
		gladiatorNameTxt.ArabicFix();

		powerTxt.text = "" + stats.GetPower();
		rankLvlTxt.text = FighterManager.Instance.GetReadableRankAndMetaLevel(this.fighter.Data.GetMetaLevel());

		expSlider.value = this.fighter.Data.GetExpProgress();
		healthSlider.value = this.fighter.GetHealthProgress();

		gladiatorClassImg.sprite = FighterManager.Instance.GetClassSprite(this.fighter.Data.type);

		bool showLevelUp = this.fighter.Data.CanLevelUp() || this.fighter.Data.CanPromote();
		// The badge stays hidden while a LEVELING_UP task already runs for this fighter, even if
		// it could level up or be promoted.
		levelUpBadge.SetActive(showLevelUp && !TaskManager<TaskTypes>.Instance.HasTaskType(this.fighter, TaskTypes.LEVELING_UP));

		weaponBadge.Initialize(_fighter.Data, _fighter.GladiatorStats);

		Task<TaskTypes> task = this.fighter.GetCurrentTask();
		// This is re-enabled on every Open because the default case below turns it off.
		statusImg.enabled = true;
		if (task != null)
		{
			switch(task.type)
			{
				case TaskTypes.HEALING:
					statusTxt.text = RebornLocalization.Get("GLADIATOR_HEALING_STATUS");
					statusTxt.ArabicFix();
					statusImg.sprite = healingSp;
				break;
				case TaskTypes.TRAINING:
					statusTxt.text = RebornLocalization.Get("GLADIATOR_TRAINING_STATUS");
					statusTxt.ArabicFix();
					statusImg.sprite = trainingSp;
				break;
				case TaskTypes.LEVELING_UP:
					statusTxt.text = RebornLocalization.Get("TRAINING_LEVELING_UP");
					statusTxt.ArabicFix();
					statusImg.sprite = trainingSp;
				break;
				// Any other task type clears the status, while the thumbnail and click handlers below
				// are still wired for this card.
				default:
					statusTxt.text = string.Empty;
					statusImg.enabled = false;
				break;
			}			
		}
		else
		{
			statusTxt.text = RebornLocalization.Get("STATUS_RESTING");
			statusTxt.ArabicFix();
			statusImg.sprite = restingSp;
		}		

		gladiatorThumb.GetComponent<ScrollAutoHideElement>().ForceRefresh();
		// The thumbnail is drawn at once only if it is enabled after ForceRefresh; otherwise the
		// onShow hook draws it when it is shown.
		if (gladiatorThumb.enabled) {
			SetThumbnail();
		}
		// Each Open adds one handler to each event and Close removes one, so Open and Close must
		// alternate.
		gladiatorThumb.onShow += new Thumbnail.OnShowHideEvent(SetThumbnail);
		btn.OnClickEvent += OnFighterTouch;
	}

	/// <summary>
	/// Builds a predicate that keeps the fighters able to use the item. Helmet and utility items
	/// match the item's canBeUsedBy type, and weapon and shield items map to a fixed fighter type.
	/// Any other equipment type yields null. The lambdas read _itemPrefab when they run, not when
	/// they are built.
	/// </summary>
	System.Predicate<FighterData> GetFilterItems(EquipableItemPrefab _itemPrefab)
	{
		System.Predicate<FighterData> filterFunction = null;

		switch (_itemPrefab.equipmentInfo.type)
		{
			case EquipableType.HELMET:
				filterFunction = (x => x.type == _itemPrefab.equipmentInfo.canBeUsedBy);
				break;
			case EquipableType.UTIL1:
				filterFunction = (x => x.type == _itemPrefab.equipmentInfo.canBeUsedBy);
				break;
			case EquipableType.UTIL2:
				filterFunction = (x => x.type == _itemPrefab.equipmentInfo.canBeUsedBy);
				break;
			case EquipableType.DUAL:
				filterFunction = (x => x.type == FighterTypes.DUAL_WEAPON);
				break;
			case EquipableType.ONEHAND:
				filterFunction = (x => x.type == FighterTypes.SWORD_SHIELD);
				break;
			case EquipableType.SHIELD:
				filterFunction = (x => x.type == FighterTypes.SWORD_SHIELD);
				break;
			case EquipableType.SPEAR:
				filterFunction = (x => x.type == FighterTypes.SPEAR);
				break;
			case EquipableType.TWOHANDS:
				filterFunction = (x => x.type == FighterTypes.TWO_HANDED);
				break;
		}

		return filterFunction;
	}

	public void Close()
	{
		// GetAsyncId needs a fighter, so the cancel is skipped when no fighter was ever set.
		if (this.fighter != null)
		{
			gladiatorThumb.DestroyThumbnail();
			FighterManager.Instance.RemoveAsyncRequest(GetAsyncId());			
		}
		gladiatorThumb.onShow -= SetThumbnail;
		btn.OnClickEvent -= OnFighterTouch;
	}

	void SetThumbnail()
	{
		// This uses the same id as Close, so Close can cancel a draw that is still pending.
		FighterThumbnailsDrawerHelper.DrawThumbnail(gladiatorThumb, this.fighter.Data, GetAsyncId());
	}

	void OnFighterTouch(GameObject _source)
	{
		CityHud.Instance.FighterWindow.OpenWithOwnedFighter(this.fighter);
	}

	string GetAsyncId()
	{
		// For example, an id of 12 gives "12_AVAILABLE_FIGHTER". The suffix keeps it apart from
		// the "_HIRE_FIGHTER" id that FighterHireInfo builds for the same fighter.
		return this.fighter.Data.id + "_AVAILABLE_FIGHTER";
	}
}

/*
 * Panel inside a fighter window that shows one fighter's name, class, rank, level, main stats,
 * other stats, power and rarity, plus either a hire button or a description. Setup must run first:
 * it swaps the prefab field for a live instance under hireBtnAnchor, which Open later shows, hides
 * or initializes. Open fills the six fixed stat texts, clones defaultRow for each other base stat
 * and keeps the clones so that Close can destroy them. When hiring costs are given, the hire
 * button calls AskBuyWindow, which opens the buy window with the missing resources if payment did
 * not go through.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoreInfoView : MonoBehaviour
{
    public RenderTextureImage fighterImg;
    public FighterDetailRow defaultRow;
	public GFFMultiResourceButton multiResourceHireBtnPrefab;
	public RectTransform hireBtnAnchor;
	public Text fighterNameTxt;
	public Text fighterDescriptionText;
    public Image classImg;
    public Text rankTxt;
    public Text levelTxt;
    public Text fameTxt;
    public Text attackValueTxt;
    public Text armorValueTxt;
    public Text defenseValueTxt;
    public Text movementValueTxt;
    public Text healthValueTxt;
    public Text damageValueTxt;
    public Text powerText;
    public RarityStars rarityStars;

    FighterWindow parent;
    CityFighter fighter;
    GFFResourcesCollection[] hiringCosts;
    List<FighterDetailRow> detailRowsList = new List<FighterDetailRow>();

    public void Setup(FighterWindow _parent)
    {
        parent = _parent;
		// The field is overwritten with the instance, so every later use of
		// multiResourceHireBtnPrefab refers to the live button, not the asset.
		multiResourceHireBtnPrefab = Instantiate<GFFMultiResourceButton>(multiResourceHireBtnPrefab);
		multiResourceHireBtnPrefab.transform.SetParent(hireBtnAnchor, false);
		multiResourceHireBtnPrefab.transform.localPosition = Vector3.zero;
		multiResourceHireBtnPrefab.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void Open(CityFighter _fighter, GFFResourcesCollection[] _hiringCosts)
    {
        gameObject.SetActive(true);

		hiringCosts = _hiringCosts;
        fighter = _fighter;
        FighterData data = fighter.Data;
		// For fighters with more than one manager, we want to use the specific stats of the manager
        FighterStats stats = fighter.GladiatorStats;

        // Hero names are localization keys; other fighters show their stored name as is.
        if (data.type != FighterTypes.HERO)
        {
            fighterNameTxt.text = data.name;
        }
        else
        {
            fighterNameTxt.text = RebornLocalization.Get(data.name);
        }
        fighterNameTxt.ArabicFix();

        classImg.sprite = FighterManager.Instance.GetClassSprite(data.type);
        rankTxt.text = data.GetCurrentRank(true).ToString();
        levelTxt.text = "LVL " + data.GetRelativeLevel(true);
        SetStatText(stats, StatType.ATTACK, attackValueTxt);
        SetStatText(stats, StatType.ARMOR, armorValueTxt);
        SetStatText(stats, StatType.DEFENSE, defenseValueTxt);
        SetStatText(stats, StatType.MOVEMENT_POINTS, movementValueTxt);
        SetStatText(stats, StatType.HEALTH, healthValueTxt);
        SetStatText(stats, StatType.DAMAGE, damageValueTxt);

        // defaultRow is set up first because every extra row below is cloned from it.
        defaultRow.Initialize(fighter.Data.rarity, true);

        // Create detail rows using the default stats list in FighterStats
        foreach (FighterStatSO.SerializableFighterStat baseStat in stats.baseStats)
        {
            StatType type = baseStat.stat.statType;
            // These six stats already have their own text fields, so they get no extra row.
            switch (type)
            {
                case StatType.ATTACK:
                case StatType.ARMOR:
                case StatType.DEFENSE:
                case StatType.MOVEMENT_POINTS:
                case StatType.HEALTH:
                case StatType.DAMAGE:
                    continue;
            }

            FighterDetailRow newRow = Instantiate(defaultRow);
            newRow.transform.SetParent(defaultRow.transform.parent, false);
            // The last flag alternates with the row count: the first clone gets false, the second
            // true, the third false, and so on.
            newRow.Initialize(type.ToString(), stats.GetStat(type).GetTotalValue().ToString(), detailRowsList.Count % 2 == 1);

            detailRowsList.Add(newRow);
        }

		// Non-empty hiring costs mean the fighter can be hired, so the hire button is shown;
		// otherwise the panel shows a description.
		if (hiringCosts != null && hiringCosts.Length > 0)
        {
			multiResourceHireBtnPrefab.gameObject.SetActive (true);
			fighterDescriptionText.gameObject.SetActive (true);

			// A non-empty result is a localization key giving why hiring is blocked; the button is
			// then hidden and the reason shown in red.
			string notAvailableFighter = CityManager.Instance.CanHireFighter ();
			if (!string.IsNullOrEmpty (notAvailableFighter)) {
				multiResourceHireBtnPrefab.gameObject.SetActive (false);
				fighterDescriptionText.text = RebornLocalization.Get (notAvailableFighter);
				fighterDescriptionText.ArabicFix();
				fighterDescriptionText.color = Color.red;
			} else {
				fighterDescriptionText.gameObject.SetActive (false);

				if (multiResourceHireBtnPrefab.gameObject.activeSelf) {
					// AskBuyWindow is passed as the button's callback and receives whether the
					// payment went through.
					multiResourceHireBtnPrefab.Initialize (hiringCosts, 0.0f, AskBuyWindow, "_HIRE", null);
				}
			}
        }
        else
        {
            multiResourceHireBtnPrefab.gameObject.SetActive (false);
            fighterDescriptionText.gameObject.SetActive (true);

            if (fighter.Data.type != FighterTypes.HERO)
            {
                // The description comes from the class entry matching the fighter's visual prefab;
                // if either lookup returns null, the text keeps its earlier content.
                FighterManager.GladiatorClass classInfo = FighterManager.Instance.GetFighterClass(fighter.Data.type);
				if (classInfo != null) {
					FighterManager.CharacterInfo characterInfo = classInfo.GetCharacterInfo(fighter.Data.visualPrefab);
					if (characterInfo != null)
					{
						fighterDescriptionText.text = RebornLocalization.Get(characterInfo.descriptionKey);
						fighterDescriptionText.ArabicFix();
					}
				}
                
            }
            else
            {
                // Heroes are looked up by name in the hero unlock data.
                HeroFigtherSO heroFighter = FighterManager.Instance.heroesUnlocks.GetHeroByName(fighter.Data.name);
                fighterDescriptionText.text = RebornLocalization.Get(heroFighter.desc_key);
                fighterDescriptionText.ArabicFix();
            }  
        }

        powerText.text = _fighter.GladiatorStats.GetPower().ToString();
        rarityStars.SetRarity(_fighter.Data.rarity);
    }

    public void SetStatText(FighterStats _stats, StatType _type, Text _statText)
    {
        FighterStats.StatEntry stat = _stats.GetStat(_type);
        // The integer total value is shown.
        _statText.text = stat.GetTotalIntValue().ToString();
        
		float statBonus = GameFSM.gameData.GetGlobalAccumulatedBonus(BonusTypes.FIGHTER_STATS, true, stat.Stat.name);
		// The text is colored when any global fighter-stats bonus applies to this stat's name.
		if (statBonus != 0.0f)
        {
			_statText.color = CityHud.Instance.bonusTextColor;
        }
    }

	private void HandleEvolutionOnClick (GameObject _source)
	{
		parent.OpenEvolution (fighter);
	}

	/// <summary>
	/// Re-renders the fighter's model for the panel's current fighter.
	/// </summary>
	public void ReOpen()
	{
		ShowGladiator ();
	}

	private void ShowGladiator()
	{
		// The earlier render is removed before a new one is requested.
		fighterImg.Remove(true);

		parent.InstantiateAndRenderFighter(fighter.Data, fighterImg.transform as RectTransform, (GameObject go, Texture tex) =>
		{
			// When the render is ready, the image is shown, its DragButton is linked to the
			// rendered object's OrbitalObject, and the texture is applied.
			fighterImg.gameObject.SetActive(true);
			go.GetComponent<OrbitalObject>().Btn = fighterImg.GetComponent<DragButton>();
    		fighterImg.SetTexture(tex);
		});
	}

	public void Close()
	{
		foreach (FighterDetailRow row in detailRowsList)
		{
			Destroy(row.gameObject);
		}
		// A new list replaces the old one once the clones are destroyed, so the next Open starts
		// with no rows.
		detailRowsList = new List<FighterDetailRow>();
		gameObject.SetActive(false);
	}

	private void AskBuyWindow(bool _paid)
	{
		if (_paid)
		{
			GladiatorHired(true);
		}
		else
		{
			// On a failed payment, the missing resources are worked out from hiringCosts and
			// passed to the buy window, which reports back to GladiatorHired.
			ResourcesCollection<ResourceTypes>[] diff = GFFResourcesManager.Instance.GetResourcesDiff(hiringCosts);
			GFFBuyHardWindow.Instance.Open(RebornLocalization.Get("HIRE_GLADIATOR_DESCRIPTION", fighter.Data.name), GladiatorHired, null, diff);
		}
	}

	private void GladiatorHired(bool _paid)
	{
		if (_paid)
		{
		}
	}
}

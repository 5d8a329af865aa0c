/*
 * Shows one orb type's clan bonus as five level sliders and an activate button. Initialize
 * receives the fractional and whole levels the held orbs can pay for, fills the sliders, and marks
 * levels at or above the clan building's level as locked. Update then switches each frame between
 * a countdown with the active bonus percentage and the activate button. Clicking raises
 * OnClickActivate with the type and the whole level, and the parent orb content charges the cost.
 */
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class ClanWindowOrbContentOrbsBonusBar : MonoBehaviour
{
	public string descriptionKey;
	public ResourceTypes orbsType;

	public List<Slider> levelSliders = new List<Slider>();

	public List<GameObject> glows = new List<GameObject>();
	public List<GameObject> percentageText = new List<GameObject>();
	public List<GameObject> levelTxt = new List<GameObject>();

	public Color filledLevel;
	public Color completeLevel;
	public Color noBuildingLevel;

	public RebornButton activateButton;
	public Text quantity;
	public Text bonusReaminingValue;
    public Text bonusValue;
	public bool isABonusActive;
	public Text description;

	/// <summary>
	/// The whole number of levels the current orbs can pay for, sent with the click event.
	/// </summary>
	private int levelOfBonus;

	private ClanBuilding building;

	private bool canActivateBonus;
	public delegate void OnClickActivateBonus(ResourceTypes _type, int _level);
	public event OnClickActivateBonus OnClickActivate;

	private ClanWindowOrbContent orbsContent;

	/// <summary>
	/// Nothing is shown until Initialize has found the building.
	/// </summary>
	public void Update()
	{
		if (building != null)
		{
			float remainingTime = 0f;
			isABonusActive = building.IsDonationActive (orbsType, TimeManager.Instance.GetServerTime (), out remainingTime);

			if (isABonusActive)
			{
				activateButton.gameObject.SetActive (false);
				bonusReaminingValue.transform.parent.gameObject.SetActive (true);
				bonusReaminingValue.text = Task<TaskTypes>.GetSpecialFormatedTime (remainingTime);

				bonusValue.gameObject.SetActive (true);
					
				// The percentage is taken from the building's first active donation.
				bonusValue.text = string.Format("+{0}%", (building.GetFirstActiveDonation ().cachedValue * 100f).ToString());
				
				
			} else
			{
				// Activation is allowed only with at least one payable level and while no bar in
				// the parent panel has an active bonus, so only one bonus runs at a time.
				activateButton.interactable = canActivateBonus && !orbsContent.CheckIfThereIsABonusActivate ();
				activateButton.gameObject.SetActive (true);
				bonusValue.gameObject.SetActive (false);
				bonusReaminingValue.transform.parent.gameObject.SetActive (false);
			}
		}
	}



	public void Initialize (float _levelsWithQuatity, int _realLevelsWithQuatity, int _orbsUsed, ClanWindowOrbContent _orbsContent)
	{
		orbsContent = _orbsContent;

		building = CityManager.Instance.FindBuilding (UniqueBuildingTypes.CLAN) as ClanBuilding;

		ClanBuilding.DonationsParameters donation =  building.SearchDonationParameters (orbsType);

		description.text = RebornLocalization.Get (descriptionKey, new string[1] {donation.bonusDurationInHours.ToString ()});
		description.ArabicFix ();
		canActivateBonus = _realLevelsWithQuatity > 0;
		quantity.text = string.Format ("{0}/{1}", _orbsUsed.ToString(), building.GetMaxOfferAllowed ().ToString ());
		levelOfBonus = _realLevelsWithQuatity;
		// The loop assumes five levels, so each list needs at least five entries. Every slot is
		// reset first because Initialize runs again after changes.
		for (int i = 0; i < 5; i++)
		{
			levelTxt [i].SetActive (false);
			levelSliders [i].value = 0f;
			glows [i].SetActive (false);
			percentageText [i].GetComponent<Text> ().text = string.Format ("{0}%", building.GetDonationBonusValue(orbsType, i) * 100f).ToString();
		}
		// Fully payable levels are filled, and the previous level's percentage label is hidden.
		for (int i = 0; i < _realLevelsWithQuatity; i++)
		{
			levelSliders [i].value = 1f;
			glows [i].SetActive (true);
			levelSliders [i].fillRect.GetComponent<Image> ().color = completeLevel;
			if (i > 0)
			{
				percentageText[i-1].SetActive(false);
			}
		}
		// The next level shows the fractional part, so 2.5 levels give slider 2 a value of 0.5.
		if (_realLevelsWithQuatity < 5)
		{
			levelSliders [_realLevelsWithQuatity].value = _levelsWithQuatity - _realLevelsWithQuatity;
			levelSliders [_realLevelsWithQuatity].fillRect.GetComponent<Image> ().color = filledLevel;
		}

		activateButton.interactable = _realLevelsWithQuatity > 0;
		activateButton.OnClickEvent -= OnClickActivateButton;
		activateButton.OnClickEvent += OnClickActivateButton;

		// Levels from the building's level up are drawn full in the locked color with their level
		// text. A building at level 3 locks indices 3 and 4, overriding the fills above.
		for (int i = building.GetLevel (); i < 5; i++)
		{
			levelSliders [i].value = 1;
			glows [i].SetActive (false);
			levelSliders [i].fillRect.GetComponent<Image> ().color = noBuildingLevel;
			percentageText [i].SetActive (false);
			levelTxt [i].SetActive (true);
		}

	}

	private void OnClickActivateButton(GameObject _source)
	{
		if (OnClickActivate != null)
		{
			OnClickActivate (orbsType, levelOfBonus);
		}
	}
}

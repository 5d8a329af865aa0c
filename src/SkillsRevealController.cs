/*
 * Runs the paid skill reveal in the fighter presentation window. Initialize works out the next
 * reveal step from the fighter's data, sets the cost and the buy button, and shows the slots
 * already revealed. Each paid click generates a pair of skills, writes the reveal into the
 * fighter, moves the step forward and saves. VIP status changes the prices and which buttons are
 * visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains Reveal logic both of the game and and the UI of Fighter Presentation Window.
/// Yes, the name is a bit confusing.
/// </summary>
public class SkillsRevealController : MonoBehaviour
{
	#region Variables	
	/// <summary>
	/// Reveal steps with an index up to this value are active skill pairs.
	/// </summary>
	const int SKILL_REVEAL_INDEX_IS_ACTIVE_SKILL = 1;
	const int MIN_HQ_LEVEL_TO_REVEAL_SKILLS = 3;
	const string BUY_HARD_WINDOW_REVEAL_SKILLS = "SKILL_REVEAL";

	private const string FREE_KEY = "_FREE";

	/// <summary>
	/// The order of reveal steps; a step's index is its position here.
	/// </summary>
	private static readonly UnlockTypes[] SKILLS_IN_REVEAL_ORDER = new UnlockTypes[]{
		UnlockTypes.ActiveSkill1,
		UnlockTypes.ActiveSkill2,
	};

	/// <summary>
	/// Cost per reveal step, indexed the same way as SKILLS_IN_REVEAL_ORDER; entries past its
	/// length are never reached by a valid step.
	/// </summary>
	private static readonly int[] COSTS_TO_REVEAL_SKILLS_NORMAL_USER = new int[]{
		200, //Active1, 
		200, //Active2, 
		100, //PAS1, 
		50,// PAS2, 
		50, // PAS3,
	};

	private static readonly int[] COSTS_TO_REVEAL_SKILLS_VIP_USER = new int[] { 
		0, //Active1, 
		0, //Active2, 
		0, //PAS1, 
		50,// PAS2, 
		50, // PAS3,
	};

	/// <summary>
	/// The next step to reveal. It equals SKILLS_IN_REVEAL_ORDER.Length once nothing is left to
	/// reveal.
	/// </summary>
	public int SkillRevealIndex { get; private set; }

	#endregion

	#region Serialized parameters
	[SerializeField]
	GFFBuyHardButton m_revealHardButton;

	[SerializeField]
	RebornButton m_revealVIPAdButton;

	[SerializeField]
	GameObject m_userIsVIP;

	[SerializeField]
	FighterDetailSkill[] m_activeSkillSlots;

	[SerializeField]
	FighterDetailSkill[] m_passiveSkillSlots;

	[SerializeField]
	FighterDetailSkillsReveal[] m_skillRevealSlots;

	[SerializeField]
	BravoShopItem subscriptionShopItem;

	[SerializeField]
	bool toggleOffButtonsIfCantRevealMoreSkills;

	[SerializeField]
	GameObject revealButtonsParent;
	#endregion

	#region Private variables
	FighterData m_fighterData;
    FighterDetailSkill[] m_allSkillSlots;
	#endregion

	#region Mono hooks
	/// <summary>
	/// Builds one slot array with the active slots first and the passive slots after them. With 2
	/// active and 3 passive slots, index 3 maps to passive slot 1.
	/// </summary>
	void Awake()
	{
		if (m_userIsVIP != null)
			m_userIsVIP.SetActive(false);

		m_allSkillSlots = new FighterDetailSkill[m_activeSkillSlots.Length + m_passiveSkillSlots.Length];
		for (int i = 0; i < m_allSkillSlots.Length; i++)
		{
			if (i < m_activeSkillSlots.Length)
				m_allSkillSlots[i] = m_activeSkillSlots[i];
			
			else if (i >= m_activeSkillSlots.Length)
			{
				int passiveIndex = i - m_activeSkillSlots.Length;
				m_allSkillSlots[i] = m_passiveSkillSlots[passiveIndex];
			}
		}
	}

	void OnEnable()
	{
		if (m_revealVIPAdButton != null)
			m_revealVIPAdButton.OnClickEvent += VIPAdButtonClicked;

		ShopManager.Instance.OnGHPurchaseSuccesfull += OnPurchaseSuccesfull;
	}

	void OnDisable()
	{
		if (m_revealVIPAdButton != null)
			m_revealVIPAdButton.OnClickEvent -= VIPAdButtonClicked;

		if (ShopManager.Instance != null)
			ShopManager.Instance.OnGHPurchaseSuccesfull -= OnPurchaseSuccesfull;
	}
	#endregion

	#region Public methods
	public void Initialize(FighterData fighterData)
	{
		m_fighterData = fighterData;

        // Heroes, HQ levels below 3 and spectators get every reveal element hidden, and nothing
        // else is set up.
        if (!SkillRevealFeatureAvailable(m_fighterData) || GameFSM.Instance.isSpectator)
		{
			ToggleOffSkillReveal();
			return;
		}

		ConfigureVIPStatus();

		//Do this before configuring skills!!!
		int revealIndex = 0;
		bool canRevealMoreSkills = GetNextRevealIndex(out revealIndex);

		SkillRevealIndex = revealIndex;

		ConfigureRevealCostAndBuyButton(SkillRevealIndex);

		// The reveal icon marks the slot of the next step in the combined slot array.
		if (canRevealMoreSkills)
            m_allSkillSlots[SkillRevealIndex].ToggleRevealIcon(true);

		//Loop skill slots
		//If skill has been revealed, configure this skill into the reveal index slot
		ConfigureSkillRevealSlots();

		// GetNextRevealIndex already toggled the buttons. This call decides the final state, which
		// depends on toggleOffButtonsIfCantRevealMoreSkills.
		if (!canRevealMoreSkills && toggleOffButtonsIfCantRevealMoreSkills)
			ToggleRevealButtons(false);

		else
			ToggleRevealButtons(true);
	}

	/// <summary>
	/// Returns the first step whose unlock the fighter doesn't own and that lies beyond the
	/// fighter's stored reveal index. For example, a stored index of 0 skips step 0 and returns 1;
	/// a stored index of 1 finds nothing and returns Length. It also shows or hides the reveal
	/// buttons as a side effect.
	/// </summary>
	bool GetNextRevealIndex(out int _skillRevealIndex)
	{
		_skillRevealIndex = 0;

		bool nextIndexFound = false;

		for (int i = 0; i < (SKILLS_IN_REVEAL_ORDER.Length); i++)
        {
			UnlockTypes revealedUnlock = SKILLS_IN_REVEAL_ORDER[i];

			if (!m_fighterData.HasUnlock(revealedUnlock) && m_fighterData.skillRevealIndex < i)
			{
				nextIndexFound = true;
				_skillRevealIndex = i;
				break;
			}
		}

		//if the lst index is reached, ToggleOff the relveal button
		if (!nextIndexFound)
		{
			_skillRevealIndex = SKILLS_IN_REVEAL_ORDER.Length;
			ToggleRevealButtons(false);
		}
		else
			ToggleRevealButtons(true);


		return nextIndexFound;
	}

	bool CanRevealMoreSkills()
	{
		return SkillRevealIndex < SKILLS_IN_REVEAL_ORDER.Length;
	}

	/// <summary>
	/// Reveal 2 skills of the same type (2 ACTIVES or 2 PASSIVES)
	/// </summary>
	void RevealNextPairOfSkills(int revealIndex)
	{
		// Nothing happens once SkillRevealIndex has passed the last step.
		if (!CanRevealMoreSkills())
			return;

		UnlockTypes skillUnlockType = SKILLS_IN_REVEAL_ORDER[revealIndex];
		var revealEntry = GenerateUnlockEntryForSkillReveal(m_fighterData, skillUnlockType);


		SkillScriptableObject[] outResultSkills = null;
		bool isOneSkill = false;
		int outLevel = 0;

		// The entry built from the unlock table decides which skills the generator offers for this
		// step.
		bool canOfferSkills = FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(m_fighterData, false, out outResultSkills, out outLevel, out isOneSkill, revealEntry);

        if (canOfferSkills)
		{

			//Setup the info of the reveal slot
			ConfigureSkillRevealSlot(m_fighterData, m_skillRevealSlots[SkillRevealIndex], SkillRevealIndex);

			//CONFIGURE FIGHTER DATA!
			m_fighterData.RevealSkill(SkillRevealIndex);

			//Increment Index
			int newIndex;
			GetNextRevealIndex(out newIndex);
			SkillRevealIndex = newIndex;

			//Open the skill presentation window
			CityHud.Instance.skillSelectionWindow.OpenForPreview(m_fighterData, outLevel, new SkillScriptableObject[] { outResultSkills[0], outResultSkills[1] });

			//Analytics
			string openedWindow = "unkown";
			GFFWindow currentOpenedWindow = GFFWindow.GetCurrentOpenedWindow();
			if (currentOpenedWindow != null)
				openedWindow = currentOpenedWindow.name;

			int revealCost = GetRevealCost(revealIndex);

            string firstSkill = m_fighterData.GetSkillAtIndex(0);
            EventTracker.Instance.EventSkillRevealed(skillUnlockType, revealCost, openedWindow, m_fighterData.GetMetaLevel(), firstSkill);

			// Each successful reveal saves and uploads the game right away.
			SaveGameManager.Instance.SaveGameAndUpload("Skill Revealed");
		}

	}

	/// <summary>
	/// Finds the first entry for this unlock type in the unlock table of the fighter's initial rank
	/// and copies its value. If none matches, the value stays 0.
	/// </summary>
	FighterManager.UnlockInfo.UnlockEntry GenerateUnlockEntryForSkillReveal(FighterData fighterData, UnlockTypes skillUnlockType)
	{
		var unlockTable = FighterManager.Instance.GetUnlocksTable(fighterData.initialRank);

		int unlockValue = 0;

		bool keepSearchingUnlock = false;

		for (int i = 0; i < unlockTable.unlocks.Length; i++)
		{
			var unlockInfo = unlockTable.unlocks[i];
			for (int j = 0; j < unlockInfo.unlockEntries.Length; j++)
			{
				var unlockEntry = unlockInfo.unlockEntries[j];
				if (unlockEntry.unlockType == skillUnlockType)
				{
					unlockValue = unlockEntry.value;
					keepSearchingUnlock = true;
					break;
				}
			}

			if (keepSearchingUnlock) 
				break;
		}

		FighterManager.UnlockInfo.UnlockEntry revealEntry = new FighterManager.UnlockInfo.UnlockEntry();
		revealEntry.unlockType = skillUnlockType;
		revealEntry.value = unlockValue;

		return revealEntry;
	}
	#region Slots config

	void ConfigureSkillRevealSlots()
	{
		for (int i = 0; i < m_skillRevealSlots.Length; i++)
        {
            // A slot is filled only when the fighter has revealed skills and the slot's index is
            // at or before the stored reveal index; every other slot is hidden.
            if (m_fighterData.HasRevealedSkills() && i <= m_fighterData.skillRevealIndex)
			{
				FighterDetailSkillsReveal slot = m_skillRevealSlots[i];
				ConfigureSkillRevealSlot(m_fighterData, slot, i);

			}
			else
            {
				m_skillRevealSlots[i].ToggleOff();
            }
            
        }
    }

	public void ConfigureSkillRevealSlot(FighterData fighterData, FighterDetailSkillsReveal skillRevealSlot, int revealIndex, int unlockLevel = -1)
	{
		//Do not reveal if already unlocked through quests!
		UnlockTypes unlock = SKILLS_IN_REVEAL_ORDER[revealIndex];
		// Slots for an unlock the fighter already owns are hidden instead of showing a reveal.
		if (fighterData.HasUnlock(unlock))
		{
			skillRevealSlot.ToggleOff();
			return;
		}

		bool isActiveSkill = revealIndex <= SKILL_REVEAL_INDEX_IS_ACTIVE_SKILL;

		SkillScriptableObject firstGeneratedFixedSkill = null;
		SkillScriptableObject secondGeneratedFixedSkill = null;

		bool success = FighterManager.Instance.GetFixedSkills(fighterData, revealIndex, isActiveSkill, out firstGeneratedFixedSkill, out secondGeneratedFixedSkill);

		if(success)
		{
			FighterManager.UnlockInfo.UnlockEntry revealEntry = GenerateUnlockEntryForSkillReveal(fighterData, unlock);

			// A default of -1 means the level comes from the unlock table entry.
			int levelToShow = unlockLevel != -1 ? unlockLevel : revealEntry.value;
			skillRevealSlot.Initalize(fighterData, firstGeneratedFixedSkill, secondGeneratedFixedSkill, levelToShow);

		}
		else
		{
			skillRevealSlot.ToggleOff();
		}
	}
	#endregion

	bool ConfigureVIPStatus()
	{
		bool userIsVIP = GameFSM.gameData.GetImVIP();
		if (userIsVIP)
		{
			m_revealVIPAdButton.gameObject.SetActive(false);
			m_userIsVIP.SetActive(true);
		}
		else
		{
			m_revealVIPAdButton.gameObject.SetActive(true);
			m_userIsVIP.SetActive(false);
		}

		return userIsVIP;
	}

	void ConfigureRevealCostAndBuyButton(int skillRevealIndex)
    {
		// This checks the SkillRevealIndex property, not the parameter; callers pass
		// SkillRevealIndex, so the two match.
		bool canRevealMoreSkills = CanRevealMoreSkills();

		m_revealHardButton.gameObject.SetActive(true);
		m_revealHardButton.Toggle(canRevealMoreSkills); //Enable by default, we'll chek further below

		int cost = 0;
		if(canRevealMoreSkills)
        {
			cost = GetRevealCost(skillRevealIndex);
			m_revealHardButton.Initialize(BUY_HARD_WINDOW_REVEAL_SKILLS, "Presentation Window Skill Reveal", RevealButtonClicked, cost);

			// A cost of 0, such as a VIP user's first step, shows the localized free label instead
			// of a number.
			if (cost == 0)
				m_revealHardButton.hardCostLabel.text = RebornLocalization.Get(FREE_KEY);
		}

    }

	public void ResetSkillReveals()
    {
		for (int i = 0; i < m_skillRevealSlots.Length; i++)
		{
			m_skillRevealSlots[i].ToggleOff();
		}
	}
	#region Skill sets

	public void ConfigSkills(GameObject skillsParent, FighterData fighterData)
	{
		skillsParent.gameObject.SetActive(true);

		var activeSkillsDict = fighterData.GetSkillList(false);
		var passiveSkillsDict = fighterData.GetSkillList(true);

		//ACTIVE SKILLS
		int activeSkill = 0;
		// Active skills fill slots in the order they are enumerated. Slots left over are shown as
		// empty.
		foreach (KeyValuePair<string, int> entry in activeSkillsDict)
		{

			SkillScriptableObject skill = FighterManager.Instance.LoadSkill(entry.Key, false);
			FighterDetailSkill fighterDetailSkill = m_activeSkillSlots[activeSkill];
			fighterDetailSkill.Initialize(skill, entry.Value);
			fighterDetailSkill.Toggle(true);

			//because it's shown bu SkillsRevealController
			fighterDetailSkill.ToggleRevealIcon(false);

			activeSkill++;
		}

		//Rest of unused slots. We want them to show in case there are no active skills for empty skill
		for (int i = activeSkill; i < m_activeSkillSlots.Length; i++)
		{
			var emtpySkill = m_activeSkillSlots[i];
			emtpySkill.EmptySkill();					
			emtpySkill.Toggle(true);

			//because it's shown bu SkillsRevealController
			emtpySkill.ToggleRevealIcon(false);
		}


		//PASSIVE SKILLS
		int passiveSkill = 0;
		foreach (KeyValuePair<string, int> entry in passiveSkillsDict)
		{
			SkillScriptableObject skill = FighterManager.Instance.LoadSkill(entry.Key, true);
			FighterDetailSkill fighterDetailSkill = m_passiveSkillSlots[passiveSkill];
			fighterDetailSkill.Initialize(skill, entry.Value);
			fighterDetailSkill.Toggle(true);

			//because it's shown bu SkillsRevealController
			fighterDetailSkill.ToggleRevealIcon(false);

			passiveSkill++;
		}

		//Rest of unused slots. We want them to show in case there are no passive skills for empty skill
		for (int i = passiveSkill; i < m_passiveSkillSlots.Length; i++)
		{
			var emtpySkill = m_passiveSkillSlots[i];

			emtpySkill.EmptySkill();					
			emtpySkill.Toggle(true);

			//because it's shown bu SkillsRevealController
			emtpySkill.ToggleRevealIcon(false);
		}
    }
    #endregion

    bool SkillRevealFeatureAvailable(FighterData fighterData)
	{
		//Only available for fighters && HQ >= 3
		bool isFighter = fighterData.type != FighterTypes.HERO;
		bool hqLevelActivated = GameFSM.gameData.GetHqLevel() >= MIN_HQ_LEVEL_TO_REVEAL_SKILLS;

		if (!hqLevelActivated)
			return false;
			
		return isFighter;
	}

	void ToggleOffSkillReveal()
	{
		ToggleRevealButtons(false);

		for (int i = 0; i < m_allSkillSlots.Length; i++)
		{
			var slot = m_allSkillSlots[i];
			slot.ToggleRevealIcon(false);
		}

		for (int i = 0; i < m_skillRevealSlots.Length; i++)
		{
			var slot = m_skillRevealSlots[i];
			slot.ToggleOff();
		}
	}

	public bool IsSkillUnlockRevealeded(FighterData fighterData, UnlockTypes skillUnlockType, out int revealIndex)
    {
		bool isSkillUnlockRevealed = false;
		revealIndex = -1;

		for (int i = 0; i < SKILLS_IN_REVEAL_ORDER.Length; i++)
		{
			var unlockType = SKILLS_IN_REVEAL_ORDER[i];
			// The index is found only while the unlock isn't owned yet, so an unlock already owned
			// through other means always reports false.
			if(unlockType == skillUnlockType && !fighterData.HasUnlock(skillUnlockType))
            {
				revealIndex = i;

				break;
            }
		}

		if(fighterData.HasRevealedSkills() && revealIndex != -1 && revealIndex <= fighterData.skillRevealIndex)
        {
			isSkillUnlockRevealed = true;
        }

		return isSkillUnlockRevealed;
	}
	#endregion

	#region Getters

	int GetRevealCost(int revealIndex)
	{
		int[] desiredRevealCost = GameFSM.gameData.GetImVIP() ? COSTS_TO_REVEAL_SKILLS_VIP_USER : COSTS_TO_REVEAL_SKILLS_NORMAL_USER;

		// An index past the price table returns int.MaxValue.
		if (revealIndex >= desiredRevealCost.Length)
			return int.MaxValue;

		return desiredRevealCost[revealIndex];
	}


	#endregion

	#region Show & Hide logic

	public void ToggleRevealButtons(bool toggle)
	{
		revealButtonsParent.SetActive(toggle);
	}
	#endregion

	#region Listeners

	/// <summary>
	/// Only a paid result runs the reveal. Afterwards the button and the icon are set up for the
	/// new step.
	/// </summary>
	void RevealButtonClicked(bool _payed)
	{
		if(_payed)
        {
			RevealNextPairOfSkills(SkillRevealIndex);
			ConfigureRevealCostAndBuyButton(SkillRevealIndex);

			if(CanRevealMoreSkills())
            {
				m_allSkillSlots[SkillRevealIndex].ToggleRevealIcon(true);
            }

		}

	}

	void VIPAdButtonClicked(GameObject _source)
	{
		string fromWindow = string.Empty;
		GFFWindow currentOpenedWindow = GFFWindow.GetCurrentOpenedWindow();

		if (currentOpenedWindow != null)
			fromWindow += currentOpenedWindow.name;

		EventTracker.Instance.UIInteraction("Become VIP clicked", fromWindow, "Button");
		
		ShopManager.Instance.OpenShopWindows(ShopOpenModes.VIP, "Fighter Presentation Window Reveal Skill Advert");
	}

	void OnPurchaseSuccesfull(BravoShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
	{
		// Only the subscription purchase matters here: it refreshes the VIP visuals and the price,
		// since VIP prices differ.
		if (_item == subscriptionShopItem)
		{
			ConfigureVIPStatus();
			ConfigureRevealCostAndBuyButton(SkillRevealIndex);
		}
	}

	#endregion
}

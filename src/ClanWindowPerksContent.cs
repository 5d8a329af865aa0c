/*
 * Builds the clan perks page. It shows the clan banner, name and level, current limits and
 * percentages derived from active perks, and one template per perk level sorted by unlock level.
 * Templates are cloned from a hidden prototype and destroyed on disable, so each Initialize starts
 * with an empty list. Value texts are first set to the inactive color and then recolored for each
 * active perk type.
 */
using UnityEngine;
using System.Collections.Generic;
using Reborn.TaskManaging;
using System;

public class ClanWindowPerksContent : ClanWindowBaseContent
{
	[SerializeField] private ClanWindowPerkTemplate m_perkTemplate;
	[SerializeField] private UIClanBanner m_flag;

	[SerializeField] private UnityEngine.UI.Text m_clanName = null;
	[SerializeField] private RebornText m_clanLevel = null;
	[SerializeField] private RebornText m_orbsRequestLimit;
	[SerializeField] private RebornText m_autoHealing;
	[SerializeField] private RebornText m_trainingTimeReduction;
	[SerializeField] private RebornText m_orbsDonationLimit;
	[SerializeField] private RebornText m_orbsRequestTime;

	[SerializeField] private UnityEngine.Color m_colorForActivePerk;
	[SerializeField] private UnityEngine.Color m_colorForInactivePerk;
	[SerializeField] private List<RebornText> allValuesText = new List<RebornText>();

	private List<ClanWindowPerkTemplate> elements= new List<ClanWindowPerkTemplate>();

	/// <summary>
	/// Destroying the clones here keeps the next Initialize from stacking a second set of rows.
	/// </summary>
	public void OnDisable()
	{
		for (int i = 0; i < elements.Count; i++)
		{
			Destroy(elements[i].gameObject);
		}
		elements.Clear();
	}

	public void Initialize(ClanWindow mainWindow, Clan clan)
	{
		base.Initialize(mainWindow);
		// With no clan given, the player's current clan is shown.
		if (clan == null)
		{
			clan = Clan.Current;
		}
		m_flag.RefreshContent(clan.bannerBase64, 0);
		m_flag.ConfigureXpBar(PerksManager.instance.GetLevelClan(), clan.xp);
		m_clanName.text = clan.teamName;
		// The perk manager's clan level is zero-based here, so one is added for display.
		m_clanLevel.text = (PerksManager.instance.GetLevelClan() + 1).ToString();
		m_orbsRequestLimit.text = string.Format("{0} {1}", mainWindow.clanBuilding.GetCalculatedMaxRequestOrbs().ToString(), RebornLocalization.Get("ORBS"));
		m_orbsDonationLimit.text = string.Format("{0} {1}", OrbRequest.GetCalculatedMaxDonation().ToString(), RebornLocalization.Get("ORBS"));
		// The value is in hours. The base is 11 hours, scaled by 1 - bonus, so a
		// 0.5 bonus gives 5.5 hours.
		float cooldownHours = 11;
		PerksManager.instance.PerkAction(PerkType.DONATION_ORBS_TIME, (perk, perkData) => {
			float referenceTimeInHours = 11;
			float factor = 1f - perkData.bonusValue;
			float timeInHours = referenceTimeInHours * factor;
			cooldownHours = timeInHours;
		}, () => {});
		TimeSpan timeSpanCoolDown = TimeSpan.FromHours(cooldownHours);
		// The hour value is converted to seconds for the time formatter, so 5.5 hours becomes
		// 19800 seconds.
		m_orbsRequestTime.text = Task<ResourceTypes>.GetFormatedDate((float)timeSpanCoolDown.TotalSeconds);
		m_trainingTimeReduction.text = string.Format("{0}%", PerksManager.instance.GetPerkValueInCurrenteLevel(PerkType.TRAINING_TIME));
		m_autoHealing.text = string.Format("{0}%", PerksManager.instance.GetPerkValueInCurrenteLevel(PerkType.HEALING));

		Perk[] allPerks = PerksManager.instance.GetAllPerks();
		for (int i = 0; i < allPerks.Length; i++)
		{
			// Each level of each perk gets its own row.
			for (int j = 0; j < allPerks[i].Levels.Length; j++)
			{
				InstantiateAndInitializePerkTemplate(allPerks[i], j);
			}
		}
		elements.Sort(CompareTemplates());
		// The sorted order is applied to the layout by setting each clone's sibling index.
		for (int i = 0; i < elements.Count; i++)
		{
			elements[i].transform.SetSiblingIndex(i);
		}

		for (int i = 0; i < allValuesText.Count; i++)
		{
			allValuesText [i].color = m_colorForInactivePerk;
		}		

		List<PerksManager.PerkData> activePerks = PerksManager.instance.GetActivePerks();
		for (int i = 0; i < activePerks.Count; i++)
		{
			switch (activePerks [i].perk.BoosterType)
			{
			case PerkType.HEALING:
				m_autoHealing.color = m_colorForActivePerk;
				break;
			case PerkType.MAX_DONATION_ORBS:
				m_orbsDonationLimit.color = m_colorForActivePerk;
				break;
			case PerkType.MAX_ORBS_PETITION:
				m_orbsRequestLimit.color = m_colorForActivePerk;
				break;
			case PerkType.TRAINING_TIME:
				m_trainingTimeReduction.color = m_colorForActivePerk;
				break;
			case PerkType.DONATION_ORBS_TIME:
				m_orbsRequestTime.color = m_colorForActivePerk;
				break;
			default:
				break;
			}	

		}
	}

	private void InstantiateAndInitializePerkTemplate(Perk perk, int perkLevel)
	{
		// The prototype is activated briefly so the clone starts active, then hidden again.
		m_perkTemplate.gameObject.SetActive(true);
		ClanWindowPerkTemplate clone = Instantiate(m_perkTemplate);
		// SetParent keeps the world transform, so the local scale and position are reset
		// afterward.
		clone.transform.SetParent(m_perkTemplate.transform.parent);
		clone.transform.localScale = Vector3.one;
		clone.transform.localPosition = Vector3.zero;
		clone.Initialize(perk, perkLevel, PerksManager.instance.GetLevelClan());
		elements.Add(clone);
		m_perkTemplate.gameObject.SetActive(false);
	}

	private static Comparison<ClanWindowPerkTemplate> CompareTemplates()
	{
		// Orders rows by ascending unlock level.
		return (x, y) => x.LevelToUnlock.CompareTo(y.LevelToUnlock);
	}
}

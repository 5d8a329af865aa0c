/*
 * Renders one level of one clan perk in the perks list: name, icon, description, stars and a
 * locked or unlocked look. A locked level shows the lock image and an unlock text holding the clan
 * level it needs. Its graphics get the disabled material. LevelToUnlock is exposed so the list can
 * sort templates by it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWindowPerkTemplate : MonoBehaviour
{
	private const string PERK_LOCKED_KEY = "CLAN_PERKS_UNLOK";
	private const string PERK_UNLOCKED_KEY = "CLAN_PERKS_UNLOKED";

	[SerializeField] private RebornText m_perkName = null;
	[SerializeField] private RebornText m_perkDesc = null;
	[SerializeField] private RebornText m_unlockText = null;
	[SerializeField] private Image m_perkIcon = null;
	[SerializeField] private Image m_perkLocked = null;
	[SerializeField] private Image m_perkBg = null;
	[SerializeField] private GameObject m_perkLevelGameObject = null;
	[SerializeField] private Image[] m_stars = null;
	[SerializeField] private Graphic[] m_graphicsToDisable = null;
	[SerializeField] private Material m_disabledMaterial = null;

	public int LevelToUnlock { get; protected set; }

	public void Initialize(Perk perk, int level, int clanLevel)
	{
		m_perkName.text = perk.GetPerkName();
		m_perkIcon.sprite = perk.GetPerkIcon();
		// The clan level is passed plus one, matching the 1-based level shown elsewhere in the
		// perks window.
		bool isActive = perk.isActive(level, clanLevel + 1);
		int extraValueToShow = 0;
		// Two perk types pass a fixed extra number into their description; the other types use the
		// plain description.
		switch (perk.BoosterType)
		{
		case PerkType.MAX_DONATION_ORBS:
			extraValueToShow = 5;
			break;
		case PerkType.MAX_ORBS_PETITION:
			extraValueToShow = 15;
			break;
		default:
			break;
		}

		if (extraValueToShow != 0)
		{
			m_perkDesc.text = perk.GetPerkDesc(level, extraValueToShow, isActive);
		}
		else
		{
			m_perkDesc.text = perk.GetPerkDesc(level, isActive);
		}
		LevelToUnlock = perk.GetPerkUnlockLevel(level);

		for (var i = 0; i < m_stars.Length; i++)
		{
			// Stars up to and including the level are enabled, so level 0 shows one star.
			m_stars[i].enabled = i <= level;
		}


		m_perkLocked.gameObject.SetActive(!isActive);
		m_unlockText.gameObject.SetActive(!isActive);
		m_perkIcon.gameObject.SetActive(isActive);

		SetUnlocked(isActive);
		// The unlock text is filled only while locked, with [VALUE] replaced by the unlock level.
		m_unlockText.text = !isActive ? RebornLocalization.GetAndReplace(PERK_LOCKED_KEY, "[VALUE]", LevelToUnlock.ToString()) : null;
	}

	private void SetUnlocked (bool state)
	{
		// A null material returns each graphic to Unity's default UI material. A null entry in the
		// array is skipped.
		Material material = state ? null : m_disabledMaterial;
		for (int i = 0; i < m_graphicsToDisable.Length; i++)
		{
			if (m_graphicsToDisable [i] != null)
			{
				m_graphicsToDisable [i].material = material;
			}
		}
	}
}

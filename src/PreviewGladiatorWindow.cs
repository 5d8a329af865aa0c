/*
 * Previews a fighter type before it is hired: class icon, description, skills, four stat bars,
 * best and worst stat, and the unlock requirement. There are two ways in. One takes an unlock
 * group from a FighterTypeUnlockSO table and fills a fixed set of skill slots. The other takes a
 * hero asset and clones one skill row per skill into garbage. The parameterless Open replays the
 * last table and group unless the last preview was a hero, so it relies on an earlier call having
 * set them. Close destroys the cloned hero rows and asks Unity to unload unused assets.
 */
using Gameflow;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PreviewGladiatorWindow : GFFWindow
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Image iconClass;
	[SerializeField]
	private Text infoText;
	/// <summary>
	/// Localization key whose "[VALUE]" placeholder is replaced with the required HQ level.
	/// </summary>
	private const string UNLOCK_NEW_FIGHTER_CLASS_MIN_HQ = "UNLOCK_NEW_FIGHTER_CLASS_MIN_HQ";
	[SerializeField]
	private Text infoTextUnlock;
	[SerializeField]
	private Text unlockText;
	[SerializeField]
	private Text unlockTextRed;

	[SerializeField]
	private GameObject gladiatorSkills;
	[SerializeField]
	private GameObject heroSkills;
	[SerializeField]
	private List<FighterDetailSkill> gladiatorSkillsTemplates = new List<FighterDetailSkill>();
	/// <summary>
	/// Shared list, cleared and refilled on each preview; active skills come first, then passive
	/// ones.
	/// </summary>
	private List<SkillScriptableObject> skills = new List<SkillScriptableObject>();
	[SerializeField]
	private GladiatorUnlockedUI gladiatorUnlockedUI;
	[SerializeField]
	private IconAndBarStats lifeBar;
	[SerializeField]
	private IconAndBarStats speedBar;
	[SerializeField]
	private IconAndBarStats attackBar;
	[SerializeField]
	private IconAndBarStats defenseBar;
	[SerializeField]
	private HighLightsStats bestStat;
	[SerializeField]
	private HighLightsStats worstStat;
	public FighterDetailSkill skillTemplateHero;

	/// <summary>
	/// Saved by the gladiator Open so the parameterless Open can rebuild the same preview.
	/// </summary>
	private FighterTypeUnlockSO fighterUnlockTable;
	private FighterTypeUnlockSO.UnlockGroupSerializableContent unlockGroupContent;
	/// <summary>
	/// Set by whichever Open overload ran last; the parameterless Open reads it to decide whether
	/// to rebuild.
	/// </summary>
	private bool fightersIsAHero = false;
	private List<FighterDetailSkill> iconSkillList = new List<FighterDetailSkill>();

	/// <summary>
	/// Hero skill rows cloned by SetHeroSkills; they are only destroyed in Close.
	/// </summary>
	public List<GameObject> garbage = new List<GameObject>();

	public override void Open()
	{
		base.Open();

		// A hero preview is not rebuilt here, so its UI stays as it was last filled.
		if (!fightersIsAHero)
		{
			Open(fighterUnlockTable, unlockGroupContent);
		}
	}

	public void Open(FighterTypeUnlockSO _fighterUnlockTable, FighterTypeUnlockSO.UnlockGroupSerializableContent _unlockGroupContent)
	{
		// When reached through the parameterless Open, base.Open runs a second time.
		base.Open();
		this.gladiatorSkills.SetActive(true);
		this.heroSkills.SetActive(false);
		fightersIsAHero = false;

		fighterUnlockTable = _fighterUnlockTable;
		unlockGroupContent = _unlockGroupContent;

		FighterManager.GladiatorClass _glaClass = FighterManager.Instance.GetFighterClass(_unlockGroupContent.fighterType);
		iconClass.sprite = FighterManager.Instance.GetClassSprite(_glaClass.gladiatorType);

		EventTracker.Instance.UIInteraction("View", "Preview Gladiator", _unlockGroupContent.fighterType.ToString());

		string _visualPrefab = string.Empty;

		// Takes the visual prefab of the first table entry whose group matches. If none matches,
		// the empty default is passed to GetCharacterInfo.
		for (int i = 0; i < _fighterUnlockTable.unlockContent.Length; i++)
		{
			bool _isGroup = _fighterUnlockTable.unlockContent[i].unlockGroup == _unlockGroupContent.unlockGroup;

			if (_isGroup)
			{
				_visualPrefab = _fighterUnlockTable.unlockContent[i].visualPrefab;
				break;
			}
		}

		FighterManager.CharacterInfo _characterInfo = _glaClass.GetCharacterInfo(_visualPrefab);

		// The second LoadSkill argument is false for active skill IDs and true for passive ones.
		skills.Clear();
		for (int j = 0; j < _characterInfo.availableActiveSkills.Count; j++)
		{
			SkillScriptableObject skill = FighterManager.Instance.LoadSkill(_characterInfo.availableActiveSkills[j].ID, false);
			skills.Add(skill);
		}
		for (int j = 0; j < _characterInfo.availablePassiveSkills.Count; j++)
		{
			SkillScriptableObject skill = FighterManager.Instance.LoadSkill(_characterInfo.availablePassiveSkills[j].ID, true);
			skills.Add(skill);
		}
		// The active plus passive count must not exceed the number of gladiatorSkillsTemplates
		// slots.
		SetSkills(skills);

		infoText.text = RebornLocalization.Get(_characterInfo.descriptionKey);
		RebornLocalizationExt.ArabicFix(infoText);

		title.text = RebornLocalization.Get(_unlockGroupContent.unlockGroup.ToString());
		RebornLocalizationExt.ArabicFix(title);

		gladiatorUnlockedUI.Initialize(_fighterUnlockTable, _unlockGroupContent);

		lifeBar.SetData(_unlockGroupContent.previewLifeStat);
		speedBar.SetData(_unlockGroupContent.previewAgility);
		attackBar.SetData(_unlockGroupContent.previewOffensive);
		defenseBar.SetData(_unlockGroupContent.previewDefensive);

		bestStat.statImage.sprite = _unlockGroupContent.bestStatSprite;
		bestStat.statDesc.text = RebornLocalization.Get(_unlockGroupContent.bestStatKey);
		RebornLocalizationExt.ArabicFix(bestStat.statDesc);

		worstStat.statImage.sprite = _unlockGroupContent.worstStatSprite;
		worstStat.statDesc.text = RebornLocalization.Get(_unlockGroupContent.worstStatKey);
		RebornLocalizationExt.ArabicFix(worstStat.statDesc);

		infoText.text = RebornLocalization.Get(_characterInfo.descriptionKey);
		RebornLocalizationExt.ArabicFix(infoText);

		infoTextUnlock.text = RebornLocalization.Get(_characterInfo.descriptionKey);
		RebornLocalizationExt.ArabicFix(infoTextUnlock);

		// Depends on the player's current HQ level, so the same group can show as locked or
		// unlocked on different visits.
		bool _isTypeUnlock = this.IsTypeUnlock(_fighterUnlockTable, _unlockGroupContent.unlockGroup);

		// Unlocked: only the normal description is shown, with no requirement text.
		if (_isTypeUnlock)
		{
			infoText.gameObject.SetActive(true);

			unlockText.gameObject.SetActive(false);

			infoTextUnlock.gameObject.SetActive(false);
			unlockTextRed.gameObject.SetActive(false);
		}
		else
		{
			bool _isSecret = false;

			// These five groups count as secret. While locked they keep the normal description and
			// the plain unlock text, instead of the locked description and the red text.
			switch (_unlockGroupContent.unlockGroup)
			{
				case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE: _isSecret = true; break;
				case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE: _isSecret = true; break;
				case FighterTypeUnlockSO.UnlockGroup.TH_DUMB: _isSecret = true; break;
				case FighterTypeUnlockSO.UnlockGroup.DW_MALE: _isSecret = true; break;
				case FighterTypeUnlockSO.UnlockGroup.SP_FEMALE: _isSecret = true; break;
			}

			// The required level is put into both unlock texts; which one is visible is decided
			// below.
			string _reqLvl = _fighterUnlockTable.RequiredHqLevel(_unlockGroupContent.unlockGroup).ToString();

			unlockText.text = RebornLocalization.GetAndReplace(UNLOCK_NEW_FIGHTER_CLASS_MIN_HQ, "[VALUE]", _reqLvl);
			RebornLocalizationExt.ArabicFix(unlockText);

			unlockTextRed.text = RebornLocalization.GetAndReplace(UNLOCK_NEW_FIGHTER_CLASS_MIN_HQ, "[VALUE]", _reqLvl);
			RebornLocalizationExt.ArabicFix(unlockTextRed);

			if (!_isSecret)
			{
				infoText.gameObject.SetActive(false);
				unlockText.gameObject.SetActive(false);

				infoTextUnlock.gameObject.SetActive(true);
				unlockTextRed.gameObject.SetActive(true);
			}
			else
			{
				infoText.gameObject.SetActive(true);
				unlockText.gameObject.SetActive(true);

				infoTextUnlock.gameObject.SetActive(false);
				unlockTextRed.gameObject.SetActive(false);
			}
		}

		// A coming-soon group hides both unlock texts, overriding whatever the branch above turned
		// on.
		bool _isComingSoon = _fighterUnlockTable.IsComingSoon(_unlockGroupContent.unlockGroup);
		if (_isComingSoon)
		{
			this.unlockText.gameObject.SetActive(false);
			this.unlockTextRed.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hero preview: the skill list comes from the hero's preset, no unlock check is made, and both
	/// unlock texts are hidden at the end.
	/// </summary>
	public void Open(HeroFigtherSO _hero)
	{
		base.Open();
		this.heroSkills.SetActive(true);
		this.gladiatorSkills.SetActive(false);
		fightersIsAHero = true;

		FighterManager.GladiatorClass _heroClass = FighterManager.Instance.GetFighterClass(FighterTypes.HERO);
		iconClass.sprite = FighterManager.Instance.GetClassSprite(_heroClass.gladiatorType);

		EventTracker.Instance.UIInteraction("View", "Preview Gladiator", FighterTypes.HERO.ToString());

		skills.Clear();
		SkillScriptableObject skill;
		// The preset's active skills are loaded first, then its passive ones, the same order as
		// the gladiator path.
		FighterPresetSO _presetSO = _hero.GetPreset();
		for (int i = 0; i < _presetSO.activeSkills.Length; i++)
		{
			string _skillId = _presetSO.activeSkills[i].skill.ID();
			skill = FighterManager.Instance.LoadSkill(_skillId, false);
			skills.Add(skill);
		}
		for (int i = 0; i < _presetSO.passiveSkills.Length; i++)
		{
			string _skillId = _presetSO.passiveSkills[i].skill.ID();
			skill = FighterManager.Instance.LoadSkill(_skillId, true);
			skills.Add(skill);
		}
		// Each call adds new cloned rows, which only Close removes.
		SetHeroSkills(skills);

		infoTextUnlock.gameObject.SetActive(false);
		infoText.gameObject.SetActive(true);

		infoText.text = RebornLocalization.Get(_hero.desc_key);
		RebornLocalizationExt.ArabicFix(infoText);

		title.text = RebornLocalization.Get(_hero.GetName());
		RebornLocalizationExt.ArabicFix(title);

		gladiatorUnlockedUI.Initialize(_hero);

		lifeBar.SetData(_hero.previewLifeStat);
		speedBar.SetData(_hero.previewAgility);
		attackBar.SetData(_hero.previewOffensive);
		defenseBar.SetData(_hero.previewDefensive);

		bestStat.statImage.sprite = _hero.bestStatSprite;
		bestStat.statDesc.text = RebornLocalization.Get(_hero.bestStatKey);
		RebornLocalizationExt.ArabicFix(bestStat.statDesc);

		worstStat.statImage.sprite = _hero.worstStatSprite;
		worstStat.statDesc.text = RebornLocalization.Get(_hero.worstStatKey);
		RebornLocalizationExt.ArabicFix(worstStat.statDesc);

		this.unlockText.gameObject.SetActive(false);
		this.unlockTextRed.gameObject.SetActive(false);
	}

	/// <summary>
	/// The unlock UI is closed and the hero rows are destroyed before unused assets are unloaded,
	/// so the previewed assets can be released.
	/// </summary>
	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);

		gladiatorUnlockedUI.Close();

		for (int i = 0; i < garbage.Count; i++)
		{
			Destroy(garbage[i]);
		}
		garbage.Clear();

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// A type is unlocked when the player's HQ level reaches the required level, or when the table
	/// marks it as unlocked by in-app purchase. For example, at HQ 5 a type requiring 6 is locked
	/// unless bought, and one requiring 5 is unlocked.
	/// </summary>
	bool IsTypeUnlock(FighterTypeUnlockSO _fighterUnlockTable, FighterTypeUnlockSO.UnlockGroup _type)
	{
		int _hqLevel = GameFSM.gameData.GetHqLevel();
		int _requiredHqLevel = _fighterUnlockTable.RequiredHqLevel(_type);
		bool _isUnlockByInApp = _fighterUnlockTable.IsUnlockByInApp(_type);

		return _requiredHqLevel <= _hqLevel || _isUnlockByInApp;
	}

	/// <summary>
	/// The template is switched on only while cloning, so clones start active. Each clone goes
	/// under the template's parent with unit scale and zero local position, and is tracked in
	/// garbage.
	/// </summary>
	public void SetHeroSkills(List<SkillScriptableObject> _list)
	{
		this.skillTemplateHero.gameObject.SetActive(true);
		for (int i = 0; i < _list.Count; i++)
		{
			FighterDetailSkill _skill = Instantiate(skillTemplateHero);
			_skill.transform.SetParent(this.skillTemplateHero.transform.parent);
			_skill.transform.localScale = Vector3.one;
			_skill.transform.localPosition = Vector3.zero;
			_skill.Initialize(_list[i], 3);

			garbage.Add(_skill.gameObject);
		}
		this.skillTemplateHero.gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills the fixed slots in order and hides the rest. For example, with 3 skills and 5 slots,
	/// slots 0–2 are shown and 3–4 are hidden; a list longer than the slots throws an index error.
	/// </summary>
	public void SetSkills(List<SkillScriptableObject> _list)
	{
		for (int i = 0; i < _list.Count; i++)
		{
			gladiatorSkillsTemplates[i].Initialize(_list[i], 3);
			gladiatorSkillsTemplates[i].gameObject.SetActive(true);
		}
		for (int i = _list.Count; i < gladiatorSkillsTemplates.Count; i++)
		{
			gladiatorSkillsTemplates[i].gameObject.SetActive(false);
		}
	}

}

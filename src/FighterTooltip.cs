/*
 * Fills a fighter detail tooltip from whichever fighter source sits on the target: a name label, a
 * tooltip button or a life bar. Show runs the base opening first. It then sets power, name, class
 * icon, rank, stats and skills, cloning the hidden stat and skill templates and keeping each clone
 * in garbage. In multiplayer match snapshots the stats are rebuilt on a copy with the Elo modifier
 * at 1. Equipment slots are filled later, when the opening scale animation calls
 * ScaleAnimaitonEnded, and the clones are destroyed when an animated hide calls
 * HideAnimaitonEnded.
 */
using GladiatorManager.Enums;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
//--------------------------------------------------------------------------------------------
public class FighterTooltip : GFFTooltip
{
    public Text powerLabel;
    public Text nameLabel;
    public Text rankAndLevel;
    
    public FighterStatSO[] mainStats;
    public StatDetail statDetailTemplate;
    public SkillInfo skillInfoTemplate;

    public FighterDetailSlot rightSlot;
    public FighterDetailSlot leftSlot;
    public FighterDetailSlot helmetSlot;
    public FighterDetailSlot util1Slot;
    public FighterDetailSlot util2Slot;

    public GameObject skillsHeader;
    public GameObject skillsContent;
    public GameObject equipementContent;
    public GameObject equipementTitle;

    public Image classIcon;

    /// <summary>
    /// State captured by Show and read again by ScaleAnimaitonEnded after the animation, so it must
    /// stay set between the two calls.
    /// </summary>
    private FighterData fighterData;
    private int power;
    private Dictionary<StatType, float> fighterStatBonus;
    private FighterStats stats;
    /// <summary>
    /// Clones made by Show; destroyed and emptied in HideAnimaitonEnded so the next Show starts
    /// from the templates alone.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
    {
        Tooltip result = base.Show(_target, _offset, _toolTipPosition, _doAnimation);

        // Sources are tried in this order and the first one found wins; if none is present, the
        // four fields keep the values from the previous Show.
        FighterNameInfo fightInfo = _target.GetComponent<FighterNameInfo>();
        FighterTooltipButton tooltipBtn = _target.GetComponent<FighterTooltipButton>();
        LifeBar lifeBar = _target.GetComponent<LifeBar>();

        if (fightInfo != null)
        {
            fighterData = fightInfo.Fighter.Data;
            // The cast truncates the mission power, so 1234.9 shows as 1234 and the rounding on
            // the label has nothing left to round.
            power = (int)fightInfo.Fighter.GetEnemyMissionPower();

            // Fighters in combat take their stat bonuses from the current match snapshot's enemy
            // info, not from the fighter itself.
            fighterStatBonus = CombatManager.Instance.MatchSnapshot.enemyInfo.fighterStatBonus;
            stats = fightInfo.Fighter.MyStats;
		}
        else if (tooltipBtn != null)
        {
            fighterData = tooltipBtn.fighterData;
            power = tooltipBtn.power;
            fighterStatBonus = tooltipBtn.fighterStatBonus;
            stats = tooltipBtn.fighterStats;
        }
        else if (lifeBar != null)
        {
            fighterData = lifeBar.Fighter.Data;
            power = (int)lifeBar.Fighter.GetEnemyMissionPower();
            fighterStatBonus = CombatManager.Instance.MatchSnapshot.enemyInfo.fighterStatBonus;
			stats = lifeBar.Fighter.MyStats;
		}

		// There was some not known situation where fighterData was null <- so we don't show the tooltip and hope it's fine.
		if (fighterData == null)
			return null;

		// Equipment is shown for every fighter type except HERO.
		if (fighterData.type != FighterTypes.HERO)
        {
            equipementContent.SetActive(true);
            equipementTitle.SetActive(true);
        }
        else
        {
            equipementContent.SetActive(false);
            equipementTitle.SetActive(false);
        }

        powerLabel.text = Mathf.RoundToInt(power).ToString();

        // Hero names are localization keys and go through RebornLocalization; other names are
        // shown as stored.
        if (fighterData.type != FighterTypes.HERO)
        {
            nameLabel.text = fighterData.name;
        }
        else
        {
            nameLabel.text = RebornLocalization.Get(fighterData.name);
        }

        nameLabel.ArabicFix();
        
        classIcon.sprite = FighterManager.Instance.GetClassSprite(fighterData.type);

        int metalevel = 0;
        if (fighterData.isAI)
        {
            // AI fighters use their stored reference meta level unless it is 0, in which case it
            // is computed: a reference of 12 shows 12, a reference of 0 shows GetMetaLevel().
            metalevel = fighterData.metalevelReference == 0 ? fighterData.GetMetaLevel() : fighterData.metalevelReference;
        }
        else
        {
            metalevel = fighterData.GetMetaLevel();
        }

        rankAndLevel.text = FighterManager.Instance.GetReadableRankAndMetaLevel(metalevel);


        // Starts as the source's stats; it is replaced below by a recomputed copy only in the
        // multiplayer Elo case.
        FighterStats fighterStats = stats;

        //INFO: The XP bagde (Elo bagde) shows Arena's Elo set to "1". If you tap on it, the Elo bonus is applied.
        //      This type of tooltip is only shown in MATCH SNAPSHOT, when fighting with a Player fighter at "Attack" window.
        if (CombatManager.Instance != null &&  CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER)
        {
            FighterData snapshotFighter = CombatManager.Instance.MatchSnapshot.enemyInfo.GetFighter(fighterData.id);

            if (snapshotFighter != null
               && fighterData.m_eloModifier != 1.0f)
            {
                // The work happens on a clone, so the fighter's own stats keep their Elo modifier
                // and only the tooltip sees the neutral values.
                fighterStats = stats.Clone();
                fighterStats.EloModifier = 1.0f;

                float oldEloModifier = fighterData.m_eloModifier;
                // InitializeFighterStats reads fighterData, so its Elo modifier is set to 1 for
                // the call and restored right after; without the restore the shared fighter data
                // would stay changed.
                fighterData.m_eloModifier = 1.0f;
                Dictionary<StatType, float> snapshotEnemyStatBonus = CombatManager.Instance.MatchSnapshot.enemyInfo.fighterStatBonus;
                // Both operands are cast to float so the ratio is not integer division: training 5
                // of maxTraining 10 gives 0.5, not 0.
                float trainimgProgress = (float)fighterData.training / (float)FighterManager.Instance.maxTraining;
                FighterManager.Instance.InitializeFighterStats(fighterStats, fighterData, fighterData.GetMetaLevel(), snapshotEnemyStatBonus, trainimgProgress);

                //Save value back to fighterData
                fighterData.m_eloModifier = oldEloModifier;
            }
        }

        //----------------------------------------------------------------
        //Stats
        statDetailTemplate.gameObject.SetActive(true);
        // The template is active during this loop so each clone starts active, and it is switched
        // off afterwards so only the clones show.
        foreach (FighterStatSO stat in mainStats)
        {
            FighterStats.StatEntry statEntry = fighterStats.GetStat(stat.statType);
            // The total is truncated, so a stat totalling 0.7 becomes 0 and, like a true 0, gets
            // no entry.
            int statVal = (int)statEntry.GetTotalValue();
            if (statVal == 0)
                continue;

            StatDetail statBtn = GameObject.Instantiate(statDetailTemplate);
            statBtn.transform.SetParent(statDetailTemplate.transform.parent, false);

            statBtn.Initialize(stat.sprite, stat.statType, statVal);
            // Bonuses come from the dictionary picked above, so fighters in combat show the
            // snapshot's enemy bonuses.
            statBtn.SetBonusIfAvailable(fighterStatBonus);
            garbage.Add(statBtn.gameObject);
        }
        statDetailTemplate.gameObject.SetActive(false);

        //----------------------------------------------------------------
        //Skills
        skillInfoTemplate.gameObject.SetActive(true);
        // Counts both the active and the passive skills that are shown; while it stays 0, the
        // skills header and content are hidden.
        int count = 0;
        foreach (KeyValuePair<string, int> kvpSkill in fighterData.activeSkills)
        {
            SkillInfo skillBtn = GameObject.Instantiate(skillInfoTemplate);
            skillBtn.transform.SetParent(skillInfoTemplate.transform.parent, false);

            int lvl = fighterData.GetSkillLevel(kvpSkill.Key);
            SkillScriptableObject so = FighterManager.Instance.LoadSkill(kvpSkill.Key);
            if (so == null) continue;

            skillBtn.Initialize(so, lvl);
            garbage.Add(skillBtn.gameObject);
            count++;
        }

        foreach (KeyValuePair<string, int> kvpSkill in fighterData.passiveSkills)
        {
            PassiveSkillSO so = FighterManager.Instance.LoadSkill(kvpSkill.Key, true) as PassiveSkillSO;
            // Skills that cannot be loaded as a PassiveSkillSO are left out, and so are those
            // flagged silently.
            if (so == null) continue;
            if (so.silently) continue;

            SkillInfo skillBtn = GameObject.Instantiate(skillInfoTemplate);
            skillBtn.transform.SetParent(skillInfoTemplate.transform.parent, false);
            
			int lvl = fighterData.GetSkillLevel(kvpSkill.Key, true);
			skillBtn.Initialize(so, lvl);
			garbage.Add(skillBtn.gameObject);
			count++;
        }
        skillInfoTemplate.gameObject.SetActive(false);
        if (count > 0)
        {
            skillsHeader.gameObject.SetActive(true);
            skillsContent.gameObject.SetActive(true);
        }
        else
        {
            skillsHeader.gameObject.SetActive(false);
            skillsContent.gameObject.SetActive(false);
        }
        //----------------------------------------------------------------
        //Catching types (for item display)
        WeaponCatchingTypes catchingType = FighterManager.Instance.GetCatchingType(fighterData.type);
        // RIGHT_ONLY hides the left weapon slot and LEFT_ONLY hides the right one; any other type
        // shows both. ScaleAnimaitonEnded fills only the slots left visible here.
        if (catchingType == WeaponCatchingTypes.RIGHT_ONLY)
            leftSlot.gameObject.SetActive(false);
        else
            leftSlot.gameObject.SetActive(true);

        if (catchingType == WeaponCatchingTypes.LEFT_ONLY)
            rightSlot.gameObject.SetActive(false);
        else
            rightSlot.gameObject.SetActive(true);

        return result;
    }

    public override void Hide(bool _withAnimation)
    {
        base.Hide(_withAnimation);
    }

    /// <summary>
    /// Runs after an animated hide finishes; destroys the stat and skill clones from Show and
    /// closes both weapon slots.
    /// </summary>
    public override void HideAnimaitonEnded()
    {
        base.HideAnimaitonEnded();

        for (int i = 0; i < garbage.Count; ++i)
        {
            Destroy(garbage[i]);
        }

        garbage.Clear();
        rightSlot.Close();
        leftSlot.Close();
    }

    /// <summary>
    /// Fills the equipment slots once the opening scale tween completes, using the fighterData
    /// stored by Show; it skips the same weapon slot that Show hid.
    /// </summary>
    public override void ScaleAnimaitonEnded()
    {
        base.ScaleAnimaitonEnded();

        //Items
        WeaponCatchingTypes catchingType = FighterManager.Instance.GetCatchingType(fighterData.type);
        EquipableItemData leftItem;
        if (catchingType != WeaponCatchingTypes.RIGHT_ONLY)
        {
            leftItem = fighterData.GetItem(SlotType.LeftWeapon);

            leftSlot.Initialize(leftItem);
        }

        EquipableItemData rightItem;
        if (catchingType != WeaponCatchingTypes.LEFT_ONLY)
        {
            rightItem = fighterData.GetItem(SlotType.RightWeapon);

            rightSlot.Initialize(rightItem);
        }

        int rank = fighterData.initialRank;
        // The unlock level comes from the fighter's initial rank and goes to the slot together
        // with whether the fighter holds the unlock.
        int unlockLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.Helmet);
        bool isUnlocked = fighterData.HasUnlock(UnlockTypes.Helmet, 0);
        EquipableItemData helmetItem = fighterData.GetItem(SlotType.Head);
        helmetSlot.Initialize(helmetItem, unlockLevel, isUnlocked);

        unlockLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.UtilSlot);
        // The first utility slot needs the UtilSlot unlock at level 0 or above and the second
        // needs level 1 or above: a fighter whose UtilSlot unlock level is 0 gets slot one
        // unlocked and slot two locked.
        isUnlocked = fighterData.HasUnlock(UnlockTypes.UtilSlot, -1) && fighterData.GetUnlockLevel(UnlockTypes.UtilSlot) >= 0;
        EquipableItemData util1Item = fighterData.GetItem(SlotType.Utility1);
        util1Slot.Initialize(util1Item, unlockLevel, isUnlocked);

        unlockLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.UtilSlot, 1);
        isUnlocked = fighterData.HasUnlock(UnlockTypes.UtilSlot, -1) && fighterData.GetUnlockLevel(UnlockTypes.UtilSlot) >= 1;
        EquipableItemData util2Item = fighterData.GetItem(SlotType.Utility2);
        util2Slot.Initialize(util2Item, unlockLevel, isUnlocked);
    }
}

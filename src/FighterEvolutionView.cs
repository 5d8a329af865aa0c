/*
 * Unity view that lays out a fighter's evolution path: Open stores the fighter, shows its starting
 * rank, rebuilds a row of unlock elements and configures the evolution thumbnails. The unlock row
 * is built by a pipeline: the fighter's rank table, plus rank-filtered common unlocks for
 * non-heroes, plus synthesized rank-up entries, sorted by meta level, with one spawned element per
 * entry. The fighter field is shared by every helper, so it must be set before they run.
 * SliderElements owns the spawned objects so that the next Open can destroy them before
 * rebuilding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterEvolutionView : MonoBehaviour
{
    public UIFighterThumbnailEvolutionComponent thumbnailComponentHero;
    public List<UIFighterThumbnailEvolutionComponent> thumbnailsComponents;
    public Text InitialRankText;
    public Image InitialRankImageType;
    public Image FinalRankImageType;
    public UIFighterFinalBaseRank FinalRankBase;
    public Transform BaseParent;
    public UIFighterUnlockItemComponent ContentUnlock;
    public UIFighterUnlockItemComponent RankUpUnlock;

    [SerializeField]
    private SkillsRevealController m_skillsRevealController;

    /// <summary>
    /// Spawned unlock and final-rank objects from the last Open, destroyed and replaced on the next
    /// one.
    /// </summary>
    List<GameObject> SliderElements;
    /// <summary>
    /// Set by Open and read by every private helper; those helpers assume it is non-null.
    /// </summary>
    FighterData fighter;

    #region Public Callbacks

    public void Setup(FighterWindow _parent)
    {
    }


    public void Open(FighterData _fighter)
    {
        gameObject.SetActive(true);
        fighter = _fighter;

        // These three calls run only after fighter is assigned, because each one reads it.
        SetRankBases();

        CreateUnlockeableItemBasses();

        CreateFightersAndFillThumbnails();
    }

    public void ReOpen()
    {

    }

    public void Close()
    {
        // Each thumbnail's Close runs before the view is hidden, whether or not Open activated it.
        foreach (UIFighterThumbnailEvolutionComponent thumbnail in thumbnailsComponents)
        {
            thumbnail.Close();
        }
        gameObject.SetActive(false);
    }

    #endregion


    #region Private callbacks

    void CreateUnlockeableItemBasses()
    {
        // Old elements are destroyed first so that repeated Opens do not stack duplicate rows
        // under BaseParent.
        if (SliderElements != null && SliderElements.Count >= 0)
        {
            foreach (GameObject element in SliderElements)
            {
                Destroy(element);
            }
        }

        SliderElements = new List<GameObject>();

        bool isHero = fighter.type == FighterTypes.HERO;

        UnlocksTableSO unlocks = FighterManager.Instance.GetUnlocksTable(fighter.initialRank, isHero);
        // Heroes get an empty common array, so their row is only their own table plus rank-ups.
        FighterManager.UnlockInfo[] commonUnlocks = (!isHero) ? FighterManager.Instance.commonUnlocksTable.unlocks : new FighterManager.UnlockInfo[0];
        FighterManager.UnlockInfo[] processedUnlocks = RemoveUnlockByInitialRank(commonUnlocks, fighter.initialRank);
        FighterManager.UnlockInfo[] allUnlocks = AddCommonUnlockToTable(unlocks.unlocks, processedUnlocks);
        FighterManager.UnlockInfo[] fullTable = AddRankUpToUnlocksTable(allUnlocks);
        // After sorting, equal meta levels stay adjacent, which the boundary lookup below relies
        // on.
        FighterManager.UnlockInfo[] orderedFullTable = OrderUnlockByMetalevel(fullTable);

        for (int i = 0; i < orderedFullTable.Length; i++)
        {
            FighterManager.UnlockInfo unlockInfo = orderedFullTable[i];
            foreach (FighterManager.UnlockInfo.UnlockEntry entry in unlockInfo.unlockEntries)
            {
                // The boundary is the next unlock's meta level, or the unlock's own level for the
                // last one; levels 10, 20, 30 give boundaries 20, 30 and 30.
                int metalevelExclusiveBoundary = orderedFullTable[i].metaLevel;
                if (i + 1 < orderedFullTable.Length)
                {
                    metalevelExclusiveBoundary = orderedFullTable[i + 1].metaLevel;
                }

                UIFighterUnlockItemComponent componentPref = null;
                if (entry.unlockType == UnlockTypes.RankUp)
                {
                    // Rank-up entries use the RankUp template and all other types use
                    // ContentUnlock; passing true keeps the world position while reparenting.
                    componentPref = Instantiate<UIFighterUnlockItemComponent>(RankUpUnlock, BaseParent, true);
                }
                else
                {
                    componentPref = Instantiate<UIFighterUnlockItemComponent>(ContentUnlock, BaseParent, true);
                }

                componentPref.gameObject.SetActive(true);
                componentPref.Init(this);
                componentPref.ConfigureComponent(unlockInfo.metaLevel, entry.unlockType, entry.value, fighter, metalevelExclusiveBoundary);
                SliderElements.Add(componentPref.gameObject);
            }
        }

        if (FinalRankBase != null)
        {
            // The final-rank base is added after every unlock element, so it comes last in
            // SliderElements.
            UIFighterFinalBaseRank finalBase = Instantiate<UIFighterFinalBaseRank>(FinalRankBase, BaseParent);
            SliderElements.Add(finalBase.gameObject);
            finalBase.SetSprite(FighterManager.Instance.GetClassSprite(fighter.type));
            finalBase.gameObject.SetActive(true);
        }

    }


    void SetRankBases()
    {
        int RankVal = fighter.initialRank;

        if (InitialRankText != null)
        {
            // Ranks are stored zero-based but shown one-based, so an initialRank of 0 displays
            // "1".
            InitialRankText.text = (RankVal + 1).ToString();
        }

        if (InitialRankImageType != null)
        {
            InitialRankImageType.overrideSprite = FighterManager.Instance.GetClassSprite(fighter.type);
        }
    }

    void CreateFightersAndFillThumbnails()
    {
        // The hero thumbnail is hidden first, so a non-hero Open never leaves it visible from a
        // previous hero.
        thumbnailComponentHero.gameObject.SetActive(false);

        if (fighter.type == FighterTypes.HERO)
        {
            // ONLY HERO
            thumbnailComponentHero.ConfigureHero(fighter.initialRank * FighterManager.LEVELS_PER_RANK, fighter);
            thumbnailComponentHero.gameObject.SetActive(true);

            if (thumbnailsComponents != null)
            {
                foreach (UIFighterThumbnailEvolutionComponent item in thumbnailsComponents)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // IS NORMAL
            if (thumbnailsComponents != null && thumbnailsComponents.Count > 0)
            {
                int current = 0;

                // Slot 0 shows the fighter at its starting meta level, and each later slot is
                // filled in order.
                thumbnailsComponents[current].ConfigureComponent(fighter.initialRank * FighterManager.LEVELS_PER_RANK, fighter);
                thumbnailsComponents[current].gameObject.SetActive(true);

                // Only the rank's own table is read here, not the common unlocks used for the
                // slider.
                UnlocksTableSO unlocks = FighterManager.Instance.GetUnlocksTable(fighter.initialRank, false);

                for (int j = 0; j < unlocks.unlocks.Length; j++)
                {
                    FighterManager.UnlockInfo unlock = unlocks.unlocks[j];
                    foreach (FighterManager.UnlockInfo.UnlockEntry entry in unlock.unlockEntries)
                    {
                        // Each ArmorPart entry moves to the next slot and shows the fighter at
                        // that unlock's meta level, so slot count tracks armor-part unlocks.
                        if (entry.unlockType == UnlockTypes.ArmorPart)
                        {
                            current++;
                            thumbnailsComponents[current].ConfigureComponent(unlock.metaLevel, fighter);
                            thumbnailsComponents[current].gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    protected FighterManager.UnlockInfo CreateUnlockInfoForRankUp(int metalevel)
    {
        FighterManager.UnlockInfo nulockRankUp = new FighterManager.UnlockInfo();
        List<FighterManager.UnlockInfo.UnlockEntry> entryList = new List<FighterManager.UnlockInfo.UnlockEntry>();
        FighterManager.UnlockInfo.UnlockEntry rankUp = new FighterManager.UnlockInfo.UnlockEntry();
        // The entry's value is the target rank from integer division; if LEVELS_PER_RANK were 10,
        // meta level 30 would give value 3.
        rankUp.value = metalevel / FighterManager.LEVELS_PER_RANK;
        rankUp.unlockType = UnlockTypes.RankUp;
        entryList.Add(rankUp);
        nulockRankUp.metaLevel = metalevel;
        nulockRankUp.unlockEntries = entryList.ToArray();
        return nulockRankUp;
    }

    protected FighterManager.UnlockInfo[] RemoveUnlockByInitialRank(FighterManager.UnlockInfo[] unlocks, int initialRank)
    {
        List<FighterManager.UnlockInfo> filteredUnlocks = new List<FighterManager.UnlockInfo>();
        // Only unlocks at or above the starting meta level survive; with initialRank 2 the cutoff
        // is 2 × LEVELS_PER_RANK, and anything lower is dropped.
        int metalevelCutOff = initialRank * FighterManager.LEVELS_PER_RANK;
        for (int i = 0; i < unlocks.Length; i++)
        {
            if (unlocks[i].metaLevel >= metalevelCutOff)
            {
                filteredUnlocks.Add(unlocks[i]);
            }
        }
        return filteredUnlocks.ToArray();
    }

    protected FighterManager.UnlockInfo[] AddCommonUnlockToTable(FighterManager.UnlockInfo[] unlocks, FighterManager.UnlockInfo[] commonUnlocks)
    {
        List<FighterManager.UnlockInfo> newList = new List<FighterManager.UnlockInfo>();
        // The rank table comes first and the common unlocks are appended; order does not matter
        // because the sort runs afterwards.
        newList.AddRange(unlocks);
        newList.AddRange(commonUnlocks);
        return newList.ToArray();
    }

    protected FighterManager.UnlockInfo[] AddRankUpToUnlocksTable(FighterManager.UnlockInfo[] unlocks)
    {
        List<FighterManager.UnlockInfo> newList = new List<FighterManager.UnlockInfo>();
        newList.AddRange(unlocks);
        // Rank-ups are added only for the fixed meta levels 10, 20, 30 and 40 above the starting
        // rank; initialRank 2 adds 30 and 40, while 4 or any other value adds none.
        switch (fighter.initialRank)
        {
            case 0:
                newList.Add(CreateUnlockInfoForRankUp(10));
                newList.Add(CreateUnlockInfoForRankUp(20));
                newList.Add(CreateUnlockInfoForRankUp(30));
                newList.Add(CreateUnlockInfoForRankUp(40));
                break;
            case 1:
                newList.Add(CreateUnlockInfoForRankUp(20));
                newList.Add(CreateUnlockInfoForRankUp(30));
                newList.Add(CreateUnlockInfoForRankUp(40));
                break;
            case 2:
                newList.Add(CreateUnlockInfoForRankUp(30));
                newList.Add(CreateUnlockInfoForRankUp(40));
                break;
            case 3:
                newList.Add(CreateUnlockInfoForRankUp(40));
                break;
            case 4:
            default:
                break;
        }
        return newList.ToArray();
    }

    protected FighterManager.UnlockInfo[] OrderUnlockByMetalevel(FighterManager.UnlockInfo[] unlock)
    {
        // This is the same array as the input, so the sort rearranges the caller's array in place.
        FighterManager.UnlockInfo[] orderedUnlock = unlock;
        for (int i = 0; i < orderedUnlock.Length; i++)
        {
            for (int j = i + 1; j < orderedUnlock.Length; j++)
            {
                FighterManager.UnlockInfo unlock_i = orderedUnlock[i];
                FighterManager.UnlockInfo unlock_j = orderedUnlock[j];
                int metalevel_i = unlock_i.metaLevel;
                int metalevel_j = unlock_j.metaLevel;

                // Exchange sort: for each slot i, every later item with a lower meta level is
                // swapped into slot i, giving ascending order.
                if (metalevel_j < metalevel_i)
                {
                    FighterManager.UnlockInfo temp = unlock_i;
                    orderedUnlock[i] = orderedUnlock[j];
                    orderedUnlock[j] = temp;
                }
                else if (metalevel_j == metalevel_i
                    && unlock_j.unlockEntries[0].unlockType == UnlockTypes.RankUp)
                {
                    FighterManager.UnlockInfo temp = unlock_i;
                    orderedUnlock[i] = orderedUnlock[j];
                    orderedUnlock[j] = temp;
                }
            }
        }
        return orderedUnlock;
    }

    /// <summary>
    /// Exposes the serialized reveal controller, which is not used anywhere inside this view.
    /// </summary>
    public SkillsRevealController GetSkillsRevealController()
    {
        return m_skillsRevealController;
    }

    #endregion
}

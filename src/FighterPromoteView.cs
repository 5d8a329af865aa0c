/*
 * Drives the fighter level-up and promotion panel. It shows current against next-level stats,
 * power, rank, unlocks and description. It picks which purchase button to show from the fighter's
 * active leveling-up task and, for heroes, from how many packages have been paid. Setup must run
 * first so the parent window and the level-up text's resting position are known; Open then fills
 * the panel, and ReOpen renders the fighter model, whose callback either opens skill selection for
 * pending skills or plays the DOTween level-up sequence. Stat rows and unlock entries are cloned
 * from template objects into lists that Close destroys, and Close also removes the task-added
 * handler that Open subscribes.
 */
using DG.Tweening;
using Reborn.TaskManaging;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterPromoteView : MonoBehaviour
{
    public RenderTextureImage fighterImg;
    public Text infoTxt;
    public Text fighterNameTxt;
    public Image fighterClassImg;
    public Text currentLevelTxt;
    public Text nextLevelTxt;
    public Text fighterDescriptionTxt;
    public PromoteStatRow defaultStatRow;
    public RebornButton agreeNewSkillBtn;
    public GFFBuyHardButton buyHardButton;
    public GameObject powerGroup;
    public Text power1;
    public Text power2;
    public Text rank;
    public RebornButton continueButton;
    /// <summary>
    /// Stats listed as rows, in this order; PromoteAnimation pairs rowList[i] with statsToShow[i],
    /// so the rows must be built from this array in the same order.
    /// </summary>
    public StatType[] statsToShow;
    public ScrollFitter scrollFitter;
    public GameObject unlocksParent;
    public PromoteUnlockInfo defaultUnlockInfo;
    public GameObject SliderGroup;
    public Text PrevRangeText;
    public Text NextRangeText;
    public Slider RangeSlider;
    public Slider NextRangeSlider;
    public FighterPromoteViewHeroPackageBar heroPackageBar;

    [Header("Level Up")]
    public MeshRenderer levelUpDarkBackground;
    public ParticleSystem levelUpParticlesPrefab;
    public AudioClip levelUpParticlesClip;
    public AudioClip levelUpClip;
    public Text levelUptext;
    /// <summary>
    /// Captured in Setup and restored when the animation completes, because the level-up text tween
    /// moves the text 260 units up relative to where it starts.
    /// </summary>
    Vector3 originalLevelUpTextPosition;
    public Text levelingUpRemainingTime;

    public GFFMultiResourceButton multiResourcesButtonInstance;
    public GFFMultiResourceButton heroesPackagesButton;

    List<PromoteStatRow> rowList = new List<PromoteStatRow>();
    List<PromoteUnlockInfo> unlocksList = new List<PromoteUnlockInfo>();
    FighterWindow parent;
    CityFighter fighter;
    bool isPromotion;
    /// <summary>
    /// True when the panel opened to celebrate a level just gained; shown levels are then stepped
    /// back by one and purchase buttons are hidden.
    /// </summary>
    bool levelUpAnimation;
    /// <summary>
    /// A newly acquired fighter skips power and unlocks, and gets the name-entry view at the end of
    /// the animation.
    /// </summary>
    bool newFighter;
    TrainingBuilding trainingBuilding;
    /// <summary>
    /// Filled by the skill-set generator and passed inverted to AddNewSkill when a skill is picked.
    /// </summary>
    bool active;
    /// <summary>
    /// First active LEVELING_UP task for this fighter, or null; it decides between the purchase
    /// buttons and the quick-complete button, and drives the countdown text.
    /// </summary>
    Task<TaskTypes> trainingToLevelUpTask;
    /// <summary>
    /// Guards SkillSelected against running twice per Open; Open resets it.
    /// </summary>
    bool skillAlreadySelected;
    SkillSelectionWindow skillSelectionView;

    /// <summary>
    /// Must be called before Open, which reads parent and resets the level-up text from the
    /// position stored here.
    /// </summary>
    public void Setup(FighterWindow _parent)
    {
        parent = _parent;
        originalLevelUpTextPosition = levelUptext.transform.localPosition;
        levelUpDarkBackground.gameObject.SetActive(false);
    }

    /// <summary>
    /// Manual leveling-up tasks for this fighter are completed while the panel is enabled; the
    /// continue button closes the parent window.
    /// </summary>
    private void OnEnable()
    {
        if(TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnManualTask;
        }

        continueButton.OnClickEvent += ContinueButton_OnClickEvent;
    }

    private void OnDisable()
    {
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnManualTask;
        }

        continueButton.OnClickEvent -= ContinueButton_OnClickEvent;
    }

    /// <summary>
    /// Resets the panel, stores the arguments in fields that later calls read, fills every section,
    /// and subscribes to new tasks unless the fighter is new. _fromWhere is not read here.
    /// </summary>
    public void Open(CityFighter _fighter, bool _levelUpAnimation, TrainingBuilding _trainingBuilding = null, bool _newFighter = false, string _fromWhere = "")
    {
        heroPackageBar.gameObject.SetActive(false);
        heroesPackagesButton.gameObject.SetActive(false);
        skillSelectionView = CityHud.Instance.skillSelectionWindow;
        skillAlreadySelected = false;
        gameObject.SetActive(true);
        levelUpDarkBackground.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        levelUptext.gameObject.SetActive(false);
        // Closing is blocked during the level-up or new-fighter flow; PromoteAnimation's
        // completion and name entry re-enable it.
        parent.closeButton.interactable = !_levelUpAnimation && !_newFighter;
        active = false;
        string heroName = string.Empty;

        Sprite classSprite = FighterManager.Instance.GetClassSprite(_fighter.Data.type);
        fighterClassImg.sprite = classSprite;

        if (_newFighter)
        {
            powerGroup.gameObject.SetActive(false);
            unlocksParent.gameObject.SetActive(false);
        }
        else
        {
            powerGroup.gameObject.SetActive(true);
        }

        trainingBuilding = _trainingBuilding;
        levelUpAnimation = _levelUpAnimation;
        newFighter = _newFighter;
        fighter = _fighter;
        // Runs after fighter and the flags are assigned, since OpenToLevelUp and the methods it
        // calls read those fields.
        OpenToLevelUp(levelUpAnimation);

        // Lets the buttons switch to the quick-complete state when a leveling-up task is started
        // for this fighter while the panel is open; Close removes the handler.
        if(!_newFighter)
        {
            TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;
        }

        // Hero names are localization keys and are translated; other fighters show their stored
        // name as is.
        if (_fighter.Data.type != FighterTypes.HERO)
        {
            heroName = _fighter.Data.name;
        }
        else
        {
            heroName = RebornLocalization.Get(_fighter.Data.name);
        }

        fighterNameTxt.text = heroName;
        RebornLocalizationExt.ArabicFix(fighterNameTxt);
        SetRangeSlider();
    }

    /// <summary>
    /// Computes the shown level or rank, the stat rows, power values, unlocks and description. With
    /// the animation flag, every value is read for the level before the one just reached, so the
    /// panel shows the step the fighter just made.
    /// </summary>
    void OpenToLevelUp(bool _levelUpAnimtion)
    {
        FighterStats templateStats = fighter.GladiatorStats;
        int metaLevel = fighter.Data.GetMetaLevel();
        int relativeLevel = fighter.Data.GetRelativeLevel(false);
        int rank = fighter.Data.GetCurrentRank(false);

        // Example: metaLevel 6, relative level 3, rank 2 become 5, 2, 1, so the panel describes
        // the step from level 5 to 6.
        if(_levelUpAnimtion)
        {
            metaLevel--;
            relativeLevel--;
            rank--;
        }

        // Promotion is judged on the stepped-back values, meaning the level just gained was a
        // promotion.
        isPromotion = FighterManager.Instance.CanPromote(rank, metaLevel);

        // When the gain was not a promotion the rank did not change, so the decrement is undone;
        // in the example the rank goes back to 2.
        if(!isPromotion)
        {
            if(_levelUpAnimtion)
            {
                rank++;
            }
        }

        UpdateTrainingStatus(_levelUpAnimtion);
        
        if(!isPromotion)
        {
            SetLevelAndNextLevel(false, relativeLevel);
        }
        else
        {
            SetLevelAndNextLevel(true, rank);
        }

        // Ranks are zero-based here; rank 2 is shown as 3.
        this.rank.text = (rank + 1).ToString();

        // Toggled before each row, so the first row receives false and the flag then alternates
        // true, false for the rows after it.
        bool nextRow = true;

        defaultStatRow.gameObject.SetActive(true);

        // The clone is rebuilt at metaLevel + 1 with global bonuses to give each stat's next-level
        // value, while templateStats keeps the current values.
        FighterStats tempStats = templateStats.Clone();
        Dictionary<StatType, float> globalStatsBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(tempStats);
        FighterManager.Instance.InitializeFighterStats(tempStats, fighter.Data, metaLevel + 1, globalStatsBonus);

        // The template row is active while it is cloned so the copies start active; it is hidden
        // again after the loop.
        foreach (var item in statsToShow)
        {
            Sprite icon = templateStats.GetStat(item).Stat.sprite;
            FighterStats.StatEntry stat = templateStats.GetStat(item);
            int currentValue = stat.GetTotalIntValue();
            int upgradedValue = tempStats.GetStat(item).GetTotalIntValue();

            PromoteStatRow newRow = GameObject.Instantiate(defaultStatRow);
            newRow.gameObject.name = item.ToString();
            newRow.transform.SetParent(defaultStatRow.transform.parent, false);
            nextRow = !nextRow;
            newRow.Initialize(icon, item.ToString(), currentValue, upgradedValue, nextRow);
            rowList.Add(newRow);
        }

        // Only the clones stay visible; the template remains as the source for the next Open.
        defaultStatRow.gameObject.SetActive(false);

        // Two clones share one bonus table and are initialized at metaLevel and metaLevel + 1,
        // giving the current and next power shown side by side.
        FighterStats templateStatsPower = templateStats.Clone();
        FighterStats tempStatsPower = templateStats.Clone();
        Dictionary<StatType, float> globalStatsBonusR = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(templateStatsPower);
        FighterManager.Instance.InitializeFighterStats(templateStatsPower, fighter.Data, metaLevel, globalStatsBonusR);
        FighterManager.Instance.InitializeFighterStats(tempStatsPower, fighter.Data, metaLevel + 1, globalStatsBonusR);

        power1.text = templateStatsPower.GetPower().ToString();
        power2.text = tempStatsPower.GetPower().ToString();

        // metaLevel + 1 is the level whose unlocks are listed; SetUnlocks hides the section when
        // the animation flag is set.
        if (!newFighter)
        {
            SetUnlocks(metaLevel + 1, _levelUpAnimtion);
        }

        // Gladiators take their description from the class's character info for their visual
        // prefab; heroes look it up by name in the hero unlock data. With no class found the text
        // is left as it was.
        var gladClass = FighterManager.Instance.GetFighterClass(fighter.Data.type);

        if (gladClass != null)
        {
            if (fighter.Data.type != FighterTypes.HERO)
            {
                var charInfo = gladClass.GetCharacterInfo(fighter.Data.visualPrefab);

                if (charInfo != null)
                {
                    fighterDescriptionTxt.text = RebornLocalization.Get(charInfo.descriptionKey);
                    RebornLocalizationExt.ArabicFix(fighterDescriptionTxt);
                }
            }
            else
            {
                fighterDescriptionTxt.text = RebornLocalization.Get(FighterManager.Instance.heroesUnlocks.GetHeroByName(fighter.Data.name).desc_key);
                RebornLocalizationExt.ArabicFix(fighterDescriptionTxt);
            }
        }
    }

    /// <summary>
    /// Replaces the rendered fighter; the render callback attaches the image's drag button to the
    /// model's orbit component and then starts the next step of the flow.
    /// </summary>
    void ShowGladiator()
    {
        fighterImg.Remove();

        parent.InstantiateAndRenderFighter(fighter.Data, fighterImg.transform as RectTransform, delegate (GameObject go, Texture tex)
        {
            fighterImg.gameObject.SetActive(true);

            go.GetComponent<OrbitalObject>().Btn = fighterImg.GetComponent<DragButton>();

            fighterImg.SetTexture(tex);

            // Pending skills take priority: the selection window opens instead of the level-up
            // animation. Otherwise the animation plays only for the level-up or new-fighter flow.
            if (GameFSM.gameData.FighterHasPendingSkills(fighter.Data.id))
            {
                SkillScriptableObject[] skills;
                int skillsLevel;
                // Here the generator is called with true, while PromoteAnimation calls it with
                // false; the window opens only when it returns true.
                bool openSkillsWindow = FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(fighter.Data, true, out skills, out skillsLevel, out active);
                if (openSkillsWindow)
                {
                    OpenSkillSelectionWindow(skills, skillsLevel);
                }
            }
            else if (levelUpAnimation || newFighter)
            {
                PromoteAnimation(newFighter);
            }
        });
    }

    /// <summary>
    /// Callback of the level-up purchase button; starts the promotion action on the training
    /// building stored by Open.
    /// </summary>
    void TrainingPaid(bool _paid)
    {
        EventTracker.Instance.UIInteraction("StartAction", "LevelUp", "Fighter");
        trainingBuilding.DoAction(fighter, "PROMOTE_WINDOW");
    }

    /// <summary>
    /// Quick completion: when paid and a task is tracked, the hard-coin spend is logged and the
    /// task is marked QUICK_COMPLETED.
    /// </summary>
    void HardButtonPaid(bool _paid)
    {
        EventTracker.Instance.UIInteraction("FinishNow", "LevelUp", "Fighter");

        if (_paid)
        {
            if (trainingToLevelUpTask != null)
            {
                EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, buyHardButton.TotalHardCost, EventTracker.ResourcesEventsTypes.SpeedUp, TaskTypes.LEVELING_UP.ToString());
                trainingToLevelUpTask.ChangeStatus(Reborn.TaskManaging.Status.QUICK_COMPLETED);
            }
        }
    }

    /// <summary>
    /// Any new LEVELING_UP task for this fighter refreshes the buttons into the in-progress state.
    /// </summary>
    void HandleOnTaskAdded(Task<TaskTypes> _task)
    {
        if (_task.GetTarget() == fighter && _task.type == TaskTypes.LEVELING_UP)
        {
            UpdateTrainingStatus();
        }
    }

    /// <summary>
    /// Completes manual leveling-up tasks targeting this fighter at once.
    /// </summary>
    void HandleOnManualTask(Task<TaskTypes> _task)
    {
        if (_task.GetTarget() == fighter && _task.type == TaskTypes.LEVELING_UP)
        {
            _task.ChangeStatus(Status.COMPLETED);
        }
    }

    /// <summary>
    /// Runs once after the skill window closes; the handler removes itself, then reopens this panel
    /// if another level or promotion is already affordable.
    /// </summary>
    void SkillSelectionView_OnClose()
    {
        skillSelectionView.OnClose -= SkillSelectionView_OnClose;
        if (fighter.Data.CanLevelUp() || fighter.Data.CanPromote())
        {
            CityHud.Instance.OpenPromoteFighter(fighter, false, trainingBuilding);
        }
    }

    /// <summary>
    /// After the new fighter is named, the handler is removed, the name is saved to the data and
    /// closing is allowed again.
    /// </summary>
    void HandleOnWriteNameEnd(string _newName)
    {
        CityHud.Instance.writeNameWindow.OnWriteNameEnd -= HandleOnWriteNameEnd;
        fighter.Data.SetFighterName(_newName);
        parent.closeButton.interactable = true;
        parent.ToggleCloseIfBackgroundClicked(parent.closeButton.interactable);
    }

    void ContinueButton_OnClickEvent(GameObject _source)
    {
        parent.Close();
    }

    /// <summary>
    /// Rebuilds the unlock list for _level: old entries are destroyed, each unlock entry is cloned
    /// from the template with zeroed position and unit scale, and the section is hidden when there
    /// are none.
    /// </summary>
    void SetUnlocks(int _level, bool _levelUpAnimation)
    {
        // During the level-up animation the unlock section is hidden and the list is left
        // untouched.
        if (_levelUpAnimation)
        {
            unlocksParent.SetActive(false);
            return;
        }

        foreach (var unlockInfo in unlocksList)
        {
            Destroy(unlockInfo.gameObject);
        }

        unlocksList.Clear();

        // Unlocks depend on the fighter's initial rank, the target level and whether it is a hero.
        var gladRanks = FighterManager.Instance.GetUnlocks(fighter.Data.initialRank, _level, fighter.Data.type == FighterTypes.HERO);

        if (gladRanks.Length == 0)
        {
            unlocksParent.SetActive(false);
        }
        else
        {
            unlocksParent.SetActive(true);
        }

        // The template is active while cloned so copies start active, then hidden again.
        defaultUnlockInfo.gameObject.SetActive(true);

        foreach (var unlockEntry in gladRanks)
        {
            var newInfo = Instantiate(defaultUnlockInfo);
            newInfo.transform.SetParent(defaultUnlockInfo.transform.parent, false);
            newInfo.transform.localPosition = Vector3.zero;
            newInfo.transform.localScale = Vector3.one;
            newInfo.Initialize(fighter.Data, unlockEntry);
            unlocksList.Add(newInfo);
        }

        defaultUnlockInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the rank progress bar only when all five of its references are assigned; otherwise
    /// nothing is touched.
    /// </summary>
    protected void SetRangeSlider()
    {
        if(SliderGroup != null && NextRangeText != null && PrevRangeText != null && RangeSlider != null && NextRangeSlider != null)
        {
          
            // At the player rank cap the rank bar and both labels are hidden.
            if(fighter.Data.GetCurrentRank(true) == FighterManager.MAX_RANKS_PLAYER)
            {
                SliderGroup.SetActive(false);
                NextRangeText.gameObject.SetActive(false);
                PrevRangeText.gameObject.SetActive(false);
            }
            else
            {
                // Labels are the localized rank word followed directly by the number, e.g. current
                // rank 2 gives the word then 2 on the left and the word then 3 on the right.
                PrevRangeText.text = RebornLocalization.Get("_RANK") + fighter.Data.GetCurrentRank(true);
                RebornLocalizationExt.ArabicFix(PrevRangeText);
                NextRangeText.text = RebornLocalization.Get("_RANK") + (fighter.Data.GetCurrentRank(true) + 1);
                RebornLocalizationExt.ArabicFix(NextRangeText);

                // Example: relative level 3 sets the bar to 3 and the next-level bar to 4, showing
                // the step being bought.
                int relativeLevel = fighter.Data.GetRelativeLevel(false);
                RangeSlider.value = relativeLevel;
                NextRangeSlider.value = RangeSlider.value + 1;
            }
        }
    }

    /// <summary>
    /// Renders the fighter and, through its callback, continues into skill selection or the
    /// animation; Open does not call this itself.
    /// </summary>
    public void ReOpen()
    {
        ShowGladiator();
    }

    /// <summary>
    /// Undoes what Open and the animation set up: removes the task and name-entry handlers,
    /// destroys the cloned rows and unlocks and clears their lists so the next Open starts empty,
    /// then hides the panel.
    /// </summary>
    public void Close()
    {
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
        }
        CityHud.Instance.writeNameWindow.OnWriteNameEnd -= HandleOnWriteNameEnd;
        foreach (var W in rowList)
        {
            Destroy(W.gameObject);
        }

        rowList.Clear();

        foreach (var W in unlocksList)
        {
            Destroy(W.gameObject);
        }

        unlocksList.Clear();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds one DOTween sequence. With the numbers below, the background fades to 0.8 alpha by
    /// 0.6s; at 0.8s the fighter's level-up animation starts, along with the rising text unless in
    /// new-fighter mode. The fade-out follows, then each stat row's count-up, then 0.3s of pause.
    /// </summary>
    void PromoteAnimation(bool _newFighterMode = false)
    {
        SkillScriptableObject[] skills;
        int skillsLevel = 0;
        // Skills are generated before the sequence starts; the completion callback uses the result
        // to open the selection window.
        bool openSkillsWindow = FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(fighter.Data, false, out skills, out skillsLevel, out active);

        levelUpDarkBackground.gameObject.SetActive(true);
        Transform fighterTransform = parent.FighterGO.transform;
        ParticleSystem levelUpParticles = Instantiate(levelUpParticlesPrefab);
        levelUpParticles.transform.SetParent(fighterTransform, false);
        levelUpParticles.transform.localPosition = new Vector3(0f, 0.15f, 0f);
        // Particles are parented to the fighter model and moved to its layer so the fighter's
        // render camera shows them.
        levelUpParticles.transform.MoveToLayer(fighterTransform.gameObject.layer);

        SoundManager.Instance.Play2DSound(levelUpClip, SoundManager.SoundMangerAudiomixers.TrainingArena);
        SoundManager.Instance.Play2DSound(levelUpParticlesClip, SoundManager.SoundMangerAudiomixers.FightersAmbience);

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.25f);

        float fadeInTime = 0.35f;

        Tween t1 = DOTween.ToAlpha(() => levelUpDarkBackground.material.GetColor("_Color"), x => levelUpDarkBackground.material.SetColor("_Color", x), 0.8f, fadeInTime);
        seq.Append(t1);
        seq.AppendInterval(0.2f);

        seq.AppendCallback(() =>
        {
            fighterTransform.GetComponent<CityFighter>().LevelUpAnimation();
        });

        if (!_newFighterMode)
        {
            float textAnimDuration = 0.6f;

            // Joined so the text rises 260 units during 0.8s to 1.4s, and is activated only when
            // its tween starts.
            Tween tNumberTween = levelUptext.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, 260f), textAnimDuration).SetRelative().OnStart(() =>
            {
                levelUptext.gameObject.SetActive(true);
            });
            seq.Join(tNumberTween);

            // Fades the text in from transparent and back out over two 0.3s yoyo loops; inserted
            // at the sequence length minus 0.6s so it lines up with the rise.
            Tween t1f = DOTween.ToAlpha(() => levelUptext.color, x => levelUptext.color = x, 0f, textAnimDuration / 2).SetLoops(2, LoopType.Yoyo).From();
            seq.Insert(seq.Duration() - textAnimDuration, t1f);
        }

        float fadeOutTime = 0.8f;

        // Appended after the text, so in the normal flow the background fades out from 1.4s to
        // 2.2s.
        Tween t2 = DOTween.ToAlpha(() => levelUpDarkBackground.material.GetColor("_Color"), x => levelUpDarkBackground.material.SetColor("_Color", x), 0f, fadeOutTime);
        seq.Append(t2);

        int currentMetaLevel = fighter.Data.GetMetaLevel();

        if (!_newFighterMode)
        {
            FighterStats templateStats = fighter.GladiatorStats;
            FighterStats tempStats = templateStats.Clone();
            Dictionary<StatType, float> globalStatsBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(tempStats);
            // Stats at the previous meta level are the start values, so each row counts up from
            // the old value to the current one.
            FighterManager.Instance.InitializeFighterStats(tempStats, fighter.Data, currentMetaLevel - 1, globalStatsBonus);

            // Rows are appended, not joined, so they animate one after another.
            for (int i = 0; i < rowList.Count; i++)
            {
                PromoteStatRow row = rowList[i];

                StatType stat = statsToShow[i];
                FighterStats.StatEntry statEntryTemplate = templateStats.GetStat(stat);
                int upgradedValue = tempStats.GetStat(stat).GetTotalIntValue();
                int currentValue = statEntryTemplate.GetTotalIntValue();
                seq.Append(row.RowAnimation(upgradedValue, currentValue));
            }
        }

        seq.AppendInterval(0.3f);

        // Naming comes last, once the rows and the pause are done.
        if (_newFighterMode)
        {
            seq.AppendCallback(()=> 
            {
                parent.OpenFighterWriteNameView(fighter.Data, new Text[] { fighterNameTxt });
                CityHud.Instance.writeNameWindow.OnWriteNameEnd += HandleOnWriteNameEnd;
            });
        }

        seq.Play();

        // Resets the visuals for the next run and shows continue. Then it opens skill selection or
        // logs the level-up, and chains the next promote window directly or after the skill window
        // closes.
        seq.OnComplete(()=> 
        {
            levelUpDarkBackground.gameObject.SetActive(false);
            levelUptext.gameObject.SetActive(false);
            levelUptext.transform.localPosition = originalLevelUpTextPosition;
            Destroy(levelUpParticles.gameObject);
            parent.closeButton.interactable = true && !newFighter;
            parent.ToggleCloseIfBackgroundClicked(parent.closeButton.interactable);
            continueButton.gameObject.SetActive(true);

            // Without skill selection the level-up is logged here with no skill; otherwise
            // SkillSelected logs it with the chosen skill.
            if (!openSkillsWindow)
            {
                TrackFighterLevelUpIfNeeded(null);
            }
            else
            {
                OpenSkillSelectionWindow(skills, skillsLevel);
            }

            // If another level or promotion is affordable, the panel reopens at once when no skill
            // window is up; otherwise SkillSelectionView_OnClose reopens it.
            if (!skillSelectionView.IsOpen)
            {
                if (fighter.Data.CanLevelUp() || fighter.Data.CanPromote())
                {
                    CityHud.Instance.OpenPromoteFighter(fighter, false, trainingBuilding);
                }
            }
            else if (skillSelectionView.IsOpen)
            {
                if (fighter.Data.CanLevelUp() || fighter.Data.CanPromote())
                {
                    skillSelectionView.OnClose += SkillSelectionView_OnClose;
                }
            }
        });
    }

    /// <summary>
    /// Takes a zero-based value and shows it plus one as current and plus two as next: level 3
    /// gives Level 4 and Level 5, with the rank word used for promotions.
    /// </summary>
    void SetLevelAndNextLevel(bool _isPromotion, int _level)
    {
        _level++;
        string first = !_isPromotion ? RebornLocalization.Get("_LEVEL") : RebornLocalization.Get("_RANK");
        currentLevelTxt.text = string.Format("{0} {1}", first, _level.ToString());
        RebornLocalizationExt.ArabicFix(currentLevelTxt);
        nextLevelTxt.text = string.Format("{0} {1}", first, (_level + 1).ToString());
        RebornLocalizationExt.ArabicFix(nextLevelTxt);
    }

    /// <summary>
    /// Refreshes the countdown each frame while a leveling-up task is tracked.
    /// </summary>
    void Update()
    {
        UpdateLevelingUpText();
    }

    /// <summary>
    /// Re-reads the leveling-up task and sets up the buttons. With no task, buttons are hidden
    /// during the animation, when the fighter can neither level nor promote, or when the building
    /// refuses the action; otherwise the purchase buttons appear. With a task, only the
    /// quick-complete button shows.
    /// </summary>
    void UpdateTrainingStatus(bool _animation = false)
    {
        List<Task<TaskTypes>> tasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(fighter, TaskTypes.LEVELING_UP);
        // The null-conditional check makes a null list count as no task.
        trainingToLevelUpTask = tasks?.Count > 0 ? tasks[0] : null;

        if (trainingToLevelUpTask == null)
        {
            // No training in progress
            if (_animation || (!fighter.Data.CanLevelUp() && !fighter.Data.CanPromote()))
            {
                multiResourcesButtonInstance.gameObject.SetActive(false);
                buyHardButton.gameObject.SetActive(false);
            }
            else
            {
                // No training building means no action error, which hides the buttons.
                ActionBuilding.ActionError actionError = (trainingBuilding != null) ? trainingBuilding.CanDoAction(fighter, "PROMOTE_WINDOW") : null;

                if(actionError != null && actionError.canDoAction)
                {
                    SetUpdateLevelButtonState();
                }
                else
                {
                    multiResourcesButtonInstance.gameObject.SetActive(false);
                    buyHardButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Training already in progress
            var totalPackages = FighterManager.Instance.heroesUnlocks.GetCurrentLevelTotalPackages(fighter.Data.GetMetaLevel());
            // A running task means every package for this level counts as paid; the package count
            // is set to the level's total before the button state is rebuilt.
            fighter.Data.heroNumberOfPackagesPayed = totalPackages;
            SetUpdateLevelButtonState();

            multiResourcesButtonInstance.gameObject.SetActive(false);
            buyHardButton.gameObject.SetActive(true);

            // For the city segment B, tasks no longer than the configured skip time are
            // initialized without a remaining time; all others pass the task's remaining seconds.
            if (SegmentsBoard.Instance.CityFTUE == SegmentTypes.B && trainingToLevelUpTask.lengthInSeconds <= SegmentsBoard.Instance.SecondsToSkipSegmentB)
            {
                buyHardButton.Initialize(string.Empty, "Promote Window Quick Complete", HardButtonPaid);
            }
            else
            {
                buyHardButton.Initialize((float)trainingToLevelUpTask.GetRemainingTime(), string.Empty, "Promote Window Quick Complete", HardButtonPaid);
            }

            UpdateLevelingUpText();
        }
    }
    /// <summary>
    /// Does nothing without a tracked task, so the label keeps its last text.
    /// </summary>
    void UpdateLevelingUpText()
    {
        if (trainingToLevelUpTask != null)
        {
            levelingUpRemainingTime.text = (RebornLocalization.Get("TRAINING_LEVELING_UP") + " " + trainingToLevelUpTask.GetAutoFormatedDate()).ArabicFix();
        }
    }

    /// <summary>
    /// Closing is blocked until a skill is picked; SkillSelected re-enables it.
    /// </summary>
    public void OpenSkillSelectionWindow(SkillScriptableObject[] _skills, int _skillsLevel)
    {
        parent.closeButton.interactable = false;
        parent.ToggleCloseIfBackgroundClicked(false);
        skillSelectionView.Open(fighter.Data, _skillsLevel, SkillSelected, null, _skills);
    }

    /// <summary>
    /// Applies the first pick only: adds the skill to the fighter, clears its pending skills,
    /// saves, refreshes the unlock entries, logs the level-up with the skill, then saves again with
    /// upload.
    /// </summary>
    void SkillSelected(SkillScriptableObject _skill, int _level)
    {
        if (skillAlreadySelected)
        {
            return;
        }

        skillAlreadySelected = true;

        parent.closeButton.interactable = true;
        parent.ToggleCloseIfBackgroundClicked(parent.closeButton.interactable);

        // active comes from the last skill-set generation in ShowGladiator or PromoteAnimation.
        fighter.Data.AddNewSkill(_skill.ID(), !active, _level);

        Dictionary<string, string[]> pendingSkills = GameFSM.gameData.GetAllPendingSkills();
        
        if(pendingSkills.ContainsKey(fighter.Data.id))
        {
            GameFSM.gameData.RemovePendingSkills(fighter.Data.id);
        }

        SaveGameManager.Instance.SaveGame();

        foreach (var unlock in unlocksList)
        {
            unlock.Initialize(fighter.Data, unlock.UnlockEntry);
        }

        TrackFighterLevelUpIfNeeded(_skill);

        SaveGameManager.Instance.SaveGameSoftWithUpload("PromoteFighter");
    }

    /// <summary>
    /// Logs only for the level-up animation flow, and reads cost and time from the training
    /// building, which must then be set; -1 is passed where SetLevelUpdate passes 0.
    /// </summary>
    void TrackFighterLevelUpIfNeeded(SkillScriptableObject _skill)
    {
        if (levelUpAnimation)
        {
            GFFResourcesCollection cost = trainingBuilding.GetLevelingUpCost(fighter, -1);
            float timeInSeconds = trainingBuilding.GetLevelingUpTime(fighter, -1);
            EventTracker.Instance.GladiatorActionDDNA(fighter.Data, "gladiatorLevelUp", EventTracker.ProcessStatus.COMPLETE, timeInSeconds, trainingBuilding, 0, null, new GFFResourcesCollection[] { cost }, _skill);
        }
    }

    /// <summary>
    /// Shows the level-up purchase button. Heroes pay the first entry of the current package cost,
    /// gladiators the building's leveling-up cost, and the duration always comes from the training
    /// building, so it must be set.
    /// </summary>
    public void SetLevelUpdate(bool _hero = false)
    {
        heroesPackagesButton.gameObject.SetActive(false);
        heroPackageBar.gameObject.SetActive(_hero);
        multiResourcesButtonInstance.gameObject.SetActive(true);

        GFFResourcesCollection upgradeCost = null;

        if (_hero)
        {
            upgradeCost = FighterManager.Instance.heroesUnlocks.GetCurrentPackageCost(fighter.Data.GetMetaLevel())[0];
        }
        else
        {
            upgradeCost = trainingBuilding.GetLevelingUpCost(fighter, 0);
        }

        float timeInSeconds = trainingBuilding.GetLevelingUpTime(fighter, 0);
        multiResourcesButtonInstance.Initialize(new GFFResourcesCollection[] { upgradeCost }, timeInSeconds, TrainingPaid, "TRAINING_TO_LEVEL_UP");

        // The title reads promote when the fighter can promote, otherwise level up.
        string upgradeText = !fighter.Data.CanPromote() ? "LEVEL_UP" : "_PROMOTE";

        multiResourcesButtonInstance.buttonTitle.text = RebornLocalization.Get(upgradeText);
        RebornLocalizationExt.ArabicFix(multiResourcesButtonInstance.buttonTitle);
    }

    /// <summary>
    /// Package mode for heroes: the package button replaces the level-up button, and the bar shows
    /// progress only when the level has packages.
    /// </summary>
    public void SetPackageState(int _currentPackages, int _maxPackages)
    {
        heroPackageBar.gameObject.SetActive(true);
        heroesPackagesButton.gameObject.SetActive(true);
        multiResourcesButtonInstance.gameObject.SetActive(false);

        if (_maxPackages > 0)
        {
            heroPackageBar.gameObject.SetActive(true);
            heroPackageBar.Refresh(_currentPackages, _maxPackages);
        }
        else
        {
            heroPackageBar.gameObject.SetActive(false);
        }

        GFFResourcesCollection[] upgradeCost = FighterManager.Instance.heroesUnlocks.GetCurrentPackageCost(fighter.Data.GetMetaLevel());
        heroesPackagesButton.Initialize(upgradeCost, 0f, OnPayPackage, "_BUY_STATUE");
    }

    /// <summary>
    /// Chooses the purchase UI. Gladiators get the level-up button. Heroes get it once paid
    /// packages reach the level total minus one; otherwise they get the package button.
    /// </summary>
    public void SetUpdateLevelButtonState()
    {
        //Hide buy hard button
        buyHardButton.gameObject.SetActive(false);

        // If Glad
        if(fighter.Data.type != FighterTypes.HERO)
        {
            SetLevelUpdate();
            return;
        }

        // Hero
        var maxPackages = FighterManager.Instance.heroesUnlocks.GetCurrentLevelTotalPackages(fighter.Data.GetMetaLevel());
        var currentPackages = fighter.Data.heroNumberOfPackagesPayed;

        //If needed packages were already supplied
        if (currentPackages >= maxPackages - 1)
        {
            // Example: 4 packages for the level and 3 paid gives 3 >= 3, so the level-up button
            // shows with the bar at 3 of 4; 1 paid stays in package mode. With 0 packages the test
            // always passes and the bar is hidden afterwards.
            SetLevelUpdate(true);
            heroPackageBar.Refresh(currentPackages, maxPackages);
        }
        //else supply packages
        else
        {
            SetPackageState(currentPackages, maxPackages);
        }

        //remove package bar if data not found
        if (maxPackages == 0)
        {
            heroPackageBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// On success the paid count is raised, the current level's package cost is subtracted, the
    /// game is saved with upload and the buttons are rebuilt. On failure the missing resources are
    /// offered in the hard-coin window.
    /// </summary>
    void OnPayPackage(bool _succed)
    {
        if (_succed)
        {
            fighter.Data.heroNumberOfPackagesPayed++;
            GFFResourcesCollection[] upgradeCosts = FighterManager.Instance.heroesUnlocks.GetCurrentPackageCost(fighter.Data.GetMetaLevel());
            GFFResourcesManager.Instance.TrySubstract(upgradeCosts);
            SaveGameManager.Instance.SaveGameSoftWithUpload("HeroLevelPackagePayed");
            SetUpdateLevelButtonState();
            return;
        }

        // if packages are not payed show buy hard coin window
        GFFResourcesCollection[] diffenceCosts = FighterManager.Instance.heroesUnlocks.GetCurrentPackageCost(fighter.Data.GetMetaLevel());
        // The diff is taken against the same package cost the button was set up with.
        ResourcesCollection<ResourceTypes>[] resources = GFFResourcesManager.Instance.GetResourcesDiff(diffenceCosts);

        GFFBuyHardWindow.Instance.Open("BUY_RESOURCES_SIMPLE_MESSAGE", OnHardCoinWindowClick, null, resources);
    }

    /// <summary>
    /// After a successful hard-coin purchase the package counts as paid: count raised, save with
    /// upload, current package cost subtracted, buttons rebuilt. Failure changes nothing.
    /// </summary>
    void OnHardCoinWindowClick(bool _succeded)
    {
        if(_succeded)
        {
            fighter.Data.heroNumberOfPackagesPayed++;
            SaveGameManager.Instance.SaveGameSoftWithUpload("HeroLevelPackagePayed");
            var upgradeCosts = FighterManager.Instance.heroesUnlocks.GetCurrentPackageCost(fighter.Data.GetMetaLevel());
            GFFResourcesManager.Instance.TrySubstract(upgradeCosts);
            SetUpdateLevelButtonState();
        }
    }
}

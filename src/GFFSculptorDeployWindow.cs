/*
 * Runs the workshop window where one sculptor statue is built over time and then deployed into the
 * city. Open either resumes the active BUILDING_STATUE task or immediately starts a new one for
 * the statue passed in. Both paths run the PendingTask coroutine, which counts the task down,
 * fixes the bonus data, and then switches the build button to placement. The building statue and
 * its bonus are cached in GameFSM.gameData and saved, so a reopened window can rebuild its state
 * from them. Cancel, claim and the placement's secondary action each end the task and clear both
 * caches.
 */
using DG.Tweening;
using Reborn.TaskManaging;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GFFSculptorDeployWindow : GFFWindow
{
    public SculptorStatue SculptorStatue
    {
        get
        {
            return m_sculptorStatue;
        }
    }

    /// <summary>
    /// Editor override for the per-color statue limit; Open forces it off in non-debug builds
    /// unless a scene named DeveloperScene is loaded.
    /// </summary>
    [SerializeField]
    private bool m_overLimitInDevelop = false;
    /// <summary>
    /// Per-color statue cap used by the placement check; Open replaces it with the sculptor's
    /// GetMaxColorStatues unless the override is on.
    /// </summary>
    [SerializeField]
    private int m_LimitOfClassStatues = 4;
    private const string COMPLETE_KEY = "WAITING_MANUAL_COMPLETE";
    private const string DEPLOY_KEY = "DEPLOY_KEY";
    private const string BUILD_KEY = "BUILD_KEY";
    private const string WORKSHOP_KEY = "WORKSHOP_KEY";
    private const string SCULPTOR_STATUE_GLOBAL_LIMIT = "SCULPTOR_STATUE_GLOBAL_LIMIT";
    private const string SCULPTOR_STATUE_COLOR_LIMIT = "SCULPTOR_STATUE_COLOR_LIMIT";
    private const string SCULPTOR_STATUE_COLOR_BIG_LIMIT = "SCULPTOR_STATUE_COLOR_BIG_LIMIT";
    [SerializeField]
    private Text m_timeText;
    [SerializeField]
    private Text m_statueTitle;
    [SerializeField]
    private Text m_statueDescription;
    [SerializeField]
    private Text m_statueBonus;
    [SerializeField]
    private Text m_compatibleBuildingTitle;
    [SerializeField]
    private Text m_specialPropertyDescription;
    [SerializeField]
    private Text m_specialPropertyText;
    [SerializeField]
    private Image m_buildingImg;
    [SerializeField]
    private Image m_specialPropertyIcon;
    [SerializeField]
    private RebornButton m_buildButton;
    [SerializeField]
    private RebornButton m_cancelButton;
    [SerializeField]
    private RebornButton m_claimButton;
    [SerializeField]
    private GFFBuyHardButton m_quickBuildButton;
    [SerializeField]
    private Text m_textBuildButton;

    private Sculptor m_sculptor;
    private SculptorStatue m_sculptorStatue;
    /// <summary>
    /// The one building task this window follows, either found active in Open or created by
    /// HandleOnBuild.
    /// </summary>
    private Task<TaskTypes> m_task;
    /// <summary>
    /// Scratch lists refilled on each placement attempt; they hold no state between clicks.
    /// </summary>
    private List<SculptorStatue> m_sculptures;
    private List<SculptorStatue> m_statueBuildings;

    /// <summary>
    /// Clones of m_specialPropertyDescription made by SetStaticInfo; they pile up until
    /// ClearClonedObjects runs on Close.
    /// </summary>
    private List<Text> m_buildingNameTexts = new List<Text>();

    public BonusData BonusData
    {
        get;
        set;
    }

    public void Open(Sculptor sculptorBuilding, SculptorStatue sculptorStatue)
    {
        // Button handlers are added on every Open and removed only in Close, so each Open must be
        // paired with a Close or the handlers fire twice.
        base.Open();
        m_sculptor = sculptorBuilding;

        if (!Debug.isDebugBuild)
        {
            if (!SceneManager.GetSceneByName("DeveloperScene").IsValid())
            {
                m_overLimitInDevelop = false;
            }
        }

        // If the override is on, the serialized limit stays as set in the editor; otherwise the
        // sculptor's value is used.
        if(!m_overLimitInDevelop)
		{
            m_LimitOfClassStatues = sculptorBuilding.GetMaxColorStatues();
        }
        
        m_timeText.text = RebornLocalization.Get(WORKSHOP_KEY);
        m_cancelButton.gameObject.SetActive(false);
        m_quickBuildButton.gameObject.SetActive(false);
        m_buildButton.gameObject.SetActive(false);
        m_claimButton.gameObject.SetActive(false);

        m_cancelButton.OnClickEvent += HandleOnCancelClicked;
        m_claimButton.OnClickEvent += ClaimButtonOnOnClickEvent;

        m_task = null;
        // Only the first active BUILDING_STATUE task is used; the loop breaks after one item and
        // leaves m_task null when the list is empty.
        List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.BUILDING_STATUE);
        for(int i = 0; i < activeTasks.Count; i++)
        {
            m_task = activeTasks[i];
            break;
        }

        // An active task takes priority over the statue argument, so a statue picked while another
        // one is building is ignored.
        if (m_task != null)
        {
            StartCoroutine(PendingTask(m_task));
            return;
        }
        else if (sculptorStatue != null)
        {
            m_sculptorStatue = sculptorStatue;
            m_timeText.text = Task<TaskTypes>.GetFormatedDate(m_sculptorStatue.statueTaskProperty.timeInSeconds);
            m_buildingImg.sprite = m_sculptorStatue.GetStatueIcon();
            m_buildButton.gameObject.SetActive(true);
            m_textBuildButton.text = RebornLocalization.Get(BUILD_KEY);
            // Opening with a statue starts the build task at once; the build button shown above is
            // only labeled here.
            HandleOnBuild(null);
            return;
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        // Removes both possible build-button handlers before the cancel and claim ones, so none
        // survives into the next Open.
        DeSubscriptions();
        // Stops the PendingTask countdown; the task itself is not cancelled here.
        StopAllCoroutines();
        m_cancelButton.OnClickEvent -= HandleOnCancelClicked;
        m_claimButton.OnClickEvent -= ClaimButtonOnOnClickEvent;
        ClearClonedObjects();

        // Refreshes the HUD's building buttons for the sculptor this window was opened from.
        CityHud.Instance.buildingSelectedButtons.ConfigureButtons(m_sculptor);
        base.Close(_withAnimation);
    }

    private IEnumerator PendingTask(Task<TaskTypes> task)
    {
        // One shared one-second wait object drives every tick of the countdown below.
        WaitForSeconds wait = new WaitForSeconds(1f);
        m_buildButton.gameObject.SetActive(false);
        m_quickBuildButton.gameObject.SetActive(true);

        // When resuming after a reopen, m_sculptorStatue is still unset, so the statue is looked
        // up from the cached building data.
        if (m_sculptorStatue == null)
        {
            m_sculptorStatue = GetSculptorStatue();
        }

        if (m_sculptorStatue == null)
        {
            // Without a cached statue there is nothing to show, so the window stays in its reset
            // state.
            yield break;
        }

        SetStaticInfo();
        SetDynamicInfo();

        m_cancelButton.gameObject.SetActive(true);
        m_buildingImg.sprite = m_sculptorStatue.GetStatueIcon();

        m_quickBuildButton.Initialize((float)task.GetRemainingSeconds(), m_sculptorStatue.nameKey, "Building Selected Quick Complete", OnQuickComplete);

        // Loops until one second or less is left, refreshing the time label once per second; quick
        // complete ends the loop by pushing the task to full progress.
        while (task.GetRemainingSeconds() > 1)
        {
            m_timeText.text = Task<TaskTypes>.GetFormatedDate(task.GetRemainingSeconds());
            yield return wait;
        }

        // The bonus is fixed only once: a cached value from an earlier run is reused instead of
        // being configured again.
        BonusData = GameFSM.gameData.GetCacheBonusData();

        if (BonusData == null)
        {
            // When nothing is cached, the task property runs its PRECONFIGURE_STATUE action, and
            // whatever BonusData holds afterwards is cached and saved.
            m_sculptorStatue.statueTaskProperty.DoAction(TaskTypes.PRECONFIGURE_STATUE, m_sculptorStatue);
            GameFSM.gameData.AddCacheBonusData(BonusData);
            SaveGameManager.Instance.SaveGame();
        }

        SetDynamicInfo(BonusData);

        m_cancelButton.gameObject.SetActive(false);
        m_quickBuildButton.gameObject.SetActive(false);
        m_timeText.text = RebornLocalization.Get(COMPLETE_KEY);
        m_textBuildButton.text = RebornLocalization.Get(DEPLOY_KEY);
        m_buildButton.gameObject.SetActive(true);
        m_claimButton.gameObject.SetActive(true);

        // Removes HandleOnBuild before adding the placement handler, so a click now only tries to
        // place the finished statue.
        m_buildButton.OnClickEvent -= HandleOnBuild;
        m_buildButton.OnClickEvent += BuildButtonOnOnClickEventPlacement;
    }

    void SetStaticInfo()
    {
        m_statueTitle.text = RebornLocalization.Get(m_sculptorStatue.nameKey);
        m_statueDescription.text = RebornLocalization.Get(m_sculptorStatue.descriptionKey);

        // The template row and its parent are shown so that the clones made from it start active;
        // the template is hidden again at the end.
        m_specialPropertyDescription.transform.parent.gameObject.SetActive(true);
        m_specialPropertyDescription.gameObject.SetActive(true);
        
        // The compatible-buildings heading shows only when the statue lists at least one building.
        m_compatibleBuildingTitle.gameObject.SetActive(m_sculptorStatue.compatibleBuildings.Length > 0);

        foreach(Building building in m_sculptorStatue.compatibleBuildings)
        {
                Text newProperty = Instantiate(m_specialPropertyDescription);
                newProperty.transform.SetParent(m_specialPropertyDescription.transform.parent, false);
                newProperty.text = string.Format("- {0}", RebornLocalization.Get(building.nameKey));
                newProperty.ArabicFix();
                m_buildingNameTexts.Add(newProperty);
        }
        m_specialPropertyDescription.gameObject.SetActive(false);
    }

    /// <summary>
    /// With no bonus data it shows the statue's possible range; with bonus data it shows the result
    /// that was actually set.
    /// </summary>
    void SetDynamicInfo(BonusData bonusData = null)
    {
        if(bonusData == null)
        {
            // Effects are stored as fractions: minEffect 0.05 and maxEffect 0.2 show as "5%" and
            // "20%".
            float minBonus = m_sculptorStatue.minEffect * 100;
            float maxBonus = m_sculptorStatue.maxEffect * 100;
            m_statueBonus.text = RebornLocalization.Get("STATUE_BONUS", minBonus + "%", maxBonus + "%");
            m_statueBonus.color = CityHud.Instance.bonusTextColor;

            // For fighter-stat statues every possible stat name is joined with ", ", for example
            // two stats give "A, B"; the text is set only when bonusType is FIGHTER_STATS.
            SculptorStatueFighterStatsTaskProperty fighterProperty = m_sculptorStatue.statueTaskProperty as SculptorStatueFighterStatsTaskProperty;
            if(fighterProperty != null)
            {
                var sb = new StringBuilder();
                for (int i = 0; i < fighterProperty.possibleCombatStats.Length; i++)
                {
                    FighterStatSO possibleCombatStat = fighterProperty.possibleCombatStats[i];
                    if (i != 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(RebornLocalization.Get(possibleCombatStat.statType.ToString()));
                }

                m_specialPropertyIcon.gameObject.SetActive(true);
                if (m_sculptorStatue.bonusType == BonusTypes.FIGHTER_STATS)
                {
                    m_specialPropertyText.text = sb.ToString();
                }
            }
            else
            {
                // Other statues use a short description, whose key is made by replacing "LONG"
                // with "SHORT" in the description key.
                m_specialPropertyText.text = RebornLocalization.Get(m_sculptorStatue.descriptionKey.Replace("LONG", "SHORT"));
            }
        
        }
        else
        {
            // The actual bonus is rounded to a whole percent: a value of 0.123 shows as "12".
            m_statueBonus.text = RebornLocalization.Get("_BONUS", Mathf.RoundToInt(m_sculptorStatue.GetBonusValue(BonusData) * 100).ToString());
            m_statueBonus.color = CityHud.Instance.bonusTextColor;
            string randomProperty = bonusData.randomProperty;
            if (randomProperty != null)
            {
                m_specialPropertyIcon.gameObject.SetActive(true);
                if (m_sculptorStatue.bonusType == BonusTypes.FIGHTER_STATS)
                {
                    // The chosen stat is loaded from Resources at "Fighter
                    // Stats/<randomProperty>"; if no asset is found, the label and icon keep their
                    // earlier content.
                    string specialPropertyPath = string.Format("Fighter Stats/{0}", randomProperty);
                    FighterStatSO fighterStatSO = Resources.Load<FighterStatSO>(specialPropertyPath);
                    if (fighterStatSO != null)
                    {
                        m_specialPropertyText.text = RebornLocalization.Get(fighterStatSO.statType.ToString());
                        m_specialPropertyIcon.sprite = fighterStatSO.sprite;
                    }
                }
            }
            else
            {
                m_specialPropertyText.text = RebornLocalization.Get(m_sculptorStatue.descriptionKey.Replace("LONG", "SHORT"));
            }
        }
    }

    /// <summary>
    /// Finds the prefab whose name equals the cached building's originalPrefab, returning the first
    /// match, or null if no match exists or it is not a SculptorStatue.
    /// </summary>
    private SculptorStatue GetSculptorStatue()
    {
        BuildingData buildingData = GameFSM.gameData.GetCacheStatueBuilding();

        if(buildingData == null)
        {
            return null;
        }

        for (int i = 0; i < CityManager.Instance.availableBuildings.Length; i++)
        {
            if(CityManager.Instance.availableBuildings[i].name == buildingData.originalPrefab)
            {
                return CityManager.Instance.availableBuildings[i] as SculptorStatue;
            }
        }
        return null;
    }

    private void ClearClonedObjects()
    {
        for (int i = 0; i < m_buildingNameTexts.Count; i++)
        {
            Destroy(m_buildingNameTexts[i].gameObject);
        }
        m_buildingNameTexts.Clear();
    }

    private void OnQuickComplete(bool quickComplete)
    {
        // Full progress makes the countdown in PendingTask leave its loop on its next one-second
        // check.
        m_task.SetProgress(1f);
    }

    /// <summary>
    /// Checks the limits in order: the per-type cap for big statues, then the sculptor's global
    /// statue cap, then the per-color cap; the first one that is hit shows its error and stops
    /// placement.
    /// </summary>
    private void BuildButtonOnOnClickEventPlacement(GameObject _source)
    {
        m_sculptorStatue.CreateBuildingData();
        if(m_sculptorStatue.orbSize == OrbManager.OrbSize.BIG)
        {
			m_sculptures = CityManager.Instance.GetAllSculpturesOfType(m_sculptorStatue.orbColor, m_sculptorStatue.orbSize);
			// Big statues have their own cap from the task property, counted only among statues
			// that have the same color and the big size.
			int bigSculptorLimit = m_sculptorStatue.statueTaskProperty.maxOfSameType;

			if (m_sculptures.Count >= bigSculptorLimit)
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SCULPTOR_STATUE_COLOR_BIG_LIMIT), true);
				return;
			}
		}

        m_sculptures = CityManager.Instance.GetAllSculpturesOfType(m_sculptorStatue.orbColor);
        int temp = m_LimitOfClassStatues;
        // The global cap counts all SculptorStatue entities in the city, whatever their color.
        int maxStatues = m_sculptor.GetMaxStatues();
        m_statueBuildings = null;
        m_statueBuildings = CityManager.Instance.GetEntitiesOfType<SculptorStatue>();
        int numOfStatues = m_statueBuildings.Count;

        if (m_statueBuildings != null && numOfStatues >= maxStatues)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SCULPTOR_STATUE_GLOBAL_LIMIT), true);
            return;
        }

        // With a color limit of 4 and 4 statues of this color already placed, 4 >= 4 blocks
        // placement.
        if (m_sculptures.Count >= temp)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SCULPTOR_STATUE_COLOR_LIMIT), true);
        }
        else
        {
            PlaceStatue();
        }
    }

    private void PlaceStatue()
    {
        // Starts temporary placement and hooks SecondaryAction onto the placement HUD, so the task
        // is completed and the caches are cleared only through that action.
        CityManager.Instance.PlaceTempBuilding(m_sculptorStatue);
        CityHud.Instance.placeBuildingsButtons.SetupSecondaryAction(SecondaryAction);
        CloseAll(null);
    }

    private void DeSubscriptions()
    {
        m_buildButton.OnClickEvent -= HandleOnBuild;
        m_buildButton.OnClickEvent -= BuildButtonOnOnClickEventPlacement;
    }

    private void HandleOnBuild(GameObject source)
    {
        // Creates the timed statue task on the sculptor, hides the statue's building-data
        // instance, and caches the statue so that GetSculptorStatue can find it after a reload;
        // the city is saved before the countdown starts.
        m_task = TaskManager<TaskTypes>.Instance.CreateTask(m_sculptor, m_sculptorStatue.statueTaskProperty.timeInSeconds, TaskTypes.BUILDING_STATUE, false, m_sculptorStatue.statueTaskProperty, false, m_sculptor);
        m_sculptorStatue.ConfigureBuildingDataHideInstance();
        GameFSM.gameData.AddCacheStatueBuilding(m_sculptorStatue);
        CityManager.Instance.Save();
        StartCoroutine(PendingTask(m_task));
    }

    private void HandleOnCancelClicked(GameObject _source)
    {
        // Shows a confirmation with the orb cost that cancelling gives back.
        CityHud.Instance.claimStatueWindow.SetClaimOrbs(m_sculptorStatue.statueTaskProperty.orbCost);
        CityHud.Instance.claimStatueWindow.Open(CancelTask, "ARE_YOU_SURE", "RECLAIM_SCULPTOR_STATUE_DESCRIPTION");
    }

    /// <summary>
    /// Only a confirmed answer refunds the orb cost and cancels; declining leaves the task running.
    /// </summary>
    private void CancelTask(bool check)
    {
        if(check)
        {
            OrbManager.Instance.Add(m_sculptorStatue.statueTaskProperty.orbCost, null);
            CancelTask();
        }
    }

    /// <summary>
    /// Resets the buttons and label to their idle state, cancels the task, and clears both caches,
    /// with no refund; the claim path calls this too.
    /// </summary>
    private void CancelTask()
    {
        StopAllCoroutines();
        m_cancelButton.gameObject.SetActive(false);
        m_quickBuildButton.gameObject.SetActive(false);
        m_buildButton.gameObject.SetActive(false);
        m_claimButton.gameObject.SetActive(false);
        m_timeText.text = RebornLocalization.Get(WORKSHOP_KEY);

        m_task.ChangeStatus(Status.CANCELLED, true);

        GameFSM.gameData.RemoveCacheBonusData();
        GameFSM.gameData.RemoveCacheStatueBuilding();
        SaveGameManager.Instance.SaveGame();
    }

    private void ClaimButtonOnOnClickEvent(GameObject _source)
    {
        // After confirmation, the claim path claims the statue from the workshop, ends the task
        // through CancelTask, and closes every window.
        CityHud.Instance.claimStatueWindow.SetClaimOrbs(m_sculptorStatue);
        CityHud.Instance.claimStatueWindow.Open((yes) =>
        {
            if (yes)
            {
                m_sculptorStatue.ClaimStatueWorkshop();

                CancelTask();
                CloseAll(null);
            }
        }, "RECLAIM_SCULPTOR_STATUE_TITLE", "RECLAIM_SCULPTOR_STATUE_DESCRIPTION");
    }

    /// <summary>
    /// Called from placement once the statue is deployed: it clears the caches, marks the task
    /// completed, and saves.
    /// </summary>
    private void SecondaryAction()
    {
        GameFSM.gameData.RemoveCacheBonusData();
        GameFSM.gameData.RemoveCacheStatueBuilding();
        m_task.ChangeStatus(Status.COMPLETED, true);
        SaveGameManager.Instance.SaveGame();
    }
}

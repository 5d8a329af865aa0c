/*
 * Links a fighter's saved data to its scene object and, for non-hero fighters, turns time spent
 * past a training-loss date into lost training levels. Initialize must run first: it stores the
 * data, picks up the stats and animator components and decides whether the loss check runs. Update
 * then compares the date against server time about once a second. Task-manager events push the
 * date back when training starts, and reset it or refresh stats when training or levelling
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using Reborn.TaskManaging;
using System;

public class CityFighter : AbstractEntity {

    #region CONSTANTS

    private static readonly string EQUIP_TRIGGER = "equip";
    private static readonly string LEVEL_UP_TRIGGER = "levelUp";

    private static readonly float MIN_HOURS_TO_NEAR_TRAINING_LOST = 4f;


    /// <summary>
    /// A 365-day year in seconds; time overdue by at least this much pushes the date forward a day
    /// instead of decreasing training.
    /// </summary>
    private const float SECONDS_IN_A_YEAR = 31536000;

    #endregion

    #region PUBLIC FIELDS

    public string id;

    #endregion

    #region PRIVATE FIELDS

    // animations


    private Animator animator;

    /// <summary>
    /// Set by Initialize to true for every non-hero fighter, so heroes never lose training in
    /// Update.
    /// </summary>
    private bool checkTrainingLost = false;


    /// <summary>
    /// Accumulates frame time so the server-time comparison runs roughly once per second rather
    /// than every frame.
    /// </summary>
    private float checkTrainingCounter;

    #endregion

    #region PROPERTIES


    public FighterData Data { get; private set; }

    public FighterStats GladiatorStats { get; private set; }


    #endregion

    #region MONOBEHAVIOR METHODS

    private void OnEnable() {
        if (TaskManager<TaskTypes>.Instance != null) {
            TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
        }
    }

    private void OnDisable() {
        if (TaskManager<TaskTypes>.Instance != null) {
            TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
        }
    }

    private void Update() {
        if (GameFSM.Instance.InitBoostrapRunning) {
            return;
        }

        // Polls only while a loss date exists and no training booster is active; the counter
        // pauses otherwise and resumes from where it stopped.
        if (checkTrainingLost && Data.HasTrainingLost() && !BoosterManager.Instance.CheckIfBoosterTypeIsActive(BoosterType.TRAINING)) {

            if (checkTrainingCounter >= 1f) {
                checkTrainingCounter = 0f;

                DateTime localTime = TimeManager.Instance.GetServerTime();
                // Once the date has passed, the remaining seconds are negative and their absolute
                // value is the time overdue.
                if (Data.GetTrainingLostDate() < localTime) {

                    float overflowSecs = GetTrainingLostReaiminngSeconds();
                    float seconds = Mathf.Abs(overflowSecs);

                    // Example: 400 days overdue skips decreasing training, turns off any training
                    // booster and sets a new date 24 hours from now.
                    if (seconds >= SECONDS_IN_A_YEAR) {
                        Data.DisableTrainingBoosterIfAny();
                        Data.SetTrainingLostDate(localTime.AddHours(24));
                        return;
                    }

                    DecreaseTraining(seconds);
                    RefreshStats();


                }
            }

            checkTrainingCounter += Time.deltaTime;
        }

    }

    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// Starting a training task while a loss date exists delays that date by the task length, so a
    /// 3600-second task moves it one hour later.
    /// </summary>
    private void HandleOnTaskAdded(Reborn.TaskManaging.Task<TaskTypes> _task) {
        if (_task.GetTarget() == this) {
            if (_task.type == TaskTypes.TRAINING) {
                if (Data.HasTrainingLost()) {
                    float duration = _task.GetLength();
                    DateTime newTrainingLossTime = Data.GetTrainingLostDate().AddSeconds(duration);
                    FighterManager.Instance.SetTrainingLost(Data, newTrainingLossTime);
                }
            }
        }
    }

    private void HandleOnTaskComplete(Reborn.TaskManaging.Task<TaskTypes> _task) {
        if (_task.GetTarget() == this) {

            if (_task.type == TaskTypes.TRAINING) {
                // Reaching training level 1, or finishing a training task instantly, restarts the
                // loss timer through the fighter manager.
                if (Data.training == 1) {
                    ResetTrainingLossTask();
                } else if (_task.status == Status.QUICK_COMPLETED) {
                    ResetTrainingLossTask();
                }

                RefreshStats();


            } else if (_task.type == TaskTypes.LEVELING_UP) {
                RefreshStats();
            }
        }
    }



    /// <summary>
    /// Spends the overdue seconds one level at a time, each level costing the loss time for the
    /// meta level and the training just reached. Example: training 3, 5000 seconds overdue and a
    /// 3600-second cost at level 2 recurse with 1400; if level 1 also costs 3600, the next loss is
    /// set 2200 seconds away. Reaching training 0 clears the date instead.
    /// </summary>
    private void DecreaseTraining(float _secondsOverflow) {
        int newTraining = Data.training - 1;
        // At training 0 nothing changes, so training never goes negative.
        if (newTraining < 0) {
            return;
        }

        Data.training = newTraining;
        float lossTime = FighterManager.Instance.trainingLossTimes.GetLossTime(Data.GetMetaLevel(false), Data.training);

        if (newTraining == 0) {
            RemoveTrainingLostDate();
        } else if (_secondsOverflow > lossTime) {
            float newSecondsOverflow = _secondsOverflow - lossTime;
            DecreaseTraining(newSecondsOverflow);
        } else {
            float trainingLostTime = lossTime - _secondsOverflow;
            FighterManager.Instance.SetTrainingLost(Data, trainingLostTime);
        }
    }


    public void ResetTrainingLossTask() {
        FighterManager.Instance.ResetTrainingLost(Data);
    }

    public void RemoveTrainingLostDate() {
        Data.RemoveTrainingLostDate();
    }

    public bool IsTrainingLossNear() {

        if (!Data.HasTrainingLost()) {
            return false;
        }

        float seconds = GetTrainingLostReaiminngSeconds(TimeManager.Instance.GetServerTime());
        float hours = (seconds / 60) / 60;
        // A date already passed gives negative hours, which also counts as near; 10800 seconds is
        // 3 hours and is near.
        bool isNearTrainingLost = (hours <= MIN_HOURS_TO_NEAR_TRAINING_LOST);
        return (isNearTrainingLost);
    }

    public float GetTrainingLostReaiminngSeconds() {
        return GetTrainingLostReaiminngSeconds(TimeManager.Instance.GetServerTime());
    }

    private float GetTrainingLostReaiminngSeconds(DateTime _serverTime) {
        // Positive before the loss date and negative after it.
        return (float)(Data.GetTrainingLostDate() - _serverTime).TotalSeconds;
    }


    public void Initialize(FighterData _data) {

        // Data is set first because the later steps and most other methods read it.
        Data = _data;

        FighterStatsMonobehaviourWrapper wrapper = GetComponent<FighterStatsMonobehaviourWrapper>();
        if (wrapper != null) {
            GladiatorStats = wrapper.fighterStats;
        }


        animator = GetComponent<Animator>();

        id = Data.id;


        //Train Missing Bug Fix
        if (Data.training > 0 && (!Data.HasTrainingLost())) {
            // A fighter with training but no loss date gets a fresh loss timer from the fighter
            // manager.
            ResetTrainingLossTask();
        }


        if (_data.type != FighterTypes.HERO) {
            checkTrainingLost = true;
        } else {
            checkTrainingLost = false;
        }
    }

    public override int GetMaxActivesTasks() {
        return int.MaxValue;
    }

    public override string GetId() {
        return Data.id;
    }

    public float GetHealthProgress() {
        // A NaN health is replaced with 0.2 and written back into the data, so later reads see
        // that value.
        if (float.IsNaN(Data.normalizedHealth)) {
            Data.normalizedHealth = 0.2f;
        }
        return Data.normalizedHealth;
    }

    public void InstantHeal() {
        FighterManager.Instance.ModifyHealth(Data, 1.0f);
    }

    public bool IsHealed() {
        return Data.IsHealed();
    }


    public int GetMaxHealth() {
        return GladiatorStats.GetStat(StatType.HEALTH).GetTotalIntValue();
    }

    public int GetCurrentHealth() {

        if (float.IsNaN(Data.normalizedHealth)) {
            Data.normalizedHealth = 0.2f;
        }
        // Rounds up: a maximum of 150 at 0.21 gives 31.5 and returns 32. Needs GladiatorStats from
        // the wrapper component.
        return Mathf.CeilToInt(GetMaxHealth() * Data.normalizedHealth);
    }

    public string GetGladiatorName() {

        // Non-heroes show the stored name as is; a hero's name is a localization key.
        if (Data.type != FighterTypes.HERO) {
            return Data.name;
        }

        return RebornLocalization.Get(Data.name);
    }



    public bool IsIdle() {
        return GetCurrentAction() == TaskTypes.NONE;
    }


    /// <summary>
    /// Returns an action from TaskTypes
    /// </summary>
    public TaskTypes GetCurrentAction() {
        Reborn.TaskManaging.Task<TaskTypes> task = GetCurrentTask();
        if (task != null) {
            return task.type;
        }
        return TaskTypes.NONE;
    }


    public Reborn.TaskManaging.Task<TaskTypes> GetCurrentTask() {
        // Only the first active task counts; an empty list yields null, and GetCurrentAction then
        // reports NONE.
        List<Reborn.TaskManaging.Task<TaskTypes>> tasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(this);
        foreach (Reborn.TaskManaging.Task<TaskTypes> task in tasks) {
            return task;
        }
        return null;
    }


    public int GetRank(bool _human = false) {
        return Data.GetCurrentRank(_human);
    }

    public int GetLevel(bool _human = false) {
        return Data.GetRelativeLevel(_human);
    }


    public void EquipAnimation() {
        // Unlike LevelUpAnimation this does not check animator, so it relies on Initialize having
        // found an Animator.
        animator.SetTrigger(EQUIP_TRIGGER);
    }

    public void LevelUpAnimation() {
        if (animator != null) {
            animator.SetTrigger(LEVEL_UP_TRIGGER);
        }
    }


    public void RefreshStats() {
        if (GladiatorStats != null) {
            // Rebuilds stats from the meta level and the accumulated global bonuses, then copies
            // the resulting power into the data; without a stats wrapper nothing happens.
            Dictionary<StatType, float> globalBonusDictionary = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(GladiatorStats);
            FighterManager.Instance.InitializeFighterStats(GladiatorStats, Data, Data.GetMetaLevel(false), globalBonusDictionary, -1.0f);

            Data.power = GladiatorStats.GetPower(false);
        }
    }

    #endregion

}

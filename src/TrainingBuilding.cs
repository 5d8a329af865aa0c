using System.Collections.Generic;
using UnityEngine;
using System;
using Reborn.TaskManaging;
using UnityEngine.UI;
using UnityEngine.Serialization;

#if UNITY_5_4_OR_NEWER
using FormerlySerializedAsAttribute = UnityEngine.Serialization.FormerlySerializedAsAttribute;
#endif

public class TrainingBuilding : ActionBuilding
{
	[FormerlySerializedAsAttribute("trainingLevelUpTaskProperty")]
	[SerializeField] protected TrainingLevelUpTraskProperty trainingLevelUpTaskPropertyDefault;
	
	[SerializeField] protected TrainingLevelUpTraskProperty trainingLevelUpTaskPropertyTestB;

    public TrainingLevelUpTraskProperty trainingLevelUpTaskProperty
    {
        get
        {
            if (SegmentsBoard.Instance != null)
            {
                return SegmentsBoard.GetActionBuildingTaskProperty<TaskTypes>(
                    SegmentsBoard.Instance.TaskTimes, 
                    trainingLevelUpTaskPropertyDefault,
                    trainingLevelUpTaskPropertyTestB) as TrainingLevelUpTraskProperty;
            }
            else
            {
                return trainingLevelUpTaskPropertyDefault;
            }
        }
    }

	public  int[] maxGladiatorLevelLevels;
	public  int[] maxGladiators;
	public float[] timeFactor;
	public FighterTypes type;
	
	public GameObject hitParticles;
	public AudioClip[] hitAudioClip;
	public Transform particlesAnchor;
	public Transform fighterAnchor;

	bool alreadyRotated = false;

	Task<TaskTypes> currentActionTask;
	TrainingTaskProperty trainingTaskProperty;
	GladiatorThumbnail thumbnailInstance;
	GameObject currentAttchedFighter;

	private string asyncId = string.Empty;

	public int GetMaxGladiatorLevel()
	{
		return GetMaxGladiatorLevel(GetLevel() - 1);
	}

	public int GetMaxGladiatorLevel(int _level)
	{
		if (_level >= maxGladiatorLevelLevels.Length || _level < 0)
		{
			return 0;
		}
		else
		{
			return maxGladiatorLevelLevels[_level];
		}
	}
	
	public override int GetMaxGladiatorsHealing()
    {
        return GetMaxGladiatorsHealing(GetLevel() - 1);
	}

	public override int GetMaxGladiatorsHealing(int _level)
    {
		if (_level >= maxGladiators.Length || _level < 0)
		{
			return 0;
		}
		else
		{
			return maxGladiators[_level];
		}
	}

	public virtual void OnEnable()
	{
		GameFSM.SceneInitialized += TasksInitialized;
	}
	
	public override void OnDisable()
	{
		base.OnDisable ();
		
		GameFSM.SceneInitialized -= TasksInitialized;
	}
	
	void TasksInitialized (UserInfo _user)
	{
		GetGladiatorAnimation();
	}

	public void GetGladiatorAnimation()
	{
		List<Task<TaskTypes>> trainingTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(this, TaskTypes.TRAINING);
		List<Task<TaskTypes>> levelingUpTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(this, TaskTypes.LEVELING_UP);
		CityFighter fighter = null;

		for (int i = 0; i < trainingTasks.Count; i++)
		{
			CityFighter f = trainingTasks[i].GetTarget() as CityFighter;
			if (f != null && f.Data.type == this.type)
			{
				fighter = f;
			}
		}
		
		for (int i = 0; i < levelingUpTasks.Count; i++)
		{
			CityFighter f = levelingUpTasks[i].GetTarget() as CityFighter;
			if (f != null && f.Data.type == this.type)
			{
				fighter = f;
			}
		}

		if (fighter != null && string.IsNullOrEmpty(asyncId))
		{
			InstantiateGladiatorForTrain(fighter);
		}
	}

	public void AttachFighter(GameObject _fighter)
	{
		currentAttchedFighter = _fighter;
		currentAttchedFighter.transform.parent = fighterAnchor;
		currentAttchedFighter.transform.localPosition = Vector3.zero;
		currentAttchedFighter.transform.localRotation = Quaternion.identity;
		currentAttchedFighter.GetComponent<AnimationNotifier>().OnHit += HandleOnHit;
		currentAttchedFighter.GetComponent<FighterCityController>().StartTraining();
	}

	public void DettachFighter()
	{
        FighterManager.Instance.RemoveAsyncRequest(asyncId);
        asyncId = string.Empty;

		if (currentAttchedFighter != null)
		{
            CityManager.Instance.gladiatorsAlive--;
            
			currentAttchedFighter.transform.parent = null;
			currentAttchedFighter.GetComponent<AnimationNotifier>().OnHit -= HandleOnHit;
			currentAttchedFighter.GetComponent<FighterCityController>().StopTraining();
			Destroy(currentAttchedFighter);
		}
		// The adding was promoting so no fighter has been instanciated
		else if (thumbnailInstance != null)
		{
			thumbnailInstance.gameObject.SetActive(false);
			thumbnailInstance = null;
		}
	}

	void HandleOnHit()
	{
		DoAnimationAction();
		
		SoundManager.Instance.Play3DSound(hitAudioClip[UnityEngine.Random.Range(0,hitAudioClip.Length)],particlesAnchor.position,UnityEngine.Random.Range(0.9f,1.1f));
		ParticleSystemManager.Instance.Emit(hitParticles,particlesAnchor.position,true);
	}

	private string GetAsyncId(FighterData _fighter)
    {
        return _fighter.id + "_" + "TRAINING";
	}

	protected override void HandleOnTaskComplete (Task<TaskTypes> _task)
	{
		if (_task.type == TaskTypes.TRAINING || _task.type == TaskTypes.LEVELING_UP)
		{
            if(_task.GetSource()==this){
                CityFighter b = _task.GetTarget() as CityFighter;
                if (b != null)
                {
                    base.HandleOnTaskComplete(_task);
                }
                
                DettachFighter();
                GetGladiatorAnimation();
            }
		}
	}
	
	protected override void HandleOnTaskCancel (Task<TaskTypes> _task)
	{
		if (_task.type == TaskTypes.TRAINING || _task.type == TaskTypes.LEVELING_UP)
		{
            if(_task.GetSource()==this){
                base.HandleOnTaskCancel(_task);
                
                DettachFighter();
                GetGladiatorAnimation();
			}
			
		}
	}

	public override ActionBuilding.ActionError CanDoAction(CityFighter _gladiator, string _context, bool _showErrors = true) 
	{
        ActionBuilding.ActionError aError = new  ActionBuilding.ActionError();

        bool isLevingUp = _context == "PROMOTE_WINDOW" && (_gladiator.Data.CanLevelUp() || _gladiator.Data.CanPromote());
		bool currentGladiatorIsUs = currentGladiator != null && currentGladiator.GetId() == _gladiator.GetId();
        int gladiatorCurActions = GetActiveActionsInThisBuilding(TaskTypes.TRAINING) + GetActiveActionsInThisBuilding(TaskTypes.LEVELING_UP);
        bool minimunBuildedForIt = currentGladiatorIsUs || gladiatorCurActions < GetMaxGladiatorsHealing();
		
		int metalevel = _gladiator.Data.GetMetaLevel(true);
		bool buildingMaxLevelForIt = GetMaxGladiatorLevel() >= metalevel;

        bool enoughBuilded = true;
        bool maxLevel = FighterManager.Instance.IsLastLevel(_gladiator.Data) && isLevingUp;
        bool idle = _gladiator.IsIdle();
        bool correctType = _gladiator.Data.type == type;
		
		aError.canDoAction = minimunBuildedForIt && buildingMaxLevelForIt && enoughBuilded && !maxLevel && idle && correctType;

		if (!correctType)
		{
			aError.errorKey = "GLADIATOR_TYPE_TRAINING";
		}
						
		else if (!enoughBuilded)
		{
			aError.errorKey = "GLADIATOR_MAX_TRAINED";
		}
		
		else if (!buildingMaxLevelForIt)
		{
			aError.errorKey = "UPGRADE_TRAINING_TO_TRAIN";
		}

		else if (maxLevel)
		{
			aError.errorKey = "GLADIATOR_MAX_LEVEL";
		}
		
		else if (!idle)
		{
			aError.errorKey = "GLADIATOR_BUSY";
		}
		
        else if (!minimunBuildedForIt)
        {
            int numberOfBarracksInCity = CityManager.Instance.GetEntitiesOfType<TrainingBuilding>().Count;
            
            if (numberOfBarracksInCity <= gladiatorCurActions)
            {
                aError.errorKey = "WAIT_TO_TRAIN";
            }
            else
            {
                aError.errorKey = "UPGRADE_TRAINING_TO_TRAIN_MORE_GLADIATORS";
                aError.errorMsg = RebornLocalization.Get(aError.errorKey, RebornLocalization.Get(nameKey));
            }
        }

		if (string.IsNullOrEmpty(aError.errorMsg)) {
			aError.errorMsg = RebornLocalization.Get (aError.errorKey);
		}

		if (aError.errorKey == "UPGRADE_TRAINING_TO_TRAIN") {
			aError.errorMsg = RebornLocalization.Get( aError.errorKey, RebornLocalization.Get(nameKey));
		}

		if (_showErrors) {
			ErrorMessageManager.Instance.ShowError( aError.errorMsg );
		}

		return aError;
	}

    public override void DoAction(CityFighter _gladiator, string _context, Slider _taskBar = null)
	{
		bool isLevingUp = _context == "PROMOTE_WINDOW" && (_gladiator.Data.CanLevelUp() || _gladiator.Data.CanPromote());
        ActionError aError = CanDoAction(_gladiator, _context);

        if (aError.canDoAction || (isLevingUp && (GetMaxGladiatorLevel() >= _gladiator.GetLevel(false))))
		{
			GFFResourcesCollection costOfHealing = null;

			if (isLevingUp)
			{
				costOfHealing = GetLevelingUpCost(_gladiator);
			}
			else
			{
				costOfHealing = GetTrainingCost(_gladiator);
			}
			
			float time = 0;

			if (isLevingUp)
			{
				time = GetLevelingUpTime(_gladiator);
			}
			else
			{
				time = GetTrainingTime(_gladiator);
			}
		

			ResourcesCollection<ResourceTypes> diff = GFFResourcesManager.Instance.GetResourcesDiff(costOfHealing);
			int hardCoinsCost = 0;

			if (ResourcesCollection<ResourceTypes>.AllPositives(diff))
			{
				StartAction(_gladiator, time, costOfHealing, _taskBar, false, 0, _context);
			}
			else
			{
                string name = string.Empty;

                if (_gladiator.Data.type != FighterTypes.HERO)
                {
                    name = _gladiator.Data.name;
                }
                else
                {
                    name = RebornLocalization.Get(_gladiator.Data.name);
                }
                string message = RebornLocalization.Get("BUY_RESOURCES_MESSAGE_TRAINING", name);

				GFFBuyHardWindow.Instance.Open(message, (paid) => {
					if (paid)
					{
						StartAction(_gladiator, time, costOfHealing, _taskBar, true, GFFBuyHardWindow.Instance.hardButton.TotalHardCost, _context);
					}
				}, null, diff);

                hardCoinsCost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;
			}
			
			if (isLevingUp)
			{
				EventTracker.Instance.GladiatorActionDDNA(_gladiator.Data,  "gladiatorLevelUp", EventTracker.ProcessStatus.OPEN, time, this, hardCoinsCost, null, costOfHealing);
			}
			else
			{
				EventTracker.Instance.GladiatorActionDDNA(_gladiator.Data,  "gladiatorTrain", EventTracker.ProcessStatus.OPEN, time, this, hardCoinsCost, null, costOfHealing);
			}

		}
		else
		{
            ErrorMessageManager.Instance.ShowError(aError.errorMsg);
		}
	}

	private void InstantiateGladiatorForTrain(CityFighter _fighter)
	{
		if (CityManager.Instance.gladiatorsAlive < QualitySettingsConfigurator.Instance.MaxNumberOfFightersInCity)
		{
			CityManager.Instance.gladiatorsAlive++;
			
            asyncId = GetAsyncId(_fighter.Data);
            FighterManager.Instance.InstantiateAsyncFighter(asyncId, _fighter.Data, true, true, (x, y) => 
            {
                Animator animator = x.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.Play("IdleCombat");
                }

                if (currentAttchedFighter != null)
                {
                    CityManager.Instance.gladiatorsAlive--;
                    Destroy(currentAttchedFighter);
                }

                AttachFighter(x);
            }
            , null, new FIGHTER_PREFABS[] { FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY});
		}
		else
		{
            asyncId = GetAsyncId(_fighter.Data);
            FighterManager.Instance.InstantiateAsyncFighter(asyncId, _fighter.Data, true, true, (go, data) =>
            {
                thumbnailInstance = CityHud.Instance.CreateGladiatorThumbnail(this, _fighter.Data.id + "_FULL", _fighter.Data.name, go, "FIGHTER_WINDOW_3D");
            },
            null, new FIGHTER_PREFABS[] { FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY});
		}
	}

	public override void StartAction(CityFighter _gladiator, float _time, GFFResourcesCollection _cost, Slider _taskBar, bool _paidWithHardCoins, int _hardCoins, string _context, bool consumable = false)
	{
        trainingTaskProperty = taskProperty as TrainingTaskProperty;

		if (GetActiveActionsInThisBuilding (TaskTypes.TRAINING) < GetMaxGladiatorsHealing())
        {
			// Remove initial cost
			GFFResourcesManager.Instance.TrySubstract(_cost, transform);

			currentGladiator = _gladiator;
			
			bool isLevingUp = _context == "PROMOTE_WINDOW" && (_gladiator.Data.CanLevelUp() || _gladiator.Data.CanPromote());
			
			if (isLevingUp)
			{
				TaskTypes currentAction = _gladiator.GetCurrentAction();
				
				if (currentAction != TaskTypes.NONE)
				{
					if (currentAction == TaskTypes.HEALING)
					{
						_gladiator.GetCurrentTask().ChangeStatus(Status.CANCELLED);
					}
					else if (currentAction == TaskTypes.TRAINING)
					{
						_gladiator.GetCurrentTask().ChangeStatus(Status.PAUSED);
					}
				}
			}

			if (isLevingUp)
			{
			    currentActionTask = TaskManager<TaskTypes>.Instance.CreateTask(currentGladiator, _time, TaskTypes.LEVELING_UP, false, trainingLevelUpTaskProperty, false, this);
				EventTracker.Instance.RemoveResource(_cost.type, _cost.quantity, EventTracker.ResourcesEventsTypes.Gladiator, "LevelUp");
				EventTracker.Instance.GladiatorActionDDNA(_gladiator.Data, "gladiatorLevelUp", EventTracker.ProcessStatus.START, _time, this, _hardCoins, null, _cost);
			}
			else
			{
				currentActionTask = TaskManager<TaskTypes>.Instance.CreateTask(currentGladiator, _time, TaskTypes.TRAINING, false, trainingTaskProperty, false, this);

				EventTracker.Instance.RemoveResource(_cost.type, _cost.quantity, EventTracker.ResourcesEventsTypes.Gladiator, "Training");
				EventTracker.Instance.GladiatorActionDDNA(_gladiator.Data, "gladiatorTrain", EventTracker.ProcessStatus.START, _time, this, _hardCoins, null, _cost);
			}

			if (_taskBar != null)
			{
				_taskBar.GetComponent<GFFProgressBar>().InitBar(this, currentActionTask);
			}
			
			// Instantiate fighter to handle train animation
			InstantiateGladiatorForTrain(_gladiator);

			if (_paidWithHardCoins)
			{
                int hcCost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;

				if (isLevingUp)
				{
                    EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hcCost, EventTracker.ResourcesEventsTypes.Gladiator, "LevelUp");
				}
				else
				{
                    EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hcCost, EventTracker.ResourcesEventsTypes.Gladiator, "Training");
				}
			}
		}
	}

	public float GetTrainingTime(CityFighter _fighter)
	{
		int gladiatorLevel = _fighter.Data.GetMetaLevel(false);
		int buildingLevel = GetLevel();

        int training = _fighter.Data.training;
		float toReturn = (((TrainingTaskProperty)taskProperty).requirements[gladiatorLevel].GetTaskTime(training, timeFactor[buildingLevel-1] ));
		
		float timeBonus = GetTimeBonusReduction(BonusTypes.HEALING_TRAINING_TIME);

		return toReturn * timeBonus;	  
    }
		
	public GFFResourcesCollection GetTrainingCost(CityFighter _gladiator)
	{
		int gladiatorLevel = _gladiator.Data.GetMetaLevel(false);

		TrainingTaskProperty.TaskBaseRequirements[] requirements = ((TrainingTaskProperty)taskProperty).requirements;
        return requirements[gladiatorLevel].GetTaskCost(_gladiator.Data.training);
	}
	
	public GFFResourcesCollection GetLevelingUpCost(CityFighter _gladiator, int _levelOffset = 0)
	{
		if (_gladiator.Data.type != FighterTypes.HERO)
		{
			int gladiatorLevel = _gladiator.Data.GetMetaLevel(false) + 1 + _levelOffset;
		    return trainingLevelUpTaskProperty.requirements[gladiatorLevel].cost[0];
		}
		else
		{
			return FighterManager.Instance.heroesUnlocks.GetCurrentPackageCost(_gladiator.Data.GetMetaLevel(false))[0];
		}
	}

	public float GetLevelingUpTime(CityFighter _gladiator, int _levelOffset = 0)
	{
		int gladiatorLevel = _gladiator.Data.GetMetaLevel(false) + 1 + _levelOffset;
        float toReturn = trainingLevelUpTaskProperty.requirements[gladiatorLevel].time;
		float timeBonus = GetTimeBonusReduction(BonusTypes.HEALING_TRAINING_TIME);

		return toReturn * timeBonus;
	}

    protected override void InstantiateModel(int _level)
    {
        base.InstantiateModel(_level);

        if (!alreadyRotated)
        {
            fighterAnchor.RotateAround(transform.position, Vector3.up, meshTransform.eulerAngles.y);
            alreadyRotated = true;
        }
    }

    public override void ClearBonus(SculptorStatue _statue)
    {
        base.ClearBonus(_statue);
        RefreshActions();
    }

    public override bool RegisterBonus(SculptorStatue _sculptorStatue)
    {
        bool validBonus = base.RegisterBonus(_sculptorStatue);

        if (validBonus)
        {
            RefreshActions();
        }

        return validBonus;
    }

    public override void RefreshActions()
    {
        base.RefreshActions();

        List<Task<TaskTypes>> trainingTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(this, TaskTypes.TRAINING);

        for (int i = 0; i < trainingTasks.Count; i++)
        {
            Task<TaskTypes> task = trainingTasks[i];
            float previousProgress = task.GetProgress();

            if (task.GetTarget() != null)
            {
                float newTime = GetTrainingTime(task.GetTarget() as CityFighter);
                task.ChangeLength(newTime);
                task.SetProgress(previousProgress);
            }
        }

        trainingTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(this, TaskTypes.LEVELING_UP);

        for (int i = 0; i < trainingTasks.Count; i++)
        {
            Task<TaskTypes> task = trainingTasks[i];
            float previousProgress = task.GetProgress();

            if (task.GetTarget() != null)
            {
                float newTime = GetLevelingUpTime(task.GetTarget() as CityFighter);
                task.ChangeLength(newTime);
                task.SetProgress(previousProgress);
            }
        }
    }

    public override bool GetBonus(BonusTypes _type, bool _includeDonations, bool _addivite, out float _bonusValue)
    {
        _bonusValue = _addivite ? 0f : 1f;

        float statuesBonus = 1f;
        bool hasStatuesBonus = false;

        if (BuildingData.statuesBonuses.HasBonus(_type))
        {
            statuesBonus = GameFSM.gameData.GetAccumulatedBonus(_type, BuildingData.statuesBonuses, _addivite);
            hasStatuesBonus = true;
        }

        float donationsBonus = 1f;
        bool hasDonationsBonus = false;

        if (_includeDonations)
        {
            donationsBonus = GameFSM.gameData.GetAccumulatedDonationsBonuses(_type, _addivite);

            if (_addivite)
                hasDonationsBonus = donationsBonus != 0f;
            else
                hasDonationsBonus = donationsBonus != 1f;
        }

        if (hasStatuesBonus && !hasDonationsBonus)
        {
            _bonusValue = statuesBonus;
        }
        else if (!hasStatuesBonus && hasDonationsBonus != false)
        {
            _bonusValue = donationsBonus;
        }
        else if (hasStatuesBonus == true)
        {
            if (hasDonationsBonus == true)
            {
                if (_addivite)
                    _bonusValue = statuesBonus + donationsBonus;
                else
                    _bonusValue = statuesBonus * donationsBonus;
            }
        }

        bool perkIsActive = PerksManager.instance.ThisPerkIsActive(PerkType.TRAINING_TIME);

        if (perkIsActive)
        {
            float prevBonus = _bonusValue;

            PerksManager.instance.PerkAction(PerkType.TRAINING_TIME,
                 (Perk perk, Perk.Data perkData) =>
                 {
                     prevBonus *= (1f - perkData.bonusValue);
                     prevBonus = Mathf.Clamp01(prevBonus);
                 },
                 () => { }
            );

            _bonusValue = prevBonus;
        }

        return hasStatuesBonus || hasDonationsBonus || perkIsActive;
    }

    protected override float GetTimeBonusReduction(BonusTypes _bonusType)
    {
        float timeBonus = 1f;
        float actualTimeBonus = 1f;

        if (GetBonus(_bonusType, true, false, out actualTimeBonus))
        {
            timeBonus = actualTimeBonus;
        }

        return timeBonus;
    }
}

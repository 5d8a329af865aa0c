/*
 * Heals injured fighters as timed HEALING tasks. DoAction checks the fighter with CanDoAction and
 * prices the heal with GetHealingTime and GetHealingCost. It then starts the heal at once or, when
 * resources are short, opens the hard-coin purchase window and starts it after payment.
 * StartAction charges the cost and creates the task bound to this building, and completed healing
 * tasks play particles here. Healing time depends on fighter metalevel and health, the building's
 * time factor and time bonuses, so registering or clearing a sculptor bonus resizes running tasks.
 */
using UnityEngine;
using Reborn.TaskManaging;
using System.Collections.Generic;
using UnityEngine.UI;
public class Infirmary : ActionBuilding 
{
	/// <summary>
	/// Concurrent heals allowed per building level, index 0 for level 1; out-of-range levels give
	/// 0.
	/// </summary>
	public int[] maxGladiatorsHealing;
	/// <summary>
	/// Per-level factor passed to the healing time formula; out-of-range levels give 0.
	/// </summary>
	public float[] timeFactor;
	public ParticleSystem healParticles;
	
	public override int GetMaxGladiatorsHealing()
	{
		return GetMaxGladiatorsHealing(GetLevel()-1);		
	}
	
	public override int GetMaxGladiatorsHealing(int _level)
	{
		if (_level >= maxGladiatorsHealing.Length || _level < 0)
		{
			return 0;	
		}
		
		return maxGladiatorsHealing[_level];
	}
	
	public float GetTimeFactor()
	{
		return GetTimeFactor(GetLevel()-1);
	}
	
	public float GetTimeFactor(int _level)
	{
		if (_level >= timeFactor.Length || _level < 0)
		{
			return 0;	
		}
		
		return timeFactor[_level];	
	}


	public override ActionError CanDoAction(CityFighter _gladiator ,string _context, bool _showErrors = true )
	{
		ActionError canSend = new ActionError();
		// A fighter whose current action is already HEALING passes the busy check.
		bool hasRoomToHeal = GetActiveActionsInThisBuilding(TaskTypes.HEALING) < GetMaxGladiatorsHealing();
		bool notInAction = (_gladiator.GetCurrentAction() == TaskTypes.NONE || _gladiator.GetCurrentAction() == TaskTypes.HEALING);
		canSend.canDoAction = (hasRoomToHeal && notInAction);
		
		// When both checks fail, the busy message takes precedence over the capacity message.
		if (!notInAction)
		{
			canSend.errorMsg = RebornLocalization.Get("GLADIATOR_BUSY");
		}
		else if (!hasRoomToHeal)
		{
			canSend.errorMsg = RebornLocalization.Get("_UPGRADE_INFIRMARY_TO_HEAL_MORE_GLADIATORS");
		}
		
		if (_showErrors)
		{
			ErrorMessageManager.Instance.ShowError(canSend.errorMsg);	
		}

		return canSend;
	}

	public override void DoAction (CityFighter _gladiator, string _context, Slider _taskBar = null)
	{
		// Healed fighters are ignored silently, and fighters that are not idle get the busy
		// message with no further check.
		if(_gladiator.IsHealed())
		{	
		}
		else if (_gladiator.IsIdle())
		{
			// Checks
			
			if(CanDoAction(_gladiator, _context).canDoAction) 
			{              
				float time = GetHealingTime(_gladiator);
				GFFResourcesCollection cost = GetHealingCost(_gladiator);
				ResourcesCollection<ResourceTypes> diff = GFFResourcesManager.Instance.GetResourcesDiff(cost);
				int buyHardCost = 0;
				
				// All entries of the difference being non-negative means the player holds enough.
				if(ResourcesCollection<ResourceTypes>.AllPositives(diff))
				{
					StartAction(_gladiator, time, cost ,_taskBar, false, 0, _context);
				}
				else
				{
					string msg = RebornLocalization.GetAndReplace("NO_MONEY_TO_HEAL_MSG", "[VALUE]", _gladiator.GetGladiatorName());
					// The purchase is asynchronous: the task starts in the callback only when
					// payment succeeded, using the hard-coin total read at that time.
					GFFBuyHardWindow.Instance.Open(msg,
					                               (bool _paid) => { 		
						if(_paid){													
							StartAction(_gladiator, time, cost, _taskBar, true, GFFBuyHardWindow.Instance.hardButton.TotalHardCost, _context); 
						}
					}, null, new ResourcesCollection<ResourceTypes>[] { diff });
					
					// Read right after the window opens, for the tracking event logged below in
					// both branches.
					buyHardCost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;
				}

				EventTracker.Instance.GladiatorActionDDNA(_gladiator.Data, "gladiatorHeal", EventTracker.ProcessStatus.OPEN, time, this, buyHardCost, null, new GFFResourcesCollection[] { cost }, null);
			}
		}
		else
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("GLADIATOR_BUSY"));
		}
		
		
	}
	
	/// <summary>
	/// Particles play only for healing tasks, after the base handling.
	/// </summary>
	protected override void HandleOnTaskComplete(Reborn.TaskManaging.Task<TaskTypes> _task)
	{
		base.HandleOnTaskComplete(_task);
		
		// Play Healing Particles:
		if(_task.type == TaskTypes.HEALING) {
			ParticleSystemManager.Instance.Emit(healParticles.gameObject, transform.position, true);
		}
	}

    #region Start & Overrides
    public override void StartAction( CityFighter _gladiator, float _time, GFFResourcesCollection _cost , Slider _taskBar, bool _paidWithHardCoins, int _hardCoins, string _context, bool consumable = false)
	{			
		// Had to pay with Gold - use everything you have
		GFFResourcesManager.Instance.TrySubstract( _cost, transform);
		EventTracker.Instance.RemoveResource(_cost.type, _cost.quantity, EventTracker.ResourcesEventsTypes.Gladiator, "Heal");

		currentGladiator = _gladiator;
		
		// Create HealingTask
		Reborn.TaskManaging.Task<TaskTypes> task 
			= TaskManager<TaskTypes>.Instance.CreateTask( _gladiator
		                                             , _time
		                                             , TaskTypes.HEALING
		                                             , true
		                                             , taskProperty as HealingTaskProperty 
		                                             , false 
		                                             , this);  
		
		// Insert Bar
		if (_taskBar != null)
			_taskBar.GetComponent<GFFProgressBar>().InitBar( this, task);
        EventTracker.Instance.GladiatorActionDDNA(_gladiator.Data, "gladiatorHeal", EventTracker.ProcessStatus.START, _time, this, _hardCoins, null, new GFFResourcesCollection[] { new GFFResourcesCollection(ResourceTypes.GOLD, _cost.quantity) }, null);
        // The hard-coin spend is logged separately from the resource charge above.
        if (_paidWithHardCoins) 
        {
			int hardCost = GFFBuyHardWindow.Instance.hardButton.TotalHardCost;
			EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hardCost, EventTracker.ResourcesEventsTypes.Gladiator, "Heal");
		}
	}
	#endregion
	
	
	#region HEALTH INFO AND FUNCTIONS
	public float GetHealingTime(CityFighter _fighter)
	{
		return GetHealingTime(_fighter.Data);
	}

	public float GetHealingTime(FighterData figterData, BuildingData buildingData)
	{
		// The given building data is stored only when this instance has none; the time is then
		// computed as usual.
		if (BuildingData == null) 
		{
			BuildingData = buildingData;
		}

		return GetHealingTime (figterData);
	}

    public float GetHealingTime(FighterData figterData)
    {
        int fighterMetalevel = figterData.GetMetaLevel();
        // One-based level converted to a zero-based timeFactor index.
        int buildingLevel = GetLevel() - 1;

		// GetHealingCost uses the same NaN fallback.
		float fighterHealth = figterData.normalizedHealth;
		if(float.IsNaN(fighterHealth))
			fighterHealth = 0.2f; // 20% min healing

		float taskTime = 0;

		// Heroes read heroRequirements and others read requirements, both indexed by the fighter's
		// metalevel.
		if(figterData.type != FighterTypes.HERO)
		{
			taskTime = ((HealingTaskProperty)taskProperty).requirements [fighterMetalevel].GetTaskTime(fighterHealth,
			                                                                                          timeFactor [buildingLevel]);
		}
		else
		{
			taskTime = ((HealingTaskProperty)taskProperty).heroRequirements [fighterMetalevel].GetTaskTime(fighterHealth,
			                                                                                          timeFactor [buildingLevel]);
		}


		// chequeo de bonuses 
		float timeReductionMult = GetTimeBonusReduction(BonusTypes.HEALING_TRAINING_TIME);



		// For example, a base of 600 seconds with a 0.8 multiplier gives 480.
		return taskTime * timeReductionMult;
	}

	public GFFResourcesCollection GetHealingCost(CityFighter _gladiator)
	{
        float fighterHealth = _gladiator.Data.normalizedHealth;
		if(float.IsNaN(fighterHealth))
			fighterHealth = 0.2f; // 20% min healing

		if(_gladiator.Data.type != FighterTypes.HERO)
		{
			return ((HealingTaskProperty)taskProperty).requirements[_gladiator.Data.GetMetaLevel()].GetTaskCost(fighterHealth);
		}
		else
		{
			return ((HealingTaskProperty)taskProperty).heroRequirements[_gladiator.Data.GetMetaLevel()].GetTaskCost(fighterHealth);
		}

	}

	#endregion


	#region Sculptor bonusExceptions
	public override void ClearBonus(SculptorStatue _statue)
	{
		base.ClearBonus(_statue);
		
		//Times
		RefreshActions();
	}
	
	/// <summary>
	/// Running tasks are rescaled only when the registration succeeded.
	/// </summary>
	public override bool RegisterBonus(SculptorStatue _sculptorStatue)
	{
		bool ret = base.RegisterBonus(_sculptorStatue);

		if(ret)
		{
		    //Times
			RefreshActions();
		}	

		return ret;
	}
	


	public override void RefreshActions()
	{
		base.RefreshActions();
		
		//Reconstruir los tasks
		List<Reborn.TaskManaging.Task<TaskTypes>> tasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(this, TaskTypes.HEALING);
		
		// Each running heal is resized to the time the current bonuses give, then set back to its
		// previous fraction, so a task 50% done stays at 50% with a new remaining time.
		for(int i = 0; i < tasks.Count; i++)
		{
			Reborn.TaskManaging.Task<TaskTypes> task = tasks[i];

			float prevPerc = task.GetProgress();
			
			if(task.GetTarget() != null)
			{			
				float time = GetHealingTime(task.GetTarget() as CityFighter);
				task.ChangeLength(time);
				task.SetProgress(prevPerc);
			}
		}

	}

	protected override float GetTimeBonusReduction(BonusTypes _bonusType)
	{	
		//General time deduction
		float timeReduction = 1;
		// GetBonus writes the building's bonus multiplier into timeReduction.
		GetBonus(_bonusType, true, false, out timeReduction);
		
		//VIP extra reduction - for premium servers
		GeneralBonusData vipBonusTimeReduct = GameFSM.gameData.GetGeneralBonus(GeneralBonusReason.VIPPLAYER, BonusTypes.HEALING_TRAINING_TIME);
		// Without a VIP bonus this factor stays 1; both factors multiply, so 0.9 and 0.8 give
		// 0.72.
		float vipTimeReduction = 1;
		
		if(vipBonusTimeReduct != null)
			vipTimeReduction = vipBonusTimeReduct.bonusValue;
		
		//Total mult
		return timeReduction * vipTimeReduction;
	}
	#endregion

}

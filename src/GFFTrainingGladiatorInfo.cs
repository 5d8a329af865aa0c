using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One fighter's row in the training window: gold cost and time to train, and a button that asks
/// the training building to start. While the fighter trains, the row's task bar follows the task.
/// </summary>
public class GFFTrainingGladiatorInfo : GFFGladiatorActionInfo
{
	private const string CONTEXT = "TRAINING_BUILDING";

	public Slider expBar;
	public Text costTxt;
	public Text timeTxt;
	public Slider taskBar;

	[HideInInspector]
	public int goldCost;

	private TrainingBuilding training;

	protected override void InitializeData()
	{
		training = myBuilding.GetComponent<TrainingBuilding>();
	}

	/// <summary>
	/// Asks the training building to train the fighter; the building checks room, level,
	/// resources and whether the fighter is busy, and creates the training task.
	/// </summary>
	protected override void DoAction()
	{
		training.DoAction(gladiator, CONTEXT, taskBar);
	}

	public override void UpdateStatus()
	{
		base.UpdateStatus();

		bool isTraining = gladiator.GetCurrentAction() == TaskTypes.TRAINING;

		if (expBar != null)
		{
			expBar.value = gladiator.Data.GetExpProgress();
		}

		goldCost = training.GetTrainingCost(gladiator).quantity;

		if (costTxt != null)
		{
			costTxt.text = goldCost.ToString();
		}

		if (timeTxt != null)
		{
			timeTxt.text = Reborn.TaskManaging.Task<TaskTypes>.GetSpecialFormatedTime(training.GetTrainingTime(gladiator));
		}

		if (timeAndMoneyBackground != null)
		{
			timeAndMoneyBackground.SetActive(!isTraining);
		}

		// Fighters that cannot train here get the disabled look; the button still reaches the
		// building, which shows why.
		if (imagesToDisable != null)
			ToggleImagesToDisable(training.CanDoAction(gladiator, CONTEXT, false).canDoAction);

		if (taskBar != null)
		{
			if (isTraining)
			{
				taskBar.gameObject.SetActive(true);
				taskBar.GetComponent<GFFProgressBar>().InitBar(myBuilding, gladiator.GetCurrentTask());
			}
			else
			{
				taskBar.gameObject.SetActive(false);
			}
		}
	}
}

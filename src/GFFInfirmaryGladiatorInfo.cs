using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One fighter's row in the infirmary window: health, gold cost and time to heal, and a button
/// that asks the infirmary to start healing. While the fighter heals, the row's task bar follows
/// the healing task.
/// </summary>
public class GFFInfirmaryGladiatorInfo : GFFGladiatorActionInfo
{
	private const string CONTEXT = "INFIRMARY_BUILDING";

	public Slider healthBar;
	public Text costTxt;
	public Text timeTxt;
	public Slider taskBar;

	[HideInInspector]
	public int goldCost;

	private Infirmary infirmary;

	protected override void InitializeData()
	{
		infirmary = myBuilding.GetComponent<Infirmary>();
	}

	/// <summary>
	/// Asks the infirmary to heal the fighter; the infirmary checks room, resources and whether
	/// the fighter is busy, and creates the healing task.
	/// </summary>
	protected override void DoAction()
	{
		infirmary.DoAction(gladiator, CONTEXT, taskBar);
	}

	public override void UpdateStatus()
	{
		base.UpdateStatus();

		bool healing = gladiator.GetCurrentAction() == TaskTypes.HEALING;
		bool healed = gladiator.IsHealed();

		if (healthBar != null)
		{
			healthBar.value = gladiator.GetHealthProgress();
		}

		goldCost = healed ? 0 : infirmary.GetHealingCost(gladiator).quantity;

		if (costTxt != null)
		{
			costTxt.text = goldCost.ToString();
		}

		if (timeTxt != null)
		{
			timeTxt.text = healed ? string.Empty : Reborn.TaskManaging.Task<TaskTypes>.GetSpecialFormatedTime(infirmary.GetHealingTime(gladiator));
		}

		if (timeAndMoneyBackground != null)
		{
			timeAndMoneyBackground.SetActive(!healed && !healing);
		}

		// Healthy or busy fighters get the disabled look; the button still reaches the infirmary,
		// which shows why the fighter cannot be healed.
		if (imagesToDisable != null)
			ToggleImagesToDisable(!healed && gladiator.IsIdle());

		if (taskBar != null)
		{
			if (healing)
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

/*
 * Builds the sculptor menu with one row per orb color and one statue card per orb size, together
 * with the player's orb counts. Cards and rows are cloned from templates in Open and destroyed in
 * Close. Clicking a card closes this window and opens the deploy window, unless a statue task is
 * already running or that statue's task cannot be created.
 */
using Reborn.TaskManaging;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GFFSculptorWindow : GFFWindow
{
	public OrbsDefinition orbsDefinition;

	public GFFSculptorRow rowTemplate;
	[SerializeField]
	private Color m_colorMaxNotReached;
	[SerializeField]
	private Color m_colorMaxReached;
	public GFFOrbIconPair orbPairTemplate;

	private Sculptor sculptorBuilding;
	private List<GFFSculptorRow> instancedRows = new List<GFFSculptorRow>();
	private List<GFFOrbIconPair> orbIconPairs = new List<GFFOrbIconPair>();
	private const string SCULPTOR_STATUE_TASK_IN_PROGRESS = "SCULPTOR_STATUE_TASK_IN_PROGRESS";

	protected override void Awake()
	{
		base.Awake();
		// The row template stays hidden except while Open is cloning it.
		rowTemplate.gameObject.SetActive(false);
	}

	public void Open(Sculptor _sculptorBuilding)
	{
		base.Open();
		EventTracker.Instance.UIInteraction("View", name, "Window");
		sculptorBuilding = _sculptorBuilding;

		// Every enum value except NONE produces UI, so adding a color or size adds rows or cards
		// without further code.
		OrbManager.OrbColor[] possibleColors = (OrbManager.OrbColor[])System.Enum.GetValues(typeof(OrbManager.OrbColor));
		OrbManager.OrbSize[] possibleSizes = (OrbManager.OrbSize[])System.Enum.GetValues(typeof(OrbManager.OrbSize));

		// Templates are switched on so that their clones start active, then switched off again at
		// the end of Open.
		rowTemplate.gameObject.SetActive(true);
		orbPairTemplate.gameObject.SetActive(true);

		foreach (OrbManager.OrbColor color in possibleColors)
		{
			if(color == OrbManager.OrbColor.NONE)
			{
				continue;
			}

			GFFSculptorRow newRow = Instantiate(rowTemplate);
			newRow.transform.SetParent(rowTemplate.transform.parent, false);
			instancedRows.Add(newRow);
			string rowTopic = string.Format("{0}: {1}", OrbManager.GetLocalizedColor(color), OrbManager.GetLoclaizedDescription(color, true));
			newRow.rowTitleAndDesc.text = rowTopic;
			newRow.rowTitleAndDesc.ArabicFix();

			int maxProduction = sculptorBuilding.GetMaxColorStatues();
			int numSculptures = CityManager.Instance.GetAllSculpturesOfType(color).Count;
			// Capacity reads as placed/max; with a max of 4, the text "3/4" uses the not-reached
			// color and "4/4" uses the reached color.
			string capacity = string.Format("{0}/{1}", numSculptures.ToString(), maxProduction.ToString());
			newRow.rowCapacity.text = capacity;
			newRow.rowCapacity.color = numSculptures >= maxProduction ? m_colorMaxReached : m_colorMaxNotReached;

			Color texturecolor = orbsDefinition.GetRgbColor(color, OrbManager.OrbSize.SMALL);
			newRow.arrow.color = texturecolor;

			// The statue template in each row is shown only while that row's cards are cloned.
			newRow.statueTemplate.gameObject.SetActive(true);

			foreach(OrbManager.OrbSize size in possibleSizes)
			{
				if (size == OrbManager.OrbSize.NONE)
				{
					continue;
				}

				GFFSculptorStatueInfo newStatueInfo = Instantiate(newRow.statueTemplate);
				newStatueInfo.transform.SetParent(newRow.statueTemplate.transform.parent, false);
				newRow.instancedStatuesInfo.Add(newStatueInfo);

				// The sculptor supplies the statue for each color and size pair; each card gets
				// the click handler.
				SculptorStatue statue = sculptorBuilding.GetStatue(color, size);
				newStatueInfo.Initialize(statue);

				newStatueInfo.OnClickEvent += NewStatueInfo_OnClickEvent;

				// One orb counter is added for each color and size pair, showing how many of that
				// orb the player owns.
				GFFOrbIconPair pair = Instantiate(orbPairTemplate);
				pair.transform.SetParent(orbPairTemplate.transform.parent, false);
				pair.Set(color, size, OrbManager.Instance.GetOrbQuantity(color, size));
				orbIconPairs.Add(pair);
			}

			newRow.statueTemplate.gameObject.SetActive(false);
		}

		orbPairTemplate.gameObject.SetActive(false);
		rowTemplate.gameObject.SetActive(false);
	}

	public override void Close(bool _withAnimation = true)
	{
		// Clones are destroyed after the base close; Open builds fresh clones each time, so this
		// cleanup keeps duplicates from stacking.
		base.Close(_withAnimation);

		for (int r = 0; r < instancedRows.Count; r++)
		{
			for (int s = 0; s < instancedRows[r].instancedStatuesInfo.Count; s++)
			{
				Destroy(instancedRows[r].instancedStatuesInfo[s].gameObject);
			}
			instancedRows[r].instancedStatuesInfo.Clear();
			Destroy(instancedRows[r].gameObject);
		}
		instancedRows.Clear();

		//orbs
		for(int i = 0; i < orbIconPairs.Count; i++)
		{
			Destroy(orbIconPairs[i].gameObject);
		}
		orbIconPairs.Clear();
	}

	private void NewStatueInfo_OnClickEvent(GameObject _source)
	{
		// Only one statue can be building at a time: any active BUILDING_STATUE task blocks a new
		// selection.
		List<Task<TaskTypes>> clonedWorkshopBuildingTask = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.BUILDING_STATUE);

		if (clonedWorkshopBuildingTask.Count > 0)
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SCULPTOR_STATUE_TASK_IN_PROGRESS), true);
			return;
		}

		GFFSculptorStatueInfo deployStatueButton = _source.GetComponent<GFFSculptorStatueInfo>();

		string errorMessage = string.Empty;

		bool canCreateTask = deployStatueButton.Statue.statueTaskProperty.CanCreateTask(deployStatueButton.Statue, 0, out errorMessage);
		
		if (canCreateTask)
		{
			// This window closes without animation before the deploy window opens; the deploy
			// window's Open starts the build task right away.
			Close(false);
			CityHud.Instance.OpenDeployStatueWindow(sculptorBuilding, deployStatueButton.Statue);
		}
		else
		{
			// The reason from CanCreateTask is used as a localization key for the error shown.
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(errorMessage), true);
			return;
		}
	}
}

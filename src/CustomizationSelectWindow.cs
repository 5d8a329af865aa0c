/*
 * Lists gladiators for the customization screen by cloning one template card per fighter, sorted
 * by power. It then pads the list with empty "hire more" slots up to minSlots and raises
 * OnInitialize once the list is built.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationSelectWindow : GFFGladiatorsActionWindow {

	public delegate void InitializedHandler();
	public event InitializedHandler OnInitialize;

	public GFFGladiatorCustomizationInfo defaultInfo;

	public override void Open (Building _building, CityFighter _highlightFighter = null, string _fromWhere = null)
	{
		base.Open(_building, _highlightFighter, _fromWhere);

		// The template is activated so the clones start active, and it is turned off again after
		// cloning.
		defaultInfo.gameObject.SetActive(true);
		
		var res = GetSortedGladiatorsWithoutHeroes(GFFGladiatorsActionWindow.SORTING.POWER, false);
		foreach (var fighter in res)
		{
			GameObject newGladiatorInfo = Instantiate(defaultInfo.gameObject);
			newGladiatorInfo.name = fighter.Data.name;
			newGladiatorInfo.transform.SetParent(defaultInfo.transform.parent, false);
			GFFGladiatorActionInfo gladiatorInfo = newGladiatorInfo.GetComponent<GFFGladiatorActionInfo>().Initialize(fighter, _building, this);

			gladiatorListInfo.Add(gladiatorInfo);
		}

		defaultInfo.gameObject.SetActive(false);

		// Padding starts at the current count: 3 cards with minSlots 5 add 2 empty slots, and 5 or
		// more cards add none.
		for (int i = gladiatorListInfo.Count; i < minSlots; i++)
		{
			GFFEmptySlot newEmpty = Instantiate(emptyInfo);
			newEmpty.name = "Empty";

			newEmpty.transform.SetParent(defaultInfo.transform.parent, false);
			
			newEmpty.Initialize(true, RebornLocalization.Get("HIRE_MORE_GLADIATORS"));
			gladiatorListInfo.Add(newEmpty);
		}

		// This is raised only after every card and empty slot is in the list.
		if (OnInitialize != null)
			OnInitialize();
	}
	
	CityFighter[] CustomTrainingSortGladiator()
	{
		return CityManager.Instance.GetAllGladiators().ToArray();
	}

	/// <summary>
	/// Makes the background button that GFFWindow created in Awake non-interactable, and
	/// ActivateBackground restores it. Both methods need that background to exist.
	/// </summary>
	public void DeActivateBackground()
	{
		instancedBackground.GetComponent<RebornButton>().interactable = false;
	}

	public void ActivateBackground()
	{
		instancedBackground.GetComponent<RebornButton>().interactable = true;
	}
}

using UnityEngine;

/// <summary>
/// Training building window: one row per fighter, strongest first, each with the gold cost and a
/// button that starts training the fighter in the building.
/// </summary>
public class GFFTrainingWindow : GFFGladiatorsActionWindow
{
	public delegate void InitializedHandler();
	public event InitializedHandler OnInitialize;

	public GFFTrainingGladiatorInfo defaultInfo;

	/// <summary>
	/// Clones defaultInfo once per fighter, sorted by power.
	/// </summary>
	public override void Open(Building _building, CityFighter _highlightFighter = null, string _fromWhere = "")
	{
		base.Open(_building, _highlightFighter, _fromWhere);

		// The template is kept active while cloning so the clones start active, then hidden again.
		defaultInfo.gameObject.SetActive(true);

		CityFighter[] fighters = GetSortedGladiators(SORTING.POWER, false);
		foreach (CityFighter fighter in fighters)
		{
			GFFTrainingGladiatorInfo newInfo = Instantiate(defaultInfo);
			newInfo.name = fighter.Data.name;
			newInfo.transform.SetParent(defaultInfo.transform.parent, false);
			newInfo.Initialize(fighter, _building, this);

			gladiatorListInfo.Add(newInfo);
		}

		defaultInfo.gameObject.SetActive(false);

		if (OnInitialize != null)
			OnInitialize();
	}

	public GFFTrainingGladiatorInfo FindGladiator(CityFighter _fighter)
	{
		foreach (GFFSlotUI slot in gladiatorListInfo)
		{
			GFFTrainingGladiatorInfo info = slot as GFFTrainingGladiatorInfo;
			if (info != null && info.gladiator == _fighter)
			{
				return info;
			}
		}

		return null;
	}
}

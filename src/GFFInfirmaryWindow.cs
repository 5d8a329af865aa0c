using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Infirmary window: one row per fighter, the most wounded first, each with the gold cost and a
/// button that starts healing the fighter in the infirmary.
/// </summary>
public class GFFInfirmaryWindow : GFFGladiatorsActionWindow
{
	public delegate void InitializedHandler();
	public event InitializedHandler OnInitialize;

	public GFFInfirmaryGladiatorInfo defaultInfo;

	/// <summary>
	/// The healing rows of the list, in the order shown; empty slots are left out.
	/// </summary>
	public new List<GFFInfirmaryGladiatorInfo> gladiatorListInfo
	{
		get { return base.gladiatorListInfo.OfType<GFFInfirmaryGladiatorInfo>().ToList(); }
	}

	/// <summary>
	/// Clones defaultInfo once per fighter, sorted by health so the most wounded come first.
	/// </summary>
	public override void Open(Building _building, CityFighter _highlightFighter = null, string _fromWhere = "")
	{
		base.Open(_building, _highlightFighter, _fromWhere);

		// The template is kept active while cloning so the clones start active, then hidden again.
		defaultInfo.gameObject.SetActive(true);

		CityFighter[] fighters = GetSortedGladiators(SORTING.HEALTH, false);
		foreach (CityFighter fighter in fighters)
		{
			GFFInfirmaryGladiatorInfo newInfo = Instantiate(defaultInfo);
			newInfo.name = fighter.Data.name;
			newInfo.transform.SetParent(defaultInfo.transform.parent, false);
			newInfo.Initialize(fighter, _building, this);

			base.gladiatorListInfo.Add(newInfo);
		}

		defaultInfo.gameObject.SetActive(false);

		if (OnInitialize != null)
			OnInitialize();
	}

	public GFFInfirmaryGladiatorInfo FindGladiator(CityFighter _fighter)
	{
		return gladiatorListInfo.Find(x => x.gladiator == _fighter);
	}
}

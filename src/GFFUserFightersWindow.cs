/*
 * Fills the gladiator residence window with one row per fighter, plus empty slots. Open reads the
 * residence component and lets the base window open. It then walks up to the larger of the fighter
 * count and the residence's maximum capacity, reusing rows by index and cloning the template for
 * new ones. Each row is told whether its slot is allowed now and the lowest building level that
 * would allow it. OnDisable closes the rows but keeps them for the next Open.
 */
using UnityEngine;

public class GFFUserFightersWindow : GFFGladiatorsActionWindow
{
    public delegate void InitializedHandler();
    public event InitializedHandler OnInitialize;

    public AvailableGladiatorInfo defaultInfo;
	public System.Collections.Generic.List<AvailableGladiatorInfo> gladiatorsInfoArray = new System.Collections.Generic.List<AvailableGladiatorInfo>();

	private GladiatorResidence gladiatorHouse = null;

    public override void Open() 
    {
        gladiatorHouse = this.myBuilding.GetComponent<GladiatorResidence>();

        base.Open();
		// Fighters come back sorted by power, heroes excluded.
		CityFighter[] sortedFighters = GetSortedGladiatorsWithoutHeroes(SORTING.POWER, false);
        int maxGladiatorCapacity = gladiatorHouse.GetMaxGladiatorsAllowed();
		// For example, 3 fighters and a capacity of 5 give 5 rows, the last two empty.
		int _capacity = Mathf.Max(sortedFighters.Length, gladiatorHouse.GetMaxCapacity());
		// The template is active while it is cloned so the copies start active, and it is hidden
		// again after the loop.
		defaultInfo.gameObject.SetActive(true);
		for (int i = 0; i < _capacity; i++) {
			CityFighter cityFighter = null;
			if (i < sortedFighters.Length) {
				cityFighter = sortedFighters [i];
			}

			AvailableGladiatorInfo _info = null;
			if (i < gladiatorsInfoArray.Count) {
				_info = gladiatorsInfoArray [i];
			} else {
				_info = GameObject.Instantiate(defaultInfo);
				if (cityFighter != null) {
					_info.name = cityFighter.Data.name;
				} else {
					_info.name = "Empty Slot " + i;
				}
				_info.transform.SetParent (defaultInfo.transform.parent, false);
				gladiatorsInfoArray.Add (_info);
			}
			// Row i is unlocked when i is below the current allowance. The value i + 1 is the
			// capacity that row needs.
			_info.Open (cityFighter, i < maxGladiatorCapacity, GetMinLevelForCapacity (i + 1));
		}
		defaultInfo.gameObject.SetActive(false);
		if (OnInitialize != null) OnInitialize ();
    }

	public AvailableGladiatorInfo FindGladiator(CityFighter _fighter)
	{
		AvailableGladiatorInfo info = null;
		foreach (AvailableGladiatorInfo gladiatorInfo in gladiatorsInfoArray) {
			if (gladiatorInfo.fighter == _fighter) {
				info = gladiatorInfo;
				break;
			}
		}
		return info;
	}

	public override void Close (bool _withAnimation = true)
	{
		base.Close (_withAnimation);
		Resources.UnloadUnusedAssets ();
	}

	private int GetMinLevelForCapacity (int _capacity)
	{
		// Scans from the current level upward and returns the first level whose allowance reaches
		// the capacity, or -1 if none does. For example, at level 1 with allowances of 3 at level
		// 1 and 4 at level 2, a capacity of 4 returns 2.
		for (int i = gladiatorHouse.GetLevel(); i < gladiatorHouse.maxGladiatorsAllowed.Length; i++) {
			if (gladiatorHouse.GetMaxGladiatorsAllowed (i) >= _capacity) {
				return i;
			}
		}
		return -1;
	}

	protected override void OnDisable() 
    {
		base.OnDisable ();
		// The rows are closed but stay in gladiatorsInfoArray, so the next Open reuses them by
		// index.
		foreach (AvailableGladiatorInfo gladiatorInfo in gladiatorsInfoArray) {
			gladiatorInfo.Close();
		}
    }

}

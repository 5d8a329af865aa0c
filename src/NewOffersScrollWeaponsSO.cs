/*
 * Holds, as a ScriptableObject asset, lists of weapon prefabs grouped by gladiator class and rank.
 * GetListOfPaths collects the info prefab paths for one class and rank into a list that the caller
 * supplies.
 */
using System.Collections.Generic;

using UnityEngine;

public class NewOffersScrollWeaponsSO : ScriptableObject {

	#region VARIABLES

	[SerializeField]
	private List<WeaponsByClass> m_weapons = new List<WeaponsByClass>();

	#endregion

	#region FUNCTIONS

	/// <summary>
	/// The list is cleared first. Every entry matching both class and rank contributes, in asset
	/// order, with duplicates kept. If nothing matches, the list is left empty.
	/// </summary>
	public void GetListOfPaths(FighterTypes gladiatorClass, int rank, ref List<string> paths) {
		
		paths.Clear ();
		for (int i = 0; i < m_weapons.Count; i++) {
			if (m_weapons [i].m_gladiatorClass == gladiatorClass && m_weapons[i].rank == rank) {
				for (int j = 0; j < m_weapons [i].m_weaponsToShow.Count; j++) {
					paths.Add (m_weapons [i].m_weaponsToShow [j].infoPrefabPath);
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// One row of the asset; m_title is never read by the code.
	/// </summary>
	[System.Serializable]
	private class WeaponsByClass {
		public string m_title;
		public FighterTypes m_gladiatorClass;
		public int rank;
		public List<EquipableItemPrefab> m_weaponsToShow = new List<EquipableItemPrefab>();
	}
}

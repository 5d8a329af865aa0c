/*
 * A statue building that grants a bonus either globally or to nearby buildings whose prefab is
 * listed as compatible. The bonus amount comes from a stored BonusData record for this statue's
 * id, mapped between minEffect and maxEffect. RefreshBonus scans the grid around the statue and
 * registers the bonus on matching buildings. It clears the bonus from buildings no longer in range
 * and switches the model's animation and particles on or off. Claiming removes the bonus, pays out
 * an orb one size larger and deletes the statue.
 */
using UnityEngine;
using System.Collections.Generic;
using LoadingScreenUtils;
using System.Linq;
using RalroRex.PolyWorld;

/// <summary>
/// Sculptor statue.
/// </summary>
public class SculptorStatue : Building
{
	public SculptorStatueTaskProperty statueTaskProperty;
	public OrbManager.OrbColor orbColor;
	public OrbManager.OrbSize orbSize;
	public float minEffect;
	public float maxEffect;
	public float minChance;
	public float maxChance;
	public BonusTypes bonusType;
	public AnimationCurve weightsCurve;
	public bool bonusIsGlobal;
	public Building[] compatibleBuildings;
	private Animator modelAnimator;
	private Animation modelAnimation;
	private ParticleSystem modelParticles;
	public bool additiveBonus = true;
	private List<Building> adjacentBuildings = new List<Building> ();

	/// <summary>
	/// Divisor for the stored random index, so an index of 3 lands exactly halfway between
	/// minEffect and maxEffect.
	/// </summary>
	public static readonly int POSSIBLE_VALUES_COUNT = 6;

	private static readonly string STATUES_ICONS_PATH = "Statues Icons";

	public Sprite GetStatueIcon ()
	{
		// The path is built from the enum names of color and size; Resources.Load returns null
		// when no sprite exists at that path.
		string spritePath = string.Format ("{0}/{1}_{2}_Statue_Icon", STATUES_ICONS_PATH, orbColor, orbSize);
		return Resources.Load<Sprite> (spritePath);
	}

	public void UpgradeBuilding ()
	{
		InstantiateModel (0);// Remplaza la estatua para que se vea en obra
		// A fresh level-0 record is built, and its bonus list is copied from the statue shown in
		// the sculptor deploy window.
		this.BuildingData = new BuildingData (transform.position, 0, GetOriginalPrefabName ());
		this.BuildingData.statuesBonuses = CityHud.Instance.sculptorDeployWindow.SculptorStatue.BuildingData.statuesBonuses;
		this.BuildingData.upgrading = true;

		// The upgrade task is started before the bonus refresh and the save, so both run with the
		// upgrading flag already set.
		statueTaskProperty.DoAction (TaskTypes.UPGRADE, this);
		RefreshBonus ();

		EventTracker.Instance.BuildingActionDDNA (this.BuildingData, "SculptorStatueBuilt", EventTracker.ProcessStatus.START, statueTaskProperty.timeInSeconds, 0, null);

		CityManager.Instance.Save ();
	}

	public void ConfigureBuildingDataHideInstance ()
	{
		// The orb cost is subtracted before the building record is created; the removal is then
		// logged and the city saved.
		OrbCollection[] cost = new OrbCollection[]{ statueTaskProperty.orbCost };
		OrbManager.Instance.Substract (cost);
		CreateBuildingData ();
		EventTracker.Instance.RemoveResources (cost, EventTracker.ResourcesEventsTypes.Build, GetOriginalPrefabName ());
		CityManager.Instance.Save ();
	}

	public void CreateBuildingData ()
	{
		this.BuildingData = new BuildingData (transform.position, 0, GetOriginalPrefabName ());
		this.BuildingData.upgrading = true;
	}

	public BonusData GetStatueBonusData ()
	{
		// Can be null when no bonus is stored for this id, and every caller below checks for that.
		BonusData bonusData = GameFSM.gameData.GetStatueBonusData (GetId ());

		return bonusData;
	}

	public string GetStatueRandomProperty ()
	{
		BonusData bonusData = GetStatueBonusData ();
		if (bonusData != null) {
			return bonusData.randomProperty;
		}
		return null;
	}

	public float GetBonusValue ()
	{
		BonusData bonusData = GetStatueBonusData ();
		return GetBonusValue (bonusData);
	}

	public float GetBonusValue (BonusData bonusData)
	{
		if (bonusData != null) {
			// For example, index 3, minEffect 0.1 and maxEffect 0.3 give t = 0.5 and a bonus of
			// 0.2; Mathf.Lerp clamps t to 0..1.
			float normalizedBonusValue = (float)bonusData.randomIndex / (float)POSSIBLE_VALUES_COUNT;
			return Mathf.Lerp (minEffect, maxEffect, normalizedBonusValue);
		}
		return 0;
	}

	/// <summary>
	/// Refreshs the statues bonus amount if changed any other building and sets the color/other activators
	/// </summary>
	public void RefreshBonus ()
	{
		
		// A level-0 statue gives no bonus, so only its effects are switched off.
		if (GetLevel () == 0) {
			ToggleStatueGraphicsFX (false);
			return;
		}
		BonusData bonusData = GetStatueBonusData ();
		// Without bonus data the statue is removed in the player's own city, while a spectator
		// just sees it active.
		if (bonusData == null) {
			if (!GameFSM.Instance.isSpectator) {
				CityManager.Instance.DeleteBuilding (this, false);
			} else {
				ToggleStatueGraphicsFX (true);
			}
			return;
		}
		bonusData.RefreshValue (this);

		// Find affected buildings and apply/clear bonuses
		if (!bonusIsGlobal) {
			// Unity's overloaded equality makes a destroyed component compare equal to null, which
			// stops the grid scan on a destroyed statue.
			if (this == null) {
				return;
			}
			// The search area is the footprint grown by one tile on every side.
			List<Transform> intersectedBuildings = CityManager.Instance.GridManager.GetIntersectionObjects (transform, GetIntersectionSize ());
			List<Building> updatedAdjacentBuildings = new List<Building> ();
			foreach (Transform intersectedBuilding in intersectedBuildings) {
				Building building = intersectedBuilding.GetComponent<Building> ();
				if (building == null) {
					continue;
				}
				foreach (Building compatible in compatibleBuildings) {
					string stringBuilding = building.GetOriginalPrefabName ();
					string stringComp = compatible.GetOriginalPrefabName ();
					// Matching is by original prefab name, so any instance of a compatible prefab
					// receives the bonus.
					if (stringBuilding == stringComp) {
						building.RegisterBonus (this);
						if (!updatedAdjacentBuildings.Contains (building)) {
							updatedAdjacentBuildings.Add (building);
						}
						if (!adjacentBuildings.Contains (building)) {
							adjacentBuildings.Add (building);

						}
					}
				}
			}
			// Buildings that left the range are highlighted black and lose the bonus; i-- keeps
			// the index on the element that shifted into the removed slot.
			for (int i = 0; i < adjacentBuildings.Count; i++) {
				Building adjacent = adjacentBuildings [i];
				if (!updatedAdjacentBuildings.Contains (adjacent)) {
					adjacent.Highlight (Color.black);
					adjacent.ClearBonus (this);
					adjacentBuildings.RemoveAt (i);
					i--;
				}
			}

			// Effects show only while at least one compatible building is in range.
			if (updatedAdjacentBuildings.Count == 0) {
				ToggleStatueGraphicsFX (false);
			} else {
				ToggleStatueGraphicsFX (true);
			}
		} else {
			ToggleStatueGraphicsFX (true);
		}
	}

	private void ToggleStatueGraphicsFX (bool _option)
	{
		if (modelAnimator != null) {
			modelAnimator.enabled = _option;
		}
		if (modelAnimation != null) {
			modelAnimation.enabled = _option;
		}
		if (modelParticles != null) {
			modelParticles.gameObject.SetActive (_option);
		}
	}

	public Vector2 GetIntersectionSize ()
	{
		// For example, a 2x3 statue searches a 4x5 area.
		return new Vector2 (xSize + 2, ySize + 2);
	}

	public List<Building> GetAdjacentBuildings ()
	{
		// Returns the live field rather than a copy, so callers see later refreshes.
		return adjacentBuildings;
	}

	protected override void InstantiateModel (int _level)
	{
		base.InstantiateModel (_level);

		// Passing true also finds components on inactive children; effects start off after each
		// model swap until RefreshBonus turns them on.
		modelAnimator = GetComponentInChildren<Animator> (true);
		modelAnimation = GetComponentInChildren<Animation> (true);
		modelParticles = GetComponentInChildren<ParticleSystem> (true);
		ToggleStatueGraphicsFX (false);
	}

	public OrbCollection GetClaimOrbs ()
	{
		// The reward is one size above the statue's own unless it is already BIG; the +1 relies on
		// the enum order of sizes.
		OrbManager.OrbSize orbSizeClaim = (orbSize == OrbManager.OrbSize.BIG) ? orbSize : orbSize + 1;
		return new OrbCollection (orbColor, orbSizeClaim, 1);
	}

	public void ClaimStatue ()
	{
		// The record is fetched first because both removal calls below need it.
		BonusData bonusData = GetStatueBonusData ();
		if (!bonusIsGlobal) {
			foreach (Building buildingAffected in adjacentBuildings) {
				buildingAffected.ClearBonus (this);
			}
		} else {
			GameFSM.gameData.RemoveGlobalStatueBonus (bonusData);
			// Fighter-stat bonuses are global, so every city fighter recomputes its stats once the
			// bonus is gone.
			if (bonusType == BonusTypes.FIGHTER_STATS) {
				foreach (CityFighter fighter in CityManager.Instance.fighterEntities) {
					fighter.RefreshStats ();
				}
			}
		}
		AddExtraOrbClaim ();
		GameFSM.gameData.RemoveSculptorStatueBonus (bonusData);

		CityManager.Instance.DeleteBuilding (this, false);
		SaveGameManager.Instance.SaveGame ();
	}

	public void ClaimStatueWorkshop ()
	{
		// Only pays out the orb and saves, leaving bonuses and the building untouched.
		AddExtraOrbClaim ();
		SaveGameManager.Instance.SaveGame ();
	}

	public void AddExtraOrbClaim ()
	{
		// Give orb to the player
		OrbCollection orbClaimed = GetClaimOrbs ();
		OrbManager.Instance.Add (orbClaimed);
		EventTracker.Instance.AddOrbs (orbClaimed, EventTracker.ResourcesEventsTypes.Sell, GetOriginalPrefabName ());
	}

	public Color GetStatueRGBColor ()
	{
		return OrbManager.Instance.GetColor (orbColor);
	}
}

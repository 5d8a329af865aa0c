/*
 * Developer panel row for one resource type. It shows the current amount and can add a typed
 * amount, reset it, or fill it to the warehouse capacity. When needWarehouse is set, additions are
 * capped by GetMaxCapacity. That method adds up the warehouse capacity of every built building
 * that has one, plus the resource's initial capacity.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI; // So that we can access UI
using Random = UnityEngine.Random;

public class DeveloperResourcesAddButtons : MonoBehaviour {

	//INSPECTOR SETTINGS
	
    public ResourceTypes type; // What resource

	public InputField valueToAddInput;
	public Text resourceQuantity; // Where to put the quantity

    /// <summary>
    /// When true, additions are capped at the warehouse capacity, and FillMaxCapacity is allowed to
    /// run.
    /// </summary>
    public bool needWarehouse;

	public void Update()
	{
		// The null check skips the refresh until the resources manager exists. The focus check
		// keeps the label fixed while typing.
		if (GFFResourcesManager.Instance != null && !this.valueToAddInput.isFocused)
		{
			this.resourceQuantity.text = GFFResourcesManager.Instance.GetResource(this.type).ToString();
		}
	}

	public void AddResource()
	{
		var amount = GFFResourcesManager.Instance.GetResource(this.type);
	    var maxCapacity = 0;

	    if (string.IsNullOrEmpty(this.valueToAddInput.text))
	    {
	        return;
	    }

		var valueToAdd = int.Parse(this.valueToAddInput.text);

		if (needWarehouse)
		{
		    maxCapacity = this.GetMaxCapacity();
			// Cap example: amount 80, capacity 100 and input 50 gives 80 + 50 > 100, so valueToAdd
			// becomes 100 - 80 = 20.
			if (amount + valueToAdd > maxCapacity)
			{
				valueToAdd = maxCapacity - amount;
			}
		}

		// Hard coins take a different TryAdd call, with a null argument and true passed in.
		if (this.type == ResourceTypes.HARD_COIN)
		{
            GFFResourcesManager.Instance.TryAdd(this.type, valueToAdd, null, true);
		}
		else
		{
			GFFResourcesManager.Instance.TryAdd(this.type, valueToAdd);
		}
	}

	public void ResetButton()
	{
        GFFResourcesManager.Instance.Reset(this.type);

        this.valueToAddInput.text = string.Empty;
	}

    public void FillMaxCapacity()
    {
        if (this.needWarehouse)
        {
            // The resource is reset first, so adding the full capacity leaves the amount at
            // exactly that capacity.
            this.ResetButton();
            GFFResourcesManager.Instance.TryAdd(this.type, this.GetMaxCapacity());
        }
    }

    public int GetMaxCapacity()
    {
        var result = 0;
        foreach (var building in GameFSM.gameData.buildings)
        {
            // Each building's logic prefab is loaded from Resources on every call, by the
            // building's originalPrefab name.
            var prefab = string.Format("Buildings/Logic/{0}", building.Value.originalPrefab);
            var buildingPrefab = Resources.Load<Building>(prefab);
            if (buildingPrefab != null)
            {
                var warehouse = buildingPrefab.GetComponent<Warehouse>();
                // Level 0 buildings count for nothing. Other levels use level - 1 as the capacity
                // index; for example, a level 3 warehouse reads GetCapacity(type, 2).
                if (warehouse != null && building.Value.level != 0)
                {
                    var capacity = warehouse.GetCapacity(this.type, building.Value.level-1);
                    result += capacity;
                }
            }
        }

        // The base capacity is always added; with no warehouses, the result is just
        // initialCapacity.
        result += GFFResourcesManager.Instance.GetResourceOption(this.type).initialCapacity;
        return result;
    }
}

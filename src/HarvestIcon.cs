/*
 * Shows a floating harvest icon over a production building and keeps its colour, button material
 * and visibility in step with that building's storage. Setup binds a building, forces the icon
 * open and subscribes to building, task, resource and click events. Those events mostly funnel
 * into CheckState, which picks the look from warehouse, minimum and upgrade state. Upgrade tasks
 * aimed at the building hide the icon until the task is completed or cancelled. A click either
 * collects resources or shows an error, depending on the same storage checks.
 */
using UnityEngine;
using Reborn.TaskManaging;

public class HarvestIcon : GFFUIFloat
{
	public UnityEngine.UI.Image icon;
	public UnityEngine.UI.Image bkg;
	public Color minumReachedCol;
	public Color notMinumReachedCol;
	public Color maxReachedCol;
	public Color warehouseFullCol;
	public bool disableIfNoMinimum = false;
	
	/// <summary>
	/// Null means unbound: CheckState, Open and MatchBuildings all bail out on it.
	/// </summary>
	private ProductionBuilding productionBuilding;
	private RebornButton myButton;
	/// <summary>
	/// Set while an UPGRADE task targets this building; it keeps CheckState off the "minimum
	/// reached" look.
	/// </summary>
	private bool buildingBeingUpgraded = false;

	private bool HasBuilding
	{
		get
		{
			return productionBuilding != null;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	private void OnDestroy()
	{
		ListenersToggle(false);
	}

	public void Setup(ProductionBuilding _production)
	{
		myButton = GetComponent<RebornButton>();

		// Unsubscribing from the old building and the shared managers before rebinding keeps
		// handlers from stacking when Setup is called again.
		if (HasBuilding) ListenersToggle(false);

		productionBuilding = _production;
		
		if (HasBuilding)
		{
			//open and close to force open
			gameObject.SetActive(false);
			Open();
			
			icon.sprite = GFFResourcesManager.Instance.GetResourceIcon(_production.resource).sprite;
			icon.preserveAspect = true;

			ListenersToggle(true);
		}
		else Close();
	}
	
	private void CheckState()
	{
		if (!HasBuilding) return;
		
		// A floating icon over the selected building is left untouched; OnSelectBuilding handles
		// its visibility.
		if (floating && productionBuilding.IsSelected()) return;
		
		//is warehouse full?
		if(productionBuilding.AreWarehousesFilled()) {
			myButton.SwitchMaterial(true);
			bkg.color = warehouseFullCol;
			
			return;
		}
		
		bool minimumReached = productionBuilding.IsMinimumCapacityReached();
		if (minimumReached && !buildingBeingUpgraded)
		{
			float storedNorm = productionBuilding.GetNormalizedStorageCapacity();
			// For example, a normalized storage of 0.6 gives minumReachedCol and 1.0 or more gives
			// maxReachedCol.
			bkg.color = (storedNorm < 1.0f) ? minumReachedCol : maxReachedCol;
			
			myButton.SwitchMaterial(true);
		}
		else if (disableIfNoMinimum) Toggle(false); //dont show icon!
		else //is not maxed out but does not have the min. resources required, just show min stored resources
		{
			// At least two stored units keep the active material; one or none switches it off.
			if (productionBuilding.GetStoredResources() > 1) {
				myButton.SwitchMaterial(true);
			}
			else {
				myButton.SwitchMaterial(false);
			}
			
			bkg.color = notMinumReachedCol;
		}
	}
	
	public void Toggle(bool _show)
	{
		if (_show) Open();
		else Close();
	}
	
	public override void Close()
	{
		//already closed
		if (!gameObject.activeSelf) return;

		//do close!
		gameObject.SetActive(false);	
	}
	
	public void Open()
	{
		// Early return only when already visible and floating; a non-floating icon is repositioned
		// on every call.
		if (gameObject.activeSelf && floating) return;
		
		//cant open withou a production building
		if (productionBuilding == null) return;

		//dont show if floating (off-screen) and the building is selected
		if (floating && productionBuilding.IsSelected()) return;

		//do open!
		Open(productionBuilding.transform);
		// CheckState can still close the icon here when disableIfNoMinimum is set and the minimum
		// is not met.
		CheckState();
	}

	private void ListenersToggle(bool _toggle)
	{
		if (_toggle)
		{
			if (productionBuilding != null)
			{
				productionBuilding.OnMaxCapacity += HandleOnMaxCapacity;
				productionBuilding.OnMinResourcesReached += HandleOnMinResourcesReached;
				productionBuilding.OnResourcesCollected += HandleOnResourcesCollected;
				productionBuilding.onSelectBuilding += OnSelectBuilding;
			}
			
			TaskManager.Instance.OnTaskAdded += OnTaskAdded;
			TaskManager.Instance.OnTaskCancel += OnTaskEnded;
			TaskManager.Instance.OnTaskComplete += OnTaskEnded;

			myButton.OnClickEvent += HarvestIconClicked;

			GFFResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
		}
		else
		{
			if (productionBuilding != null)
			{
				productionBuilding.OnMaxCapacity -= HandleOnMaxCapacity;
				productionBuilding.OnMinResourcesReached -= HandleOnMinResourcesReached;
				productionBuilding.OnResourcesCollected -= HandleOnResourcesCollected;
				productionBuilding.onSelectBuilding -= OnSelectBuilding;
			}

			// Singletons may already be gone during teardown, hence the null checks that the
			// subscribe branch does not need.
			if(TaskManager.Instance != null) {
				TaskManager.Instance.OnTaskAdded -= OnTaskAdded;
				TaskManager.Instance.OnTaskCancel -= OnTaskEnded;
				TaskManager.Instance.OnTaskComplete -= OnTaskEnded;
			}
			
			if (myButton != null) myButton.OnClickEvent -= HarvestIconClicked;
			
			if(GFFResourcesManager.Instance != null) GFFResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
		}
	}
	
	private void HandleOnResourcesCollected(Building _building)
	{
		if (MatchBuildings(_building)) CheckState();
	}
	
	private void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
	{
		if (productionBuilding != null && _resource == productionBuilding.resource) CheckState();
	}
	
	private void HandleOnMinResourcesReached(Building _building)
	{
		//we just reached the min resources so turn the button back on
		if (MatchBuildings(_building))
		{ 
			// Open already runs CheckState when it opens, so the second call only matters when
			// Open returned early.
			Toggle(true);
			CheckState();
		}
	}
	
	private void HandleOnMaxCapacity(Building _building)
	{
		if (MatchBuildings(_building)) CheckState();
	}
	
	private void OnSelectBuilding(Building _building, bool _isSelected)
	{
		if (MatchBuildings(_building)) Toggle(!_isSelected);
	}

	private void OnTaskAdded(Task<TaskTypes> _task)
	{
		if (_task.type != TaskTypes.UPGRADE) return;
		
		if(_task.GetTarget() == null) return;

		if(MatchBuildings(_task.GetTarget() as Building))
		{
			buildingBeingUpgraded = true;
			Close();
		}
	}
	
	private void OnTaskEnded(Task<TaskTypes> _task)
	{
		if (_task.type != TaskTypes.UPGRADE) return;
		
		if(_task.GetTarget() == null) return;

		if(MatchBuildings(_task.GetTarget() as Building))
		{
			buildingBeingUpgraded = false;
			Open();
		}
	}

	private bool MatchBuildings(Building _building)
	{
		if(!HasBuilding) return false;
		
		// Matching uses Equals on the event's building.
		return _building.Equals(productionBuilding);
	}
	
	public void HarvestIconClicked(GameObject _source)
	{
		//detect double click!
		if (Time.unscaledTime < m_nextClick) return;

		bool minimumReached = productionBuilding.IsMinimumCapacityReached();

		if (productionBuilding.AreWarehousesFilled())
		{
			string resourceName = RebornLocalization.Get("_"+productionBuilding.resource);
			string s = RebornLocalization.Get("WAREHOUSE_FILLED_ERROR", resourceName);
			ErrorMessageManager.Instance.ShowError(s);
		}
		else if (minimumReached)
		{
			productionBuilding.CollectResources("Harvest Icon");

			ResourcesOptions<ResourceTypes> ops = GFFResourcesManager.Instance.GetResourceOption(productionBuilding.resource);
			SoundManager.Instance.Play2DSound(ops.sound, SoundManager.SoundMangerAudiomixers.UI);
		}
		else if(productionBuilding.GetStoredResources() < 1) {
			string s = RebornLocalization.Get("WAREHOUSE_EMPTY_ERROR");
			ErrorMessageManager.Instance.ShowError(s);
		}
	}
}

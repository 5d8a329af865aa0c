/*
 * Sets up one merchant chest, regular or special, from the carnival data: its open cost, the
 * resource it sells, its prefab path and its reward content. It shows the player's balance of the
 * first open-cost resource and rebuilds the open button on every resource change. It also renders
 * the chest prefab into its thumbnail. Paying through the open button subtracts the cost and
 * passes the chest to the window's ShowRewards. The buy button closes the window for a purchase
 * dialog that reopens it. Scene exit removes the handlers added in Initialize.
 */
using UnityEngine;
using System;
using System.Collections;
using Reborn.Core.Utility;

public class SeasonEventMerchantWindowChest : MonoBehaviour
{
	public enum ChestType
	{
		REGULAR,
		SPECIAL
	}
	
	private const string SEASON_MERCHANT_CHEST_NOT_RESOURCES_ERROR_KEY = "SEASON_MERCHANT_CHEST_NOT_RESOURCES_ERROR_KEY";
	
	public SeasonEventMerchantWindowChest.ChestType type;
	
	public Thumbnail thumbnail;
	
	public GFFResourceIconPair buyResource;
	
	public GFFResourceIconPair openResource;
	
	public MerchantResourcesBarUpdate userResources;
	
	public RebornButton buyButton;
	
	public GFFMultiResourceButton openButton;
	
	private GFFResourcesCollection[] costToOpen;
	
	private GFFResourcesCollection[] resourcesToBuy;

	private string chestPath;

	private ChestReward.ChestRewardInfo chestContent;
	
	private SeasonEventMerchantWindow window;

	public void Initialize(SerializableCarnival _event, SeasonEventMerchantWindow _window)
	{
		// Removing before adding keeps one subscription each, because Initialize runs on every
		// window open.
		this.buyButton.OnClickEvent -= OnClickBuyButton;
		this.buyButton.OnClickEvent += OnClickBuyButton;
		
		GFFResourcesManager.Instance.OnResourcesModified -= UpdateResources;
		GFFResourcesManager.Instance.OnResourcesModified += UpdateResources;
		
		GameFSM.SceneExit -= OnSceneExit;
		GameFSM.SceneExit += OnSceneExit;
		
		this.window = _window;
		
		if (this.type == ChestType.REGULAR)
		{
			this.costToOpen = _event.GetSmallChestOpenCost();

			resourcesToBuy = _event.GetSmallChestResourcesToBuy();
			
			this.chestPath = _event.GetSmallChestPath();

			this.chestContent = _event.GetSmallChestContent();
		}
		else
		{
			this.costToOpen = _event.GetSpecialChestOpenCost();

			resourcesToBuy = _event.GetSpecialChestResourcesToBuy();
			
			this.chestPath = _event.GetSpecialChestPath();

			this.chestContent = _event.GetSpecialChestContent();
		}
		
		// Only the first entry of the open cost drives the balance bar.
		this.userResources.type = this.costToOpen[0].type;
		this.userResources.UpdateResourceValues();
		
		this.openButton.Initialize(this.costToOpen, 10000000, this.OnClickOpenButton, "_GET_IT");
		
		this.buyResource.Set(this.resourcesToBuy[0].quantity, GFFResourcesManager.Instance.GetResourceIcon(this.resourcesToBuy[0].type).sprite);
		
		this.CreateRender(chestPath);
	}
	
	private void OnSceneExit()
	{
		GameFSM.SceneExit -= OnSceneExit;
		this.buyButton.OnClickEvent -= OnClickBuyButton;
		GFFResourcesManager.Instance.OnResourcesModified -= UpdateResources;
	}

	/// <summary>
	/// The arguments are ignored; any resource change refreshes the balance and rebuilds the open
	/// button.
	/// </summary>
	private void UpdateResources(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
	{
		this.userResources.UpdateResourceValues();
		this.openButton.Initialize(costToOpen, 10000000, this.OnClickOpenButton, "_GET_IT");
	}
	
	public void UptadeResourcesInfo()
	{
		this.userResources.UpdateResourceValues();
		this.openButton.Initialize(costToOpen, 10000000, this.OnClickOpenButton, "_GET_IT");
	}
	
	private void OnClickBuyButton(GameObject _source)
	{
		GFFResourcesCollection spend = new GFFResourcesCollection();
		spend.type = this.resourcesToBuy[0].type;
		// Negated so the collection describes resources spent: a buy quantity of 5 becomes -5.
		spend.quantity = this.resourcesToBuy[0].quantity * -1;
		
		this.window.Close(true);
		// The callback reopens the window whatever isOk is.
		GFFBuyHardWindow.Instance.Open("SPECIAL_SEASON_KEY_MESSAGE",(bool isOk) => { window.Open();}, null, new ResourcesCollection<ResourceTypes>[]{spend});
	}
	
	private void OnClickOpenButton(bool _payed)
	{
		if (_payed)
		{
			EventTracker.Instance.EventSeasonChest(this.type.ToString());
			// The subtraction runs before ShowRewards, which closes the window and records the
			// cost as removed.
			GFFResourcesManager.Instance.TrySubstract(this.costToOpen, null);
		
			this.window.ShowRewards(this.type.ToString(), this.costToOpen, this.chestPath, this.chestContent);
		}
		else
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SEASON_MERCHANT_CHEST_NOT_RESOURCES_ERROR_KEY), true);
		}
	}

	public void CreateRender(string _path)
	{
		StartCoroutine(this.CreateRenderFromPath(_path, (obj) => 
		{
			// The load finishes later. If the chest was destroyed or deactivated in the meantime,
			// the spawned prefab is destroyed instead of snapshotted.
			if (this == null)
			{
				Destroy(obj);
				return;
			}
			if(!this.gameObject.activeSelf)
			{
				Destroy(obj);
				return;
			}
			this.thumbnail.TakeSnapshot(obj.name, obj, "DEFAULT", false);
		}));
	}

	public virtual IEnumerator CreateRenderFromPath(string _chest, Action<GameObject> _callback)
	{
		GameObject chestInstance = null;

		ResourceRequest request = Resources.LoadAsync(_chest);
		yield return request;
		// A missing asset leaves chestInstance null, and the callback still receives it.
		if (request == null || request.asset == null)
		{
		}
		else
		{
			chestInstance = Instantiate(request.asset) as GameObject;
		}
		_callback(chestInstance);
	}

}

/*
 * Drives the season merchant window. On Open it hides the background until the event image
 * downloads, limits the HUD to the event's normal and special resources, and shows a weapons rank.
 * It then spawns one weapon preview per theme weapon path, sets up every chest and starts a
 * once-per-second countdown. Close restores the HUD resources and destroys the spawned previews.
 * Chests call ShowRewards after paying, which closes every window and opens the rewards window.
 * Chest thumbnails are cleared on scene exit through a single SceneExit subscription that
 * runThumbanails tracks.
 */
using System;
using System.Collections.Generic;
using Reborn.Rep;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventMerchantWindow : GFFWindow
{
	private const string WEAPONS_RANK_KEY = "SEASON_WEAPONS_RANK";

	public Text time;
		
	public Text weaponsRank;
	  
	public SeasonEventMerchantWindowWeapons weaponTemplate;
	
	public string[] weapons;
	
	public SeasonEventMerchantWindowChest[] chests;
	
	public ChestRewardGenerator rewardGenerator;
	
	public Image eventBackground;
	
	/// <summary>
	/// True while DeleteThumbnails is not subscribed to SceneExit; Initialize subscribes it and
	/// clears the flag, and DeleteThumbnails sets the flag back.
	/// </summary>
	private bool runThumbanails = true;

	/// <summary>
	/// Weapon preview clones made by InstantiateAndInitializeWeapons; Close destroys them.
	/// </summary>
	private List<GameObject> garbage = new List<GameObject>();
	
	public override void Open()
	{
		base.Open();
		
		this.eventBackground.gameObject.SetActive(false);
		
		EventTracker.Instance.EventSeasonMerchant();
		
		this.weapons = LiveEventManager.Instance.currentEvent.GetCarnival().GetThemeWeaponsPaths();
		
		ResourceTypes normalResource = LiveEventManager.Instance.GetResourceTypeForCarnivalResource(CarnivalResources.NormalKey);
		ResourceTypes specialResource = LiveEventManager.Instance.GetResourceTypeForCarnivalResource(CarnivalResources.SpecialKey);
		CityHud.Instance.EnableSpecificResources(new ResourceTypes[]
			{
				normalResource,
				specialResource
			});

		if (LiveEventManager.Instance.currentEvent != null)
		{
			ImageDownloader.Instance.GetImage(LiveEventManager.Instance.currentEvent.GetImgUrl(),
					this.ImageDonwloaded, true);
		}

		int weaponsMetalevel = GameFSM.gameData.GetFightersTweakedMetalevel();
		// The metalevel is divided by ten and raised to the next whole rank up to 5: 23 gives 2.3
		// and shows 3, and 0 shows 1. Values of 5 or more stay as computed, so 57 shows 5.7.
		float rank = weaponsMetalevel / 10f;
		if (rank < 1) rank = 1;
		else if (rank < 2) rank = 2;
		else if (rank < 3) rank = 3;
		else if (rank < 4) rank = 4;
		else if (rank < 5) rank = 5;
		this.weaponsRank.text = RebornLocalization.GetAndReplace(WEAPONS_RANK_KEY, "[VALUE]", rank.ToString());
		
		this.Initialize();
		
		// Calls UpdateTimer at once and then every second.
		this.InvokeRepeating("UpdateTimer", 0, 1f);
	}
	
	public override void Close(bool _withAnimation = true)
	{
		CityHud.Instance.RestoreResources();
		
		for (int i = 0; i < this.garbage.Count; i++)
		{
			Destroy(this.garbage[i]);
		}
		
		base.Close(_withAnimation);
	}
	
	private void Initialize()
	{
		this.InitializeWeapons();
		
		this.InitializeChests();

		// The first open subscribes the thumbnail cleanup. Later opens, until a scene exit resets
		// the flag, refresh each chest's resource display instead.
		if (this.runThumbanails)
		{
			GameFSM.SceneExit += DeleteThumbnails;
			this.runThumbanails = false;
		}
		else
		{
			this.UpdateResources();
		}
			
	}
	
	public void InitializeWeapons()
	{
		for (int i = 0; i < weapons.Length; i++)
		{
			this.InstantiateAndInitializeWeapons(weapons[i]);
		}
	}
	
	public void InstantiateAndInitializeWeapons(string weaponPath)
	{
		// The template is enabled only while cloning so that the clone starts active. It is then
		// hidden again so it never shows itself.
		this.weaponTemplate.gameObject.SetActive(true);
		SeasonEventMerchantWindowWeapons spawned =
			Instantiate<SeasonEventMerchantWindowWeapons>(this.weaponTemplate);
		spawned.transform.SetParent(this.weaponTemplate.transform.parent);
		spawned.transform.localPosition = Vector3.zero;
		spawned.transform.localScale = Vector3.one;
		
		spawned.Initialize(weaponPath);
		
		this.garbage.Add(spawned.gameObject);
		
		this.weaponTemplate.gameObject.SetActive(false);
	}
	
	public void InitializeChests()
	{
		for (int i = 0; i < this.chests.Length; i++)
		{
			this.chests[i].Initialize(LiveEventManager.Instance.currentEvent.GetCarnival(), this);
		}
	}
	
	public void UpdateResources()
	{
		for (int i = 0; i < this.chests.Length; i++)
		{
			this.chests[i].UptadeResourcesInfo();
		}
	}
	
	public void DeactivateChest()
	{
		for (int i = 0; i < this.chests.Length; i++)
		{
			this.chests[i].thumbnail.DestroyThumbnail();
		}
	}
	
	public void DeleteThumbnails()
	{
		GameFSM.SceneExit -= DeleteThumbnails;
		this.DeactivateChest();
		this.runThumbanails = true;
	}

	/// <summary>
	/// Called by a chest after payment. It records the spent cost and closes this and all other
	/// windows. It then opens the rewards window with a reward generated from the chest content,
	/// the current metalevel and the chest path.
	/// </summary>
	public void ShowRewards(string _chestKind, GFFResourcesCollection[] _cost, string _chestPath, ChestReward.ChestRewardInfo _chestContent)
	{
		EventTracker.Instance.RemoveResources(_cost, EventTracker.ResourcesEventsTypes.SeasonMerchant, _chestKind);
		
		this.Close();
		GFFWindow.CloseAll();
		
		CityHud.Instance.OpenMerchantsRewardsWindow(this.rewardGenerator.GenerateReward(_chestContent, GameFSM.gameData.GetFightersTweakedMetalevel(), _chestPath), _chestPath);
	}
	
	public void UpdateTimer()
	{
		// Seconds left until the event ends, measured against server time.
		double time = (LiveEventManager.Instance.currentEvent.EndDateTime - TimeManager.Instance.GetServerTime()).TotalSeconds;
		
		this.time.text = this.GetPendingTime(time);
	}
	
	/// <summary>
	/// Formats optional days, then zero-padded hours, minutes and seconds: 90061 seconds gives "1d
	/// 01h 01m 01s", and 3661 gives "01h 01m 01s".
	/// </summary>
	public string GetPendingTime(double _seconds)
	{
		var timeSpan = TimeSpan.FromSeconds(_seconds);
		var format = string.Empty;
		int days = timeSpan.Days;
		int hours = timeSpan.Hours;
		if(days > 0)
		{
			format += days + "d ";
		}
		if(hours < 10)
		{
			format += "0";
		}
		format += hours + "h ";

		if(timeSpan.Minutes < 10)
		{
			format += "0";
		}
		format += timeSpan.Minutes + "m ";
		
		if(timeSpan.Seconds < 10)
		{
			format += "0";
		}
		format += timeSpan.Seconds + "s";
		return format;
	}
	
	public void ImageDonwloaded(Texture2D _image)
	{
		// The download can finish after the window is destroyed or closed; in that case the
		// background stays hidden.
		if (this == null || !this.IsOpened)
			return;
		
		Sprite s = Sprite.Create(_image, new Rect(0, 0, _image.width, _image.height),
			new Vector2(0.5f,0.5f));

		if (s != null)
		{
			this.eventBackground.gameObject.SetActive(true);
			this.eventBackground.sprite = s;
		}
	}
}

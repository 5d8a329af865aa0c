/*
 * Shows world map rewards by opening a chest rewards window directly, with no chest to tap. Open
 * closes other windows, starts the reward display after a short delay and listens for its close.
 * That close unsubscribes and then closes this window.
 */
using GameSparks.Core;
using UnityEngine;

public class WorldMapRewardsWindow : GFFWindow
{
	public RectTransform rewardsWindowAnchor;
	public ChestRewardsWindow chestRewardsWindowPrefab;
		
	RewardsRegistry rewardsRegistry;

	ChestRewardsWindow chestRewardsWindowInstance;

	protected override void Awake()
	{
		base.Awake();

		closeIfBackgroundIsClicked = false;
		// Created once and kept hidden until Open shows the rewards.
		chestRewardsWindowInstance = GameObject.Instantiate<ChestRewardsWindow>(chestRewardsWindowPrefab);
		chestRewardsWindowInstance.transform.SetParent(rewardsWindowAnchor, false);
		chestRewardsWindowInstance.gameObject.SetActive(false);
	}


	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	/// <summary>
	/// Opens the USW with all the info related to the passed rewards
	/// </summary>
	/// <param name="_rewardsRegistry"></param>
	public void Open(RewardsRegistry _rewardsRegistry)
	{
		GFFWindow.CloseAll();

		base.Open();

		rewardsRegistry = _rewardsRegistry;

		// The rewards appear after a 0.4 second delay, in the non-quick mode.
		chestRewardsWindowInstance.OpenAndShowAll(rewardsRegistry, GetType().ToString(), _delay: 0.4f, _quick: false);
		chestRewardsWindowInstance.OnClose += HandleOnClose;		
	}


	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);

		chestRewardsWindowInstance.Close();
	}
	
	void HandleOnClose()
	{
		// Unsubscribing first pairs with the subscription in Open, so the next Open starts with
		// exactly one handler.
		chestRewardsWindowInstance.OnClose -= HandleOnClose;
		Close();	
	}
}

using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Chest placed on the map next to a mission; it can be opened only after that mission's NORMAL
/// difficulty was played, and hands out its rewards once.
/// </summary>
public class MissionChestInMap : MonoBehaviour {

	#region CONSTS + STATIC

	public static event System.Action<MissionChestInMap, RewardsRegistry> OnMissionChestOpened;

	#endregion

	#region PUBLIC MEMBERS

	public MapMission mapMission;
	public RandomReward[] randomRewards;
	public RewardCollection[] fixedRewards;

	#endregion

	#region PRIVATE MEMBERS

	ChestController chest;
	RewardsRegistry rewardsRegistry;
	string pathId;

	#endregion

	#region PUBLIC METHODS

	public void Initialize (ChestController _chest, string _pathId)
	{
		chest = _chest;
		pathId = _pathId;
		// Subscribe here only when already enabled; otherwise OnEnable subscribes when the chest is enabled.
		if (isActiveAndEnabled)
			chest.OnChestCkicled += HandleOnChestCkicled;

		// If not completed, desactivate the animator.
		if (!mapMission.mission.IsAlreadyPlayed (MatchDifficulties.NORMAL)){
			// With the animator off the chest stays in its closed pose until the mission is
			// beaten.
			chest.Animator.enabled = false;

			foreach (GameObject _go in _chest.disableWhenOpen) {
				_go.gameObject.SetActive(false);
			}

		}
	}

	private void OnEnable() {
		if(chest != null)
		{
			chest.OnChestCkicled += HandleOnChestCkicled;
		}
	}
	
	private void OnDisable() {
		if(chest != null)
		{
			chest.OnChestCkicled -= HandleOnChestCkicled;
		}
	}

	/// <summary>
	/// All three guards return silently, so a click during a camera transition, a tutorial or a
	/// non-idle map state is simply dropped.
	/// </summary>
	void HandleOnChestCkicled (ChestController _chest)
	{
		// check if tutorial tooltip is animating, if so not interactable
		if (CameraBehaviour.Instance.RtsCamera.IsTransitionActive)
		{
			return;
		}

		// check if a tutorial is playing, if so not interactable
		if (Tutorial.Instance.IsSomeTutorialActive())
		{
			return;
		}

		// avoid accidental clicks when selecting something else
		if (MapManager.Instance.Fsm.GetCurrentState() != MapManager.Instance.idleState)
		{
			return;
		}

		// check that the mission has been completed correctly
		if (mapMission.mission.IsAlreadyPlayed (MatchDifficulties.NORMAL)){

			// Open the chest
			_chest.Open();

			// If open, set as claimed
			GameFSM.gameData.CampaignProgressClaimChest("Default", pathId, mapMission.mission.GetName());

			// Register rewards and give the player
			rewardsRegistry = new RewardsRegistry();
			// Rewards are registered and stored as pending before the open animation finishes, so
			// they are kept even if the object is disabled before the event fires.
			rewardsRegistry.RegisterFixedRewardsHelper(fixedRewards);
			// Random rewards are registered with 0 as the second argument.
			rewardsRegistry.RegisterRandomRewardsHelper(randomRewards, 0);
			rewardsRegistry.StoreInPendingRewards();

			EventTracker.Instance.FillRewards("mapChestOpened", "MissionChest", rewardsRegistry);

			// Continue after the chest has been opened
			_chest.OnChestOpened += _chest1 =>
			{
				// A new handler is added on every successful click, and none is ever removed.
				StartCoroutine(DelayedTriggerEvent(0.4f));
			};
		}
		else
		{
			string s = RebornLocalization.Get("OPEN_MISSION_CHEST_ERROR");
			ErrorMessageManager.Instance.ShowError(s, true);
		}
	}

	/// <summary>
	/// Listeners get the chest and its registry after the delay, then the chest hides itself;
	/// StartCoroutine needs this object active when OnChestOpened fires.
	/// </summary>
	private IEnumerator DelayedTriggerEvent(float _delay)
	{
		yield return new WaitForSeconds(_delay);

		if (OnMissionChestOpened != null)
		{
			OnMissionChestOpened(this, rewardsRegistry);
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// A missing path progress counts as not claimed, so the chest is shown.
	/// </summary>
	public bool CanInstantiateChest (string _pathId)
	{
		var pathProgress = GameFSM.gameData.progress.GetCampaignProgress("Default").GetPathProgress(_pathId);
		bool wasClaimed = pathProgress != null ? pathProgress.IsChestClaimed(mapMission.mission.GetName()) : false;
		return !wasClaimed;
	}

	// Display the chest with an animation
	public void AppearAnimation (){
		gameObject.SetActive (true);

		Sequence s = DOTween.Sequence();
		float animationDuration = 0.5f;
		// FastBeyond360 makes the full 360 degree turn play instead of collapsing to no rotation.
		Tween chestMoveTween = chest.transform.DORotate(chest.transform.rotation.eulerAngles + Vector3.up * 360f, animationDuration, RotateMode.FastBeyond360).SetEase(Ease.InExpo);
		// From() animates from zero scale up to the current scale, so the chest grows into view.
		Tween chestScaleTween = chest.transform.DOScale(Vector3.zero, animationDuration).From().SetEase(Ease.OutBounce);
		s.Append(chestMoveTween);
		s.Join(chestScaleTween);
		s.Play();
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.yellow;
		if (mapMission != null)
			Gizmos.DrawLine (transform.position, mapMission.transform.position);
	}

	#endregion
}

/*
 * Drives a daily chest that VIP players can open for free. Awake loads and places the chest
 * prefab, then picks a LOCKED or UNLOCKED state by comparing the stored next-open time with server
 * time. While locked, Update polls about once a second, refreshes the countdown label and unlocks
 * the chest when the time comes. Clicking an unlocked chest opens it for VIPs or shows an advert
 * to others. Opening generates the reward, stores the next cooldown and shows the rewards window;
 * closing that window runs the state choice again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class MerchantFreeChestVIPController : MonoBehaviour 
{

	#region CONST

	/// <summary>
	/// Live cooldown of one day in seconds (86400); the 60-second value is used instead in debug
	/// builds or when the developer menu is enabled.
	/// </summary>
	const float SECONDS_TO_OPEN_CHEST_LIVE = 60 * 60 * 24;
	const float SECONDS_TO_OPEN_CHEST_DEV  = 60;
    const string OPEN_CHEST_TIME_ERROR_KEY = "VIP_CHEST_TIME_OPEN_ERROR";

    #endregion // CONST

    #region SERIALIZABLE_FIELDS

    [SerializeField] private string                 m_chestPath;
	[SerializeField] private Transform              m_chestAnchor;
	[SerializeField] private ChestRewardSO          m_chestRewardSO;
	[SerializeField] private ChestRewardGenerator   m_rewardGenerator;
    [SerializeField] private EasyFontTextMesh       m_timeLeftLabel;
    [SerializeField] private BravoShopItem          m_subscriptionShopItem;
    [SerializeField] private GameObject[]           m_activeObjectsWhenChestIsUnlocked;

    #endregion // SERIALIZABLE_FIELDS

    #region MEMBERS

    ChestController m_chest;

    /// <summary>
    /// Stays NONE for spectators, because ChoosePropperState returns before setting a state, so
    /// Update never counts down for them.
    /// </summary>
    States m_currentState = States.NONE;

	float timeCounter = 0;

    #endregion // MEMBERS

    enum States { NONE, UNLOCKED, LOCKED }

    void Awake()
    {
        // The chest is created and a state chosen only when the prefab loads; the other methods
        // use m_chest without checking it.
        ChestController resource = Resources.Load<ChestController>(m_chestPath);
        if ( resource != null )
        {
            m_chest = Instantiate(resource);
            m_chest.transform.SetParent(m_chestAnchor, false);
            m_chest.transform.localPosition = Vector3.zero;
            m_chest.transform.localRotation = Quaternion.identity;

            ChoosePropperState();
        }
    }

    void OnEnable()
    {
        // Awake runs before OnEnable, so the chest instance already exists when these handlers are
        // attached.
        m_chest.OnChestCkicled += ChestClicked;
        m_chest.OnChestOpened += ChestOpened;
    }

    void OnDisable()
    {
        m_chest.OnChestCkicled -= ChestClicked;
        m_chest.OnChestOpened -= ChestOpened;
    }

    void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(m_chestAnchor.transform.position, 0.5f);
	}
	
	
	void Update()
	{
        // The chest is muted whenever the player is not VIP, re-applied every frame in any state.
        m_chest.SetChestOnMute( !GameFSM.gameData.GetImVIP() );

		if ( m_currentState == States.LOCKED )
		{
			timeCounter += Time.deltaTime;

			// The counter is reset to zero rather than reduced by one, so checks happen roughly
			// once per second of frame time.
			if ( timeCounter >= 1 )
			{
				timeCounter = 0;
				
				System.DateTime serverTime = TimeManager.Instance.GetServerTime();
				
				float timeLeft = 0;
				// The out value updates the label even on the tick that unlocks the chest.
				bool chestShouldBeUnlocked = GameFSM.gameData.TimeLeftToFreeVIPChest(serverTime, out timeLeft);
				UpdateTimeLeft(timeLeft);
				
				if ( chestShouldBeUnlocked )
				{
                    UnlockChest();
				}
			}
		}
	}

    void ChoosePropperState()
    {
        if (GameFSM.Instance.isSpectator)
        {
            m_timeLeftLabel.gameObject.SetActive(false);
            return;
        }

        System.DateTime serverTime = TimeManager.Instance.GetServerTime();

        float timeLeft = 0;
        bool chestShouldBeUnlocked = GameFSM.gameData.TimeLeftToFreeVIPChest(serverTime, out timeLeft);

        if ( chestShouldBeUnlocked )
        {
            UnlockChest();
        }
        else
        {
            LockCheckUntilTimeEnds(timeLeft);
        }
	}

    /// <summary>
    /// Enables the animator, resets the chest and shows the objects that belong to the unlocked
    /// state.
    /// </summary>
    void UnlockChest()
    {
        m_currentState = States.UNLOCKED;

        m_timeLeftLabel.gameObject.SetActive(false);

        m_chest.Animator.enabled = true;
        m_chest.ResetChest();

        for ( int i = 0; i < m_activeObjectsWhenChestIsUnlocked.Length; ++i )
        {
            m_activeObjectsWhenChestIsUnlocked[i].SetActive(true);
        }
    }

    /// <summary>
    /// Counterpart of UnlockChest: resets the chest, freezes its animator, shows the countdown and
    /// hides the unlocked-only objects.
    /// </summary>
    void LockCheckUntilTimeEnds(float timeLeft)
    {
        m_currentState = States.LOCKED;

        m_chest.ResetChest();
        m_chest.Animator.enabled = false;
        m_timeLeftLabel.gameObject.SetActive(true);

        UpdateTimeLeft(timeLeft);

        for ( int i = 0; i < m_activeObjectsWhenChestIsUnlocked.Length; ++i )
        {
            m_activeObjectsWhenChestIsUnlocked[i].SetActive(false);
        }
    }

    void UpdateTimeLeft(float timeLeft)
    {
        if (GameFSM.Instance.isSpectator)
        {
            return;
        }

        m_timeLeftLabel.Text = Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate(timeLeft);
    }

    RewardsRegistry GenerateRewardAndCollectChest()
    {
        ChestReward.ChestRewardInfo chestReward = m_chestRewardSO.GetChestReward();
        int lvl = GameFSM.gameData.GetFightersAverageMetalevel();
        // The reward draw uses the chest definition, the averaged fighter level and the chest
        // path; the two true flags are passed as they stand.
        var registry = m_rewardGenerator.GenerateReward(chestReward, lvl, m_chestPath, true, true);

        System.DateTime serverTime = TimeManager.Instance.GetServerTime();
        bool devMode = Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled;
        float cooldown = !devMode ? SECONDS_TO_OPEN_CHEST_LIVE : SECONDS_TO_OPEN_CHEST_DEV;
        // The cooldown starts when the reward is generated; on live builds a reward made now sets
        // the next free open 86400 seconds later.
        System.DateTime timeTocheckChest = serverTime.AddSeconds(cooldown);
        GameFSM.gameData.SetTimeLeftToFreeVIPChest( timeTocheckChest );

        return registry;
    }

    void ChestClicked(ChestController _chest)
    {
        if (Tutorial.Instance.IsSomeTutorialActive())
        {
            return;
        }

		if (GameFSM.Instance.isSpectator)
		{
			return;
		}

        // A locked chest only shows a localized error, and nothing opens.
        if ( m_currentState == States.LOCKED )
        {
			string message = RebornLocalization.Get(OPEN_CHEST_TIME_ERROR_KEY);
			ErrorMessageManager.Instance.ShowError(message, true);
            return;
        }

        System.DateTime serverTime = TimeManager.Instance.GetServerTime();
        float timeLeft = 0f;
        // Even in the UNLOCKED state the stored time is checked again against server time before
        // opening, and a failed check returns without any message.
        bool openChest = GameFSM.gameData.TimeLeftToFreeVIPChest(serverTime, out timeLeft);
        if (openChest == false)
        {
            return;
        }

        if (GameFSM.gameData.GetImVIP())
        {
            _chest.Open();
        }
        else
        {
            // Non-VIPs are tracked as a VIP prompt, and the advert's answer arrives in
            // AdvertWindowClosed.
            EventTracker.Instance.UIInteraction("Become VIP clicked", "Daily Chest", "3DButton");
            CityHud.Instance.freeChestForVIPAdvertWindow.Open(AdvertWindowClosed);
        }
    }

    void AdvertWindowClosed( bool _yesButtonPressed )
    {
        if (_yesButtonPressed)
        {
            ShopManager.Instance.OpenShopWindows(ShopOpenModes.VIP, "Free Merchant Chest VIP");
        }
    }
    
    void ChestOpened( ChestController _chestController )
	{
        EventTracker.Instance.VIPChestOpened();
        StartCoroutine(DelayedChestOpened());
    }

    IEnumerator DelayedChestOpened()
    {
        // The 0.8-second wait separates the chest's opened event from reward generation and the
        // rewards window.
        yield return new WaitForSeconds(0.8f);

        // Create reward...
        RewardsRegistry rewards = GenerateRewardAndCollectChest();

        // Show Reward
        CityHud.Instance.OpenMerchantsRewardsWindow(rewards, m_chestPath);
        // The handler is attached after the window opens and removed when the window closes, so
        // each opening adds one subscription and removes it once.
        CityHud.Instance.merchantRewardsWindow.OnClose += MerchantRewardsWindowClosed;
    }

    void MerchantRewardsWindowClosed()
    {
        CityHud.Instance.merchantRewardsWindow.OnClose -= MerchantRewardsWindowClosed;
        // After a reward the stored time lies ahead of server time, so this normally returns the
        // chest to LOCKED with a fresh countdown.
        ChoosePropperState();
    }
}

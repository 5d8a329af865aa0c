/*
 * Runs the merchant chest opening sequence. Open hides other windows and the floating HUD layers,
 * moves chosen objects to the front canvas, and loads the chest through the helper. Taps on the
 * click area then drive a state machine: the first tap opens the chest, and later taps finish a
 * running reward animation, shake the chest to reveal the next reward, or speed up a pending
 * shake. When none are left, later taps fade out the chest and show all rewards together. The
 * chest's opened and shake events continue the flow, and Close restores the HUD and destroys the
 * chest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MerchantRewardsWindow : GFFWindow
{
    // =============================================================================================
    // Editor Exposed Vars
    // =============================================================================================  
    public RectTransform chestAnchor;
    public RectTransform rewardsWindowAnchor;
	public ChestRewardsWindow chestRewardsWindowPrefab;
	public GameObject touchToOpenMsg;
    public RebornButton areaToClickAndOpenChest;
    /// <summary>
    /// The helper loads and renders the chest and reports its ChestController through the
    /// Initialize callback; it also owns the raw image the chest is drawn into.
    /// </summary>
    public RewardsWindowLoadAndRenderChestHelper chestLoaderHelper;
    /// <summary>
    /// The label shows the remaining reward count; its parent object is what gets shown, hidden and
    /// scaled.
    /// </summary>
    public Text rewardsLeftLabel;

    ChestController chestControllerInstance;
    protected RewardsRegistry rewardsRegistry;
    ChestRewardsWindow chestRewardsWindowInstance;
	Coroutine enableTouchToOpenMsgCoroutine;
    Tween touchToopenMsgFadeTween;

    DateTime openRewardAnimationInterruptedDate;
    /// <summary>
    /// Elapsed seconds since the last interruption are compared against this value; elapsed time
    /// that is zero or more never falls below it.
    /// </summary>
    static readonly double MIN_TIME_BETWEEN_INTERRUPTION = -1d;

    /// <summary>
    /// This is true between asking the chest to shake and receiving its shake event, which is when
    /// the next reward is shown.
    /// </summary>
    bool waitingShake = false;
    /// <summary>
    /// This is set by a tap during a pending shake, so the next reward's animation is finished as
    /// soon as it appears.
    /// </summary>
    bool skipNextReward = false;
    /// <summary>
    /// This becomes true when the final show-all step starts, so later taps are ignored while the
    /// chest fades out.
    /// </summary>
    bool chestRewardWindowIsOpen = false;


    [SerializeField]
    List<Transform> m_objectsForFrontCanvas;

    Tween quantityCardTween = null;

	//==============================================================================================
	// Monobehaviour Methods
	// =============================================================================================
    protected override void Awake()
    {  
		base.Awake();
        // Background clicks must not close this window, because taps are used to advance the chest
        // opening.
        closeIfBackgroundIsClicked = false;
        chestRewardsWindowInstance = UnityEngine.Object.Instantiate(chestRewardsWindowPrefab);
        chestRewardsWindowInstance.transform.SetParent(rewardsWindowAnchor, false);
		chestRewardsWindowInstance.gameObject.SetActive(false);
        // The embedded rewards window joins the objects moved to the front canvas in Open and
        // returned in Close.
        m_objectsForFrontCanvas.Add(chestRewardsWindowInstance.transform);

    }

    protected override void OnEnable() 
    {
		base.OnEnable();
        areaToClickAndOpenChest.OnClickEvent += HandleBackgroundClicked;
        chestRewardsWindowInstance.OnClose += HandleOnClose;
    }

	protected override void OnDisable() 
	{
        base.OnDisable();
        areaToClickAndOpenChest.OnClickEvent -= HandleBackgroundClicked;
        // The chest controller only exists after the loader callback has run, so its events are
        // detached only when it was set.
        if (chestControllerInstance != null) {
            chestControllerInstance.OnChestOpened -= HandleOnChestOpened;
            chestControllerInstance.OnChestShake -= HandleOnChestShake;
        }
        if (chestRewardsWindowInstance != null) {
            chestRewardsWindowInstance.OnClose -= HandleOnClose;
        }
	}

    private void Update() 
    { 
        // While Space is held, the click handler runs twice per frame.
        if (Input.GetKey(KeyCode.Space))
        {
            HandleBackgroundClicked(null);
            HandleBackgroundClicked(null); 
        }
    }

    //==============================================================================================
    //	METHODS
    // =============================================================================================
    public void Open(RewardsRegistry _rewardsRegistry, string _chestPath)
    {  
        // Other windows, the building and obstacle selection buttons, and both floating HUD layers
        // are hidden while the chest is shown; Close sets the layers back to alpha 1.
        GFFWindow.CloseAll();
        CityHud.Instance.buildingSelectedButtons.Close();
        CityHud.Instance.obstacleSelectedButtons.Close();
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 0f;
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 0f;

        this.Open();
        this.rewardsRegistry = _rewardsRegistry;

        // The click area stays off until the chest has loaded. HandleBackgroundClicked
        // dereferences chestControllerInstance, which is only set in the callback below.
        areaToClickAndOpenChest.gameObject.SetActive(false);
        // The chest image is reset to fully opaque because the final show-all step fades it to
        // zero.
        chestLoaderHelper.renderTextureImageForChest.rawImg.Alpha(1f);

        ToggleQuantityText(false);
        chestRewardWindowIsOpen = false;
        CityHud.Instance.SetObjectsToCanvasFront(m_objectsForFrontCanvas.ToArray());

        // Everything in this callback waits for the chest to load. It enables the animator and
        // click area, subscribes to the chest's opened and shake events, and starts the prompt
        // fade. The fade loops forever, moving toward alpha 0.4 over one second and back. It then
        // shows the full reward count without animation.
        chestLoaderHelper.Initialize((ChestController _chestController) =>
        {
            this.chestControllerInstance = _chestController;
            this.chestControllerInstance.animationNotifier.gameObject.GetComponent<Animator>().enabled = true;
            this.areaToClickAndOpenChest.gameObject.SetActive(true);
            this.chestControllerInstance.OnChestOpened += HandleOnChestOpened;
            this.chestControllerInstance.OnChestShake += HandleOnChestShake;
            this.touchToOpenMsg.gameObject.SetActive(true);
            var canvasGroup = touchToOpenMsg.GetComponent<CanvasGroup>();
            touchToopenMsgFadeTween = canvasGroup.DOFade(0.4f, 1.0f).SetLoops(-1, LoopType.Yoyo);
            ToggleQuantityText(true);
            SetQuantityText(rewardsRegistry.GetTotalNumberOfRewards(), false);
         
        }, _chestPath);
    }

    public override void Close(bool _withAnimation = true)
    {
		base.Close(_withAnimation);
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 1f;
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 1f;
        CityHud.Instance.ReturnObjectsToOriginalCanvas(m_objectsForFrontCanvas.ToArray());
        // Closing before the chest finished loading leaves chestControllerInstance null.
        if (chestControllerInstance != null)
        {
            // The chest object is destroyed on every close, so each Open loads a fresh chest
            // through the helper.
            Destroy(chestControllerInstance.gameObject);
        }
        chestRewardsWindowInstance.Close();
        chestLoaderHelper.Close();
    }

	// =============================================================================================
	// Handlers
	// =============================================================================================
    void HandleBackgroundClicked(GameObject _sender)
    {
        // The first tap on a closed, idle chest opens it; HandleOnChestOpened continues when the
        // chest reports it has opened. Taps while it is opening fall through both branches and do
        // nothing.
        if (!chestControllerInstance.IsAlreadyOpen && !chestControllerInstance.IsOpening )
        {
            this.chestControllerInstance.Open();
			this.touchToOpenMsg.gameObject.SetActive(false);
        }
        else if (chestControllerInstance.IsAlreadyOpen && !chestControllerInstance.IsOpening)
        {
            // Min time until you can do the next interruption 
            if (SecondsSinceLastInterruption() < MIN_TIME_BETWEEN_INTERRUPTION)
            {
                return;
            }

            bool rewardAnimationRunning = chestRewardsWindowInstance.IsAnimationStillPlaying();
            bool rewardAnimationSpecial = chestRewardsWindowInstance.PlayingAnimationIsSpecial();

            // Do not skip reward animations if it's a special one 
            if (rewardAnimationRunning)
            {
                // A special reward animation is never cut short: the tap is ignored until it ends.
                if (rewardAnimationSpecial)
                {
                    return; 
                }
            }

            // If theres any reward animation running (on loop), send them to the loop finish animation
            if (rewardAnimationRunning) 
			{
				// A running ordinary animation is jumped to its finish, and the time is recorded
				// for the interruption check.
				chestRewardsWindowInstance.FinishCurrentAnimation();
                openRewardAnimationInterruptedDate = DateTime.UtcNow;
            }
            // If theres no animation running, and we have no waiting for a shake, get the next reward or finish and show all.
			else if (rewardAnimationRunning == false && waitingShake == false) 
			{
                // If is the last animation running (we are waiting for the finish animation), skip
                if (chestRewardWindowIsOpen)
                {
                    return;
                }

                int rewardsToOpen = chestRewardsWindowInstance.GetRewardsLeftToOpen();
                touchToOpenMsg.gameObject.SetActive(false);
                // With rewards left, the last shown reward is hidden and the chest shakes. The
                // next reward is revealed only when the shake event calls HandleOnChestShake.
                if (rewardsToOpen > 0)
                {
                    chestRewardsWindowInstance.HideLastReward();
                    this.chestControllerInstance.Shake();
                    waitingShake = true;
                }  
                else
				{ 
					// With no rewards left, the single rewards are cleared and the click area and
					// count are hidden. The chest image then fades out over 0.35 seconds after a
					// 0.3-second delay, and the full list is shown when the fade ends.
					this.chestRewardsWindowInstance.ClearAllRewards();
                    areaToClickAndOpenChest.gameObject.SetActive(false);
                    ToggleQuantityText(false);
                    if(enableTouchToOpenMsgCoroutine != null) { StopCoroutine(enableTouchToOpenMsgCoroutine); }

                    chestLoaderHelper.renderTextureImageForChest.rawImg.DOFade(0f, 0.35f).SetDelay(0.3f).OnComplete(()=>{
                        chestRewardsWindowInstance.OpenAndShowAll(rewardsRegistry, this.GetType().ToString(), 0.4f, true);
                    });
                    chestRewardWindowIsOpen = true;
                }
			}
            // If there's a waiting shake, skip opening the reward and shake faster it
			else if (rewardAnimationRunning == false && waitingShake == true)
			{
				// A first tap during a pending shake speeds the shake to 10 and marks the next
				// reward to be skipped. A second tap does not wait for the shake event and calls
				// the shake handler directly.
				if (skipNextReward)
				{
					HandleOnChestShake(chestControllerInstance);
				}
				else
				{
					this.chestControllerInstance.Animator.SetFloat("ShakeSpeed", 10f);
					skipNextReward = true;
				}
			}			            
        }
    }
	
	void HandleOnChestOpened(ChestController _chest)
	{
		// Any pending prompt coroutine is stopped first, so only one delayed prompt is ever
		// scheduled.
		if (enableTouchToOpenMsgCoroutine != null) { StopCoroutine(enableTouchToOpenMsgCoroutine); }
        this.chestRewardsWindowInstance.OpenOneByOne(rewardsRegistry, GetType().ToString());
        // The count is updated with the value the rewards window returns for
        // GetRewardsLeftToOpen(true), with the pulse animation.
        SetQuantityText(this.chestRewardsWindowInstance.GetRewardsLeftToOpen(true), true);
		// The prompt reappears after the prefab's appear and move times plus half a second. For
		// example, 0.3 + 0.4 + 0.5 gives 1.2 seconds.
		float delay = this.chestRewardsWindowPrefab.quickAppearTime + this.chestRewardsWindowPrefab.oneByOneMoveTime + 0.5f;
		enableTouchToOpenMsgCoroutine = StartCoroutine(DelayedEnableTouchToOpenMsg(delay));
    }
	
	void HandleOnChestShake(ChestController _chest)
	{
		// The pending shake is cleared and the shake speed reset to 1, undoing any speed-up from a
		// tap during the shake.
		waitingShake = false;
		this.chestControllerInstance.Animator.SetFloat("ShakeSpeed", 1f);
		if (enableTouchToOpenMsgCoroutine != null) { StopCoroutine(enableTouchToOpenMsgCoroutine); }

        // Despite its name, this first holds the number of rewards still to open; nothing is shown
        // when it is zero.
        int rewardsOpened = this.chestRewardsWindowInstance.GetRewardsLeftToOpen();

        if (rewardsOpened > 0)
        {
            rewardsOpened = this.chestRewardsWindowInstance.ShowNextReward();
            float delay = this.chestRewardsWindowPrefab.quickAppearTime + this.chestRewardsWindowPrefab.oneByOneMoveTime + 0.5f;
            enableTouchToOpenMsgCoroutine = StartCoroutine(DelayedEnableTouchToOpenMsg(delay));
            SetQuantityText(this.chestRewardsWindowInstance.GetRewardsLeftToOpen(true), true);
			// When a tap asked to skip, the newly shown reward's animation is finished at once
			// unless it is special. The flag is cleared either way.
			if (skipNextReward)
			{
				bool rewardAnimationIsSpecial = this.chestRewardsWindowInstance.PlayingAnimationIsSpecial();
				if (rewardAnimationIsSpecial == false)
				{
					this.chestRewardsWindowInstance.FinishCurrentAnimation();
				}
				skipNextReward = false;
			}
        }
    }

    IEnumerator DelayedEnableTouchToOpenMsg(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        // Restart plays the looping prompt fade from its beginning each time the prompt is shown
        // again.
        touchToopenMsgFadeTween.Restart();
        this.touchToOpenMsg.gameObject.SetActive(true);
    }

    void HandleOnClose()
    {
        Close();
    }

    double SecondsSinceLastInterruption()
    {
        return (DateTime.UtcNow - this.openRewardAnimationInterruptedDate).TotalSeconds;
    }

    void SetQuantityText(int _quantity, bool _withAnimation)
    {
        // A count of zero hides the badge instead of showing "x0".
        if(_quantity == 0) {
            ToggleQuantityText(false);
            return;
        }
        // A running pulse is completed first, so its pending text change is applied before a new
        // pulse starts.
        if (quantityCardTween != null) { quantityCardTween.Complete(false); }

        if (_withAnimation)
        {

            // The badge's parent scales to 0.75 over 0.1 seconds and back, as two yoyo loops. The
            // text is set at each step completion, so the new count first appears at the smallest
            // scale.
            quantityCardTween = rewardsLeftLabel.transform.parent.DOScale(0.75f, 0.1f).SetLoops(2, LoopType.Yoyo).OnStart(() => { });
            quantityCardTween.OnStepComplete(() => {
                rewardsLeftLabel.text = string.Format("x{0}", _quantity);
            });
        } else {
            rewardsLeftLabel.text = string.Format("x{0}", _quantity);
        }
    }

    void ToggleQuantityText(bool _toggle)
    {
        rewardsLeftLabel.transform.parent.gameObject.SetActive(_toggle);
    }

}

/*
 * Shows the rewards of a RewardsRegistry as cards and lets the player claim them or put them off.
 * Both open paths run CommonOpen. InstantiateRewardsInfo then builds one card for each reward,
 * using the prefab for its reward type, and places the cards hidden in the scroll content.
 * OpenAndShowAll reveals every card on one DOTween sequence. OpenOneByOne leaves pacing to the
 * caller through ShowNextReward, IsAnimationStillPlaying and FinishCurrentAnimation, and then
 * TryToClaim. showedRewardIndex is the shared cursor into rewardsList, and Close destroys all
 * cards before raising OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChestRewardsWindow : MonoBehaviour
{
    #region Serialized fields
    public AudioClip appearClip;
    public AudioClip movingClip;

    public RebornButton claimBtn;
    public RebornButton notNowBtn;

    [Space(10)]
    public ScrollRect scroll;

    /// <summary>
    /// Card prefabs chosen by the exact runtime type of each reward; statueRewardInfo serves both
    /// StatueSO and GroupUnlockStatueSO.
    /// </summary>
    public ChestRewardInfo resourceRewardInfo;
    public ChestRewardInfo orbRewardInfo;
    public ChestRewardInfo equipableRewardInfo;
    public ChestRewardInfo statueRewardInfo;
    public ChestRewardInfo consumableRewardInfo;
	public ChestRewardInfo tintRewardInfo;

    /// <summary>
    /// In one-by-one mode each card is moved here, centred, and animated in from below.
    /// </summary>
    public RectTransform oneByOneCardSpawnPoint;

    /// <summary>
    /// A prefab; Awake creates one hidden child instance that TryToClaim reuses.
    /// </summary>
    public ApplyRewardsErrorsWindow errorsWindow;
    #endregion Serialized fields

    #region Fields
    /// <summary>
    /// The reveal sequence. OpenAndShowAll builds one with this window as its id for all cards, and
    /// each ShowNextReward call replaces it with a new one for that card.
    /// </summary>
    protected Sequence currentSequence;
    /// <summary>
    /// Holds the sequence started by HideLastReward, kept separate so a hide can run after the
    /// reveal has been completed.
    /// </summary>
    protected Sequence canvasGroupSequence;

    protected RewardsRegistry rewardsRegistry;

    [Tooltip("If false, you must call TryToClaim manually from other script-")]
    [Space(10f)]
    public bool showClaimButtons = true;
    [Space(10f)]
    public float initialAppearDelay = 0.5f;
    /// <summary>
    /// Seconds. quickAppearTime is also the fade length in HideLastReward and in the non-flip
    /// one-by-one reveal.
    /// </summary>
    public float quickAppearTime = 1.5f;
    public float oneByOneMoveTime = 1f;
    public float timeBetweenRewards = .5f;

    ApplyRewardsErrorsWindow errorsWindowInstance;

    /// <summary>
    /// Blocks a second TryToClaim while the errors window is open; each path clears it before
    /// claiming or closing.
    /// </summary>
    bool claiming;
    /// <summary>
    /// True from building a special card's sequence until its first flip completes; read by
    /// PlayingAnimationIsSpecial.
    /// </summary>
    bool currentAnimationIsSpecial;
    /// <summary>
    /// Cleared by ShowNextReward and set by FinishCurrentAnimation; when set, the flip completion
    /// plays no particles.
    /// </summary>
    bool animationSkipped;

    /// <summary>
    /// Number of cards revealed so far, which is also the index of the next card to reveal.
    /// </summary>
    int showedRewardIndex;
    private string openFrom = string.Empty;

    /// <summary>
    /// Cards in registry order; positions match showedRewardIndex.
    /// </summary>
    List<ChestRewardInfo> rewardsList = new List<ChestRewardInfo>();
    #endregion Fields

    #region Events
    public delegate void OnCloseHandler();
    public event ChestRewardsWindow.OnCloseHandler OnClose;
    #endregion Events

    #region MonoBehaviour methods
    private void Awake()
    {
        // The errors window becomes a child of this window and stays hidden until TryToClaim opens
        // it; the window itself starts closed until CommonOpen activates it.
        errorsWindowInstance = Instantiate(errorsWindow);
        errorsWindowInstance.gameObject.SetActive(false);

        gameObject.SetActive(false);

        errorsWindowInstance.transform.SetParent(transform, false);
    }

    protected void OnEnable()
    {
        // The handlers are attached only while the window is active, so deactivating it in Close
        // also detaches them.
        claimBtn.OnClickEvent += TryToClaimNowButton;
        notNowBtn.OnClickEvent += NotNowClickEvent;
    }

    protected void OnDisable()
    {
        claimBtn.OnClickEvent -= TryToClaimNowButton;
        notNowBtn.OnClickEvent -= NotNowClickEvent;
    }
    #endregion MonoBehaviour methods

    public bool IsOpen() { return gameObject.activeSelf; }

    #region Opening / Closing
    /// <summary>
    /// Shared opening steps: activate, hide the piggy bank button, push GFFUIFloat.NextClick 0.25
    /// seconds past the current unscaled time, store the registry and source, reset the cursor and
    /// scroll to the bottom-left corner.
    /// </summary>
    private void CommonOpen(RewardsRegistry _rewardsRegistry, string _from)
    {
        gameObject.SetActive(true);

		if (CityHud.Instance != null)
		{
			CityHud.Instance.TogglePiggyBankButton(false);
		}

		GFFUIFloat.NextClick = Time.unscaledTime + .25f;

        openFrom = _from;
        rewardsRegistry = _rewardsRegistry;

        showedRewardIndex = 0;

        int totalRewards = _rewardsRegistry.GetTotalNumberOfRewards(true);

        scroll.normalizedPosition = Vector2.zero;
    }

    public virtual void OpenAndShowAll(RewardsRegistry _rewardsRegistry, string _from, float _delay = 0.4f, bool _quick = true)
    {
        CommonOpen(_rewardsRegistry, _from);

        // Tagged with this window as its id.
        currentSequence = DOTween.Sequence().SetId(this);

        if (!showClaimButtons)
        {
            claimBtn.gameObject.SetActive(false);
            notNowBtn.gameObject.SetActive(false);
        }
        else
        {
            claimBtn.gameObject.SetActive(true);
            notNowBtn.gameObject.SetActive(true);
        }

        //reservar los espacios de equipaciones y consumibles al instanciar
        EquipableReward.ToggleReserveSpaceWhenCanApplyReward(true);
        ConsumableReward.ToggleReserveSpaceWhenCanApplyReward(true);

        // Cards are built with error checks on, so rewards that cannot be applied are shown in
        // black and white.
        InstantiateRewardsInfo(_rewardsRegistry, true);

        // Turned off right after building, so later checks such as the one in TryToClaim run
        // without reservation.
        EquipableReward.ToggleReserveSpaceWhenCanApplyReward(false);
        ConsumableReward.ToggleReserveSpaceWhenCanApplyReward(false);

        QuickShowRewards(_delay, _quick);
    }

    /// <summary>
    /// Builds the cards without error checks and reveals the first one; returns how many cards are
    /// still hidden.
    /// </summary>
    public virtual int OpenOneByOne(RewardsRegistry _rewardsRegistry, string _from)
    {
        CommonOpen(_rewardsRegistry, _from);

        claimBtn.gameObject.SetActive(false);
        notNowBtn.gameObject.SetActive(false);

        InstantiateRewardsInfo(_rewardsRegistry, false);

        return ShowNextReward();
    }

    /// <summary>
    /// Deactivating before clearing also detaches the button handlers; OnClose fires last, after
    /// all cards are destroyed.
    /// </summary>
    public void Close()
    {
        if (CityHud.Instance != null)
		{
			CityHud.Instance.TogglePiggyBankButton(true);
		}

		gameObject.SetActive(false);

        ClearAllRewards();

        if (OnClose != null)
            OnClose();
    }
    #endregion Opening / Closing

    #region Show Rewards Animation
    /// <summary>
    /// Example: three cards, a 0.4 delay and timeBetweenRewards 0.5 reveal at 0.4, 0.9 and 1.4
    /// seconds, and the sequence ends at 1.9. The cursor jumps straight to the end, so
    /// ShowNextReward and GetRewardsLeftToOpen then report nothing left.
    /// </summary>
    private void QuickShowRewards(float _initialDelay, bool _quick)
    {
        currentSequence.AppendInterval(_initialDelay);

        for (int i = 0; i < rewardsList.Count; i++)
        {
            ChestRewardInfo reward = rewardsList[i];
            if (_quick)
            {
                DoQuickRewardAnim(i, reward);
            }
            else
            {
                DoQuickRewardAnimWithTurn(i, reward);
            }
        }

        showedRewardIndex = rewardsList.Count;
    }

    /// <summary>
    /// Animates the most recently revealed card away and does nothing when none has been shown.
    /// Pending sequences are completed first so the card is in its final revealed state before the
    /// exit starts.
    /// </summary>
    public void HideLastReward()
    {
        int indexToHide = showedRewardIndex - 1;


        if (indexToHide < 0)
            return;

        ChestRewardInfo rewardToHide = rewardsList[indexToHide];
        var rewardCanvasGroup = rewardToHide.GetComponent<CanvasGroup>();
        

        currentSequence?.Complete(true);
        canvasGroupSequence?.Complete(true);
        
        // Over quickAppearTime the card fades out, rises 300 units and tilts 30 degrees (-30 for
        // odd indices), and it is deactivated when the fade ends.
        var fadeOut = rewardCanvasGroup.DOFade(0, quickAppearTime).OnComplete(() =>
        {
            rewardToHide.gameObject.SetActive(false);
        });

        var moveOut = rewardCanvasGroup.transform.DOLocalMove(rewardCanvasGroup.transform.localPosition + Vector3.up * 300f,
            quickAppearTime);

        float rotate = (indexToHide % 2 != 0) ? -30 : 30;
        var rotateOut = rewardCanvasGroup.transform.DORotate(Vector3.forward * rotate, quickAppearTime, RotateMode.LocalAxisAdd);

        canvasGroupSequence = DOTween.Sequence();
        canvasGroupSequence.Append(fadeOut);
        canvasGroupSequence.Join(moveOut);
        canvasGroupSequence.Join(rotateOut);

        canvasGroupSequence.Play();
    }

	/// <summary>
	/// Example with three cards: the calls return 2, 1 and 0, and a fourth call shows nothing and
	/// also returns 0.
	/// </summary>
	public int ShowNextReward()
    {
        int countLeft = 0;

        animationSkipped = false;
        
        if (showedRewardIndex < rewardsList.Count)
        {
            ChestRewardInfo reward = rewardsList[showedRewardIndex];
            DoShowOneRewardAnim(showedRewardIndex, reward);

            showedRewardIndex++;
            countLeft = rewardsList.Count - showedRewardIndex;
        }
        
        return countLeft;
    }
    #endregion Show Rewards Animation

    #region Tween methods
    /// <summary>
    /// The card becomes active at once with its back image showing and is revealed when the
    /// callback runs. Only cards with an appear animation play the rarity sound and particles, and
    /// the generic appear sound is not played.
    /// </summary>
    private void DoQuickRewardAnim(int _index, ChestRewardInfo _reward)
    {
        _reward.gameObject.SetActive(true);

        currentSequence.AppendCallback(() =>
        {
            _reward.Refresh();
            if (_reward.HasAppearAnimation())
                _reward.AppearEndsFxs(true, false, true);

            _reward.HideElements(false);
            _reward.border.enabled = true;
            _reward.backImage.gameObject.SetActive(false);
        });

        currentSequence.AppendInterval(timeBetweenRewards);
    }

    /// <summary>
    /// Cards with an appear animation turn 270 degrees on y in 0.2 seconds, which leaves them
    /// edge-on. The face is swapped at that point, then they turn back to 0 in another 0.2 seconds.
    /// Other cards swap faces instantly with only the appear sound.
    /// </summary>
    private void DoQuickRewardAnimWithTurn(int _index, ChestRewardInfo _reward)
    {
        _reward.gameObject.SetActive(true);

        if (_reward.HasAppearAnimation())
        {
            var flip1 = _reward.transform.DORotate(Vector3.up * 270, .2f).OnStart(() =>
            {
                _reward.Refresh();
            }).OnComplete(() =>
            {
                _reward.AppearEndsFxs(true, true, true);
                _reward.HideElements(false);
                _reward.border.enabled = true;
                _reward.backImage.gameObject.SetActive(false);
            });

            var flip2 = _reward.transform.DORotate(Vector3.zero, .2f);

            currentSequence.Append(flip1);
            currentSequence.Append(flip2);
        }
        else
        {
            currentSequence.AppendCallback(() =>
            {
                _reward.Refresh();
                _reward.AppearEndsFxs(false, true, true);

                _reward.HideElements(false);
                _reward.border.enabled = true;
                _reward.backImage.gameObject.SetActive(false);
            });
        }

        currentSequence.AppendInterval(timeBetweenRewards);
    }

    /// <summary>
    /// Each call starts a fresh sequence for this card. The From tweens move the card to its spawn
    /// point from 200 units below, half scale and a 30 degree tilt, all over oneByOneMoveTime.
    /// </summary>
    private void DoShowOneRewardAnim(int _index, ChestRewardInfo _reward)
    {
        currentSequence = DOTween.Sequence();

        _reward.gameObject.SetActive(true);
        _reward.transform.SetParent(oneByOneCardSpawnPoint, false);
        _reward.transform.localPosition = Vector2.zero;

        Vector3 originalRewardScale = _reward.transform.localScale;

        var moveAnim = _reward.transform.DOLocalMove(_reward.transform.localPosition + Vector3.down * 200, oneByOneMoveTime)
                .From()
                .SetEase(Ease.OutQuint)
                .OnComplete(() =>
                {
                    _reward.Refresh();
                });
        var scaleAnim = _reward.transform.DOScale(.5f, oneByOneMoveTime)
                .From()
                .SetEase(Ease.OutQuint);

        var rotationAnim = _reward.transform.DORotate(Vector3.forward * 30, oneByOneMoveTime, RotateMode.LocalAxisAdd).From();

        var canvasGroup = _reward.backImage.GetComponent<CanvasGroup>();

        currentSequence.Append(moveAnim);
        currentSequence.Join(scaleAnim);
        currentSequence.Join(rotationAnim);

        // The flip reveal plays both sounds, and particles unless the sequence was skipped.
        // Without an appear animation, the back image fades over quickAppearTime and only the
        // appear sound plays, with no particles.
        if (_reward.HasAppearAnimation())
        {
            //si tiene espera (animacion especial previa + S.I.A.)
            if (_reward.IsSpecial())
            {
                currentAnimationIsSpecial = true;
                float length = _reward.GetSpecialAnimationLength();

                currentSequence.AppendCallback(() =>
                {
                    _reward.SpecialAnimation();
                });
                // Delays the flip until the special animation clip has finished; the delay is zero
                // when the card has no Animation.
                currentSequence.AppendInterval(length);
            }

            var flip1 = _reward.transform.DORotate(Vector3.up * 270, .2f).OnComplete(() =>
            {
                _reward.HideElements(false);
                _reward.border.enabled = true;

                _reward.AppearEndsFxs(true, true, !animationSkipped);
                _reward.backImage.gameObject.SetActive(false);
                currentAnimationIsSpecial = false;
            });
            var flip2 = _reward.transform.DORotate(Vector3.zero, .2f);

            currentSequence.Append(flip1);
            currentSequence.Append(flip2);
        }
        else
        {
            // The back image alpha is reset to 1 so the fade always starts fully opaque.
            canvasGroup.alpha = 1;
            var fadeOut = canvasGroup.DOFade(0, quickAppearTime).OnStart(() =>
            {
                _reward.HideElements(false);
                _reward.border.enabled = true;
            }).OnComplete(() =>
            {
                _reward.backImage.gameObject.SetActive(false);
                _reward.AppearEndsFxs(false, true, false);
            });

            currentSequence.Append(fadeOut);
        }
    }

    public bool IsAnimationStillPlaying()
    {
        return currentSequence != null && currentSequence.IsPlaying();
    }

    /// <summary>
    /// Completing with callbacks runs every pending reveal step, so the card still ends face up;
    /// the skip flag only suppresses its particles.
    /// </summary>
    public void FinishCurrentAnimation()
    {
        if (IsAnimationStillPlaying())
        {
            animationSkipped = true;
            currentSequence.Complete(true);
            currentSequence = null;
        }
    }

    public bool PlayingAnimationIsSpecial()
    {
        return IsAnimationStillPlaying() && currentAnimationIsSpecial;
    }
    #endregion Tween methods

    #region Rewards methods
    /// <summary>
    /// Stops both sequences before destroying the cards, so no queued callback runs on a destroyed
    /// card.
    /// </summary>
    public void ClearAllRewards()
    {
        currentSequence.Kill();
        currentSequence = null;

        canvasGroupSequence.Kill();
        canvasGroupSequence = null;

        foreach (ChestRewardInfo rewardInfo in rewardsList)
            Destroy(rewardInfo.gameObject);

        rewardsList.Clear();
    }

    private void InstantiateRewardsInfo(RewardsRegistry _rewardsRegistry, bool _checkForErrors)
    {
		// Cards are named with the registry position i, so a reward whose type has no prefab
		// leaves a gap in the numbering.
		List<RewardCollection> allRewardsInOrder = _rewardsRegistry.GetAllRewardsInOrder();

		for (int i = 0; i < allRewardsInOrder.Count; i++)
        {
			RewardCollection reward = allRewardsInOrder[i];

            ChestRewardInfo rewardInfo = null;
            // GetType compares exact runtime types, so a subclass of a listed reward type gets no
            // card.
            if (reward.rewardType.GetType() == typeof(ResourceReward))
                rewardInfo = resourceRewardInfo;
            else if (reward.rewardType.GetType() == typeof(OrbReward))
                rewardInfo = orbRewardInfo;
            else if (reward.rewardType.GetType() == typeof(EquipableReward))
                rewardInfo = equipableRewardInfo;
            else if (reward.rewardType.GetType() == typeof(StatueSO))
                rewardInfo = statueRewardInfo;
            else if (reward.rewardType.GetType() == typeof(ConsumableReward))
                rewardInfo = consumableRewardInfo;
			else if (reward.rewardType.GetType() == typeof(TintReward))
				rewardInfo = tintRewardInfo;
            else if (reward.rewardType.GetType() == typeof(GroupUnlockStatueSO))
                rewardInfo = statueRewardInfo;

            if (rewardInfo != null)
                SetupBasedOnRewardType(reward, rewardInfo, i, _checkForErrors);
        }

        //si el elemento ocupa mas ancho que el content, pongo el rect para que comience a la izquierda del content
        LayoutRebuilder.ForceRebuildLayoutImmediate(scroll.content);
        RectTransform scrollRt = scroll.GetComponent<RectTransform>();
        // Content wider than the scroll view is anchored and pivoted on its left edge so it starts
        // at the left and can scroll; otherwise it is centred.
        if (scrollRt.rect.width < scroll.content.rect.width)
        {
            scroll.content.anchorMax = new Vector2(0f, .5f);
            scroll.content.anchorMin = new Vector2(0f, .5f);
            scroll.content.pivot = new Vector2(0f, .5f);
        }
        else
        {
            scroll.content.anchorMax = new Vector2(.5f, .5f);
            scroll.content.anchorMin = new Vector2(.5f, .5f);
            scroll.content.pivot = new Vector2(.5f, .5f);
        }

        //Oculto todos los rewards para mostrarlos de uno en uno.
        rewardsList.ForEach(x => x.gameObject.SetActive(false));
    }

    private void SetupBasedOnRewardType(RewardCollection _reward, ChestRewardInfo _infoPrefab, int _index, bool _checkForErrors)
    {
        // The card takes the content's layer so it renders with the scroll content. Its thumbnail
        // is not built here, but on the first Refresh during the reveal.
        ChestRewardInfo info = Instantiate(_infoPrefab);
        var parentTransform = scroll.content;
        info.transform.SetParent(parentTransform, false);
        info.gameObject.name = $"{_index} - {_reward.ToString()}";
        info.transform.MoveToLayer(parentTransform.gameObject.layer);

        info.Initialize(_reward, false, _checkForErrors);

        rewardsList.Add(info);
    }

    /// <summary>
    /// When the argument is false and errors exist, the rewards are stored as pending instead of
    /// claimed.
    /// </summary>
    public void TryToClaim(bool _cantClaimShowWindow = true)
    {
        if (claiming)
            return;
        claiming = true;

        // A null result means no errors, and the rewards are claimed and the window closed at
        // once.
        string[] errors = rewardsRegistry.CheckApplyRewardErrors();

        if (errors != null)
        {
            if (_cantClaimShowWindow)
            {
                // The callback's flag is true when the player chooses to claim anyway; otherwise
                // the rewards go to pending and the window closes.
                errorsWindowInstance.Open(errors, (_claimAnyway) =>
                {
                    if (_claimAnyway)
                    {
                        claiming = false;
                        Claim();
                        Close();
                    }
                    else
                    {
                        claiming = false;
                        NotNowClickEvent(notNowBtn.gameObject);
                    }
                });
            }
            else
            {
                claiming = false;
                NotNowClickEvent(notNowBtn.gameObject);
            }
        }
        else
        {
            claiming = false;
            Claim();
            Close();
        }
    }

    private void TryToClaimNowButton(GameObject _source)
    {
        // Jumps the reveal to its end without firing its callbacks.
        currentSequence?.Complete(false);
        TryToClaim(true);
    }

    private void NotNowClickEvent(GameObject _source)
    {
        currentSequence?.Complete(false);
        rewardsRegistry.StoreInPendingRewards();
        Close();
    }

    private void Claim()
    {
        // Claims every reward, then removes the registry from game data when it is stored there,
        // and saves the game.
        rewardsRegistry.TryToClaimAllRewards(openFrom,true, scroll.transform);

        bool alreadyStored = GameFSM.gameData.IsRewardRegistryAlreadyStored(rewardsRegistry);

        if (alreadyStored)
            GameFSM.gameData.RemoveRewardsReigstry(rewardsRegistry);

        SaveGameManager.Instance.SaveGame();
    }

    /***
	 * Si includeQuantities = true, las recompensas que tengan un quantity > 1
	 * suman su quantity en vez de 1
	 */
	public int GetRewardsLeftToOpen(bool _includeQuantities = false)
    {
        int rewardsLeft = 0;

        if (!_includeQuantities)
        {
            rewardsLeft = rewardsList.Count - showedRewardIndex;
        }
        else
        {
            // For each card not yet revealed, adds what GetNumberOfRewards returns for its reward
            // type. Example: two hidden cards returning 3 and 1 give 4, while the count without
            // quantities is 2.
            for (int i = showedRewardIndex; i < rewardsList.Count; i++)
            {
                RewardSO reward = rewardsList[i].Reward.rewardType;
                rewardsLeft += rewardsRegistry.GetNumberOfRewards(reward);
            }
        }

        return rewardsLeft;
    }
    #endregion Rewards methods
}

/*
 * Runs the window for a spin-wheel minigame. On open it hides the city HUD, locks the camera on
 * the wheel, finds the scene's minigame FSM and character controller, and builds the row of
 * upcoming round markers. Handlers subscribed in OnEnable react to FSM and round-marker events:
 * they toggle the buttons, add each collected reward to a list, refresh the round markers and
 * offer a paid retry after a dead result. Paying for a spin and finishing each reward's fly-in
 * animation both call GoToNextRound on the FSM. Collecting, exiting and a confirmed give-up all
 * end in FinishMinigame, which resets the FSM, destroys the generated UI and closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class SeasonEventSpinWindow : GFFWindow
{
    /// <summary>
    /// Only a default, since Open replaces it with the live event's spin cost before the start
    /// button is built.
    /// </summary>
    public int spinCost = 2;
    /// <summary>
    /// Retry prices indexed by how many retries were already bought, clamped to the last entry.
    /// With these values retries 0 to 3 cost 30, 50, 75 and 100, and every later retry costs 100.
    /// </summary>
    public int[] retryCosts = { 30,50,75,100};
    /// <summary>
    /// Open replaces whatever is assigned here with the first SpinMinigameFsm found in the scene.
    /// </summary>
    public SpinMinigameFsm spinMinigameFsm;
    public Transform rewardsContent;
    /// <summary>
    /// Cloned once per collected reward. Its world position is also where the reward image flies to
    /// in MoveRewardImageCoroutine.
    /// </summary>
    public SpinRewardsComponent spinRewardTemplate;
    public Transform roundsContent;
    /// <summary>
    /// Template cloned for each normal round, while specialRoundsComponent is one scene object
    /// reused for the next special round.
    /// </summary>
    public SpinRoundComponent spinRoundComponent;
    public SpinRoundComponent specialRoundsComponent;
    public ParticleSystem specialRoundFinishedParticle;
    public AudioClip confettiSound;

    public Text specialRoundNumber;
    public Text specialSuperRoundNumber;
    public GFFMultiResourceButton startSpinButton;
    public Text spinCostTextX;
    public RebornButton collectButton;
    public GFFBuyHardButton retryButton;
    public RebornButton finishButton;
    public GameObject tutorialHand;
    public Image selectedRewardImage;
    public YesNoWindow miniGameYesNoWindow;
    public AudioClip rewardAnimationClip;
    const string SEASON_SPIN_NOT_RESOURCES_ERROR_TICKET = "SEASON_SPIN_NOT_RESOURCES_ERROR_TICKET";    
    const string SEASON_SPIN_NOT_CONTINUE_TITLE = "SEASON_SPIN_NOT_CONTINUE_TITLE";
    const string SEASON_SPIN_NOT_CONTINUE_DESCRIPTION = "SEASON_SPIN_NOT_CONTINUE_DESCRIPTION";
    /// <summary>
    /// Looked up in Open and may be null, so Close and FinishMinigame check it before use.
    /// </summary>
    SpinCharacterController spinCharacterController;

    /// <summary>
    /// Both lists are recreated on every Open and hold the instantiated objects that the two clean
    /// methods destroy.
    /// </summary>
    private List<SpinRoundComponent> roundsComponentList;
    private List<SpinRewardsComponent> rewardsComponentList;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Most of these are static events, so the matching removals in OnDisable stop a disabled
        // window from still handling them.
        SpinMinigameFsm.OnRewardCollected += AddRewardToList;
        SpinMinigameFsm.OnDeadCollected += SpinMinigameFsm_OnDeadCollected;
        SpinMinigameFsm.OnSpinStartRunning += SpinMinigameFsm_OnSpinStartRunning;
        SpinMinigameFsm.OnNewRoundGenerated += SetNextRound;
        SpinMinigameFsm.SpinMinigameFsmIdleState.OnInactiveTimeReached += SpinMinigameFsm_SpinMinigameFsmIdleState_OnInactiveTimeReached;
        SpinMinigameFsm.OnMiniGameFinished += SpinMinigameFsm_OnMiniGameFinished;
        SpinRoundComponent.OnTweenFinished += SpinRoundComponent_OnTweenFinished;
        collectButton.OnClickEvent += CollectRewards;
        finishButton.OnClickEvent += ResetMinigame;
        closeButton.OnClickEvent += ExitMiniGame;

    }


    protected override void OnDisable()
    {
        base.OnDisable();
        SpinMinigameFsm.OnRewardCollected -= AddRewardToList;
        SpinMinigameFsm.OnSpinStartRunning -= SpinMinigameFsm_OnSpinStartRunning;
        SpinMinigameFsm.OnDeadCollected -= SpinMinigameFsm_OnDeadCollected;
        SpinMinigameFsm.OnNewRoundGenerated -= SetNextRound;
        SpinMinigameFsm.SpinMinigameFsmIdleState.OnInactiveTimeReached -= SpinMinigameFsm_SpinMinigameFsmIdleState_OnInactiveTimeReached;
        SpinMinigameFsm.OnMiniGameFinished -= SpinMinigameFsm_OnMiniGameFinished;
        SpinRoundComponent.OnTweenFinished -= SpinRoundComponent_OnTweenFinished;
        finishButton.OnClickEvent -= ResetMinigame;
        closeButton.OnClickEvent -= ExitMiniGame;
        collectButton.OnClickEvent -= CollectRewards;
    }

    public override void Open()
    {
        CityHud.Instance.TogglePiggyBankButton(false);
        CityHud.Instance.HideCityHud(false);
        CityHud.Instance.HideFloatingBack(false);
        CityHud.Instance.HideFloatingFront(false);
        // This must come before ConfigureStartSpinButton below, which builds the price and the
        // text colour from spinCost.
        spinCost = LiveEventManager.Instance.GetCarnivalSpinCost();
        var ticketResourceType = LiveEventManager.Instance.GetResourceTypeForCarnivalResource(CarnivalResources.Ticket);
        var normalKeyResourceType = LiveEventManager.Instance.GetResourceTypeForCarnivalResource(CarnivalResources.NormalKey);
        var specialKeyResourceType = LiveEventManager.Instance.GetResourceTypeForCarnivalResource(CarnivalResources.SpecialKey);
        CityHud.Instance.EnableSpecificResources(normalKeyResourceType, specialKeyResourceType, ticketResourceType);
        // Player camera control stays off while the camera sits at the spin position, and Close
        // turns it back on.
        Camera.main.GetComponent<RTSCamera>().enabled = false;
        Camera.main.GetComponent<CameraBehaviour>().MoveToSpinPosition();
        roundsComponentList = new List<SpinRoundComponent>();
        rewardsComponentList = new List<SpinRewardsComponent>();
        collectButton.interactable = false;
        closeButton.gameObject.SetActive(true);
        closeButton.interactable = true;
        ConfigureStartSpinButton();
        // Reports the current theme and how many tickets the player holds when the window opens.
        EventTracker.Instance.RouletteEvent(LiveEventManager.Instance.GetCanivalTheme().ToString(), GFFResourcesManager.Instance.GetResource(ticketResourceType));
        base.Open();

        // The scene lookups run after base.Open, and ConfigureRoundsComponent needs the FSM, so it
        // only runs when one was found.
        spinMinigameFsm = (SpinMinigameFsm)FindObjectOfType(typeof(SpinMinigameFsm));
        spinCharacterController = (SpinCharacterController)FindObjectOfType(typeof(SpinCharacterController));

        // The city state machine stays in its minigame state until Close returns it to idle.
        CityManager.Instance.Fsm.ChangeState(CityManager.Instance.minigameState);
        if (spinMinigameFsm != null)
        {
            spinMinigameFsm.Init();
            ConfigureRoundsComponent();
        }
        if (spinCharacterController != null)
        {
            spinCharacterController.Init();
        }

    }

    public override void Close(bool _withAnimation = true)
    {
        // Reverses Open's HUD, camera and city-state changes.
        tutorialHand.SetActive(false);
        CityHud.Instance.HideFloatingBack(true);
        CityHud.Instance.HideCityHud(true);
        CityHud.Instance.HideFloatingFront(true);
        // The character controller is optional, as on open.
        if (spinCharacterController != null)
        {
            spinCharacterController.ClearDialog();
        }
        Camera.main.GetComponent<CameraBehaviour>().ResetPosition();
        CityManager.Instance.Fsm.ChangeState(CityManager.Instance.idleState);
        Camera.main.GetComponent<RTSCamera>().enabled = true;
        CityHud.Instance.TogglePiggyBankButton(true);
        CityHud.Instance.RestoreResources();
        base.Close(_withAnimation);
        
    }

    private void SpinMinigameFsm_SpinMinigameFsmIdleState_OnInactiveTimeReached()
    {
        tutorialHand.SetActive(true);
    }

    /// <summary>
    /// After a dead result the close button is hidden, so the player has to either retry through
    /// the buy button or give up through finishButton, which first asks for confirmation.
    /// </summary>
    private void SpinMinigameFsm_OnDeadCollected()
    {
        retryButton.gameObject.SetActive(true);
        int retryCost = GetRetryCost();
        // TryAgain receives the buy button's success flag.
        retryButton.Initialize(string.Empty, string.Empty, TryAgain, retryCost);
        closeButton.gameObject.SetActive(false);
        finishButton.gameObject.SetActive(true);
    }

    private int GetRetryCost()
    {
        // For example, with four prices and actualRetrys at 6, the index is Min(3, 6) = 3.
        int costIndex = Mathf.Min(retryCosts.Length - 1, spinMinigameFsm.spinController.actualRetrys);
        return retryCosts[costIndex];
    }

    /// <summary>
    /// Close and collect stay locked while the wheel turns. SpinMinigameFsm_OnMiniGameFinished or
    /// SpinRoundComponent_OnTweenFinished unlocks them again.
    /// </summary>
    private void SpinMinigameFsm_OnSpinStartRunning()
    {
        tutorialHand.SetActive(false);
        closeButton.interactable = false;
        collectButton.interactable = false;
    }

    private void SpinMinigameFsm_OnMiniGameFinished()
    {
        collectButton.interactable = true;
        closeButton.interactable = true;
    }

    /// <summary>
    /// Adds a reward row for the collected piece and hides the piece's own icon. A copy of that
    /// icon then flies to the list, and the FSM moves on once the flight ends.
    /// </summary>
    private void AddRewardToList(SpinPiece _piece)
    {
        SpinRewardsComponent spinRewardComponent = Instantiate(spinRewardTemplate);
        spinRewardComponent.transform.SetParent(rewardsContent);
        // The newest reward goes to the top of the list.
        spinRewardComponent.transform.SetAsFirstSibling();
        // The scale is reset because SetParent keeps the world transform by default, which can
        // change local scale under a scaled parent.
        spinRewardComponent.transform.localScale = Vector3.one;
        spinRewardComponent.ConfigureRewardComponent(_piece.rewardCollection);
        rewardsComponentList.Add(spinRewardComponent);
        _piece.Glow.PlayGlowEffect();
        _piece.prizeTypeImage.gameObject.SetActive(false);
        ActivateSelectedImageReward(_piece.prizeTypeImage);
    }

    /// <summary>
    /// Rebuilds the markers from actualRound onward. Each normal round gets its own clone, and the
    /// first special round at or after actualRound fills the single special marker and stops the
    /// loop. For example, with rounds N,N,S,N,S and actualRound 1, a clone is made for index 1, the
    /// special marker shows "3", and indices 3 and 4 are not shown yet.
    /// </summary>
    public void ConfigureRoundsComponent()
    {
        CleanRoundComponents();
        List<SpinRound> spinRounds = spinMinigameFsm.spinController.SpinConfigurator.rounds;

        foreach (var round in spinRounds)
        {
            if (spinRounds.IndexOf(round) >= spinMinigameFsm.spinController.actualRound)
            {
                if (!round.isSpecialRound)
                {
                    SpinRoundComponent component = Instantiate(spinRoundComponent);
                    component.gameObject.SetActive(true);
                    component.transform.SetParent(roundsContent);
                    component.transform.localScale = Vector3.one;
                    component.roundIndex = spinRounds.IndexOf(round);
                    component.ConfigureComponent(spinMinigameFsm.spinController.actualRound);
                    roundsComponentList.Add(component);
                }
                else
                {
                    specialRoundsComponent.gameObject.SetActive(true);
                    specialRoundsComponent.roundIndex = spinRounds.IndexOf(round);
                    // Round numbers are shown 1-based.
                    specialRoundNumber.text = (spinRounds.IndexOf(round) +1).ToString();
                    specialSuperRoundNumber.text = specialRoundNumber.text;
                    specialRoundsComponent.indicator.gameObject.SetActive(false);
                    break;
                }

            }
        }

    }

    private void CollectRewards(GameObject _source)
    {
        // With nothing collected on the FSM, the click does nothing.
        if (spinMinigameFsm.rewardsCollected.Count > 0)
        {
            EventTracker.Instance.EndRoulette(spinMinigameFsm.spinController.actualRound, "Success", spinMinigameFsm.spinController.actualRetrys);
            // The registry is read before FinishMinigame, which ends the FSM and calls LosePrizes.
            RewardsRegistry rewardRegistry = spinMinigameFsm.GetRewardRegistryCollected();

            var rewardWindowScenarioPath = LiveEventManager.Instance.currentEvent.GetCarnival().GetSmallChestPath();
            CityHud.Instance.merchantRewardsWindow.Open(rewardRegistry, rewardWindowScenarioPath);

            FinishMinigame();
            // Saving comes after FinishMinigame, so the saved state already reflects the ended
            // minigame.
            SaveGameManager.Instance.SaveGameAndUpload("CollectRewards_Minigame");
        }
    }


    //Clean Round roundsComponentList
    public void CleanRoundComponents()
    {
        if ((roundsComponentList != null) && (roundsComponentList.Count > 0))
        {
            foreach (SpinRoundComponent comp in roundsComponentList)
            {
                Destroy(comp.gameObject);
            }
            roundsComponentList.Clear();
        }
    }
    //Clean rewardsComponentList
    public void CleanRewardsComponnets()
    {
        if ((rewardsComponentList != null) && (rewardsComponentList.Count > 0))
        {
            foreach (SpinRewardsComponent comp in rewardsComponentList)
            {
                Destroy(comp.gameObject);
            }
            rewardsComponentList.Clear();
        }
    }

    /// <summary>
    /// Refreshes the markers when the FSM reports a new round, unless it is the final round. The
    /// round just finished is at index round-1, so for round 3 rounds[2] is checked, and round 0
    /// falls back to rounds[0].
    /// </summary>
    public void SetNextRound(int round)
    {
        if (!spinMinigameFsm.spinController.IsFinalRound())
        {
            SpinRound round_config = null;
            if (round > 0)
            {
                round_config = spinMinigameFsm.spinController.SpinConfigurator.rounds[round - 1];
            }
            else
            {
                round_config = spinMinigameFsm.spinController.SpinConfigurator.rounds[0];
            }

            // Passing a special round plays confetti and rebuilds the whole row, which drops the
            // passed markers and shows the next special round.
            if (round_config.isSpecialRound)
            {
                specialRoundFinishedParticle.Play();
                SoundManager.Instance.Play2DSound(confettiSound);
                ConfigureRoundsComponent();
            }
            else
            {
                // Otherwise each existing marker is told the new round number.
                foreach (SpinRoundComponent comp in roundsComponentList)
                {
                    comp.ConfigureComponent(round);
                }
            }
        }
    }

    /// <summary>
    /// Callback of the start button with its payment result. On success it advances the FSM, takes
    /// spinCost tickets and hides the start button until FinishMinigame shows it again.
    /// </summary>
    private void StartSpinTry(bool _success)
    {
        var canivalTheme = LiveEventManager.Instance.GetCanivalTheme().ToString();
        if (_success)
        {
            EventTracker.Instance.UIInteraction("TryPlay", "Spin_" + canivalTheme, "Yes");
            spinMinigameFsm.GoToNextRound();
            GFFResourcesManager.Instance.TrySubstract(new GFFResourcesCollection(LiveEventManager.Instance.GetResourceTypeForCarnivalResource(CarnivalResources.Ticket), spinCost));
            spinCharacterController.ClearDialog();
            closeButton.interactable = false;
            collectButton.interactable = false;
            startSpinButton.gameObject.SetActive(false);
        }
        else
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SEASON_SPIN_NOT_RESOURCES_ERROR_TICKET), true);
            EventTracker.Instance.UIInteraction("TryPlay", "Spin_" + canivalTheme, "No");
        }
    }

    /// <summary>
    /// Callback of the retry buy button.
    /// </summary>
    private void TryAgain(bool _success)
    {
        var canivalTheme = LiveEventManager.Instance.GetCanivalTheme().ToString();
        if (_success)
        {
            EventTracker.Instance.UIInteraction("TryAgain", "Spin_" + canivalTheme, "ContinuePlaying");
            // The price is read before AddRetry, so the logged amount matches the retry being
            // bought.
            int retryCost = GetRetryCost();

            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, retryCost, EventTracker.ResourcesEventsTypes.City, "Spin Minigame Retry");
            retryButton.gameObject.SetActive(false);
            finishButton.gameObject.SetActive(false);
            // The minigame restarts while the round and the rewards collected so far are kept,
            // since nothing here clears them.
            spinMinigameFsm.StartMinigame();
            spinMinigameFsm.spinController.AddRetry();
            closeButton.gameObject.SetActive(true);
            closeButton.interactable = true;
            collectButton.interactable = true;
            SaveGameManager.Instance.SaveGameAndUpload("Continue_Minigame");
        }
    }

    /// <summary>
    /// Giving up needs a yes/no confirmation first.
    /// </summary>
    private void ResetMinigame(GameObject _source)
    {
        miniGameYesNoWindow.Open(ResertMiniGameResponse, SEASON_SPIN_NOT_CONTINUE_TITLE, SEASON_SPIN_NOT_CONTINUE_DESCRIPTION);
    }

    public void ResertMiniGameResponse(bool _success)
    {
        // Only a yes ends the run, logged as a failure, and the collected rewards are not handed
        // out.
        if (_success)
        {
            EventTracker.Instance.EndRoulette(spinMinigameFsm.spinController.actualRound, "Fail", spinMinigameFsm.spinController.actualRetrys);
            closeButton.interactable = true;
            FinishMinigame();
        }
    }

    /// <summary>
    /// Here the check uses the reward rows shown rather than the FSM's collected list. Unlike
    /// CollectRewards, it logs no end event and does not save.
    /// </summary>
    private void ExitMiniGame(GameObject _source)
    {
        if ((rewardsComponentList != null) && (rewardsComponentList.Count > 0))
        {
            RewardsRegistry rewardRegistry = spinMinigameFsm.GetRewardRegistryCollected();
            var rewardWindowScenarioPath = LiveEventManager.Instance.currentEvent.GetCarnival().GetSmallChestPath();
            CityHud.Instance.merchantRewardsWindow.Open(rewardRegistry, rewardWindowScenarioPath);
        }
        FinishMinigame();
    }

    /// <summary>
    /// Shared ending for the collect, exit and give-up paths. It hides the retry controls, shows
    /// the start button again, ends the FSM and drops its prizes, destroys the generated markers
    /// and reward rows, resets the wheel and closes the window.
    /// </summary>
    private void FinishMinigame()
    {
        if (spinCharacterController != null)
        {
            spinCharacterController.ClearDialog();
            spinCharacterController.ActiveCharacter(false);
        }
        retryButton.gameObject.SetActive(false);
        finishButton.gameObject.SetActive(false);
        startSpinButton.gameObject.SetActive(true);
        spinMinigameFsm.EndMinigame();
        spinMinigameFsm.LosePrizes();
        CleanRoundComponents();
        CleanRewardsComponnets();
        spinMinigameFsm.colourDecoration.SetActive(true);
        spinMinigameFsm.spinController.GoBackSpin();
        Close();
    }

    private void ConfigureStartSpinButton()
    {
        // The spin costs one resource only: spinCost carnival tickets.
        GFFResourcesCollection[] spinCosts =
        {
            new GFFResourcesCollection(LiveEventManager.Instance.GetResourceTypeForCarnivalResource(CarnivalResources.Ticket), spinCost)
        };
        startSpinButton.Initialize(spinCosts, 0, StartSpinTry, "SPIN_WHEEL");
        startSpinButton.resourceIconPairs[0].gameObject.SetActive(true);
        startSpinButton.gameObject.SetActive(true);
        // The cost text turns red when tickets are short. This is only checked when the window
        // opens.
        if (GFFResourcesManager.Instance.GetResource(LiveEventManager.Instance.GetResourceTypeForCarnivalResource(CarnivalResources.Ticket)) < spinCost)
        {
            spinCostTextX.color = Color.red;
        }
        else
        {
            spinCostTextX.color = Color.white;
        }

    }

    /// <summary>
    /// Raised by round markers when their tween ends. The buttons unlock only if the wheel is not
    /// still in its slowingDown state.
    /// </summary>
    private void SpinRoundComponent_OnTweenFinished()
    {
        if(spinMinigameFsm.fsm.GetCurrentState() != spinMinigameFsm.slowingDown)
        {
            closeButton.interactable = true;
            collectButton.interactable = true;
        }
    }
    private void ActivateSelectedImageReward(Image _image)
    {
        // Converts the icon's world position to a 0..1 viewport point and then to an offset from
        // the window's centre. For example, a 1000×600 window and viewport point (0.75, 0.5) give
        // (250, 0). This matches anchoredPosition when the image is anchored at the window's
        // centre.
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(_image.transform.position);
        Vector2 worldObject_ScreenPosition = new Vector2(viewportPosition.x * rectTransform.rect.width - rectTransform.rect.width * 0.5f, viewportPosition.y * rectTransform.rect.height - rectTransform.rect.height * 0.5f);
        // The flying image copies the icon's sprite and colour.
        selectedRewardImage.overrideSprite = _image.overrideSprite;
        selectedRewardImage.color = _image.color;
        selectedRewardImage.gameObject.SetActive(true);
        selectedRewardImage.rectTransform.anchoredPosition = worldObject_ScreenPosition;
        // The coroutine is started by name, so renaming the method breaks this call without a
        // compile error.
        StartCoroutine("MoveRewardImageCoroutine");
    }

    IEnumerator MoveRewardImageCoroutine()
    {
        SoundManager.Instance.Play2DSound(rewardAnimationClip);
        // The steps run one after another: scale up to 1.5 in 0.25 s, back to 1 in 0.25 s, then a
        // 0.5 s move to the reward template, about 1 s in all.
        Sequence mySequence = DOTween.Sequence();

        Tweener imageScaleTween = selectedRewardImage.transform.DOScale(1.5f, 0.25f);
        mySequence.Append(imageScaleTween);

        Tweener imageScaleNomalTween = selectedRewardImage.transform.DOScale(1f, 0.25f);
        mySequence.Append(imageScaleNomalTween);

        Tweener moveToListTween = selectedRewardImage.gameObject.transform.DOMove(spinRewardTemplate.transform.position, 0.5f).SetEase(Ease.InQuint); ;
        mySequence.Append(moveToListTween);

        // When the sequence ends, the image is hidden and the FSM advances, which links each
        // reward collection to the next round.
        mySequence.OnComplete(() => { selectedRewardImage.gameObject.SetActive(false); spinMinigameFsm.GoToNextRound(); });
        mySequence.Play();

        // The coroutine only yields once, and DOTween runs the sequence on its own after that.
        yield return null;
    }
}

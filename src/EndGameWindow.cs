/*
 * Builds and plays the end-of-match result screen as one DOTween sequence: a header fade, the win
 * or lose shield, fixed rewards, an optional per-match-type animation, the footer and the fighter
 * result cards. Open chooses the live or replay path, and both paths store their sequence in the
 * shared globalSequence field. The helper methods each return or extend a Sequence that the chosen
 * path appends or joins in order. The static Skipped flag lets the first tap jump every tween to
 * its end while muting their sound callbacks. The skip button then closes the window and hands
 * control to the chest flow.
 */
using GladiatorManager.Enums;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using System;

public class EndGameWindow : GFFWindow
{
    /// <summary>
    /// Static, so it is shared by every instance. Skip sets it and only OnDestroy clears it. Tween
    /// callbacks check it so that completing a skipped sequence does not fire every sound at once.
    /// </summary>
    public static bool Skipped { get; private set; }

    /// <summary>
    /// Pressing this button closes the window as soon as Skipped is set, which Skip itself does on
    /// that same press.
    /// </summary>
    public RebornButton skipBtn;

    public RebornButton revengeButton;

    public RebornButton shareRecordingButton;

    /// <summary>
    /// Set on the live path when video recording is available. Update clears it once it shows the
    /// share button, so the button appears at most once per reveal.
    /// </summary>
    private bool checkIfReplayAvailable = false;

    [Header("Common")]
    public Transform finalShieldAnchor;
    [Header("Common")]
    public Transform finalFixedRewardsAnchor;

    public ParticleSystem positiveParticles;

    public CanvasGroup header;
    public CanvasGroup footer;

    public bool skipTouchingTheScreen;

    [Header("Win")]
    public GameObject winParent;

    public Image winnerShield;
    public Image leftSword;
    public Image rightSword;
    public Image winnerGlow;
    public Text winnerText;
    public AudioClip winnerShieldAppearSound;
    public AudioClip winnerJingle;
    public AudioClip winnerJingleLoop;

    public AudioClip swordSound;

    [Header("Lose")]
    public GameObject loserParent;

    public Image loserShield;
    public Image loserGlow;
    public Text loserText;
    public AudioClip loserShieldAppearSound;
    public AudioClip loserJingle;

    [Header("Fixed Rewards")]
    public GameObject fixedRewardsParent;
    public GFFResourceIconPair resourceIconpair;
    public AudioClip appearSound;
    public GameObject fame;
    public Text fameText;
    public AudioClip fameAudioClip;

    [Header("Fighter Info")]
    public EndGameFighterInfo defaultFighterInfo;

    [Header("Others")]
    public CustomAnimationsForMatchTypes[] custonAnimationsForMatchTypes;

    [Header("Rounds")]
    public EndGameRoundsResultsScroll endGameRoundsResultsScroll;

    [System.Serializable]
    public class CustomAnimationsForMatchTypes{
        public string matchType;
        public EndGameWindowAnimationForMatchType customAnimation;
    }

    [Header("Boosters")]
    public GameObject boosterParent;
    public GameObject xpBoosterComponent;
    public GameObject hpBoosterComponent;
    public UnityEngine.UI.Text xpBoosterText;
    public UnityEngine.UI.Text hpBoosterText;

    /// <summary>
    /// Rebuilt by each Open path. Skip completes it and Close and OnDestroy kill it.
    /// </summary>
    private Sequence globalSequence;
    /// <summary>
    /// Fighter card i starts delayBetweenFighters * i after the fighter group begins. With 0.2, the
    /// third card (i = 2) starts 0.4 s in.
    /// </summary>
    public float delayBetweenFighters = 0.2f;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribing here and unsubscribing in OnDisable keeps the handler from being added twice
        // when the window is shown again.
        skipBtn.OnClickEvent += OnNextTouch;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        skipBtn.OnClickEvent -= OnNextTouch;
    }

    protected override void Awake()
    {
        base.Awake();
        // Every part starts hidden. The sequences switch on the win or lose parent and the reward
        // and fighter parts as they play.
        winParent.gameObject.SetActive(false);
        loserParent.gameObject.SetActive(false);
        fixedRewardsParent.SetActive(false);

        // The window stays inactive until Open is called.
        gameObject.SetActive(false);

        revengeButton.gameObject.SetActive(false);
        shareRecordingButton.gameObject.SetActive(false);
        endGameRoundsResultsScroll.gameObject.SetActive(false);

        boosterParent.SetActive(false);

        // This handler is added once, in Awake. It hides the button after opening the preview, so
        // each recording is offered once.
        shareRecordingButton.OnClickEvent += delegate(GameObject _source) {
            RecordVideoManager.Instance.Preview();
            shareRecordingButton.gameObject.SetActive(false);
        };
    }

    private void Update()
    {
        // Any left click or tap anywhere completes the running animation. On its own this never
        // closes the window.
        if(UnityEngine.Input.GetMouseButtonDown(0))
        {
            Skip();
        }

        // Polls each frame until the record manager reports a finished recording, then shows the
        // share button.
        if(RecordVideoManager.Instance.IsRecordVideoAvilable() 
            && checkIfReplayAvailable 
            && RecordVideoManager.Instance.RecordingAvailable)
        {
            checkIfReplayAvailable = false;
            shareRecordingButton.gameObject.SetActive(true);
        }
    }

    public void Open(MatchResult _result, bool _isReplay)
    {
        // The base Open runs first so the window is shown before its tweens are built. The replay
        // path leaves out fixed rewards, the custom animation and the rounds scroll, and it can
        // offer revenge.
        Open();
        if (_isReplay)
        {
            EndMatchAnimationReplay(_result);
        }
        else
        {
            EndMatchAnimation(_result);
        }
    }

    /// <summary>
    /// Healing is shown as value * 100, so 0.25 gives "25". XP is stored as a multiplier, so 1.5
    /// gives (1.5 - 1) * 100 = 50. If boosters are active but neither of these two types is among
    /// them, the parent keeps its previous state.
    /// </summary>
    public void ConfigureActiveBoosterComponent()
    {
        if (BoosterManager.Instance.GetActiveBoosters().Count > 0)
        {
            if (BoosterManager.Instance.GetActiveBooster(BoosterType.HEALING) != null)
            {
                boosterParent.SetActive(true);
                hpBoosterComponent.SetActive(true);
                float healthBoosterPercentageed = BoosterManager.Instance.GetActiveBooster(BoosterType.HEALING).consumableDef.value * 100f;
                hpBoosterText.text = "+" + "ACTIVE_HEALTH_BOOSTER_INFO".Get(healthBoosterPercentageed.ToString());
                hpBoosterText.ArabicFix();
            }
            else
            {
                hpBoosterComponent.SetActive(false);
            }
            if (BoosterManager.Instance.GetActiveBooster(BoosterType.XP) != null)
            {
                boosterParent.SetActive(true);
                xpBoosterComponent.SetActive(true);
                float xpBoosterPercentageed = (BoosterManager.Instance.GetActiveBooster(BoosterType.XP).consumableDef.value - 1) * 100f;
                xpBoosterText.text = "+" + "ACTIVE_XP_BOOSTER_INFO".Get(xpBoosterPercentageed.ToString());
                xpBoosterText.ArabicFix();
            }
            else
            {
                xpBoosterComponent.SetActive(false);
            }
        }
        else
        {
            boosterParent.SetActive(false);
        }
    }

    void EndMatchAnimation(MatchResult _result)
    {
        // The booster panel stays hidden while the result animation runs.
        boosterParent.SetActive(false);

        globalSequence = DOTween.Sequence();

        float time = 0.3f;
        // From() makes the header start at alpha 0 and fade up to its current alpha over 0.3 s.
        var headerSequence = DOTween.To(() => {return header.alpha;}, x=> header.alpha = x, 0, time).From();
        globalSequence.Append(headerSequence);

        bool iAmWinner = _result.IAmTheWinner();

        Sequence shieldSequence = null;
        if (iAmWinner)
        {
            shieldSequence = WinnerSequence();
        }
        else
        {
            shieldSequence = LoserSequence();
        }

        // Join runs the shield animation alongside the header fade instead of after it.
        globalSequence.Join(shieldSequence);
        if (iAmWinner)
        {
            // With _join false, the shield flies to the anchor only after the steps before it,
            // ending at 0.6 times the anchor's scale.
            SendTo(winParent.transform, finalShieldAnchor, 0.3f, 0.6f, globalSequence, false);
        }
        else
        {
            SendTo(loserParent.transform, finalShieldAnchor, 0.3f, 0.6f, globalSequence, false);
        }

        var fixedRewardSequence = FixedRewardsSequence(_result, iAmWinner);
        // Joined to the shield-move step, so the rewards reveal overlaps that move, delayed by
        // 0.15 s.
        globalSequence.Join(fixedRewardSequence.SetDelay(0.15f));
        if (fixedRewardSequence.Duration() > 0)
        {
            globalSequence.AppendInterval(0.1f);
            SendTo(fixedRewardsParent.transform, finalFixedRewardsAnchor, 0.4f, 0.8f, globalSequence, false);
        }

        // Either the lookup or the component's own CustomAnimation may return null, and both cases
        // skip the extra step.
        var mathtypeAnimation = GetCustomAnimationIfExist(_result.matchSnapshot.baseMatchName);
        if (mathtypeAnimation != null)
        {
            var customAnimation = mathtypeAnimation.CustomAnimation(_result);
            if (customAnimation != null)
            {
                globalSequence.Append(customAnimation);
            }
        }

        var footerSequence = DOTween.To(() => {return footer.alpha;}, x=> footer.alpha = x, 0, time).From();

        // The three rounds modes show a scroll of per-round results instead of one card per
        // fighter, so the template card is hidden.
        bool isRounds = _result.matchSnapshot.mode == MatchMode.ROUNDS ||
            _result.matchSnapshot.mode == MatchMode.ROUNDS_HORDE || 
            _result.matchSnapshot.mode == MatchMode.ROUNDS_SURVIVAL;

        Sequence fighterSequence = null;
        if (isRounds)
        {
            fighterSequence = endGameRoundsResultsScroll.GetRoundFightersSequence(_result);
            defaultFighterInfo.gameObject.SetActive(false);
        }
        else
        {
            fighterSequence = FightersSequence(_result, false);
        }

        globalSequence.AppendInterval(0.2f);
        globalSequence.Append(footerSequence);
        globalSequence.Append(fighterSequence);

        // OnComplete also fires when Skip completes the sequence early. It relabels the skip
        // button as next and keeps revenge hidden on the live path.
        globalSequence.Play().OnComplete(
            delegate {
                skipBtn.GetComponentInChildren<CustomLocalization>().SetKey("_NEXT");
                revengeButton.gameObject.SetActive(false);
            }
        );

        // Arms the share-button check in Update. Only the live path does this.
        if(RecordVideoManager.Instance.IsRecordVideoAvilable())
        {
            checkIfReplayAvailable = true;
        }


    }
    /// <summary>
    /// The replay version of EndMatchAnimation, with the header, shield and fighter steps only. Its
    /// completion may enable revenge.
    /// </summary>
    void EndMatchAnimationReplay(MatchResult _result)
    {
        globalSequence = DOTween.Sequence();

        float time = 0.3f;
        var headerSequence = DOTween.To(() => {return header.alpha;}, x=> header.alpha = x, 0, time).From();
        globalSequence.Append(headerSequence);

        bool iAmWinner = _result.IAmTheWinner();

        Sequence shieldSequence = null;
        if (iAmWinner)
        {
            shieldSequence = WinnerSequence();
        }
        else
        {
            shieldSequence = LoserSequence();
        }

        globalSequence.Join(shieldSequence);


        if (iAmWinner)
        {
            SendTo(winParent.transform, finalShieldAnchor, 0.3f, 0.6f, globalSequence, false);
        }
        else
        {
            SendTo(loserParent.transform, finalShieldAnchor, 0.3f, 0.6f, globalSequence, false);
        }

        var footerSequence = DOTween.To(() => {return footer.alpha;}, x=> footer.alpha = x, 0, time).From();
        // The true argument makes each card use InitializeForReplay.
        var fighterSequence = FightersSequence(_result, true);

        globalSequence.AppendInterval(0.2f);
        globalSequence.Append(footerSequence);
        globalSequence.Append(fighterSequence);

        globalSequence.Play().OnComplete(
            delegate {
                skipBtn.GetComponentInChildren<CustomLocalization>().SetKey("_NEXT");
                EnableRevengeIfPossible(_result);
            }
        );
    }

    /// <summary>
    /// Revenge is offered only after a multiplayer loss whose stored summary exists, is not yet
    /// avenged and is compatible with the current version. A click handler is added on every
    /// successful call.
    /// </summary>
    void EnableRevengeIfPossible(MatchResult _result)
    {
        if(_result.matchSnapshot.type == MatchTypes.MULTIPLAYER)
        {
            MatchResultSummary matchResultsSummary = GameFSM.gameData.GetMatchSummaryUsingMatchSnapshotId(_result.matchSnapshot.id);
            if(matchResultsSummary != null && !_result.IAmTheWinner() && !matchResultsSummary.IsAvenged() && matchResultsSummary.IsCompatibleWithCurrentVersion())
            {
                revengeButton.gameObject.SetActive(true);

                revengeButton.OnClickEvent += delegate(GameObject _source) {
                    CombatManager.Instance.ExitAndRevengeThisCombat(matchResultsSummary);
                };
            }
        }
    }

    /// <summary>
    /// Kills the running sequence, then moves the combat flow on to showing the chest.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        globalSequence.Kill();
        CombatManager.Instance.GoToShowingChest();
    }

    private void OnDestroy()
    {
        if (globalSequence != null)
        {
            globalSequence.Kill();
        }
        // Resets the static flag so the next end-game window starts unskipped.
        Skipped = false;
    }

    void OnNextTouch(GameObject _source)
    {
        if(Skip())
        {
            Close();
        }
    }

    /// <summary>
    /// The first call sets the flag and completes every tween, which runs their OnComplete
    /// callbacks. Later calls change nothing but still return true.
    /// </summary>
    bool Skip()
    {
        if (globalSequence != null && !Skipped)
        {
            Skipped = true;
            globalSequence.Complete();
        }
        return Skipped;
    }

    /// <summary>
    /// Shows the win parent and plays the shared shield animation. Both swords then slide in from
    /// offset world positions and fade in, the left one 0.15 s after the right.
    /// </summary>
    public Sequence WinnerSequence()
    {
        winParent.gameObject.SetActive(true);
        loserParent.gameObject.SetActive(false);

        Sequence s = DOTween.Sequence();

        CommonWinLoseAnimation(winnerShield, winnerText, winnerGlow, 0.4f, s, winnerShieldAppearSound);

        float time = 0.23f;
        // From() starts the right sword at world position (3, -3, 0) and moves it to where it sits
        // now.
        Tween swordRight = DOTween.To(() => {return rightSword.transform.position;}, x=> rightSword.transform.position = x, Vector3.down*3 + Vector3.right*3, time).From().SetEase(Ease.InQuart)
            .OnComplete(
                delegate{
                    if(!Skipped)
                    {
                        SoundManager.Instance.Play2DSound(swordSound, SoundManager.SoundMangerAudiomixers.UI);
                    }
                    // With worldPositionStays false, the text takes its local position relative to
                    // the shield, so it moves with the following shake.
                    winnerText.transform.SetParent(winnerShield.transform, false);
                    winnerShield.transform.DOShakePosition(0.15f, new Vector3(-13, 13), 4, 10, false);
                }
            );
        // The mirror of the right sword, starting at (-3, -3, 0). Its shake uses the opposite x
        // amplitude.
        Tween swordLeft = DOTween.To(() => {return leftSword.transform.position;}, x=> leftSword.transform.position = x, Vector3.down*3 + Vector3.left*3, time).From().SetEase(Ease.InQuart)
            .OnComplete(
                delegate{
                    if(!Skipped)
                    {
                        SoundManager.Instance.Play2DSound(swordSound, SoundManager.SoundMangerAudiomixers.UI);
                    }
                    winnerShield.transform.DOShakePosition(0.15f, new Vector3(13, 13), 4, 10, false);
                }
            );
        Tween swordRightAlpha = DOTween.ToAlpha(() => {return rightSword.color;}, x=> rightSword.color = x, 0, time).From();
        Tween swordLeftAlpha = DOTween.ToAlpha(() => {return leftSword.color;}, x=> leftSword.color = x, 0, time).From();

        s.Append(swordRight);
        s.Join(swordRightAlpha);
        s.Join(swordLeft.SetDelay(0.15f));
        s.Join(swordLeftAlpha.SetDelay(0.15f));

        // The jingle starts as soon as the sequence is built, not when it plays. Invoke starts the
        // loop once the jingle's length has passed.
        SoundManager.Instance.Play2DSound(winnerJingle, SoundManager.SoundMangerAudiomixers.Music);
        Invoke("WinJingleLoop", winnerJingle.length);

        return s;
    }

    /// <summary>
    /// Called by name through Invoke from WinnerSequence. It plays the looping winner music on the
    /// music mixer.
    /// </summary>
    void WinJingleLoop()
    {
        SoundManager.Instance.Play2DSound(winnerJingleLoop, true, 1, 1, SoundManager.SoundMangerAudiomixers.Music);
    }

    /// <summary>
    /// Shows the lose parent and plays the shared shield animation. The 0.23 s interval matches the
    /// sword time on the win path, so both paths reach the shield move after the same delay.
    /// </summary>
    public Sequence LoserSequence()
    {
        winParent.gameObject.SetActive(false);
        loserParent.gameObject.SetActive(true);

        Sequence s = DOTween.Sequence();

        CommonWinLoseAnimation(loserShield, loserText, loserGlow, 0.4f, s, loserShieldAppearSound);
        s.AppendInterval(0.23f);

        SoundManager.Instance.Play2DSound(loserJingle, SoundManager.SoundMangerAudiomixers.Music);

        return s;
    }

    /// <summary>
    /// Fame comes from the winner total on a win and from the loser total on a loss. It stays 0
    /// when the base match does not add fame. Each reward entry gets a clone of the icon template
    /// under the same parent, and the template is then hidden.
    /// </summary>
    public Sequence FixedRewardsSequence(MatchResult _result, bool _win)
    {

        fixedRewardsParent.gameObject.SetActive(true);

        Sequence s = DOTween.Sequence();

        RewardsRegistry myFixedRewards = _result.GetLoadedFixedRewards();
        fame.SetActive(false);
         int finalFame = 0;
         bool addFame = _result.matchSnapshot.LoadBaseMatch<BaseMatch>().addFame;
         if (_win && addFame)
         {
             finalFame = _result.totalWinnerFame;
         }
         else if(!_win && addFame)
         {
             if (_result.totalLoserFame < 0)
             {
                 // A negative loser fame turns the text red. Nothing here resets the color.
                 fameText.color = new Color(0.8f,0.05f,0.05f);
             }
             finalFame = _result.totalLoserFame;
         }

        fameText.text = finalFame.ToString();
        fameText.ArabicFix();

        List<GFFResourceIconPair> icons = new List<GFFResourceIconPair>();
        List<RewardCollection> collections = new List<RewardCollection>();
        foreach (var item in myFixedRewards.rewards)
        {
            foreach (var item2 in item.Value)
            {
                // Each clone is created inactive, and FixedRewardAppear switches it on when its
                // fade starts.
                var curIcon = Instantiate(resourceIconpair);
                curIcon.gameObject.name = item2.Key.name;
                curIcon.transform.SetParent(resourceIconpair.transform.parent, false);
                curIcon.Set(item2.Value.quantity, item2.Key.GetSprite());
                curIcon.gameObject.SetActive(false);
                icons.Add(curIcon);
                collections.Add(item2.Value);
            }
        }
        resourceIconpair.gameObject.SetActive(false);

        CanvasGroup group = fixedRewardsParent.GetComponent<CanvasGroup>();

        // If we have no resources gained and no fame we hide the fixed rewards parent
        if (icons.Count == 0 && finalFame == 0)
            fixedRewardsParent.SetActive(false);

        float time = 0.3f;
        var caSequence = DOTween.To(() => {return group.alpha;}, x=> group.alpha = x, 0, time).From();
        s.Append(caSequence);
        int initialOffset = 0;
        // Fame takes slot 0 when shown, which shifts the icons by one. For example, fame plus two
        // icons uses indices 0, 1 and 2, and only the fame joins the panel fade-in.
        if (finalFame != 0)
        {
            FixedRewardAppear(fame, fameAudioClip, 0, s, _win);
            initialOffset = 1;
        }
        for (int i = 0; i < icons.Count; i++)
        {
            FixedRewardAppear(icons[i].gameObject, collections[i].rewardType.GetAudioClip(), i + initialOffset, s, _win);
        }

        return s;
    }

    /// <summary>
    /// Uses the attacker's fighter results merged across rounds. Each fighter gets a clone of the
    /// template card, placed from the matching combat fighter's position. All cards are joined at
    /// one start point and staggered only by their delays.
    /// </summary>
    public Sequence FightersSequence(MatchResult _result, bool _isReplay)
    {
        Sequence s = DOTween.Sequence();

        MatchSnapshot.MatchPlayerInfo who = _result.GetAttackerInfo();
        Dictionary<string, MatchResult.FighterResult> fighters = _result.GetMergeRoundsFighterResults(who.id);
        int i = 0;
        foreach (var item in fighters)
        {
            MatchResult.FighterResult fResults = item.Value;
            FighterData fData = who.GetFighter(item.Key);
            var curF = Instantiate(defaultFighterInfo);
            curF.transform.SetParent(defaultFighterInfo.transform.parent, false);
            var curFighter = CombatManager.Instance.GetFighter(item.Key, true);
            Sequence sequence;
            if(!_isReplay)
            {
                // The card receives the fighter's world position and its index i, which together
                // set where and in what order it animates.
                sequence = curF.Initialize(fData, fResults, curFighter.transform.position, i);
            }
            else
            {
                sequence = curF.InitializeForReplay(fData, fResults, curFighter.transform.position, i);
            } 
            
            s.Join(sequence.SetDelay(delayBetweenFighters*i));
            i++;
        }
        // The template card is only a source for clones and is hidden once they exist.
        defaultFighterInfo.gameObject.SetActive(false);

        return s;
    }

    /// <summary>
    /// Deactivates the window's GameObject.
    /// </summary>
    void FinishAnimation()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The text scales down from 1.5x and fades in over _time. The shield does the same 0.05 s
    /// later over _time - 0.05, so 0.35 s for 0.4. The glow then fades in over _time / 2 while
    /// growing to 1.5x and back, and the sound plays at the peak.
    /// </summary>
    public void CommonWinLoseAnimation(Image _shield, Text _text, Image _glow, float _time, Sequence _sequence, AudioClip _shieldAppearSound)
    {
        float time = _time;
        float delayInBetween = 0.05f;

        var winner = _text;
        var winShield = _shield;
        var winGlow = _glow;

        winGlow.gameObject.SetActive(false);

        // Both the From() target and the getter read the scale when the tween is created, so the
        // animation ends at the current scale.
        var winnerText = DOTween.To(() => {return winner.transform.localScale;}, x=> winner.transform.localScale = x, winner.transform.localScale*1.5f, time).From().SetEase(Ease.OutBounce);
        var winnerTextAlpha =  DOTween.ToAlpha(() => {return winner.color;}, x=> winner.color = x, 0, time).From();

        var shieldScaleDelay = time - delayInBetween;
        var shieldScale = DOTween.To(() => {return winShield.transform.localScale;}, x=> winShield.transform.localScale = x, winShield.transform.localScale*1.5f, shieldScaleDelay).From().SetEase(Ease.OutBounce).SetDelay(delayInBetween);
        var shieldAlpha =  DOTween.ToAlpha(() => {return winShield.color;}, x=> winShield.color = x, 0, shieldScaleDelay).From().SetDelay(delayInBetween);

        var glowBigTime = time/2.0f;
        // The glow object is activated only when its fade starts, because this method hides it
        // first.
        var glowBigStart = DOTween.ToAlpha(() => {return winGlow.color;}, x=> winGlow.color = x, 0, glowBigTime).From().OnStart(() => {winGlow.gameObject.SetActive(true);});
        Tween glowScale = null;
        glowScale = DOTween.To(() => {return winGlow.transform.localScale;}, x=> winGlow.transform.localScale = x, winGlow.transform.localScale*1.5f, glowBigTime).SetLoops(2, LoopType.Yoyo).OnStepComplete(
            delegate{
                // The Yoyo loop count reaches 1 when the glow finishes growing. That is the moment
                // the shield sound plays, unless the animation was skipped.
                int completedCycles = glowScale.CompletedLoops();
                if(completedCycles == 1 && !Skipped)
                {
                    SoundManager.Instance.Play2DSound(_shieldAppearSound, SoundManager.SoundMangerAudiomixers.UI);
                }
            }
        );

        _sequence.Append(winnerText);
        _sequence.Join(winnerTextAlpha);
        _sequence.Join(shieldScale);
        _sequence.Join(shieldAlpha);
        _sequence.Append(glowBigStart);
        _sequence.Join(glowScale);
    }

    /// <summary>
    /// Moves _who to _destination's position and to _destination's scale times _scaleMultiplier,
    /// both with OutQuart easing. When _join is false, the move is appended and the scale joined to
    /// it, so both start after every earlier step.
    /// </summary>
    public void SendTo(Transform _who, Transform _destination, float _time, float _scaleMultiplier, Sequence _sequence, bool _join=true)
    {
        var movePosition = DOTween.To(() => {return _who.position;}, x=> _who.position = x, _destination.position, _time).SetEase(Ease.OutQuart);
        var screenScale = DOTween.To(() => {return _who.localScale;}, x=> _who.localScale = x, _destination.localScale*_scaleMultiplier, _time).SetEase(Ease.OutQuart);

        if (_join)
        {
            _sequence.Join(movePosition);
            _sequence.Join(screenScale);
        }
        else
        {
            _sequence.Append(movePosition);
            _sequence.Join(screenScale);
        }
    }

    /// <summary>
    /// Index 0 joins the preceding step, which is the panel fade. Each later index is appended,
    /// then followed by a pause of appearTime / 1.5, about 0.133 s. When its scale-in ends, an
    /// unskipped icon plays a sound and emits particles. On a win it also shakes its parent and
    /// pulses the winner glow.
    /// </summary>
    void FixedRewardAppear(GameObject _icon, AudioClip _audioClip, int i, Sequence _sequence, bool _win)
    {
        var parent = _icon;
        var group = _icon.GetComponent<CanvasGroup>();

        float appearTime = 0.2f;

        // Activates the icon only when its fade begins, because the icons are created inactive.
        var alpha = DOTween.To(() => {return group.alpha;}, x=> group.alpha = x, 0, appearTime).From().OnStart(() => {parent.SetActive(true);});
        Tween scale = null;
        // From() makes the icon shrink from 1.5x down to its current scale.
        scale = DOTween.To(() => {return group.transform.localScale;}, x=> group.transform.localScale = x, Vector3.one*1.5f, appearTime).From().OnComplete(
            delegate {
                if(!Skipped)
                {
                    SoundManager.Instance.Play2DSound(appearSound, SoundManager.SoundMangerAudiomixers.UI);
                    ParticleSystemManager.Instance.Emit(positiveParticles.gameObject, _icon.transform.position, true);

                    if (_win)
                    {
                        // These extra tweens are not part of the sequence, so Skip or Kill on
                        // globalSequence does not reach them.
                        DOTween.Shake(() => { return _icon.transform.parent.position; }, x => _icon.transform.parent.position = x, appearTime, 0.1f, 2, 5);
                        DOTween.To(() => { return winnerGlow.transform.localScale; }, x => winnerGlow.transform.localScale = x, winnerGlow.transform.localScale * 1.5f, appearTime / 1.5f).SetLoops(2, LoopType.Yoyo);
                    }
                }
            }
        );

        if (i == 0)
        {
            _sequence.Join(alpha);
        }
        else
        {
            _sequence.Append(alpha);
        }
        _sequence.Join(scale);

        if(i != 0)
        {
            _sequence.AppendInterval(appearTime/1.5f);
        }
    }

    /// <summary>
    /// A linear scan that returns the first entry whose match type equals _matchType exactly, or
    /// null when none does.
    /// </summary>
    public EndGameWindowAnimationForMatchType GetCustomAnimationIfExist(string _matchType)
    {
        EndGameWindowAnimationForMatchType anim = null;
        for(int i = 0; i < custonAnimationsForMatchTypes.Length; i++)
        {
            var curAnim = custonAnimationsForMatchTypes[i];
            if(curAnim.matchType == _matchType)
            {
                anim = curAnim.customAnimation;
                break;
            }
        }
        return anim;
    }
}

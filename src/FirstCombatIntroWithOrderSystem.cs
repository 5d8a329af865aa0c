/*
 * Runs the scripted first combat of the game: it spawns the player fighter, binds the first four
 * enemy entries to named fields, and plays three camera cuts. Each cut waits for a state
 * notification from the camera animator, then shows dialog and a tap prompt, and a tap starts the
 * next cut through Update. After Cut3 kills the first enemy and IntroEnds hands control back to
 * the match, a chain of tutorial stages and scripted enemy moves runs. Each link starts from the
 * completion callback of the one before it. The chain ends with a final cut that waits for the
 * last enemy to die, shows the logo, and leaves combat on a tap.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Zalrinix.Hexagons;
using UnityEngine.UI;
using GameSparks.RT;
using UnityStandardAssets.ImageEffects;

public class FirstCombatIntroWithOrderSystem : MatchIntro {
    [HideInInspector]
    public CombatLevelPreset.FighterPosition playerFighterPosition;
    public RuntimeAnimatorController cameraAnimatorController;
    /// <summary>
    /// Field of view applied when the intro starts; Cut3 tweens back to the camera's original value
    /// over 2.5 seconds.
    /// </summary>
    public float initialFov;
    public GameObject confetti;
    public Animator dofAnimator;

    /// <summary>
    /// Indexed by (int)Step, so element 0 is the Cut1 dialog text and element 1 the Cut2 text.
    /// </summary>
    public string[] textKeys;
    public Dialog dialog;
    /// <summary>
    /// Root target that Update matches the first enemy's Cut2 animation onto.
    /// </summary>
    public Transform mindundiFinalPosition;
    public Transform cameraInitialPosition;
    public Transform stunJumpCameraPosition;
    public Transform stunJumpPlayerPosition;
    public Text touchToContinue;
    public IntroEndsLogo introEndsLogo;

    public AudioClip crowdYeah;
    public AudioClip showLogo;
    public AudioClip winCombatIntro;

    public Transform finalCameraPosition1;
    public Transform finalCameraPosition2;

    private AbstractFighter playerFighter;
    private AbstractFighter mindundi;
    private AbstractFighter spear;
    private AbstractFighter hulk;
    private AbstractFighter paladina;
    private Animator cameraAnimator;

    /// <summary>
    /// Update builds the next cut's method name from (int)currentStep + 2, so members must stay in
    /// this order to line up with the Cut1..Cut3 methods.
    /// </summary>
    enum Step {
        Cut1,
        Cut2,
        Cut3,
        RotatingAroundFighter
    }

    private Step currentStep;
    /// <summary>
    /// Set by EndCurrentStep when a cut's animator notification arrives and cleared at the start of
    /// each cut; while true, a tap advances to the next cut.
    /// </summary>
    private bool currentCutEnded;
    private Tutorial tutorial;
    private NewCombatHud newCombatHud;
    private Transform cameraTransform;
    private AnimationCameraListener animationCameraListner;
    private float originalFov;
    private FxPro fxPro;
    private GameObject dofHelperAnchor;
    private CombatDialogContainer dialogInstance;
    /// <summary>
    /// Unscaled time, so the shadow changes in Cut3 follow real seconds whatever Time.timeScale is.
    /// </summary>
    private float cut3Started;
    /// <summary>
    /// Progress through the Cut3 shadow changes: 0 waits for 9 s, 1 waits for 12 s, and at 2 no
    /// case matches.
    /// </summary>
    private int subStepIndex;
    /// <summary>
    /// Chosen in IntroFinaCut; its death triggers the win sequence, and it decides which final
    /// camera position is used.
    /// </summary>
    private AbstractFighter lastStandingEnemy;
    private bool lastStadingEnemyDead;

    /// <summary>
    /// Applied in the first enemy's local space right after spawning, before any cut animation
    /// plays.
    /// </summary>
    public Vector3 initialEnemy1Offset = new Vector3(-1.3f, 0, 0);
    /// <summary>
    /// Seconds between the last enemy's death and the logo opening.
    /// </summary>
    public float timeToLaunchLogo = 3;

    void Start () {
        tutorial = FindObjectOfType<Tutorial>();
        // Confetti stays hidden until the final kill in IntroFinaCut.
        confetti.gameObject.SetActive(false);
    }

    public override void InitializeIntro() {
        base.InitializeIntro();

        // Builds the player's fighter data through the AI generator from the configured type and
        // preset; the other arguments are fixed literals.
        FighterData data = FighterManager.Instance.GenerateAIFighterData(
            playerFighterPosition.type, 0, 1, false, 1, playerFighterPosition.fighterPreset);

        newCombatHud = FindObjectOfType<NewCombatHud>();
        
        // FxPro is added only when quality settings allow depth of field, and it is left disabled
        // until Cut1. Its focus target is dofAnimator, which is later parented to dofHelperAnchor,
        // so the DOF helper animations move the focus relative to the player.
        if (QualitySettingsConfigurator.Instance.UseDOF) {
            fxPro = Camera.main.gameObject.AddComponent<FxPro>();
            fxPro.DOFEnabled = true;
            fxPro.BloomEnabled = false;
            fxPro.ColorEffectsEnabled = false;
            fxPro.LensCurvatureEnabled = false;
            fxPro.DOFParams.AutoFocus = false;
            fxPro.DOFParams.FocalLengthMultiplier = 0.538f;
            fxPro.DOFParams.DepthCompression = 3.62f;
            fxPro.DOFParams.DOFBlurSize = 1.099f;
            fxPro.DOFParams.Target = dofAnimator.transform;
            fxPro.Quality = FxProNS.EffectsQuality.VeryHigh;
            fxPro.LensDirtIntensity = 0.481f;
            fxPro.ChromaticAberration = false;
            fxPro.LensCurvatureEnabled = false;
            fxPro.FilmGrainIntensity = 0.116f;
            fxPro.FilmGrainTiling = 5.41f;
            fxPro.VignettingIntensity = 0.6f;
            fxPro.BlurCOCTexture = false;
            fxPro.enabled = false;
            Camera.main.GetComponent<Antialiasing>().enabled = false;
        }

        // The prefab field is replaced by its instance, so every later SetActive call acts on the
        // copy under the HUD. The From() yoyo tween pulses the alpha between 0 and its current
        // value every 1.5 s, looping forever.
        touchToContinue = Instantiate(touchToContinue);
        touchToContinue.transform.SetParent(newCombatHud.transform, false);
        touchToContinue.gameObject.SetActive(false);
        DOTween.ToAlpha(() => touchToContinue.color, x => touchToContinue.color = x, 0.0f, 1.5f).
            SetLoops(-1, LoopType.Yoyo).From();

        introEndsLogo = Instantiate(introEndsLogo);
        introEndsLogo.transform.SetParent(newCombatHud.transform, false);

        // Shadows start short at 9 with StableFit; Cut3 raises them to 18 and then 45, and
        // GoToCity sets 70.
        QualitySettings.shadowDistance = 9;
        QualitySettings.shadowProjection = ShadowProjection.StableFit;

        CombatManager.Instance.TurnsManager.automaticRecoverFromError = false;
        // The setup that depends on the spawned player runs inside this callback, and so does the
        // call to Cut1.
        CombatManager.Instance.AddPlayerFighterManually(
            data, playerFighterPosition.position, playerFighterPosition.orientation, true,
            (AbstractFighter obj) => {
                this.playerFighter = obj;
                this.cameraAnimator = Camera.main.gameObject.GetComponent<Animator>();
                // The camera anchor takes the player's position and facing, and the camera's local
                // transform is zeroed below, so the cut animations play relative to the player.
                cameraAnchor.position = playerFighter.transform.position;
                cameraAnchor.forward = playerFighter.transform.forward;

                // Free-standing anchor at the player's pose that carries the DOF focus helper;
                // LookToPLayer later moves it to the final focus point.
                this.dofHelperAnchor = new GameObject("DOF Helper Anchor");
                dofHelperAnchor.transform.position = playerFighter.transform.position;
                dofHelperAnchor.transform.rotation = playerFighter.transform.rotation;
                this.dofAnimator.transform.parent = dofHelperAnchor.transform;
                dofAnimator.transform.localPosition = Vector3.zero;
                dofAnimator.transform.rotation = Quaternion.identity;

                Camera.main.transform.localPosition = Vector3.zero;
                Camera.main.transform.rotation = Quaternion.identity;

                // Enemy entries are bound in enumeration order: index 0 to mindundi, 1 to hulk, 2
                // to spear and 3 to paladina. Any further entries are ignored, and the lines below
                // need all four to be set.
                int i = 0;
                foreach (KeyValuePair<string, FighterData> entry in CombatManager.Instance.MatchSnapshot.enemyInfo.fighters) {
                    if (i == 0) {
                        this.mindundi = CombatManager.Instance.GetFighter(entry.Key, false);
                    }
                    if (i == 1) {
                        this.hulk = CombatManager.Instance.GetFighter(entry.Key, false);
                    }
                    if (i == 2) {
                        this.spear = CombatManager.Instance.GetFighter(entry.Key, false);
                    }
                    if (i == 3) {
                        this.paladina = CombatManager.Instance.GetFighter(entry.Key, false);
                    }
                    i++;
                }

                this.playerFighter.MyLifeModule.SetLife(100);
                // The first enemy starts with 5 life, and Cut3 later kills it with 9999 damage.
                this.mindundi.MyLifeModule.SetLife(5f);
                this.hulk.MyLifeModule.SetMaxLife(200);
                this.paladina.MyLifeModule.SetMaxLife(200);
                this.hulk.MyStats.ModifyStat(StatType.PUSH_MULTIPLIER, 1, true, true);

                playerFighter.gameObject.AddComponent<AnimationFXListener>();

                AnimationFXListener mindundiListener = mindundi.gameObject.AddComponent<AnimationFXListener>();
                // On death, this plays the first enemy's death effects through
                // MindundiListener_OnDieEvent.
                mindundiListener.OnDieEvent += MindundiListener_OnDieEvent;
                

                mindundi.transform.Translate(initialEnemy1Offset, Space.Self);

                playerFighter.ChangeStatusToIntro();

                // The original field of view is saved before initialFov overrides it, so Cut3 can
                // tween back to it.
                originalFov = Camera.main.fieldOfView;
                Camera.main.fieldOfView = initialFov;
                cameraTransform = Camera.main.transform;
                animationCameraListner = cameraTransform.gameObject.AddComponent<AnimationCameraListener>();
                // Order input is switched off while the cuts play.
                CombatManager.Instance.SoftOrderSystem.ChangeMode(SoftOrderSystem.OrderSystemMode.None);
                this.Initialized();

                ConfigureHud();
                this.Cut1();
            }, false
        );
    }

    private void Update() {
        if (currentCutEnded && Input.GetMouseButtonDown(0)) {
            // Example: after Cut1 ends, currentStep is 0, giving "Cut2"; after Cut2 ends it is 1,
            // giving "Cut3". The invoked cut clears currentCutEnded.
            string fDelayMethodName = string.Format("Cut{0}", (int)currentStep + 2);

            Invoke(fDelayMethodName, 0);
        }

        switch (currentStep) {
            case Step.RotatingAroundFighter:
                // In the final step a tap leaves combat, but only once the logo has finished
                // fading in.
                if (Input.GetMouseButtonDown(0)) {
                    if (introEndsLogo.HasEnded) {
                        GoToCity();
                    }
                }

                break;
            case Step.Cut2:
                // While the first enemy's Cut2 clip is playing, this asks each frame for its root
                // to be matched onto mindundiFinalPosition. It uses full position and rotation
                // weight between normalized times 0.41 and 0.73.
                if (!mindundi.MyAnimator.isMatchingTarget) {
                    AnimatorStateInfo animationState = mindundi.MyAnimator.GetCurrentAnimatorStateInfo(0);

                    if (animationState.IsName("Intro_Enemy_1_Cut_2")) {
                        mindundi.MyAnimator.MatchTarget(
                            mindundiFinalPosition.position, mindundiFinalPosition.rotation,
                            AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), 0.41F, 0.73F);
                    }
                }
                break;
            case Step.Cut3:
                // Example: 9.5 s into Cut3, shadows go to 18 with CloseFit; after 12 s the
                // distance goes to 45.
                float passed = Time.unscaledTime - cut3Started;
                switch(subStepIndex) {
                    case 0:
                        if (passed > 9) {
                            QualitySettings.shadowDistance = 18;
                            QualitySettings.shadowProjection = ShadowProjection.CloseFit;
                            subStepIndex++;
                        }
                        break;
                    case 1:
                        if (passed > 12) {
                            QualitySettings.shadowDistance = 45;
                            subStepIndex++;
                        }
                        break;
                }
                break;
        }

        // Esto no es lo mejor, pero con la prisa, es lo que hay :(
        if(newCombatHud != null && newCombatHud.autoButton != null) {
            // The auto and surrender buttons are hidden again every frame, not only once in
            // ConfigureHud.
            newCombatHud.autoButton.gameObject.SetActive(false);
        }

        if (newCombatHud != null && newCombatHud.surrenderButton != null) {
            newCombatHud.surrenderButton.gameObject.SetActive(false);
        }

        // The achievements system is kept switched off for as long as the intro runs.
        if(AchievementsManager.Instance.GetToggleAchievementsSystem()) {
            AchievementsManager.Instance.ToggleAchievementsSystem(false);
        }
    }

    private void ConfigureHud() {
        newCombatHud.surrenderButton.gameObject.SetActive(false);
        newCombatHud.placeFightersState.recordCombatButton.gameObject.SetActive(false);
        newCombatHud.placeFightersState.arButton.gameObject.SetActive(false);
        newCombatHud.ToggleSpeedButton(false);
        newCombatHud.ToggleAutoButton(false);
    }

    private void Cut1() {
        cameraAnimator.Play("Intro_Camera_Cut_1");
        dofAnimator.Play("Intro_DOF_Helper_Cut_1");
        currentStep = Step.Cut1;
        currentCutEnded = false;
        playerFighter.MyAnimator.Play("IntroKneeIdle");

        if (fxPro != null) {
            fxPro.enabled = true;
        }

        // When the camera animator enters "Idle1Cut1", the cut is marked ended, the first dialog
        // appears near the bottom, and the tap prompt follows 0.6 s later.
        BehaviourStateNotification.onStateEnter += (arg1, arg2) => {
            if (arg1 == "Idle1Cut1" && arg2 == cameraAnimator) {
                EndCurrentStep();
                dialogInstance = GameFSM.dialogManager.ShowDialog(new Vector3(0.5f, 0.3f, 0), false,
                    dialog, 0, Dialog.DialogPosition.DOWN).GetComponent<CombatDialogContainer>();
                dialogInstance.Init(textKeys[(int)Step.Cut1]);
                Invoke("EnableTouchToContinue", 0.6f);

            }
        };
    }

    private void Cut2() {
        // Hides the Cut1 dialog; the notification handler below replaces dialogInstance with a new
        // one.
        dialogInstance.gameObject.SetActive(false);
        currentStep = Step.Cut2;
        currentCutEnded = false;
        cameraAnimator.CrossFade("Intro_Camera_Cut_2", 0.2F);
        mindundi.gameObject.GetComponent<Animator>().Play("Intro_Enemy_1_Cut_2");
        dofAnimator.Play("Intro_DOF_Helper_Cut_2");
        DisableTouchToContinue();
        // HandleChangeFovCut2 removes itself on its first call, so only the first FOV event of
        // this cut is animated.
        animationCameraListner.OnChangeFovEvent += HandleChangeFovCut2;
        // On "Idle2Cut2" from the camera animator, the cut is marked ended and the second dialog
        // is shown at the upper left.
        BehaviourStateNotification.onStateEnter += (arg1, arg2) => {
            if (arg1 == "Idle2Cut2" && arg2 == cameraAnimator) {
                EndCurrentStep();
                dialogInstance = GameFSM.dialogManager.ShowDialog(new Vector3(0.6f, 0.8f, 0), false,
                    dialog, 0, Dialog.DialogPosition.UPPER_LEFT).GetComponent<CombatDialogContainer>();
                dialogInstance.gameObject.SetActive(true);
                dialogInstance.Init(textKeys[(int)Step.Cut2]);
                Invoke("EnableTouchToContinue", 0.6f);
            }
        };
    }

    private void Cut3() {
        cut3Started = Time.unscaledTime;
        dialogInstance.gameObject.SetActive(false);
        currentStep = Step.Cut3;
        currentCutEnded = false;
        cameraAnimator.CrossFade("Intro_Camera_Cut_3", 0.2F);
        dofAnimator.CrossFade("Intro_DOF_Helper_Cut_3", 0.2F);
        playerFighter.MyAnimator.CrossFade("Intro_Player_1_Cut_3", 0.2F);
        mindundi.MyAnimator.CrossFade("Intro_Enemy_1_Cut_3", 0.2F);

        // Player IK is turned off so the Cut3 animation drives the body directly.
        playerFighter.MyIk.enabled = false;

        DisableTouchToContinue();

        // At the camera animator's "Cut3" custom time, the camera animator is disabled so that
        // DOTween can move the camera back to its initial pose and original FOV over 2.5 s.
        // IntroEnds runs when that move completes, and the first enemy is killed at once.
        BehaviourStateNotification.onCustomTime += (arg1, arg2) => {
            if (arg1 == "Cut3" && arg2 == cameraAnimator) {
                EndCurrentStep();
                playerFighter.MyAnimator.CrossFade("PointAtEnemy", 0.2F);
                cameraAnimator.enabled = false;
                CombatDebugCamera camera = Camera.main.GetComponent<CombatDebugCamera>();

                ChangeFovAnimation(originalFov, 2.5f);
                camera.transform.DORotate(cameraInitialPosition.rotation.eulerAngles, 2.5f);
                camera.transform.DOMove(cameraInitialPosition.position, 2.5f).OnComplete(() => {
                    IntroEnds();
                });

                AbstractFighterFXAndSound fx = mindundi.GetComponent<AbstractFighterFXAndSound>();

                if(fx != null) {
                    fx.enabled = false;
                    Destroy(mindundi.GetComponent<AbstractFighterFXAndSound>());
                }

                // 9999 is well above the 5 life set in InitializeIntro.
                mindundi.MyLifeModule.DoDamage(9999);
                mindundi.GetComponent<Animator>().enabled = false;
            }
        };

    }

    /// <summary>
    /// Turns stop advancing on their own here; the later steps are started explicitly with
    /// StartNextStep. Both fighters snap to their current positions, and the health tutorial begins
    /// after 0.3 s.
    /// </summary>
    protected override void IntroEnds() {
        CombatManager.Instance.TurnsManager.autoStepsIncrease = false;
        newCombatHud.RemoveMarker(mindundi);
        newCombatHud.speedButtonToggle.gameObject.SetActive(false);
        base.IntroEnds();

        playerFighter.MyIk.enabled = false;
        newCombatHud.GetComponent<Canvas>().worldCamera.enabled = true;

        newCombatHud.surrenderButton.gameObject.SetActive(false);
        
        playerFighter.ToggleSnapToDesiredPosition(true, playerFighter.transform.position);
        mindundi.ToggleSnapToDesiredPosition(true, mindundi.transform.position);

        Invoke("AddHealthTutorial", 0.3f);
    }

    /// <summary>
    /// This starts the tutorial chain. Each stage's completion callback checks the stage type,
    /// blocks all buttons, and starts the next step.
    /// </summary>
    private void AddHealthTutorial() {
        var AddHealthStage = tutorial.FindStage<AddHealthTutorial>();
        AddHealthStage.StartTutorial();

        tutorial.OnTutorialComplete += _stage => {
            if (typeof(AddHealthTutorial) == _stage) {
                GameFSM.tutorialHelper.BlockAllButtons();
                GiveOrdertutorial();
            }
        };
    }

    private void GiveOrdertutorial() {
        var beginOrder = tutorial.FindStage<FirstCombatDragOrderTutorial>();
        beginOrder.StartTutorial();

        tutorial.OnTutorialComplete += _stage => {
            if (typeof(FirstCombatDragOrderTutorial) == _stage) {
                GameFSM.tutorialHelper.BlockAllButtons();
                KillSpear();
            }
        };
    }

    /// <summary>
    /// Fighter step delays are zeroed, and the player's success calculation is forced to return 1.
    /// The player's step is then started. When spear dies, the player's step ends and the paladina
    /// is sent to hex (1,1).
    /// </summary>
    private void KillSpear() {
        playerFighter.SetDelayWhenStepStarts(0);
        mindundi.SetDelayWhenStepStarts(0);
        hulk.SetDelayWhenStepStarts(0);
        paladina.SetDelayWhenStepStarts(0);
        spear.SetDelayWhenStepStarts(0);

        playerFighter.OnSuccesesCalculated += (_currentSuccess, _target) => { return 1; };
        CombatManager.Instance.TurnsManager.StartNextStep(playerFighter);
        spear.MyLifeModule.OnKill += (_who) => {
            playerFighter.EndStep();
            MoveEnemyTowardsPlayer("Intro Paladina", new HexCoord(1, 1), false);
        };
    }

    /// <summary>
    /// Takes the first fighter in GetFighters(false) whose name matches; if none matches, fighter
    /// stays null. It gives up one movement point and is sent to a manual hex. After paladina
    /// moves, hulk is sent to (0,2) with continueTuturial true, and when hulk's move ends the tap
    /// tutorial starts.
    /// </summary>
    private void MoveEnemyTowardsPlayer(string fighterName, Zalrinix.Hexagons.HexCoord location, bool continueTuturial) {
        GameFSM.tutorialHelper.BlockAllButtons();
        AbstractFighter fighter = null;
        var fighters = CombatManager.Instance.GetFighters(false);

        foreach(var fig in fighters) {
            if(fig.GetFighterName() == fighterName) {
                fighter = fig;
            break;
            }
        }

        fighter.MyStats.ModifyStat(StatType.MOVEMENT_POINTS, -1, true, false);
        fighter.selectingTarget.SetManualPosition(location);
        CombatManager.Instance.TurnsManager.StartNextStep(fighter);
        fighter.OnMovementEnded += (range, who) => {
            if (continueTuturial) {
                PlayerTapTutorial();
            } else {
                MoveEnemyTowardsPlayer("Intro Hulk", new HexCoord(0, 2), true);
            }
        };       
    }

    private void PlayerTapTutorial() {
        GameFSM.tutorialHelper.BlockAllButtons();
        var TapStage = tutorial.FindStage<FirstCombatTapOrderTutorial>();
        TapStage.StartTutorial();

        tutorial.OnTutorialComplete += _stage => {
            if (typeof(FirstCombatTapOrderTutorial) == _stage) {
                GameFSM.tutorialHelper.BlockAllButtons();
                IntroFinaCut();
            }
        };
    }

    /// <summary>
    /// Switches Update into the final step, where a tap can exit. The first remaining enemy becomes
    /// the one to watch. Markers, HUD panels and skills are hidden, and the camera's controllers
    /// are disabled so the direct placement in LookToPLayer holds.
    /// </summary>
    private void IntroFinaCut() {
        newCombatHud.RemoveMarker(playerFighter);

        currentStep = Step.RotatingAroundFighter;
        lastStandingEnemy = CombatManager.Instance.GetFighters(false)[0];

        var everyFighter = CombatManager.Instance.GetFighters();

        foreach (var fig in everyFighter) {
            FighterWorldMarker worldMarker = newCombatHud.GetFighterMarker(fig);
            if (worldMarker != null) {
                worldMarker.ToggleOff();
                worldMarker.ToggleLifeBar(false);

            }
        }

        newCombatHud.combatPanel.SetActive(false);
        newCombatHud.skillPointsParent.gameObject.SetActive(false);
        CombatManager.Instance.SkillsManager.gameObject.SetActive(false);
        SoundManager.Instance.Play2DSound(winCombatIntro, SoundManager.SoundMangerAudiomixers.SFX);

        CombatDebugCamera combatDebugCam = Camera.main.GetComponent<CombatDebugCamera>();
        combatDebugCam.enabled = false;
        combatDebugCam.GetComponent<CameraNoiseAndShake>().enabled = false;
        combatDebugCam.GetComponent<FSM>().enabled = false;

        // On the last enemy's death, the win animation and confetti start. The camera is placed
        // after 0.3 s and the logo opens after timeToLaunchLogo seconds.
        lastStandingEnemy.MyLifeModule.OnKill += (who) => {
            lastStadingEnemyDead = true;
            playerFighter.MyAnimator.CrossFade("WinIntro", 0.3F);
            confetti.gameObject.SetActive(true);

            Invoke("LookToPLayer", 0.3F);
            Invoke("EnableEndsLogo", timeToLaunchLogo);
        };
    }

    private void LookToPLayer() {
        // finalCameraPosition1 is used when the last enemy is paladina and finalCameraPosition2
        // otherwise. The camera looks at a point 2.5 units above the player, and the DOF anchor is
        // detached and moved there so focus follows.
        Transform finalPosition = (lastStandingEnemy == paladina) ? finalCameraPosition1 : finalCameraPosition2;
        cameraTransform.position = finalPosition.position;
        Vector3 playerPos = playerFighter.transform.position + Vector3.up * 2.5f;
        cameraTransform.LookAt(playerPos);
        dofHelperAnchor.transform.parent = null;
        dofHelperAnchor.transform.position = playerPos;
    }

    private void EndCurrentStep() {
        currentCutEnded = true;
    }

    /// <summary>
    /// Only the first FOV event reaches this handler, because it unsubscribes before animating the
    /// 0.2 s change.
    /// </summary>
    private void HandleChangeFovCut2(float _newFov) {
        animationCameraListner.OnChangeFovEvent -= HandleChangeFovCut2;
        ChangeFovAnimation(_newFov, 0.2f);
    }

    private void ChangeFovAnimation(float _newFov, float _length)
    {
        Camera.main.DOFieldOfView(_newFov, _length);
    }

    public void EnableTouchToContinue() {
        touchToContinue.gameObject.SetActive(true);
    }

    public void DisableTouchToContinue() {
        // Cancelling the pending 0.6 s enable keeps a prompt scheduled by an earlier cut from
        // showing during the next one.
        CancelInvoke("EnableTouchToContinue");
        touchToContinue.gameObject.SetActive(false);
    }

    private void EnableEndsLogo() {
        newCombatHud.surrenderButton.gameObject.SetActive(false);
        newCombatHud.GetComponent<Canvas>().worldCamera.enabled = true;
        introEndsLogo.Open();
        SoundManager.Instance.Play2DSound(showLogo, SoundManager.SoundMangerAudiomixers.SFX);
    }

    private void GoToCity() {
        // Shadow distance goes to 70 before the match is exited, and any pending logo opening is
        // cancelled.
        QualitySettings.shadowDistance = 70;
        newCombatHud.combatPanel.gameObject.SetActive(false);
        CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
        CancelInvoke("EnableEndsLogo");

    }

    private void MindundiListener_OnDieEvent() {
        // Plays the normal-attack death effect on the first enemy's own object.
        mindundi.GetComponent<AbstractFighterFXAndSound>().DeadFx(mindundi.gameObject, AttackTypes.NORMAL);
    }
}   

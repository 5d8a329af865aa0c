/*
 * Runs a full-screen presentation of a fighter as a finite state machine whose states are nested
 * classes sharing one owner window. An idle selector state holds a progress value. Each step state
 * writes its own progress on entry and hands control back to the selector when done, so the
 * selector moves one step forward, switches to the next state, and closes the window after the
 * last one. The window owns the two fighter instances, the fighter data and the statue, plus a set
 * of configure methods that run once each behind guard flags that Open resets. Close destroys the
 * instances, undoes renderer and canvas changes, and reopens the fighter window or the hiring
 * view.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The window's states are serializable nested objects, so their inspector fields (clips, images,
/// buttons, timings) are set on the window itself. Awake registers them in one FSM, and each state
/// reaches the window's private fields through its cast owner reference.
/// </summary>
public class GladiatorPresentationWindow : GFFWindow
{
    #region Configs

    /// <summary>
    /// Thumbnail config id used for the still snapshot and by SetAnimation. The first part state
    /// declares its own constant with this name, which it uses for the live rendered fighter
    /// instead.
    /// </summary>
    private static readonly string FIGHTER_THUMBNAIL_CONFIG_ID = "GLADIATOR_PRESENTATION_SNAPSHOT";

    /// <summary>
    /// Stats shown as rows by ConfigureStats: one cloned row per entry, in this order, five in all.
    /// </summary>
    private static readonly StatType[] MAIN_STATS = new StatType[]
    {
        StatType.ATTACK,
        StatType.DAMAGE,
        StatType.DEFENSE,
        StatType.ARMOR,
        StatType.HEALTH
    };

    #endregion Configs

    #region States

    /// <summary>
    /// Routes the presentation. It shows nothing itself; on each entry it moves progress one step
    /// forward and changes to the matching step state.
    /// </summary>
    [System.Serializable]
    public class GladiatorPresentationWindowIdleState : FSM.FSMState
    {
        #region States

        /// <summary>
        /// Member order matters because Enter adds one to the current value, so each member leads
        /// to the next. From NONE the first entry reaches OPEN_STATUE_STATE, and reaching FINISHED
        /// closes the window.
        /// </summary>
        public enum PresentationProgress
        {
            NONE,
            OPEN_STATUE_STATE,
            FIRST_PART_STATE,
            SELECT_SKILL_STATE,
            ADD_OR_RETIRE_STATE,
            SELECT_NAME_STATE,
            SHOW_OFF_STATE,
            FINISHED
        }

        public static readonly string FINISH_PARAM_NAME = "Finish";

        #endregion States

        /// <summary>
        /// Last step reached. It is written by each step state on entry, by the GoTo methods and by
        /// Reset, and is advanced only in Enter.
        /// </summary>
        private PresentationProgress currentProgress;
        private GladiatorPresentationWindow myOwner;

        public override void Init()
        {
            base.Init();

            // The owner is the window the FSM was created with in Awake; the cast gives access to
            // the sibling states and to the window's private members.
            myOwner = owner as GladiatorPresentationWindow;
        }

        /// <summary>
        /// Lets a step state record itself, so the next return to the selector advances from that
        /// step whatever path led to it.
        /// </summary>
        public void SetCurrentProgress(PresentationProgress _progress)
        {
            currentProgress = _progress;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Once finished, further entries do nothing. Close calls Reset, which puts progress
            // back to NONE for the next Open.
            if (currentProgress == PresentationProgress.FINISHED)
            {
                return;
            }

            // Example: the skill state sets SELECT_SKILL_STATE and changes back here, and adding
            // one gives ADD_OR_RETIRE_STATE.
            currentProgress = currentProgress + 1;

            switch (currentProgress)
            {
                case PresentationProgress.OPEN_STATUE_STATE:
                    ChangeState(myOwner.openStatueState);
                    break;

                case PresentationProgress.FIRST_PART_STATE:
                    ChangeState(myOwner.firstPartState);
                    break;

                case PresentationProgress.SELECT_SKILL_STATE:
                    ChangeState(myOwner.selectSkillState);
                    break;

                case PresentationProgress.ADD_OR_RETIRE_STATE:
                    ChangeState(myOwner.addOrRetireState);
                    break;

                case PresentationProgress.SELECT_NAME_STATE:
                    ChangeState(myOwner.selectNameState);
                    break;

                case PresentationProgress.SHOW_OFF_STATE:
                    ChangeState(myOwner.showOffState);
                    break;

                // Reached after SHOW_OFF_STATE. Close also resets progress, so the window starts
                // again from NONE next time.
                case PresentationProgress.FINISHED:
                    myOwner.Close();

                    break;
            }
        }

        /// <summary>
        /// Sets progress one step before SHOW_OFF_STATE and enters the selector, whose increment
        /// lands on the show-off state. Skill, hire and naming steps are skipped. Open uses this in
        /// show-off mode, and the first part uses it for heroes.
        /// </summary>
        public void GoToShowOffState()
        {
            currentProgress = GladiatorPresentationWindowIdleState.PresentationProgress.SELECT_NAME_STATE;
            ChangeState(myOwner.nextStateSelector);
        }

        /// <summary>
        /// Sets progress to OPEN_STATUE_STATE so the selector's increment goes straight to the
        /// first part, skipping the statue opening. Open uses this when hiring a hero.
        /// </summary>
        public void GoToFirstStep()
        {
            currentProgress = GladiatorPresentationWindowIdleState.PresentationProgress.OPEN_STATUE_STATE;
            ChangeState(myOwner.nextStateSelector);
        }

        public void Reset()
        {
            currentProgress = GladiatorPresentationWindowIdleState.PresentationProgress.NONE;
        }
    }

    /// <summary>
    /// Plays the statue opening. An instantiated statue model is rendered through the shared
    /// ObjectRenderer, spun, and broken open with an animation and particles, and then control
    /// returns to the selector.
    /// </summary>
    [System.Serializable]
    public class GladiatorPresentationWindowOpenStatueState : FSM.FSMState
    {
        public RenderTextureImage renderTextureImage;
        public GameObject openStatueParticles;
        public AudioClip openStatueSound;
        public Image darkBackground;
        /// <summary>
        /// Seconds for the spin tween. The break callback is timed back from the end of the spin,
        /// so this and statueShakeBreakAnimationLength together set when the break starts.
        /// </summary>
        public float openStatueRotationLength = 3f;
        /// <summary>
        /// Seconds before the end of the fade and spin at which the StatueBreak animation is
        /// started.
        /// </summary>
        public float statueShakeBreakAnimationLength = 2f;
        /// <summary>
        /// Pause after the spin ends before control returns to the selector.
        /// </summary>
        public float delayBeforeExit = 1.5f;

        private GladiatorPresentationWindow myOwner;
        private Coroutine openStatueAnimationCoroutine;
        private GameObject instantiatedStatue;
        private GameObject instantiatedOpenParticles;

        /// <summary>
        /// Camera colour captured on each Enter and put back in Exit.
        /// </summary>
        private Color objectRendererCameraOriginalBackgroundColor = Color.black;

        public override void Init()
        {
            base.Init();

            myOwner = owner as GladiatorPresentationWindow;

            // Hidden until Enter, so no part of the statue shows during the other steps.
            myOwner.openStatueParent.SetActive(false);
            darkBackground.gameObject.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Recorded first, so even the early return when there is no statue advances to the
            // first part.
            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindow.GladiatorPresentationWindowIdleState.PresentationProgress.OPEN_STATUE_STATE);

            myOwner.openStatueParent.SetActive(true);

            // Save the object renderer camera background color in order to restore it when this state finishes.
            objectRendererCameraOriginalBackgroundColor = ObjectRenderer.Instance.Cam.backgroundColor;
            // Object renderer camera background color to transparent black to allow clean capture.
            Color c = Color.black;
            c.a = 0.0f;
            ObjectRenderer.Instance.Cam.backgroundColor = c;

            ObjectRenderer.Instance.ShowPlane = false;
            ObjectRenderer.Instance.SetCameraAttributes(15f, 10f, 30f, false);

            // On-screen pixel size of the target image, passed as the render size so the capture
            // matches the slot.
            Vector2 objectRendererPixelSize = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, renderTextureImage.transform as RectTransform);
            // Without a statue this step is skipped and the selector advances to the first part.
            // Exit still runs, so the renderer is closed and the background colour set above is
            // restored.
            if (myOwner.statue == null)
            {
                ChangeState(myOwner.nextStateSelector);
                return;
            }
            instantiatedStatue = myOwner.statue.InstantiateModel();
            renderTextureImage.gameObject.SetActive(false);
            ObjectRenderer.Instance.OpenInstantiated(instantiatedStatue, "STATUE_3D", (int)objectRendererPixelSize.x, (int)objectRendererPixelSize.y,
                                                     15f,
                                                     10f,
                                                     30f,
                                                     true, true);

            // The particles are parented under the render image, placed 3 units along negative
            // local z, and kept hidden until the spin starts. Moving them to the front canvas is
            // undone in Exit.
            instantiatedOpenParticles = GameObject.Instantiate(openStatueParticles);
            instantiatedOpenParticles.transform.SetParent(renderTextureImage.transform, false);
            instantiatedOpenParticles.transform.localPosition = Vector3.forward * -3.0f;
            instantiatedOpenParticles.gameObject.SetActive(false);
            CityHud.Instance.SetObjectsToCanvasFront(new Transform[] { instantiatedOpenParticles.transform });

            darkBackground.gameObject.SetActive(true);

            // The coroutine only builds and starts the tween sequence. The sequence's own
            // completion callback makes the state change.
            openStatueAnimationCoroutine = myOwner.StartCoroutine(OpenStatueAnimation());

            SoundManager.Instance.Play2DSound(openStatueSound, SoundManager.SoundMangerAudiomixers.SFX);
        }

        /// <summary>
        /// Undoes what Enter set up: stops the coroutine, destroys the statue and particles, closes
        /// the renderer, restores the camera colour, and hides the statue parent and dark
        /// background.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (openStatueAnimationCoroutine != null)
            {
                myOwner.StopCoroutine(openStatueAnimationCoroutine);
            }

            if (instantiatedStatue != null)
            {
                GameObject.Destroy(instantiatedStatue);
            }

            // The particles must be returned to their original canvas before they are destroyed
            // below, so this check comes before the destroy.
            if (instantiatedOpenParticles != null)
            {
                CityHud.Instance.ReturnObjectsToOriginalCanvas(new Transform[] { instantiatedOpenParticles.transform });
            }
            else
            {
                // If the statue has finished or has been cancelled we have to remove from the miss cached objects the open particles transform.
                CityHud.Instance.RemoveMissedCacheObjects();
            }

            if (instantiatedOpenParticles != null)
            {
                GameObject.Destroy(instantiatedOpenParticles);
            }

            ObjectRenderer.Instance.Close(true);
            ObjectRenderer.Instance.Cam.backgroundColor = objectRendererCameraOriginalBackgroundColor;

            myOwner.openStatueParent.SetActive(false);
            darkBackground.gameObject.SetActive(false);
        }

        /// <summary>
        /// Timeline with default values: the background fades in over 0.3 s, then the statue spins
        /// 5400 degrees (15 turns) over 3 s, easing in. StatueBreak fires at 3.3 − 2 = 1.3 s. A 1.5
        /// s interval follows, so completion and the state change come at 4.8 s.
        /// </summary>
        private IEnumerator OpenStatueAnimation()
        {
            Sequence sequence = DOTween.Sequence();

            // From() animates from alpha 0.25 up to the group's current alpha.
            Tween darkBackgroundfadeIn = darkBackground.GetComponent<CanvasGroup>().DOFade(0.25f, 0.3f).From();
            sequence.Append(darkBackgroundfadeIn);

            Tween rotationTween = instantiatedStatue.transform.DORotate(Vector3.up * 5400f, openStatueRotationLength, RotateMode.LocalAxisAdd).SetEase(Ease.InQuad);
            // The particles appear exactly when the spin begins, which is after the background
            // fade.
            rotationTween.OnStart(() =>
            {
                instantiatedOpenParticles.gameObject.SetActive(true);
            });
            sequence.Append(rotationTween);

            // At this point Duration(true) covers only the fade and the spin, because the exit
            // interval is appended afterwards. The callback time is therefore measured back from
            // the end of the spin.
            float breakAnimationLength = statueShakeBreakAnimationLength;
            sequence.InsertCallback(sequence.Duration(true) - breakAnimationLength, () =>
            {
                // Statues without an Animator simply skip the break animation.
                Animator statueAnimator = instantiatedStatue.GetComponent<Animator>();

                if (statueAnimator != null)
                {
                    statueAnimator.Play("StatueBreak");
                }
            });

            sequence.AppendInterval(delayBeforeExit);

            sequence.OnComplete(() =>
            {
                ChangeState(myOwner.nextStateSelector);
            });

            sequence.Play();

            yield return null;
        }
    }

    /// <summary>
    /// Main reveal step. It shows the live fighter through ObjectRenderer and animates the name,
    /// blood splashes, stars, power, class, stats and skills. When the fighter's presentation clip
    /// ends, it swaps the live render for a still snapshot. It leaves once both the menu timeline
    /// and the snapshot swap are done, plus a short delay.
    /// </summary>
    [System.Serializable]
    public class GladiatorPresentationWindowFirstPartState : FSM.FSMState
    {
        /// <summary>
        /// Hides the window's constant of the same name, so the live render and its clip use this
        /// config rather than the snapshot one.
        /// </summary>
        private static readonly string FIGHTER_THUMBNAIL_CONFIG_ID = "GLADIATOR_PRESENTATION";
        /// <summary>
        /// Shader float animated by BloodMaterialAnimation, from 1 down to the material's current
        /// value.
        /// </summary>
        private static readonly string ALPHA_CUT_SHADER_PARAM_NAME = "_AlphaCut";

        /// <summary>
        /// Seconds to wait after both the fighter and menu animations have ended before leaving.
        /// </summary>
        public float extraTimeToExit = 1.5f;

        public RenderTextureImage renderTextureImage;
        public Image topBloodSplash;
        public Image bottomBloodSplash;

        public CanvasGroup starsGroupParent;
        public RectTransform starsAnimationAnchor;

        public AudioClip enterJingle;
        /// <summary>
        /// Indexed by star position, so it needs at least as many clips as stars shown for the
        /// highest rarity.
        /// </summary>
        public AudioClip[] starAppearSounds;
        public AudioClip flashAudio;
        public AudioClip menuAppear1;
        public AudioClip menuAppear2;
        public AudioClip menuAppear3;
        public AudioClip skiilAppearsSound;

        public GameObject starAppearParticles;
        public GameObject flashParticles;
        public Transform flashParticlesAnchor;

        /// <summary>
        /// Shared materials restored onto the splash images in Exit; Enter and the tweens work on
        /// copies of them.
        /// </summary>
        public Material originalTopBloodMaterial;
        public Material originalBottomBloodMaterial;

        private GladiatorPresentationWindow myOwner;
        private Coroutine startAnimationCoroutine;
        private GameObject instantiatedSplashParticles;

        /// <summary>
        /// Two completion flags set by separate paths: the snapshot coroutine sets the fighter flag
        /// and the menu sequence sets the menu flag. Update waits for both, then counts
        /// timeCounterToExit down.
        /// </summary>
        private bool fighterAnimationEnded;
        private bool menuAnimationEnded;
        private float timeCounterToExit;

        private Material topBloodMaterial;
        private Material bottomBloodMaterial;

        private Sequence sequence;

        public override void Init()
        {
            base.Init();

            myOwner = owner as GladiatorPresentationWindow;
            myOwner.showFighterParent.SetActive(false);
            renderTextureImage.gameObject.SetActive(false);
            starsGroupParent.alpha = 1.0f;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindow.GladiatorPresentationWindowIdleState.PresentationProgress.FIRST_PART_STATE);

            // Reset on every entry, so a re-entered state waits for fresh animations and a fresh
            // delay.
            fighterAnimationEnded = false;
            menuAnimationEnded = false;
            timeCounterToExit = extraTimeToExit;

            myOwner.showFighterParent.gameObject.SetActive(true);
            // Every part the sequence reveals starts hidden, and the tween OnStart callbacks
            // activate each part as it appears.
            myOwner.fighterThumbnail.gameObject.SetActive(false);
            myOwner.rightContent.gameObject.SetActive(false);
            myOwner.powerParent.gameObject.SetActive(false);
            myOwner.statsCanvasGroup.gameObject.SetActive(false);
            myOwner.skillsCanvasGroup.gameObject.SetActive(false);
            myOwner.thumbnailImageShadowEffect.enabled = false;

            // Name and stars are set up front because the first tweens animate them. Their guard
            // flags make later calls to the same methods do nothing.
            myOwner.ConfigureName();
            myOwner.ConfigureStars();

            instantiatedSplashParticles = GameObject.Instantiate(flashParticles);
            instantiatedSplashParticles.transform.SetParent(flashParticlesAnchor, false);
            instantiatedSplashParticles.transform.localPosition = Vector3.zero;
            instantiatedSplashParticles.gameObject.SetActive(false);

            // Per-entry copies, so animating _AlphaCut does not change the shared material assets.
            // Exit restores the originals and destroys the copies.
            topBloodMaterial = new Material(originalTopBloodMaterial);
            bottomBloodMaterial = new Material(originalBottomBloodMaterial);

            topBloodSplash.material = topBloodMaterial;
            bottomBloodSplash.material = bottomBloodMaterial;

            ParticleSystemManager.Instance.CacheParticleSystem(starAppearParticles, false);
            // Runs on the owner window, so Exit can stop it through the stored handle.
            startAnimationCoroutine = myOwner.StartCoroutine(StartAnimationCoroutine());

            SoundManager.Instance.Play2DSound(enterJingle, SoundManager.SoundMangerAudiomixers.Presentation);
        }

        /// <summary>
        /// Also sets the render image alpha back to 1, because DelayedTakeSnapshot fades it to 0;
        /// the next entry then starts visible.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            topBloodSplash.material = originalTopBloodMaterial;
            bottomBloodSplash.material = originalBottomBloodMaterial;
            CanvasGroup rtCanvasGroup = renderTextureImage.GetComponent<CanvasGroup>();
            rtCanvasGroup.alpha = 1.0f;

            GameObject.Destroy(topBloodMaterial);
            GameObject.Destroy(bottomBloodMaterial);
            if (startAnimationCoroutine != null)
            {
                myOwner.StopCoroutine(startAnimationCoroutine);
            }

            // The flash particles created in Enter are destroyed on every exit.
            GameObject.Destroy(instantiatedSplashParticles.gameObject);
        }

        /// <summary>
        /// Example with the default 1.5 s: once both flags are true, the counter starts at 1.5 and
        /// drops by each frame's delta, and the first check at or below zero leaves. Heroes jump to
        /// show-off, skipping skills, hiring and naming. Others return to the selector, which goes
        /// on to the skill step.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (fighterAnimationEnded && menuAnimationEnded)
            {
                if (timeCounterToExit <= 0)
                {
                    if (myOwner.fighterData.type == FighterTypes.HERO)
                    {
                        myOwner.nextStateSelector.GoToShowOffState();
                    }
                    else
                    {
                        ChangeState(myOwner.nextStateSelector);
                    }
                }

                timeCounterToExit -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Waits until both fighter instances exist, moves the configured objects to the front
        /// canvas, and starts the live render and the fighter's presentation clip. It then builds
        /// one DOTween sequence for the UI. Times in the comments below count from the start of
        /// that sequence.
        /// </summary>
        private IEnumerator StartAnimationCoroutine()
        {
            while (myOwner.cityFighter == null)
            {
                yield return new WaitForEndOfFrame();
            }

            while (myOwner.cityFighterForSnapshot == null)
            {
                yield return new WaitForEndOfFrame();
            }

            CityHud.Instance.SetObjectsToCanvasFront(myOwner.m_objectsToFrontCanvas);

            UseObjectRendererWithFighter();

            PlayFighterAnim();

            sequence = DOTween.Sequence();

            // Top splash runs from 0 to 0.35 s. The name fade and scale are joined to it, so they
            // run from 0 to 0.75 s.
            Tween bloodTween1 = BloodMaterialAnimation(topBloodSplash, 0.35f);
            sequence.Append(bloodTween1);

            Tween nameFadeInTween = myOwner.fighterNameLabel.DOFade(0f, 0.75f).From();
            Tween nameScaleTween = myOwner.fighterNameLabel.transform.DOScale(1.5f, 0.75f).From();

            sequence.Join(nameFadeInTween);
            sequence.Join(nameScaleTween);

            Tween bloodTween2 = BloodMaterialAnimation(bottomBloodSplash, 0.35f);
            // Inserted so it ends together with the name tweens: it starts at 0.75 − 0.35 = 0.4 s.
            sequence.Insert(sequence.Duration(true) - bloodTween2.Duration(true), bloodTween2);

            // The star group fades in from 0.75 to 1.25 s.
            Tween starsFadeIn = starsGroupParent.DOFade(0f, 0.5f).From();

            sequence.Append(starsFadeIn);

            // Rarity cast to an index: a value r reveals stars 0 to r, so stars and
            // starAppearSounds must hold at least r + 1 entries. Example: r = 2 gives three stars
            // of 0.25 s each, one after another, ending at 2.0 s.
            int rarityIndex = (int)myOwner.fighterData.rarity;
            Image[] starsBackground = new Image[rarityIndex + 1];
            for (int i = 0; i <= rarityIndex; i++)
            {
                starsBackground[i] = myOwner.stars[i].transform.GetChild(0).GetComponent<Image>();
                Tween starFadeIn = starsBackground[i].DOFade(0f, 0.25f).From();
                Tween starScaleIn = starsBackground[i].transform.DOScale(2f, 0.25f).From().SetEase(Ease.OutBounce);
                sequence.Append(starFadeIn);
                sequence.Join(starScaleIn);

                // Copy of the loop variable, so each callback uses its own star rather than the
                // final value of i.
                int index = i;

                // Sound and particles fire when that star's fade actually begins in the timeline,
                // not when the sequence is built.
                starFadeIn.OnStart(() =>
                {
                    SoundManager.Instance.Play2DSound(starAppearSounds[index], SoundManager.SoundMangerAudiomixers.SFX);
                    ParticleSystemManager.Instance.Play(starAppearParticles, myOwner.stars[index].transform.position, false);
                });

                starScaleIn.OnComplete(() =>
                {
                });
            }

            sequence.AppendCallback(() =>
            {
            });

            sequence.AppendInterval(0.2f);

            // The group moves from the anchor's position and from 1.5x scale to its laid-out
            // place, both over 0.3 s.
            Tween moveStarsGroupTween = starsGroupParent.transform.DOMove(starsAnimationAnchor.position, 0.3f).From();
            sequence.Append(moveStarsGroupTween);

            Tween scaleStarsGroupTween = starsGroupParent.transform.DOScale(1.5f, 0.3f).From();
            sequence.Join(scaleStarsGroupTween);
            // Power is shown only once the star group has settled.
            sequence.AppendCallback(() =>
            {
                myOwner.ConfigPower();
            });

            CanvasGroup rightContentCanvasGroup = myOwner.rightContent.GetComponent<CanvasGroup>();
            Tween rightContentFadeInTween = rightContentCanvasGroup.DOFade(0f, 0.2f).From();
            // Class, skills and stats are filled in at the moment the right panel starts fading
            // in. The skills parent is hidden again here so it can appear later with its own fade.
            rightContentFadeInTween.OnStart(() =>
            {
                myOwner.ConfigClass();
                myOwner.skillsRevealController.ConfigSkills(myOwner.skillsParent, myOwner.fighterData);
                myOwner.ConfigureStats();

                myOwner.rightContent.SetActive(true);
                myOwner.skillsParent.gameObject.SetActive(false);
                SoundManager.Instance.Play2DSound(menuAppear1, SoundManager.SoundMangerAudiomixers.SFX);
            });

            sequence.Append(rightContentFadeInTween);

            Tween statsFadeIn = myOwner.statsCanvasGroup.DOFade(0f, 0.2f).From();
            statsFadeIn.OnStart(() =>
            {
                myOwner.statsCanvasGroup.gameObject.SetActive(true);
                SoundManager.Instance.Play2DSound(menuAppear2, SoundManager.SoundMangerAudiomixers.SFX);
            });

            Tween skillsFadeIn = myOwner.skillsCanvasGroup.DOFade(0f, 0.2f).From();
            skillsFadeIn.OnStart(() =>
            {
                myOwner.skillsCanvasGroup.gameObject.SetActive(true);
                SoundManager.Instance.Play2DSound(menuAppear2, SoundManager.SoundMangerAudiomixers.SFX);
            });

            sequence.Append(statsFadeIn);

            // For heroes, the five slots shrink to zero instantly while the stats fade in, so they
            // can pop in one at a time after the skills panel.
            if (myOwner.fighterData.type == FighterTypes.HERO)
            {
                // These fixed indexes need at least two active and three passive slots.
                var hide0 = myOwner.activeSkillsSlots[0].transform.DOScale(0, 0);
                var hide1 = myOwner.activeSkillsSlots[1].transform.DOScale(0, 0);
                var hide2 = myOwner.passiveSkillsSlots[0].transform.DOScale(0, 0);
                var hide3 = myOwner.passiveSkillsSlots[1].transform.DOScale(0, 0);
                var hide4 = myOwner.passiveSkillsSlots[2].transform.DOScale(0, 0);
                sequence.Join(hide0);
                sequence.Join(hide1);
                sequence.Join(hide2);
                sequence.Join(hide3);
                sequence.Join(hide4);
            }

            sequence.Append(skillsFadeIn);

            if (myOwner.fighterData.type == FighterTypes.HERO)
            {
                // Each slot scales in from 2x over 0.7 s, one after another, with a sound at each
                // start; the joined zero-length tween sets scale 1 at the same moment. The five
                // pops add 3.5 s to the sequence.
                var move0 = myOwner.activeSkillsSlots[0].transform.DOScale(2.0f, 0.7f).From().OnStart(() =>
                {
                    SoundManager.Instance.Play2DSound(skiilAppearsSound, SoundManager.SoundMangerAudiomixers.SFX);
                });
                var move1 = myOwner.activeSkillsSlots[1].transform.DOScale(2.0f, 0.7f).From().OnStart(() =>
                {
                    SoundManager.Instance.Play2DSound(skiilAppearsSound, SoundManager.SoundMangerAudiomixers.SFX);
                });
                var move2 = myOwner.passiveSkillsSlots[0].transform.DOScale(2.0f, 0.7f).From().OnStart(() =>
                {
                    SoundManager.Instance.Play2DSound(skiilAppearsSound, SoundManager.SoundMangerAudiomixers.SFX);
                });
                var move3 = myOwner.passiveSkillsSlots[1].transform.DOScale(2.0f, 0.7f).From().OnStart(() =>
                {
                    SoundManager.Instance.Play2DSound(skiilAppearsSound, SoundManager.SoundMangerAudiomixers.SFX);
                });
                var move4 = myOwner.passiveSkillsSlots[2].transform.DOScale(2.0f, 0.7f).From().OnStart(() =>
                {
                    SoundManager.Instance.Play2DSound(skiilAppearsSound, SoundManager.SoundMangerAudiomixers.SFX);
                });
                var reset0 = myOwner.activeSkillsSlots[0].transform.DOScale(1f, 0);
                var reset1 = myOwner.activeSkillsSlots[1].transform.DOScale(1f, 0);
                var reset2 = myOwner.passiveSkillsSlots[0].transform.DOScale(1f, 0);
                var reset3 = myOwner.passiveSkillsSlots[1].transform.DOScale(1f, 0);
                var reset4 = myOwner.passiveSkillsSlots[2].transform.DOScale(1f, 0);
                sequence.Append(move0);
                sequence.Join(reset0);
                sequence.Append(move1);
                sequence.Join(reset1);
                sequence.Append(move2);
                sequence.Join(reset2);
                sequence.Append(move3);
                sequence.Join(reset3);
                sequence.Append(move4);
                sequence.Join(reset4);
            }

            sequence.Play();
            // Attached right after Play in the same frame, so it is in place before the sequence
            // ends and sets the menu flag at its end.
            sequence.OnComplete(() =>
            {
                menuAnimationEnded = true;
            });

            yield return null;
        }

        /// <summary>
        /// Tweens _AlphaCut on the image's current material, from 1 to its present value. Enter has
        /// already put the per-entry copy on the image.
        /// </summary>
        private Tween BloodMaterialAnimation(Image _bloodImage, float _animLength)
        {
            return _bloodImage.material.DOFloat(1f, ALPHA_CUT_SHADER_PARAM_NAME, _animLength).From();
        }

        /// <summary>
        /// Plays the presentation clip named in the fighter's config and registers
        /// FighterAnimationFinishes with the animation notifier. Without a matching config nothing
        /// is registered, so fighterAnimationEnded stays false and Update never advances. Blinking
        /// is turned off while the clip plays.
        /// </summary>
        private void PlayFighterAnim()
        {
            ThumbnailConfigsArray thumbnail = myOwner.cityFighter.GetComponent<ThumbnailConfigsArray>();
            if (thumbnail != null)
            {
                ThumbnailConfig fighterThumbConfig = thumbnail.GetConfig(FIGHTER_THUMBNAIL_CONFIG_ID);
                if (fighterThumbConfig != null)
                {
                    FighterThumbnailConfig conf = fighterThumbConfig as FighterThumbnailConfig;

                    Animator anim = myOwner.cityFighter.GetComponent<Animator>();
                    anim.Play(conf.animationName);

                    myOwner.cityFighter.GetComponent<AnimationNotifier>().RegisterPresentationFinishesCallback(FighterAnimationFinishes);

                    myOwner.cityFighter.GetComponent<BlinkController>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Called when the presentation clip ends: activates the flash particles on the front
        /// canvas, plays the flash sound, then starts the snapshot swap.
        /// </summary>
        private void FighterAnimationFinishes()
        {
            instantiatedSplashParticles.gameObject.SetActive(true);
            CityHud.Instance.SetObjectsToCanvasFront(new Transform[] { instantiatedSplashParticles.transform });
            SoundManager.Instance.Play2DSound(flashAudio, SoundManager.SoundMangerAudiomixers.SFX);

            myOwner.StartCoroutine(DelayedTakeSnapshot(0f));
        }

        /// <summary>
        /// Fades the live render out over 0.15 s, takes the still snapshot, fades the thumbnail in
        /// over 0.15 s, and only then marks the fighter side done. With a delay of 0 the whole swap
        /// takes about 0.3 s.
        /// </summary>
        private IEnumerator DelayedTakeSnapshot(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            CanvasGroup rtCanvasGroup = renderTextureImage.GetComponent<CanvasGroup>();
            rtCanvasGroup.DOFade(0f, 0.15f);
            yield return new WaitForSeconds(0.15f);
            myOwner.TakeFighterSnapshot(false);

            rtCanvasGroup = myOwner.fighterThumbnail.GetComponent<CanvasGroup>();
            rtCanvasGroup.DOFade(0f, 0.15f).From();
            yield return new WaitForSeconds(0.15f);

            fighterAnimationEnded = true;
        }

        /// <summary>
        /// Turns the renderer plane on, opens the renderer on the live fighter at the image's pixel
        /// size, and makes the fighter look at the renderer camera.
        /// </summary>
        private void UseObjectRendererWithFighter()
        {
            ObjectRenderer.Instance.ShowPlane = true;
            Vector2 objectRendererPixelSize = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, renderTextureImage.transform as RectTransform);
            ObjectRenderer.Instance.OpenInstantiated(myOwner.cityFighter.gameObject, FIGHTER_THUMBNAIL_CONFIG_ID, (int)objectRendererPixelSize.x, (int)objectRendererPixelSize.y,
                                                     15f, 10f, 50f,
                                                     true, true);
            myOwner.cityFighter.GetComponent<FighterCityController>().ToogleLookAt(ObjectRenderer.Instance.Cam.transform);
        }
    }

    /// <summary>
    /// Offers a skill choice when the fighter manager generates one; otherwise it passes straight
    /// through to the next step.
    /// </summary>
    [System.Serializable]
    public class GladiatorPresentationWindowSelectSkillState : FSM.FSMState
    {
        public AudioClip skillSelectedSound;

        private GladiatorPresentationWindow myOwner;
        /// <summary>
        /// Whether the offered skills are active ones. Set in Enter and read again by
        /// SkillSelectedCallback.
        /// </summary>
        private bool active;

        public override void Init()
        {
            base.Init();

            myOwner = owner as GladiatorPresentationWindow;
            myOwner.showFighterParent.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindow.GladiatorPresentationWindowIdleState.PresentationProgress.SELECT_SKILL_STATE);
            myOwner.showFighterParent.SetActive(true);

            bool fighterHasPendingSkills = GameFSM.gameData.FighterHasPendingSkills(myOwner.fighterData.id);

            SkillScriptableObject[] selectableSkills = null;
            int fighterRank = 0;

            // Returns whether there is a choice to make, and fills in the candidate skills, the
            // rank, and the active flag.
            bool skillsToSelect = FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(myOwner.fighterData,
                                                                                             fighterHasPendingSkills,
                                                                                             out selectableSkills,
                                                                                             out fighterRank,
                                                                                             out active);

            myOwner.skillsRevealController.ConfigSkills(myOwner.skillsParent, myOwner.fighterData);

            if (skillsToSelect)
            {
                Transform selectedSlot = null;

                if (active)
                {
                    // The target is the slot right after the existing skills: a fighter with one
                    // active skill gets slot 1. The skill count must be below the slot array
                    // length.
                    selectedSlot = myOwner.activeSkillsSlots[myOwner.fighterData.activeSkills.Count].transform;
                }
                else
                {
                    selectedSlot = myOwner.passiveSkillsSlots[myOwner.fighterData.passiveSkills.Count].transform;
                }

                CityHud.Instance.SetObjectsToCanvasFront(new Transform[] { CityHud.Instance.skillSelectionWindow.transform });
                CityHud.Instance.OpenSkillSelectionWindow(myOwner.fighterData, fighterRank, SkillSelectedCallback, selectedSlot, selectableSkills);

                // The guard flags make these calls do nothing if the first part already ran them.
                // Only the snapshot call can pass its guard when no snapshot has been taken yet.
                myOwner.ConfigureName();
                myOwner.ConfigClass();
                myOwner.ConfigureStats();
                myOwner.ConfigPower();
                myOwner.TakeFighterSnapshot(false);
            }
            else
            {
                ChangeState(myOwner.nextStateSelector);
            }
        }

        /// <summary>
        /// Stores the chosen skill, clears any pending-skill record, saves with upload, refreshes
        /// the skill panel, then advances to the hiring step.
        /// </summary>
        private void SkillSelectedCallback(SkillScriptableObject _selectedSkill, int _skillLevel)
        {
            SoundManager.Instance.Play2DSound(skillSelectedSound, SoundManager.SoundMangerAudiomixers.SFX);
            // Passes !active because in this class true selects passive skills, as in the
            // GetSkillList and LoadSkill calls.
            myOwner.fighterData.AddNewSkill(_selectedSkill.ID(), !active, _skillLevel);

            if (GameFSM.gameData.FighterHasPendingSkills(myOwner.fighterData.id))
            {
                GameFSM.gameData.RemovePendingSkills(myOwner.fighterData.id);
            }

            SaveGameManager.Instance.SaveGameSoftWithUpload("SkillSelection");

            myOwner.skillsRevealController.ConfigSkills(myOwner.skillsParent, myOwner.fighterData);

            ChangeState(myOwner.nextStateSelector);
        }
    }

    /// <summary>
    /// Decision step: hire, sell, view evolution, or pay to reopen the statue. Button handlers are
    /// added on Enter and removed on Exit, so re-entering does not add them twice.
    /// </summary>
    [System.Serializable]
    public class GladiatorPresentationWindowAddOrRetireState : FSM.FSMState
    {
        public RebornButton hireFighterButton;
        public RebornButton retireFighterButton;
        public RebornButton evolutionButton;
        public GFFBuyHardButton reopenButton;

        private GladiatorPresentationWindow myOwner;

        public override void Init()
        {
            base.Init();

            myOwner = owner as GladiatorPresentationWindow;

            myOwner.showFighterParent.SetActive(false);
            hireFighterButton.gameObject.SetActive(false);
            retireFighterButton.gameObject.SetActive(false);
            evolutionButton.gameObject.SetActive(false);
            reopenButton.gameObject.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindow.GladiatorPresentationWindowIdleState.PresentationProgress.ADD_OR_RETIRE_STATE);

            myOwner.ConfigureName();
            myOwner.ConfigClass();
            myOwner.ConfigureStats();
            myOwner.ConfigPower();

            hireFighterButton.gameObject.SetActive(true);
            retireFighterButton.gameObject.SetActive(true);
            evolutionButton.gameObject.SetActive(true);

            EventTracker.Instance.GladiatorStatueOpen(myOwner.statue, myOwner.fighterData);

            // Reopening is offered only when there is a statue that is not marked equipedStatue,
            // and the hard-coin counter is shown alongside it.
            if (myOwner.statue != null && !myOwner.statue.equipedStatue)
            {
                CityHud.Instance.ActivateResourcesHud();
                CityHud.Instance.EnableSpecificResources(new ResourceTypes[] { ResourceTypes.HARD_COIN });
                reopenButton.gameObject.SetActive(true);
                int reopenCost = GetReopenCost();
                reopenButton.Initialize("OPEN_STATUE_AGAIN_BUTTON", "Open statue again", OpenStatueAgain, reopenCost);
            }

            hireFighterButton.OnClickEvent += HireFighterButton_OnClickEvent;
            retireFighterButton.OnClickEvent += RetireFighterButton_OnClickEvent;
            evolutionButton.OnClickEvent += EvolutionButton_OnClickEvent;

            myOwner.skillsRevealController.Initialize(myOwner.fighterData);
        }

        /// <summary>
        /// Besides removing the handlers, Exit restores the fighter window's popup and
        /// background-close settings, which the evolution path changes.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            hireFighterButton.OnClickEvent -= HireFighterButton_OnClickEvent;
            retireFighterButton.OnClickEvent -= RetireFighterButton_OnClickEvent;
            evolutionButton.OnClickEvent -= EvolutionButton_OnClickEvent;

            CityHud.Instance.DisableResourcesHud();
            CityHud.Instance.FighterWindow.popUpWindow = false;
            CityHud.Instance.FighterWindow.ToggleCloseIfBackgroundClicked(true);

            hireFighterButton.gameObject.SetActive(false);
            retireFighterButton.gameObject.SetActive(false);
            evolutionButton.gameObject.SetActive(false);
            reopenButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adds the fighter to the city and clears the pending hire before advancing to the naming
        /// step.
        /// </summary>
        private void HireFighterButton_OnClickEvent(GameObject _source)
        {
            CityManager.Instance.AddGladiator(myOwner.fighterData);
            GameFSM.gameData.RemovePendingFighterToHire();

            ChangeState(myOwner.nextStateSelector);
        }

        private void RetireFighterButton_OnClickEvent(GameObject _source)
        {
            EventTracker.Instance.UIInteraction("Button", "Sell", "Fighter");

            // The first entry of the price list is used as the sale price shown to the player.
            GFFResourcesCollection fighterPrice = FighterManager.Instance.GetFighterPrice(myOwner.fighterData)[0];
            CityHud.Instance.SetObjectsToCanvasFront(new Transform[] { GFFBuySellWindow.Instance.transform});
            GFFBuySellWindow.Instance.Open(RebornLocalization.Get("SELL_GLADIATOR"),
                                           RebornLocalization.Get("SELL_GLADIATOR_DESCRITIPTION", myOwner.fighterData.name),
                                           "Sell Gladiator",
                                           fighterPrice,
                                           OnFighterSold,
                                           false);
        }

        private void EvolutionButton_OnClickEvent(GameObject _source)
        {
            // A temporary fighter is built only to open the evolution view and is destroyed right
            // away. If it has no CityFighter, nothing opens.
            GameObject go = FighterManager.Instance.InstantiateFighter(myOwner.fighterData, true, null, new FIGHTER_PREFABS[] { FIGHTER_PREFABS.CITY, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.STATS });
            CityFighter fighter = go.GetComponent<CityFighter>();

            if (fighter != null)
            {
                CityHud.Instance.FighterWindow.ToggleCloseIfBackgroundClicked(false);
                CityHud.Instance.SetObjectsToCanvasFront(new Transform[] { CityHud.Instance.FighterWindow.transform });
                CityHud.Instance.FighterWindow.OpenEvolution(fighter);
                // Closing the fighter window triggers a rebuild of this window's fighters.
                CityHud.Instance.FighterWindow.OnClose += FighterWindowOnOnClose;
            }

            GameObject.Destroy(go);
        }

        /// <summary>
        /// Removes itself, so one close causes one rebuild. The work runs as a CityHud coroutine
        /// and waits for the end of the frame first.
        /// </summary>
        private void FighterWindowOnOnClose()
        {
            CityHud.Instance.StartCoroutine(FighterOnCloseAsync());
            CityHud.Instance.FighterWindow.OnClose -= FighterWindowOnOnClose;
        }

        /// <summary>
        /// Replaces both fighter instances with fresh ones built from fighterData and forces a new
        /// snapshot; without the force flag, the guard in TakeFighterSnapshot would skip it.
        /// </summary>
        private IEnumerator FighterOnCloseAsync()
        {
            yield return new WaitForEndOfFrame();

            if (myOwner.cityFighter != null)
            {
                GameObject.Destroy(myOwner.cityFighter.gameObject);
            }

            if (myOwner.cityFighterForSnapshot != null)
            {
                GameObject.Destroy(myOwner.cityFighterForSnapshot.gameObject);
            }

            myOwner.InstantiateFighter(null, false);
            myOwner.InstantiateFighter(null, true);

            myOwner.TakeFighterSnapshot(true);
            myOwner.SetAnimation(GladiatorPresentationWindow.FIGHTER_THUMBNAIL_CONFIG_ID);
        }

        /// <summary>
        /// On success, credits the current fighter's price in hard coins, drops the pending hire,
        /// and rolls a new fighter from the same statue at the current HQ level. It then closes all
        /// windows and opens a new presentation with consumeStatue false, so the statue is not used
        /// up again.
        /// </summary>
        private void OpenStatueAgain(bool _success)
        {
            if (_success)
            {
                HardCoinsSavingsController.Instance.AddHardCoins(FighterManager.Instance.GetFighterPrice(myOwner.fighterData)[0].quantity);

                GameFSM.gameData.RemovePendingFighterToHire();
                int hqLevel = GameFSM.gameData.GetHqLevel();
                FighterData newFighter = FighterManager.Instance.GetRandomStatueFighter(myOwner.statue, hqLevel);

                myOwner.Close();
                GFFWindow.CloseAll();

                EventTracker.Instance.UIInteraction("Button", "Statue ReRoll", myOwner.statue.name);
                CityHud.Instance.OpenGladiatorPresentationWindow(newFighter, false, myOwner.statue, false, false);
            }
        }

        /// <summary>
        /// Statue cost minus the current fighter's price. Example: a statue costing 100 and a
        /// fighter priced at 30 give a reopen cost of 70.
        /// </summary>
        private int GetReopenCost()
        {
            int fighterCost = FighterManager.Instance.GetFighterPrice(myOwner.fighterData)[0].quantity;
            int statueCost = myOwner.statue.GetCurrentCost().quantity;

            return statueCost - fighterCost;
        }

        /// <summary>
        /// Setting fighterSold makes Close open the hiring building instead of the fighter window.
        /// </summary>
        private void OnFighterSold(bool _sold, int _hardCoinsCost)
        {
            if (_sold)
            {
                CityManager.Instance.SellGladiator(myOwner.cityFighter, false);
                GameFSM.gameData.RemovePendingFighterToHire();

                myOwner.fighterSold = true;
                myOwner.Close();
                SaveGameManager.Instance.SaveGame();
            }
        }
    }

    /// <summary>
    /// Lets the player rename the fighter, then advances to the show-off step.
    /// </summary>
    [System.Serializable]
    public class GladiatorPresentationWindowSelectNameState : FSM.FSMState
    {
        private static readonly string NAME_FIGHTER_TTILE_KEY = "NAME_FIGHTER_TITLE";

        private GladiatorPresentationWindow myOwner;

        public override void Init()
        {
            base.Init();

            myOwner = owner as GladiatorPresentationWindow;
            myOwner.showFighterParent.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindow.GladiatorPresentationWindowIdleState.PresentationProgress.SELECT_NAME_STATE);

            CityHud.Instance.SetObjectsToCanvasFront(new Transform[] { CityHud.Instance.writeNameWindow.transform } );
            // Passes the current name, the title key, the maximum name length and the name label.
            CityHud.Instance.OpenWriteTextWindow(myOwner.fighterData.name, NAME_FIGHTER_TTILE_KEY, FighterManager.FIGHTER_NAME_MAX_LENGH, null, new Text[] { myOwner.fighterNameLabel });
            // Subscribed on each entry; the handler removes itself on its first call.
            CityHud.Instance.writeNameWindow.OnWriteNameEnd += CityHud_Instance_writeNameWindow_OnWriteNameEnd;
        }

        private void CityHud_Instance_writeNameWindow_OnWriteNameEnd(string _newName)
        {
            CityHud.Instance.writeNameWindow.OnWriteNameEnd -= CityHud_Instance_writeNameWindow_OnWriteNameEnd;
            myOwner.fighterData.SetFighterName(_newName);

            ChangeState(myOwner.nextStateSelector);
        }
    }

    [System.Serializable]
    public class GladiatorPresentationWindowSecondPartState : FSM.FSMState
    {
        private GladiatorPresentationWindow myOwner;
        private Coroutine animationCoroutine;

        public override void Init()
        {
            base.Init();

            myOwner = owner as GladiatorPresentationWindow;
            myOwner.showFighterParent.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.showFighterParent.SetActive(true);

            myOwner.ConfigureStars();
            myOwner.ConfigureName();
            myOwner.ConfigPower();

            animationCoroutine = myOwner.StartCoroutine(StartAnimationCoroutine());
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (animationCoroutine != null)
            {
                myOwner.StopCoroutine(animationCoroutine);
            }
        }

        private IEnumerator StartAnimationCoroutine()
        {
            Sequence sequence = DOTween.Sequence();

            CanvasGroup rightContentCanvasGroup = myOwner.rightContent.GetComponent<CanvasGroup>();
            rightContentCanvasGroup.DOFade(0f, 0.35f).From();

            sequence.Play();

            yield return null;
        }
    }

    /// <summary>
    /// Last step: shows the complete card with share and exit buttons.
    /// </summary>
    [System.Serializable]
    public class GladiatorPresentationWindowShowOffState : FSM.FSMState
    {
        public RebornButton shareButton;
        public RebornButton exitButton;

        private GladiatorPresentationWindow myOwner;

        public override void Init()
        {
            base.Init();

            myOwner = owner as GladiatorPresentationWindow;
            myOwner.showFighterParent.SetActive(false);
            shareButton.gameObject.SetActive(false);
            exitButton.gameObject.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.nextStateSelector.SetCurrentProgress(GladiatorPresentationWindow.GladiatorPresentationWindowIdleState.PresentationProgress.SHOW_OFF_STATE);

            shareButton.OnClickEvent += ShareButton_OnClickEvent;
            exitButton.OnClickEvent += ExitButton_OnClickEvent;
            myOwner.showFighterParent.SetActive(true);

            shareButton.gameObject.SetActive(true);
            exitButton.gameObject.SetActive(true);

            // Every configure call is guarded. In show-off mode this is where the card is first
            // built; after the earlier steps these calls do nothing.
            myOwner.ConfigureName();
            myOwner.ConfigClass();
            myOwner.ConfigureStars();
            myOwner.ConfigureStats();
            myOwner.ConfigPower();
            myOwner.skillsRevealController.ConfigSkills(myOwner.skillsParent, myOwner.fighterData);
            myOwner.TakeFighterSnapshot(false);

            myOwner.SetAnimation(FIGHTER_THUMBNAIL_CONFIG_ID);

            myOwner.skillsRevealController.Initialize(myOwner.fighterData);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            shareButton.OnClickEvent -= ShareButton_OnClickEvent;
            exitButton.OnClickEvent -= ExitButton_OnClickEvent;

            shareButton.gameObject.SetActive(false);
            exitButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Closing resets progress through Close, so this ends the presentation without going
        /// through the selector.
        /// </summary>
        private void ExitButton_OnClickEvent(GameObject _source)
        {
            myOwner.Close();
        }

        private void ShareButton_OnClickEvent(GameObject _source)
        {
            myOwner.ShareFighterImage();
        }
    }
    #endregion States

    public FSM Fsm { get; private set; }
    /// <summary>
    /// State objects set in the inspector; Awake registers these seven with the FSM.
    /// </summary>
    public GladiatorPresentationWindowIdleState nextStateSelector;
    public GladiatorPresentationWindowOpenStatueState openStatueState;
    public GladiatorPresentationWindowFirstPartState firstPartState;
    public GladiatorPresentationWindowSelectSkillState selectSkillState;
    public GladiatorPresentationWindowAddOrRetireState addOrRetireState;
    public GladiatorPresentationWindowSelectNameState selectNameState;
    public GladiatorPresentationWindowShowOffState showOffState;

    #region Buttons

    public Thumbnail fighterThumbnail;
    public Shadow thumbnailImageShadowEffect;

    public Text classNameLabel;
    public Text rankAndLevelLabel;
    public Text fighterNameLabel;
    public Text powerLabel;

    public Image classIcon;

    public FighterDetailSkill[] activeSkillsSlots;
    public FighterDetailSkill[] passiveSkillsSlots;

    public StatDetail statTemplate;

    public GameObject showFighterParent;
    public GameObject openStatueParent;
    public GameObject rightContent;
    public GameObject powerParent;

    public GameObject skillsParent;

    public CanvasGroup statsCanvasGroup;
    public CanvasGroup skillsCanvasGroup;

    public Image[] stars;

    [SerializeField]
    private SkillsRevealController skillsRevealController;

    #endregion Buttons

    /// <summary>
    /// Transforms moved to the front canvas when the first part's animation starts.
    /// </summary>
    [SerializeField] private Transform[] m_objectsToFrontCanvas;

    /// <summary>
    /// Live fighter used by the object renderer and for power and stat values. A second instance is
    /// kept for the snapshot.
    /// </summary>
    private CityFighter cityFighter;
    private CityFighter cityFighterForSnapshot;
    private FighterData fighterData;
    /// <summary>
    /// Statue the fighter came from. It may be null, in which case the statue step is skipped.
    /// </summary>
    private StatueSO statue;

    /// <summary>
    /// Name given to a fighter while it is being instantiated. It is cleared once the instance
    /// exists, and Close passes it to RemoveAsyncRequest while it is still set.
    /// </summary>
    private string fighterAsyncId;
    private string fighterAsyncIdForSnapshot;

    private StatDetail[] fighterStatsDetails;
    private CanvasGroup canvasGroup;

    private bool fighterSold = false;

    protected override void Awake()
    {
        base.Awake();

        canvasGroup = GetComponent<CanvasGroup>();

        // The FSM is created with this window as owner; each state's Init casts that owner back to
        // reach the window.
        Fsm = FSM.CreateFSM(this);
        Fsm.AddFSMState(nextStateSelector,
                        openStatueState,
                        firstPartState,
                        selectSkillState,
                        addOrRetireState,
                        selectNameState,
                        showOffState);

        NativeShare = gameObject.GetComponent<NativeShare>();
    }

    public override void Open()
    {
        base.Open();
    }

    /// <summary>
    /// Resets per-presentation data, builds both fighter instances, then picks the entry step.
    /// Dependent state is set in this order before any step state runs.
    /// </summary>
    public void Open(FighterData _fighter, bool _showOffMode, StatueSO _fighterStatue = null, bool _consumeStatue = true, bool _hiringHero = false)
    {
        Open();

        canvasGroup.alpha = 1.0f;
        fighterSold = false;
        fighterData = _fighter;
        statue = _fighterStatue;
        // Example: a screen 1920 wide gives 0.75, and one 1080 wide gives 1.
        fighterThumbnail.resolutionMultiplier = Screen.width > 1140 ? 0.75f : 1f;
        // Resets the run-once guards so each presentation rebuilds its class, power, name, stats,
        // stars and snapshot.
        classConfigured = powerConfigured = nameConfigured = statsConfigured = starsConfigured = snapshotTaked = false;

        InstantiateFighter(null, false);
        InstantiateFighter(null, true);

        skillsRevealController.ResetSkillReveals();

        CityHud.Instance.DisableResourcesHud();
        CityHud.Instance.TogglePiggyBankButton(false);

        // Three entries. Hiring a hero starts at the first part, and show-off mode goes to the
        // final card. Otherwise the statue is consumed if asked, the fighter is recorded as the
        // pending hire and saved, and the sequence starts with the statue.
        if (!_hiringHero)
        {
            if (!_showOffMode)
            {
                if (_fighterStatue != null)
                {
                    if (_consumeStatue)
                    {
                        GameFSM.gameData.UseStatue(_fighterStatue);
                    }
                }
                GameFSM.gameData.SetPendingFighterToHire(_fighter);
                SaveGameManager.Instance.SaveGame();
                Fsm.ChangeState(nextStateSelector);
            }
            else
            {
                nextStateSelector.GoToShowOffState();
            }
        }
        else
        {
            nextStateSelector.GoToFirstStep();
        }
    }

    /// <summary>
    /// Tears down everything the presentation created and reopens the related window. fighterData
    /// is read here, so it must still be set when Close starts.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        // Turns back on the thumbnail camera effects that TakeFighterSnapshot turns off.
        ToggleSnapshotEffects(true);

        CityHud.Instance.ActivateResourcesHud();
        CityHud.Instance.RestoreResources();
        CityHud.Instance.TogglePiggyBankButton(true);

        if (!string.IsNullOrEmpty(fighterAsyncId))
        {
            FighterManager.Instance.RemoveAsyncRequest(fighterAsyncId);
        }

        if (!string.IsNullOrEmpty(fighterAsyncIdForSnapshot))
        {
            FighterManager.Instance.RemoveAsyncRequest(fighterAsyncIdForSnapshot);
        }

        if (cityFighter != null)
        {
            Destroy(cityFighter.gameObject);
        }

        if (cityFighterForSnapshot != null)
        {
            Destroy(cityFighterForSnapshot.gameObject);
        }

        // Destroys the stat rows cloned by ConfigureStats.
        if (fighterStatsDetails!=null)
        {
            for (int i = 0; i < fighterStatsDetails.Length; ++i)
            {
                Destroy(fighterStatsDetails[i].gameObject);
            }

            fighterStatsDetails = null;
        }

        ObjectRenderer.Instance.Close(true);
        fighterThumbnail.DestroyThumbnail();

        // Progress goes back to NONE so the next Open starts from the statue or the chosen entry
        // step.
        nextStateSelector.Reset();

        showFighterParent.gameObject.SetActive(false);
        openStatueParent.gameObject.SetActive(false);

        // The id is kept before fighterData is cleared at the end, so the fighter can be looked up
        // in the city.
        string oldFighterId = fighterData.id;

        cityFighter = null;
        cityFighterForSnapshot = null;

        // Unless the fighter was sold, the fighter window reopens on its city instance (for
        // non-heroes, only if found) or on the hero's city fighter looked up by name. After a
        // sale, the gladiator residence's hiring view opens if that building exists.
        if (!fighterSold)
        {
            //Re-open fighter window
            if (fighterData.type != FighterTypes.HERO)
            {
                AbstractEntity fighterEntity = CityManager.Instance.GetEntity(oldFighterId);

                if (fighterEntity != null)
                {
                    CityHud.Instance.FighterWindow.OpenWithOwnedFighter(fighterEntity as CityFighter);
                }
            }
            else
            {
                HeroFigtherSO fighter = FighterManager.Instance.heroesUnlocks.GetHeroByName(fighterData.name);
                CityHud.Instance.FighterWindow.OpenWithOwnedFighter(fighter.GetCityFighter());
            }
        }
        else
        {
            Building statueCorrespondingBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);

            if (statueCorrespondingBuilding != null)
            {
                CityHud.Instance.OpenHireGladiator(statueCorrespondingBuilding);
            }
        }

        fighterData = null;

        skillsRevealController.ToggleRevealButtons(false);

        ObjectRenderer.Instance.Close(true);
        CityHud.Instance.ReturnAllObjectsToOriginalCanvas();
    }

    /// <summary>
    /// Creates the live or snapshot fighter for fighterData, names it after its purpose, stores it
    /// in the matching field, then invokes the optional callback.
    /// </summary>
    private void InstantiateFighter(System.Action _fighterCreated, bool _forSnapshot)
    {
        string fighterAsyncName = null;

        if (_forSnapshot)
        {
            // Example: fighter id abc becomes abc_PRESENTATION_SNAPSHOT; the live instance gets
            // abc_PRESENTATION.
            fighterAsyncName = fighterAsyncIdForSnapshot = string.Format("{0}_PRESENTATION_SNAPSHOT", fighterData.id);
        }
        else
        {
            fighterAsyncName = fighterAsyncId = string.Format("{0}_PRESENTATION", fighterData.id);
        }

        // Global accumulated bonus stats, computed on the city's example fighter stats, are passed
        // to the new fighter.
        Dictionary<StatType, float> exampleFighterBonusStats = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(CityManager.Instance.exampleFighterStats.fighterStats);
        GameObject fighterGO = FighterManager.Instance.InstantiateFighter(fighterData, true, exampleFighterBonusStats, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);

        if (_forSnapshot)
        {
            cityFighterForSnapshot = fighterGO.GetComponent<CityFighter>();
            cityFighterForSnapshot.name = fighterAsyncName;
            fighterAsyncIdForSnapshot = null;
        }
        else
        {
            cityFighter = fighterGO.GetComponent<CityFighter>();
            cityFighter.name = fighterAsyncName;
            fighterAsyncId = null;
        }

        _fighterCreated?.Invoke();
    }

    private bool snapshotTaked = false;

    /// <summary>
    /// Runs once per presentation unless forced. It does nothing while the snapshot fighter is
    /// missing.
    /// </summary>
    private void TakeFighterSnapshot(bool forceTakeSnapshot = false)
    {
        if (snapshotTaked && !forceTakeSnapshot) return;
        if (cityFighterForSnapshot == null) return;

        snapshotTaked = true;
        // The thumbnail camera effects are switched off for the capture and switched back on in
        // Close.
        ToggleSnapshotEffects(false);
        ObjectRenderer.Instance.OpenInstantiated(cityFighter.gameObject, GladiatorPresentationWindow.FIGHTER_THUMBNAIL_CONFIG_ID, 0, 0, 15f,
                                                                                                         10f,
                                                                                                         50f, true, true);
    }

    /// <summary>
    /// Plays the animation from the live fighter's config for the given id and turns off blinking.
    /// It does nothing when there is no config array or no matching config.
    /// </summary>
    private void SetAnimation(string fighterThumbNailConfigID)
    {
        //Lets setup the correct animation for the fighter thumbnail
        ThumbnailConfigsArray thumbnail = cityFighter.GetComponent<ThumbnailConfigsArray>();
        if (thumbnail != null)
        {
            ThumbnailConfig fighterThumbConfig = thumbnail.GetConfig(fighterThumbNailConfigID);
            if (fighterThumbConfig != null)
            {
                FighterThumbnailConfig conf = fighterThumbConfig as FighterThumbnailConfig;

                Animator anim = cityFighter.GetComponent<Animator>();
                anim.Play(conf.animationName);

                cityFighter.GetComponent<BlinkController>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Enables or disables the SSAO and Beautify components on the thumbnail camera, skipping
    /// whichever is absent.
    /// </summary>
    private void ToggleSnapshotEffects(bool _toggle)
    {
        UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion tempSSAO = ThumbnailManager.Instance.Cam.GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>();

        if (tempSSAO != null)
        {
            tempSSAO.enabled = _toggle;
        }

        BeautifyEffect.Beautify tempBeauty = ThumbnailManager.Instance.Cam.GetComponent<BeautifyEffect.Beautify>();

        if (tempBeauty != null)
        {
            tempBeauty.enabled = _toggle;
        }
    }

    private bool classConfigured = false;

    /// <summary>
    /// Non-heroes take their class key from the unlock group of their visual prefab. Heroes use the
    /// localized HERO_CLASS_NAME, and the result is then passed through the localizer like the
    /// other key.
    /// </summary>
    private void ConfigClass()
    {
        if (classConfigured) return;

        classConfigured = true;

        string classDataID = string.Empty;

        if (fighterData.type != FighterTypes.HERO)
        {
            classDataID = FighterManager.Instance.fighterTypeUnlockTable.SearchFighterUnlock(fighterData.visualPrefab).unlockGroup.ToString();
        }
        else
        {
            classDataID = RebornLocalization.Get("HERO_CLASS_NAME");
        }

        classNameLabel.text = RebornLocalization.Get(classDataID);
        // Applied after the text is set, so it works on the final label string.
        classNameLabel.ArabicFix();

        // Rank and meta level text comes from the fighter's meta level, and the icon is picked by
        // fighter type.
        rankAndLevelLabel.text = FighterManager.Instance.GetReadableRankAndMetaLevel(fighterData.GetMetaLevel());
        classIcon.sprite = FighterManager.Instance.GetClassSprite(fighterData.type);
    }

    /// <summary>
    /// Fills the active and then the passive slots in the order of each dictionary, and empties the
    /// remaining slots. Each list must fit in its slot array. Reveal icons are turned off on every
    /// slot.
    /// </summary>
    public void ConfigSkills()
    {
        skillsParent.gameObject.SetActive(true);

        // Configure active skills
        Dictionary<string, int> activeSkillList = fighterData.GetSkillList(false);
        Dictionary<string, int> passiveSkillList = fighterData.GetSkillList(true);
        int index = 0;
        foreach (KeyValuePair<string, int> kvp in activeSkillList)
        {
            SkillScriptableObject skillScriptableObject = FighterManager.Instance.LoadSkill(kvp.Key, false);
            FighterDetailSkill detailSkill = activeSkillsSlots[index];
            detailSkill.Initialize(skillScriptableObject, kvp.Value);
            detailSkill.Toggle(true);
            detailSkill.ToggleRevealIcon(false);
            ++index;
        }
        //Lets hide any next active non used skill slot
        for (int i = index; i < activeSkillsSlots.Length; ++i)
        {
            FighterDetailSkill skill = activeSkillsSlots[i];
            skill.EmptySkill();
            skill.Toggle(true);
            skill.ToggleRevealIcon(false);
        }

        //Configure passive skills
        index = 0;
        foreach (KeyValuePair<string, int> kvp in passiveSkillList)
        {
            SkillScriptableObject skillScriptableObject = FighterManager.Instance.LoadSkill(kvp.Key, true);
            FighterDetailSkill detailSkill = passiveSkillsSlots[index];
            detailSkill.Initialize(skillScriptableObject, kvp.Value);
            detailSkill.Toggle(true);
            detailSkill.ToggleRevealIcon(false);
            ++index;
        }
        //Lets hide any next passive non used skill slot
        for (int i = index; i < passiveSkillsSlots.Length; ++i)
        {
            FighterDetailSkill skill = passiveSkillsSlots[i];
            skill.EmptySkill();
            skill.Toggle(true);
            skill.ToggleRevealIcon(false);
        }
    }

    private bool powerConfigured = false;

    /// <summary>
    /// Shows the power row with the live fighter's power. It needs cityFighter to exist.
    /// </summary>
    private void ConfigPower()
    {
        if (powerConfigured) return;

        powerConfigured = true;
        powerParent.SetActive(true);

        // Config fighter PowerLabel
        powerLabel.text = cityFighter.GladiatorStats.GetPower().ToString();
    }

    private bool nameConfigured = false;

    private void ConfigureName()
    {
        if (nameConfigured) return;

        nameConfigured = true;

        if (fighterData.type != FighterTypes.HERO)
        {
            fighterNameLabel.text = fighterData.name;
        }
        else
        {
            fighterNameLabel.text = RebornLocalization.Get(fighterData.name);
        }

        fighterNameLabel.ArabicFix();
    }

    private bool statsConfigured = false;

    /// <summary>
    /// The template is enabled so the clones come out active, then it is hidden again. The clones
    /// sit under the template's parent and are destroyed in Close.
    /// </summary>
    private void ConfigureStats()
    {
        if (statsConfigured) return;

        statsConfigured = true;

        statTemplate.gameObject.SetActive(true);

        fighterStatsDetails = new StatDetail[MAIN_STATS.Length];

        for (int i = 0; i < MAIN_STATS.Length; ++i)
        {
            StatDetail statDetail = GameObject.Instantiate(statTemplate, statTemplate.transform.parent);
            fighterStatsDetails[i] = statDetail;
            StatType statType = MAIN_STATS[i];
            // Values come from the live fighter's stats, so they match the instance built in
            // InstantiateFighter.
            FighterStats.StatEntry statEntry = cityFighter.GladiatorStats.GetStat(statType);
            Sprite statIcon = statEntry.Stat.sprite;
            float statValue = statEntry.GetTotalValue();
            statDetail.Initialize(statIcon, statType, statValue, false);
        }

        statTemplate.gameObject.SetActive(false);
    }

    private bool starsConfigured = false;

    /// <summary>
    /// Shows every star background, then hides those above the rarity, matching the count the first
    /// part animates.
    /// </summary>
    private void ConfigureStars()
    {
        if (starsConfigured) return;

        starsConfigured = true;

        int numStars = (int)fighterData.rarity;

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].transform.GetChild(0).gameObject.SetActive(true);
        }

        // The loop counts down from index 4, so five star slots are assumed. Example: rarity 2
        // keeps stars 0 to 2 and hides 3 and 4; rarity 4 hides none.
        for (int i = 4; i > numStars; i--)
        {
            stars[i].transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void ShareFighterImage()
    {
        StartCoroutine(ShareImageCorroutine());
    }

    private NativeShare NativeShare;

    /// <summary>
    /// Hides the reveal buttons and the share and exit buttons, then waits a second so they are
    /// hidden by the time ShareScreenshotWithText runs. It then waits another second, logs the
    /// share, brings back the exit button, and reinitializes the reveal controls.
    /// </summary>
    public IEnumerator ShareImageCorroutine()
    {
        // Looked up again here rather than relying on the reference cached in Awake.
        NativeShare = gameObject.GetComponent<NativeShare>();

        skillsRevealController.ToggleRevealButtons(false);

        showOffState.shareButton.gameObject.SetActive(false);
        showOffState.exitButton.gameObject.SetActive(false);
        yield return new WaitForSeconds(1);

        if (NativeShare != null)
        {
            NativeShare.ShareScreenshotWithText("Gladiator Heroes");
        }
        yield return new WaitForSeconds(1);
        EventTracker.Instance.FighterShared();
        showOffState.exitButton.gameObject.SetActive(true);

        skillsRevealController.Initialize(fighterData);
    }
}

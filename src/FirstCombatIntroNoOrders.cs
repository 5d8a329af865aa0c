/*
 * Runs the first combat of the game as a scripted cutscene followed by guided tutorial beats.
 * InitializeIntro spawns the player fighter and, in the spawn callback, picks three enemies and
 * sets up the camera and depth-of-field helper before starting Cut1. Each cut plays animations and
 * listens to BehaviourStateNotification; when the camera animator reaches the cut's marker, a
 * dialog and a pulsing prompt appear, and a tap makes Update call the next Cut method by name.
 * Cut3 flies the camera back and calls IntroEnds, which chains a health tutorial, a scripted spear
 * attack, a stun-jump tutorial and a victory orbit. A tap after the logo finishes exits the match.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FirstCombatIntroNoOrders : MatchIntro
{
	/// <summary>
	/// Supplies the type, preset, position and orientation that InitializeIntro uses to build and
	/// place the player fighter.
	/// </summary>
	public CombatLevelPreset.FighterPosition playerFighterPosition;
	
	public RuntimeAnimatorController cameraAnimatorController;
    public float initialFov;
    public GameObject confetti;
    public Animator dofAnimator;
	/// <summary>
	/// Index 0 is shown in Cut1 and index 1 in Cut2, so at least two keys are needed.
	/// </summary>
	public string[] textKeys;
	public Dialog dialog;
	public Transform mindundiFinalPosition;
	
	public Transform cameraInitialPosition;
	public Transform stunJumpCameraPosition;
	public Transform stunJumpPlayerPosition;

	public Text touchToContinue;
	public IntroEndsLogo introEndsLogo;
    
    public AudioClip crowdYeah;
    public AudioClip showLogo;
    public AudioClip winCombatIntro;
    
    /// <summary>
    /// Applied in the first enemy's own local space right after spawning, before any cut plays.
    /// </summary>
    public Vector3 initialEnemy1Offset = new Vector3(-1.3f, 0, 0);
    /// <summary>
    /// Seconds between the start of the victory orbit and the logo opening.
    /// </summary>
    public float timeToLaunchLogo = 3;
    
	AbstractFighter playerFighter;
	AbstractFighter mindundi;
	AbstractFighter spear;
	AbstractFighter hulk;

	Animator cameraAnimator;
	/// <summary>
	/// Update derives the next cut's method name from this value, so it must match the Cut methods
	/// it points to.
	/// </summary>
	Step currentStep;
	
	/// <summary>
	/// Set by EndCurrentStep when the camera animation reaches the cut's marker, and cleared by
	/// each Cut method. While it is true, a tap advances the intro.
	/// </summary>
	bool currentCutEnded;

	Tutorial tutorial;
	NewCombatHud newCombatHud;
	Transform cameraTransform;

	AnimationCameraListener animationCameraListner;
	float originalFov;

	FxPro fxPro;
	GameObject dofHelperAnchor;

	CombatDialogContainer dialogInstance;

	/// <summary>
	/// Unscaled time is used so the shadow schedule in Update ignores the time scale.
	/// </summary>
	float cut3Started;
	/// <summary>
	/// Tracks Cut3's shadow schedule: 0 waits for 9 seconds, 1 waits for 12, and 2 means both
	/// changes are done.
	/// </summary>
	int subStepIndex;

	/// <summary>
	/// The numeric values matter because Update adds 2 to them to build method names.
	/// </summary>
	enum Step
	{
		Cut1 = 0,
		Cut2 = 1,
		Cut3 = 2,
		RotatingAroundFighter = 3,
	}

	void Start()
	{
		// Looked up once and used later to find the health and stun-jump tutorial stages.
		tutorial = FindObjectOfType<Tutorial>();
		confetti.gameObject.SetActive(false);
	}

	public override void InitializeIntro()
	{
		base.InitializeIntro();

		FighterData playerFighterData = FighterManager.Instance.GenerateAIFighterData(playerFighterPosition.type, 0, 1, false, 1f, playerFighterPosition.fighterPreset, false, 1, null);

		newCombatHud = FindObjectOfType<NewCombatHud>();

		// The DOF effect is only added when quality settings allow it. It is added disabled and
		// switched on in Cut1; otherwise fxPro stays null, which Cut1 checks.
		if(QualitySettingsConfigurator.Instance.UseDOF)
		{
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
			fxPro.Quality = FxProNS.EffectsQuality.High;

			fxPro.LensDirtIntensity = 0.481f;
			fxPro.ChromaticAberration = false;
			fxPro.LensCurvatureEnabled = false;
			fxPro.FilmGrainIntensity = 0.116f;
			fxPro.FilmGrainTiling = 5.41f;
			fxPro.VignettingIntensity = 0.6f;
			fxPro.BlurCOCTexture = false;
	
			fxPro.enabled = false;
	
			Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>().enabled = false;
		}

		// Replaces the prefab reference with a scene instance under the HUD. Passing false to
		// SetParent keeps its UI layout values rather than its world position.
		touchToContinue = Instantiate(touchToContinue);
		touchToContinue.transform.SetParent(newCombatHud.transform, false);
		touchToContinue.gameObject.SetActive(false);

		// From() makes the alpha run from 0 up to the text's current alpha, and the endless yoyo
		// loop turns that into a pulse.
		DOTween.ToAlpha(()=>touchToContinue.color, x=>touchToContinue.color = x, 0, 1.5f).SetLoops(-1, LoopType.Yoyo).From();

		introEndsLogo = Instantiate(introEndsLogo);
		introEndsLogo.transform.SetParent(newCombatHud.transform, false);

		// Starts with a short shadow range; Update widens it to 18 and then 45 during Cut3, and
		// GoToCity sets 70.
		QualitySettings.shadowDistance = 9;
		QualitySettings.shadowProjection = ShadowProjection.StableFit;

		CombatManager.Instance.TurnsManager.automaticRecoverFromError = false;

		// Spawning reports back through this callback. Everything that needs playerFighter happens
		// inside it, ending with Cut1.
		CombatManager.Instance.AddPlayerFighterManually(playerFighterData, playerFighterPosition.position, playerFighterPosition.orientation, true, delegate(AbstractFighter obj) 
		{
			playerFighter = obj;

			cameraAnimator = Camera.main.gameObject.GetComponent<Animator>();
			
			cameraAnchor.position = playerFighter.transform.position;
			cameraAnchor.forward = playerFighter.transform.forward;

			dofHelperAnchor = new GameObject("DOF Helper Anchor");
			dofHelperAnchor.transform.position = playerFighter.transform.position;
			dofHelperAnchor.transform.rotation = playerFighter.transform.rotation;

			dofAnimator.transform.parent = dofHelperAnchor.transform;
			dofAnimator.transform.localPosition = Vector3.zero;
			dofAnimator.transform.rotation = Quaternion.identity;

			Camera.main.transform.localPosition = Vector3.zero;
			Camera.main.transform.rotation = Quaternion.identity;

			// Enemies are assigned in enumeration order: first mindundi, second hulk, third spear.
			// With fewer than three enemies, the later references stay null.
			int cont = 0;
			foreach(var enemy in CombatManager.Instance.MatchSnapshot.enemyInfo.fighters)
			{
				if(cont == 0)
				{
					mindundi = CombatManager.Instance.GetFighter(enemy.Key);
				}

				if(cont == 1)
				{
					hulk = CombatManager.Instance.GetFighter(enemy.Key);
				}

				if(cont == 2)
				{
					spear = CombatManager.Instance.GetFighter(enemy.Key);
				}

				cont ++;
			}

			playerFighter.MyLifeModule.SetLife(100);
			mindundi.MyLifeModule.SetLife(5);

			playerFighter.gameObject.AddComponent<AnimationFXListener>();
			AnimationFXListener mindundiListener = mindundi.gameObject.AddComponent<AnimationFXListener>();
			// The death event plays mindundi's death effect through MindundiListener_OnDieEvent.
			mindundiListener.OnDieEvent += MindundiListener_OnDieEvent;
			
			mindundi.transform.Translate(initialEnemy1Offset, Space.Self);

			playerFighter.ChangeStatusToIntro();

			// Kept so Cut3 can tween the field of view back to it.
			originalFov = Camera.main.fieldOfView;
			Camera.main.fieldOfView = initialFov;

			cameraTransform = Camera.main.transform;

			animationCameraListner = cameraTransform.gameObject.AddComponent<AnimationCameraListener>();

			Initialized();
			ConfigureHud();
			Cut1();
		}, false);
	}

	void Update()
	{
		// For example, Cut1 (0) invokes "Cut2" and Cut2 (1) invokes "Cut3". Invoke finds the
		// method by name, so renaming a Cut method breaks this.
		if(currentCutEnded && Input.GetMouseButtonDown(0))
		{
			Invoke("Cut" + ((int)currentStep + 2).ToString(), 0);
		}

		switch(currentStep)
		{
			// Orbits the player at 4 degrees per second. Taps only exit once the logo reports
			// HasEnded.
			case Step.RotatingAroundFighter:
			cameraTransform.RotateAround(playerFighter.transform.position, Vector3.up, Time.deltaTime * 4);
			if(Input.GetMouseButtonDown(0))
			{
				if(introEndsLogo.HasEnded)
				{
					GoToCity();
				}
			}
			break;

			// While the enemy is in its Cut2 state and no match is running, MatchTarget drives its
			// root toward mindundiFinalPosition between 41% and 73% of the clip's normalized time.
			case Step.Cut2:
				if(!mindundi.MyAnimator.isMatchingTarget)
				{
					AnimatorStateInfo stateInfo = mindundi.MyAnimator.GetCurrentAnimatorStateInfo(0);

					if(stateInfo.IsName("Intro_Enemy_1_Cut_2"))
					{
						mindundi.MyAnimator.MatchTarget(mindundiFinalPosition.position, mindundiFinalPosition.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), 0.41f, 0.73f);
					}
				}
			break;

			case Step.Cut3:
				// For example, at 10 seconds into Cut3 step 0 passes, giving shadow distance 18
				// with CloseFit; after 12 seconds it becomes 45.
				float cut3Timing = Time.unscaledTime - cut3Started;
				switch(subStepIndex)
				{
					case 0:
						if(cut3Timing > 9)
						{
							QualitySettings.shadowDistance = 18;
							QualitySettings.shadowProjection = ShadowProjection.CloseFit;
							subStepIndex++;
						}
					break;
					case 1:
						if(cut3Timing > 12)
						{
							QualitySettings.shadowDistance = 45;
							subStepIndex++;
						}
					break;
				}
			break;
		}
		
		// Re-applied every frame so these buttons stay hidden and achievements stay off for as
		// long as this component updates.
		if(newCombatHud != null && newCombatHud.autoButton != null)
		{
			newCombatHud.autoButton.gameObject.SetActive(false);
		}
		if(newCombatHud != null && newCombatHud.surrenderButton != null)
		{
			newCombatHud.surrenderButton.gameObject.SetActive(false);
		}
		if(AchievementsManager.Instance.GetToggleAchievementsSystem())
		{
			AchievementsManager.Instance.ToggleAchievementsSystem(false);
		}
		
	}
	
	void ConfigureHud()
	{
		newCombatHud.surrenderButton.gameObject.SetActive(false);
		newCombatHud.placeFightersState.recordCombatButton.gameObject.SetActive(false);
		newCombatHud.placeFightersState.arButton.gameObject.SetActive(false);
		newCombatHud.ToggleSpeedButton(false);
		newCombatHud.ToggleAutoButton(false);
	}

	void Cut1()
	{
		cameraAnimator.Play("Intro_Camera_Cut_1");
		dofAnimator.Play("Intro_DOF_Helper_Cut_1");
		currentStep = Step.Cut1;
		currentCutEnded = false;

		playerFighter.MyAnimator.Play("IntroKneeIdle");

		if(fxPro != null)
		{
			fxPro.enabled = true;
		}

		
		// The event fires on every state entry of any animator, so it is filtered by state name
		// and by the camera animator.
		BehaviourStateNotification.onStateEnter += delegate(string arg1, Animator arg2) 
		{
			if(arg1 == "Idle1Cut1" && arg2 == cameraAnimator)
			{
				EndCurrentStep();
				dialogInstance = GameFSM.dialogManager.ShowDialog(new Vector3(0.5f, 0.3f, 0), false, dialog, 0, Dialog.DialogPosition.DOWN).GetComponent<CombatDialogContainer>();
				dialogInstance.Init(textKeys[0]);
				// The 0.6 second delayed prompt is cancelled by DisableTouchToContinue if the
				// player advances sooner.
				Invoke("EnableTouchToContinue", 0.6f);
			}
		};
	}

	void Cut2()
	{
		dialogInstance.gameObject.SetActive(false);

		currentStep = Step.Cut2;
		currentCutEnded = false;

		cameraAnimator.CrossFade("Intro_Camera_Cut_2", 0.2f);
		
		mindundi.GetComponent<Animator>().Play("Intro_Enemy_1_Cut_2");
		dofAnimator.Play("Intro_DOF_Helper_Cut_2");

		DisableTouchToContinue();

		// HandleChangeFovCut2 unsubscribes itself, so only the first FOV event of this cut is
		// tweened.
		animationCameraListner.OnChangeFovEvent += HandleChangeFovCut2;

		BehaviourStateNotification.onStateEnter += delegate(string arg1, Animator arg2) 
		{
			if(arg1 == "Idle2Cut2" && arg2 == cameraAnimator)
			{
				EndCurrentStep();

				
				dialogInstance = GameFSM.dialogManager.ShowDialog(new Vector3(0.6f, 0.8f, 0), false, dialog, 0, Dialog.DialogPosition.UPPER_LEFT).GetComponent<CombatDialogContainer>();
				dialogInstance.gameObject.SetActive(true);
				dialogInstance.Init(textKeys[1]);
				Invoke("EnableTouchToContinue", 0.6f);
				
			}
		};
	}

	void Cut3()
	{
		cut3Started = Time.unscaledTime;

		dialogInstance.gameObject.SetActive(false);

		currentStep = Step.Cut3;
		currentCutEnded = false;

		cameraAnimator.CrossFade("Intro_Camera_Cut_3", 0.2f);
		dofAnimator.CrossFade("Intro_DOF_Helper_Cut_3", 0.2f);
		playerFighter.MyAnimator.CrossFade("Intro_Player_1_Cut_3", 0.2f);
		mindundi.MyAnimator.CrossFade("Intro_Enemy_1_Cut_3", 0.2f);

		playerFighter.MyIk.enabled = false;

		DisableTouchToContinue();

		// On the camera's "Cut3" marker, the camera animator is disabled so DOTween can move the
		// camera. The FOV, rotation and position tween for 2.5 seconds back to
		// cameraInitialPosition, and IntroEnds runs when the move completes. Mindundi's step-sound
		// component is removed, it is killed with 9999 damage, and its animator is frozen.
		BehaviourStateNotification.onCustomTime += delegate(string arg1, Animator arg2) 
		{
			if(arg1 == "Cut3" && arg2 == cameraAnimator)
			{
				EndCurrentStep();
				playerFighter.MyAnimator.CrossFade("PointAtEnemy", 0.2f);
				cameraAnimator.enabled = false;
				var mainCameraCombatDebugCamera = Camera.main.GetComponent<CombatDebugCamera>();
				ChangeFovAnimation(originalFov, 2.5f);
				mainCameraCombatDebugCamera.transform.DORotate(cameraInitialPosition.rotation.eulerAngles, 2.5f, RotateMode.Fast);
				mainCameraCombatDebugCamera.transform.DOMove(cameraInitialPosition.position, 2.5f).OnComplete(()=>{
					IntroEnds();
				});

				AbstractFighterFXAndSound mindundiStepsListener = mindundi.GetComponent<AbstractFighterFXAndSound>();
				if(mindundiStepsListener != null)
				{
					mindundiStepsListener.enabled = false;
					Destroy(mindundi.GetComponent<AbstractFighterFXAndSound>());
				}

				mindundi.MyLifeModule.DoDamage(9999);

				mindundi.GetComponent<Animator>().enabled = false;
			}
		};
	}

	protected override void IntroEnds()
	{
		CombatManager.Instance.TurnsManager.autoStepsIncrease = false;
		newCombatHud.RemoveMarker(mindundi);
		newCombatHud.speedButtonToggle.gameObject.SetActive(false);
		base.IntroEnds();
		playerFighter.MyIk.enabled = false;
		newCombatHud.GetComponent<Canvas>().worldCamera.enabled = true;
		newCombatHud.surrenderButton.gameObject.SetActive(false);

		// Pins both fighters at their current positions once the intro hands control to the combat
		// systems.
		playerFighter.ToggleSnapToDesiredPosition(true, playerFighter.transform.position);
		mindundi.ToggleSnapToDesiredPosition(true, mindundi.transform.position);
        
		// AddHealthTutorial is started 0.3 seconds later by name.
		Invoke("AddHealthTutorial", 0.3f);
	}
    
    
    void AddHealthTutorial()
    {
		AddHealthTutorial addHealthTutorial = tutorial.FindStage<AddHealthTutorial>();
		addHealthTutorial.StartTutorial(false);
		// Completion events arrive for every stage, so only the AddHealthTutorial type continues
		// into the scripted spear attack.
		tutorial.OnTutorialComplete += delegate(Type _stage) 
		{
			if(_stage == typeof(AddHealthTutorial))
			{
				GameFSM.tutorialHelper.BlockAllButtons();
				SpearAttackAfterAddHealthTutorial();
			}
		};
    }

	void SpearAttackAfterAddHealthTutorial()
	{
		// Gives the spear one less attack range, three more movement points and no jump attack
		// before its turn is forced.
		spear.MyStats.ModifyStat(StatType.ATTACK_RANGE, -1, true, false);
		spear.MyStats.ModifyStat(StatType.MOVEMENT_POINTS, 3, true, false);
		spear.movingState.defaultMovementSkill.jumpAttack = false;

		playerFighter.MyAnimator.applyRootMotion = true;
		
		// Every success calculation for the spear returns -3, whatever the rolled value or target.
		spear.OnSuccesesCalculated += delegate(int _currentSuccess, AbstractFighter _target) 
		{
			return -3;
		};
		
		// Sets the memorable death probability to 1, then starts the spear's step immediately.
		CombatManager.Instance.memorableDeathDebugProbability = 1;
		CombatManager.Instance.TurnsManager.StartNextStep(spear);
		
		// When the spear's life module raises OnKill, the stun-jump beat follows 1.5 seconds
		// later.
		spear.MyLifeModule.OnKill += delegate(GameObject _who) 
		{
			playerFighter.MyIk.enabled = false;
			Invoke("StunJumpTutorial", 1.5f);
		};
	}

	void StunJumpTutorial()
	{
		playerFighter.GetComponent<FighterRotationMovement>().LookAtPoint(hulk.transform.position, false, delegate() 
		{
			StunJumpTutorial stunJumpTutorial = tutorial.FindStage<StunJumpTutorial>();
			stunJumpTutorial.StartTutorial(false);
		});
		
		
		// Every active skill action created from now on has its target forced to
		// stunJumpPlayerPosition.
		CombatManager.Instance.SkillsManager.OnActiveSkillActionCreated += delegate(ActionController _action) 
		{
			_action.HackTargetPosition(stunJumpPlayerPosition.position);
		};

		// After the stun-jump stage completes, the camera is fixed at stunJumpCameraPosition with
		// FOV 45 and its FSM is disabled. HUD raycasts are turned off, and the DOF helper is
		// attached to the player's head.
		tutorial.OnTutorialComplete += delegate(Type _stage) 
		{
			if(_stage == typeof(StunJumpTutorial))
			{				
				QualitySettings.shadowDistance = 18;
				newCombatHud.GetComponent<Canvas>().worldCamera.enabled = false;
				newCombatHud.GetComponent<GraphicRaycaster>().enabled = false;
				Camera.main.GetComponent<FSM>().enabled = false;
				Camera.main.transform.position = stunJumpCameraPosition.position;
				Camera.main.transform.rotation = stunJumpCameraPosition.rotation;
				Camera.main.fieldOfView = 45;

				newCombatHud.RemoveMarker(playerFighter);
				newCombatHud.RemoveMarker(hulk);

				dofHelperAnchor.transform.parent = playerFighter.GetHead();
				dofHelperAnchor.transform.localPosition = Vector3.zero;
				dofAnimator.transform.localPosition = Vector3.zero;
				dofAnimator.enabled = false;

				playerFighter.MyIk.enabled = false;
				
			}
		};
		
		// The hulk's OnKill event triggers the victory orbit one second later and plays the crowd
		// sound.
		hulk.MyLifeModule.OnKill += delegate(GameObject _who) 
		{
			Invoke("RotatingAroundFighter", 1);
			
			SoundManager.Instance.Play2DSound(this.crowdYeah, SoundManager.SoundMangerAudiomixers.FXS);
		};
	}

	void RotatingAroundFighter()
	{
		newCombatHud.RemoveMarker(playerFighter);
		playerFighter.MyAnimator.CrossFade("WinIntro", 0.3f);

		currentStep = Step.RotatingAroundFighter;
		// Places the camera 9 units in front of the player and 3 up, aimed 1.8 units above the
		// player's feet.
		cameraTransform.position = playerFighter.transform.position + playerFighter.transform.forward * 9 + Vector3.up * 3;
		cameraTransform.LookAt(playerFighter.transform.position + Vector3.up * 1.8f);

		confetti.gameObject.SetActive(true);

		// Hides the marker and life bar of every fighter that has a marker.
		foreach(AbstractFighter fighter in CombatManager.Instance.GetFighters())
		{
			FighterWorldMarker marker = newCombatHud.GetFighterMarker(fighter);
			if(marker != null)
			{
				marker.ToggleOff();
				marker.ToggleLifeBar(false);
			}
		}
        
        newCombatHud.combatPanel.SetActive(false);
        newCombatHud.skillPointsParent.gameObject.SetActive(false);
        CombatManager.Instance.SkillsManager.gameObject.SetActive(false);
		
		SoundManager.Instance.Play2DSound(winCombatIntro, SoundManager.SoundMangerAudiomixers.FXS);

		// Cancelled by GoToCity if the match is exited before the logo opens.
		Invoke("EnableEndsLogo", timeToLaunchLogo);
	}

	void EndCurrentStep()
	{
		currentCutEnded = true;
	}

	void HandleChangeFovCut2(float _newFov)
	{
		// Unsubscribes before tweening, so repeated FOV events in this cut are ignored.
		animationCameraListner.OnChangeFovEvent -= HandleChangeFovCut2;
		ChangeFovAnimation(_newFov, 0.2f);
	}

	/// <summary>
	/// Tweens the main camera's field of view with DOTween over the given number of seconds.
	/// </summary>
	void ChangeFovAnimation(float _newFov, float _length)
	{
		Camera.main.DOFieldOfView(_newFov, _length);
	}

	void EnableTouchToContinue()
	{
		touchToContinue.gameObject.SetActive(true);
	}

	void DisableTouchToContinue()
	{
		// Cancels any pending delayed enable so the prompt cannot reappear after the player
		// advances.
		CancelInvoke("EnableTouchToContinue");
		touchToContinue.gameObject.SetActive(false);
	}

	void EnableEndsLogo()
	{
		newCombatHud.surrenderButton.gameObject.SetActive(false);
		newCombatHud.GetComponent<Canvas>().worldCamera.enabled = true;
		introEndsLogo.Open();
		SoundManager.Instance.Play2DSound(this.showLogo, SoundManager.SoundMangerAudiomixers.FXS);
	}

	void GoToCity()
	{
		QualitySettings.shadowDistance = 70;

		newCombatHud.combatPanel.gameObject.SetActive(false);
		
		CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED, false, false);
		
		CancelInvoke("EnableEndsLogo");
	}

	void MindundiListener_OnDieEvent ()
	{
		// Plays mindundi's death effect with the normal attack type.
		mindundi.GetComponent<AbstractFighterFXAndSound>().DeadFx(mindundi.gameObject, AttackTypes.NORMAL);
	}
}

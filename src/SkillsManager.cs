/*
 * Runs skills for fighters in a hex-grid combat. When a fighter is added, RegisterSkills hooks
 * each passive skill to the fighter, turn or combat event it names and records each active skill
 * in a per-fighter usage registry. Selecting a skill raises the static SkillCombatInfo event,
 * which switches on pointer tracking in Update: the first frame picks the skill's owner as
 * executer, and later frames refresh target candidates and snap the pointer to the nearest one.
 * Releasing the pointer goes through DragSkillEnds, which validates with CanApplySkill and then
 * calls ApplyActiveSkill. Both ApplyActiveSkill and ApplyPassiveSkill choose targets from the
 * skill's area, build action controllers, keep stat modifiers registered while each action runs,
 * and track running actions in keyed dictionaries so that duplicates are merged or skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zalrinix.Hexagons;
using UnityEngine;
using UnityEngine.EventSystems;

public class SkillsManager : MonoBehaviour {
	/// <summary>
	/// Localization key shown by ApplyActiveSkill when the executer is already running a skill.
	/// </summary>
	private const string SKILL_IN_USE_ERROR = "SKILLS_IN_USE_ERROR";

	
	
	/// <summary>
	/// GetSkillHit picks one of these three masks, by the kind of skill target, as the layers its
	/// sphere cast can hit.
	/// </summary>
	public LayerMask playerGladiatorsMask;
	public LayerMask enemyGladiatorsMask;
	public LayerMask floorMask;
	public string playerGladiatorsTag = "Player";

	public float timeScaleWhenDrag = 0.1f;
	public float draggingCalculousDelay = 0.5f;

	public bool skillsBelongsToPlayer = true;
	public float attackRangeMult = 1;
	public float movementRangeMult = 1;
	/// <summary>
	/// Largest world distance between the pointer's floor point and the nearest candidate that
	/// SelectTargetIfAny still accepts. With 4, a candidate 3.2 units away is selected and one 4.5
	/// units away gives no target.
	/// </summary>
	public float snapUmbral = 4;
	public bool limitSkillsByClass = true;



	
	/// <summary>
	/// Keyed by GetFighterId, with one SkillRegistry appended per active skill each time
	/// RegisterSkills runs for that fighter. GetSkillRegistry returns the first entry whose skill
	/// is the same reference.
	/// </summary>
	public Dictionary<string, List<SkillRegistry>> playerSkills = new Dictionary<string, List<SkillRegistry>>();
	/// <summary>
	/// Info of the skill currently selected. It is set in SkillStatusModified and read on every
	/// Update frame while skillClickDragUpdate is true.
	/// </summary>
	SkillCombatInfo draggingSkillCombatInfo;

	public AudioClip cantApplySkill;
	/// <summary>
	/// Evaluated at the current use count in GetSkillFinalCost to scale the extra cost of repeated
	/// uses.
	/// </summary>
	public AnimationCurve skillCostModifierByUses;

	int executerIndex = 0;
	/// <summary>
	/// Gates all of Update's selection logic. It changes only through ToggleSkillsClickAndDrag.
	/// </summary>
	bool skillClickDragUpdate;


	public event HandleSkillApplied OnSkillApplied;
	public event HandlePassiveSkillEvaluated OnPassiveSkillEvaluated;
	public event HandlePassiveSkillApplied OnPassiveSkillApplied;
	public event HandleSkillCancelled OnSkillCancelled;
	public event HandleFighterSelected OnExecuterSelected;
	public event HandleActiveSkillActionCreated OnActiveSkillActionCreated;
	public event System.Action<AbstractFighter, AbstractFighter> OnSkillTargetChange;

	/// <summary>
	/// Static so that any script can read it. It is true from the frame's pointer release in Update
	/// until LateUpdate of that same frame.
	/// </summary>
	public static bool SkillApplied { get; private set; }
	public AbstractFighter SelectedExecuter { get; private set; }
	public AbstractFighter SelectedSkillTarget { get; private set; }
	/// <summary>
	/// Rebuilt every tracking frame in Update. CanApplySkill reads these two lists when the
	/// executer or target is missing.
	/// </summary>
	public List<AbstractFighter> SkillTargetCandidates { get; private set; }
	public List<AbstractFighter> SkillExecuterCandidates { get; private set; }
	
	/// <summary>
	/// Subscribes to the static skill-status event and creates the candidate lists before any
	/// Update or CanApplySkill reads them.
	/// </summary>
	void Awake() {
		SkillCombatInfo.OnSkillStatusChanged += SkillStatusModified;
		SkillTargetCandidates = new List<AbstractFighter>();
		SkillExecuterCandidates = new List<AbstractFighter>();
	}

	/// <summary>
	/// Unity runs Start once, so these subscriptions are not restored if OnDisable removes them and
	/// the component is enabled again.
	/// </summary>
	void Start() {
		CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
		CombatManager.Instance.OnFighterRemoved += HandleOnFighterRemoved;
		CombatManager.Instance.OnLastDeathState += HandleOnLastDeathState;
		CombatManager.Instance.OnNextRoundConfigured += CombatManager_Instance_OnNextRoundConfigured;
	}





	/// <summary>
	/// The static event outlives this component, so it must be unsubscribed here or it would keep
	/// calling into a destroyed manager.
	/// </summary>
	void OnDestroy() {
		SkillCombatInfo.OnSkillStatusChanged -= SkillStatusModified;
		OnActiveSkillActionCreated = null;
		OnSkillApplied = null;
		OnPassiveSkillEvaluated = null;
		OnSkillCancelled = null;
		OnSkillTargetChange = null;
		OnExecuterSelected = null;
	}


	void OnDisable() {
		// Skips the removal when the combat singleton is already gone.
		if (CombatManager.Instance != null) {
			CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
			CombatManager.Instance.OnFighterRemoved -= HandleOnFighterRemoved;
			CombatManager.Instance.OnLastDeathState -= HandleOnLastDeathState;
			CombatManager.Instance.OnNextRoundConfigured -= CombatManager_Instance_OnNextRoundConfigured;
		}
	}

	/// <summary>
	/// Track player input and applies skill depending of selection
	/// </summary>
	void Update() {
		// Runs only while a skill selection is active. The first frame chooses the executer, and
		// later frames handle targets and the pointer release.
		if (skillClickDragUpdate) {
			SkillScriptableObject skill = draggingSkillCombatInfo.Skill;

			// The executer is always the fighter that owns the dragged skill. It is announced
			// here, and targets are computed from the next frame on.
			if (SelectedExecuter == null) {
				SkillExecuterCandidates.Clear();
				SkillExecuterCandidates.Add(draggingSkillCombatInfo.Fighter);
				SelectedExecuter = draggingSkillCombatInfo.Fighter;
				if (OnExecuterSelected != null) {
					OnExecuterSelected(SelectedExecuter);
				}
			} else {
				// Rebuilt from scratch each frame, so the candidates follow fighters that move or
				// stop qualifying.
				SkillTargetCandidates.Clear();
			
				AbstractFighter[] availableTargets = null;

				// Floor skills take their candidates from secondarySkillTarget. When that is NONE,
				// availableTargets stays null and the candidate list stays empty.
				if (skill.skillTarget != SkillTarget.FLOOR) {
					availableTargets = GetAvailableTargets(skill, SelectedExecuter, skill.skillTarget);
					SkillTargetCandidates.AddRange(availableTargets);
				} else if (skill.skillTarget == SkillTarget.FLOOR && skill.secondarySkillTarget != SkillTarget.NONE) {
					availableTargets = GetAvailableTargets(skill, SelectedExecuter, skill.secondarySkillTarget);
					SkillTargetCandidates.AddRange(availableTargets);
				}

				// While the drag-to-give-order controller is busy, target picking and release
				// handling are skipped, though the candidates above were already refreshed.
				if (DragToGiveOrderController.Dragging || DragToGiveOrderController.DragDone) {
					return;
				}

				// In the editor the pointer counts as held every frame, so hovering picks a
				// target. On devices it counts only while the button or touch is down.
				bool dragging = !Application.isEditor ? Input.GetMouseButton(0) : true;
				if (dragging) {
					// Casts against the floor and snaps the hit point to the nearest candidate
					// within snapUmbral. OnSkillTargetChange receives the new target first and the
					// previous one second, before the property changes.
					RaycastHit hit = GetSkillHit(SkillTarget.FLOOR);
					if (hit.transform != null) {
						AbstractFighter selectedTarget = SelectTargetIfAny(hit.point, availableTargets);
						if (SelectedSkillTarget != selectedTarget) {
							if (OnSkillTargetChange != null) {
								OnSkillTargetChange(selectedTarget, SelectedSkillTarget);
							}
						}
						SelectedSkillTarget = selectedTarget;
					} else {
						// When the ray misses the floor the target is cleared without raising
						// OnSkillTargetChange.
						SelectedSkillTarget = null;
					}
				}				

				// A press that lands on UI returns early, so the frame ends there.
				if (Input.GetMouseButtonDown(0)) {
					bool touchOnGUI = false;
					if (Application.isEditor) {
						touchOnGUI = EventSystem.current.IsPointerOverGameObject();
					} else if (Input.touchCount > 0) {
						touchOnGUI = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
					}
					if (touchOnGUI) {
						return;
					}
				} else if (Input.GetMouseButtonUp(0)) {

					
					// Every branch hands the release to DragSkillEnds, which validates and then
					// applies the skill or plays the failure sound. SkillApplied is set in each
					// case.
					if(SelectedExecuter != null && SelectedSkillTarget != null){		
						DragSkillEnds(draggingSkillCombatInfo, skill);
						SkillApplied = true;
					} else if( SelectedExecuter != null && SelectedSkillTarget == null && skill.skillTarget == SkillTarget.FLOOR) {
					
						DragSkillEnds(draggingSkillCombatInfo, skill);
						SkillApplied = true;
					} else {
						DragSkillEnds(draggingSkillCombatInfo, skill);
						SkillApplied = true;
					}
					
						
					// Tracking stays on after a release. It ends only through SkillStatusModified
					// or the last-death handler.
					return;
				}

				
			}
		}
	}

	/// <summary>
	/// Clearing the flag at LateUpdate limits it to the frame of the release, after every Update
	/// has had a chance to read it.
	/// </summary>
	private void LateUpdate() {
		SkillApplied = false;
	}

	public void Initialize(params AbstractFighter[] _fighters) {
	}


	/// <summary>
	/// Ignores deselection of any skill other than the current one. DragSkillEnds gets a null skill
	/// here, so it neither validates nor applies, and the net effect is that tracking switches off.
	/// On a selection the new info replaces the old one and both picks are cleared, so the next
	/// Update chooses the executer again.
	/// </summary>
	void SkillStatusModified(SkillCombatInfo _info, SkillScriptableObject _activeSkill, bool _selected) {

		if (!_selected && _info != draggingSkillCombatInfo) {
			return;
		}


		DragSkillEnds(draggingSkillCombatInfo, null);
		ToggleSkillsClickAndDrag(false);

		if (_selected) {
			draggingSkillCombatInfo = _info;

			SelectedExecuter = null;
			SelectedSkillTarget = null;

			ToggleSkillsClickAndDrag(true);
		}
	}

	/// <summary>
	/// Casts again with the skill's own target kind and validates through CanApplySkill with the
	/// current picks, showing any error. The tracking event is sent for every attempt, whether it
	/// succeeds or fails.
	/// </summary>
	void DragSkillEnds(SkillCombatInfo _info, SkillScriptableObject _activeSkill, bool _forceEnd = false) {

		if (_activeSkill != null && !_forceEnd) {
			bool applyAction = false;
			RaycastHit _hit = new RaycastHit();
			_hit = GetSkillHit(_activeSkill.skillTarget);

			string msgError = CanApplySkill(_activeSkill, _hit.point, null, null, true);
			applyAction = string.IsNullOrEmpty(msgError);
			if (applyAction) {
				Vector3 position = Vector3.zero;
				// When the ray misses, MYSELF falls back to the executer's position and ENEMY and
				// SOME_ALLY fall back to the target's. CanApplySkill has already failed these
				// kinds when either pick is null, so both are set here. For any other kind the
				// position stays at zero.
				if (_hit.transform == null) {
					if (_activeSkill.skillTarget == SkillTarget.MYSELF) {
						position = SelectedExecuter.MyTransform.position;
					} else if (_activeSkill.skillTarget == SkillTarget.ENEMY || _activeSkill.skillTarget == SkillTarget.SOME_ALLY) {
						position = SelectedSkillTarget.MyTransform.position;
					}
				} else {
					position = _hit.point;
				}

				ApplyActiveSkill(_activeSkill as ActiveSkillSO, SelectedExecuter, SelectedSkillTarget, position, false);
			} else {
				SoundManager.Instance.Play2DSound(cantApplySkill);
			}

			// Sent only for fighters with data and only when no replay is available, and it
			// carries the error key, which is empty on success.
			if (_info.Fighter.HasData() && !CombatManager.Instance.IsReplayAvailable) {
				EventTracker.Instance.SkillUsed(_info.Fighter.Data, CombatManager.Instance.MatchSnapshot, _activeSkill, CombatManager.Instance, msgError);
			}
		}
	}

	/// <summary>
	/// Every fighter that joins combat has its passive skills wired and its active skills recorded.
	/// </summary>
	void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer) {
		RegisterSkills(_fighter, true);
	}

	void HandleOnFighterRemoved(AbstractFighter _fighter, bool _isPlayer) {
	}


	/// <summary>
	/// Combat's last death ends any skill selection in progress.
	/// </summary>
	void HandleOnLastDeathState(bool _gameOver, bool _surrender, bool _thereAreMorerounds) {
		ToggleSkillsClickAndDrag(false);
	}

	/// <summary>
	/// A new round clears both picks and replaces the candidate lists with new, empty ones.
	/// </summary>
	void CombatManager_Instance_OnNextRoundConfigured(bool _gameOver) {
		SelectedExecuter = null;
		SelectedSkillTarget = null;
		SkillTargetCandidates = new List<AbstractFighter>();
		SkillExecuterCandidates = new List<AbstractFighter>();
	}



	/// <summary>
	/// Each passive is bound according to its applyEvent. The per-iteration local passiveSkill is
	/// what the lambdas capture, so each handler applies its own skill.
	/// </summary>
	public void RegisterSkills(AbstractFighter _fighter, bool _combatNotStarted = true) {

		foreach (var item in _fighter.passiveSkills) {
			PassiveSkillSO passiveSkill = item;
			PassiveSkillSO.APPLY_EVENT applyEvent = passiveSkill.applyEvent;
			switch (applyEvent) {
				case PassiveSkillSO.APPLY_EVENT.OnAttackHit:
					// Returns the attack result unchanged, so the passive only reacts to the
					// attack and does not alter it.
					_fighter.OnAttack += (AbstractFighter.AttackResult _attackResult) => {
						ApplyPassiveSkill(passiveSkill, _fighter, null);
						return _attackResult;
					};
					break;
				case PassiveSkillSO.APPLY_EVENT.OnAttackReceived:
					_fighter.OnAttackReceived += (AbstractFighter _attacker, AttackTypes _attackType, float _totalDamage) => {
						ApplyPassiveSkill(passiveSkill, _fighter, _attacker);
					};
					break;
				// OnCity passives get no combat wiring.
				case PassiveSkillSO.APPLY_EVENT.OnCity:
					break;
				case PassiveSkillSO.APPLY_EVENT.OnCombatEnds:

					// The results handler lives on the combat singleton, so a second handler
					// removes it together with itself when this fighter's GameObject is removed.
					// The removal handler is declared as null first so that its lambda can refer
					// to itself.
					CombatManager.HandleShowingResults showingResultsHandler = (MatchResult _matchResult, float _time) => {
						ApplyPassiveSkill(passiveSkill, _fighter, null);
					};
					CombatManager.Instance.OnShowingResults += showingResultsHandler;
					CombatManager.HandleFighterAdded onFighterRemoved = null;
					onFighterRemoved = (AbstractFighter _removedFighter, bool _isPlayer) => {
						if (_removedFighter.GetGameObject() == _fighter.GetGameObject()) {
							CombatManager.Instance.OnShowingResults -= showingResultsHandler;
							CombatManager.Instance.OnFighterRemoved -= onFighterRemoved;
						}
					};
					CombatManager.Instance.OnFighterRemoved += onFighterRemoved;
					break;
				// Combat-start passives are applied at once, during registration.
				case PassiveSkillSO.APPLY_EVENT.OnCombatStart:
					ApplyPassiveSkill(passiveSkill, _fighter, null);
					break;
				case PassiveSkillSO.APPLY_EVENT.OnDie:
					// Applied when this fighter's life module reports a kill.
					_fighter.MyLifeModule.OnKill += (GameObject _who) => {
						ApplyPassiveSkill(passiveSkill, _fighter, null);
					};
					break;
				case PassiveSkillSO.APPLY_EVENT.OnEndStep:
					// TurnsManager's event is static and fires for every turn target, so the
					// handler filters by GameObject and is removed again when this fighter leaves
					// combat.
					TurnsManager.TurnStepHandler turnStepHandler = (ITurnTarget _target) => {
						if (_target.GetGameObject() == _fighter.GetGameObject()) {
							ApplyPassiveSkill(passiveSkill, _fighter, null);
						}

					};
					TurnsManager.OnTurnStepEnds += turnStepHandler;
					CombatManager.HandleFighterAdded removedFighterHandler = null;
					removedFighterHandler = (AbstractFighter _removedFighter, bool _isPlayer) => {

						if (_removedFighter.GetGameObject() == _fighter.GetGameObject()) {
							TurnsManager.OnTurnStepEnds -= turnStepHandler;
							CombatManager.Instance.OnFighterRemoved -= removedFighterHandler;
						}
					};
					CombatManager.Instance.OnFighterRemoved += removedFighterHandler;
					break;
				// Area passives are handed to PassiveAreaActionHelper instead of being applied
				// here.
				case PassiveSkillSO.APPLY_EVENT.Area:
					PassiveAreaActionHelper.CreatePassiveAreaActionHelper(_fighter, item);
					break;
			}

		}

		// Adds one registry with zero uses per active skill. Registering the same fighter twice
		// leaves duplicate entries, and lookups use the first.
		foreach (var item in _fighter.activeSkills) {
			ActiveSkillSO skill = item;
			string fighterId = _fighter.GetFighterId();
			if (!playerSkills.ContainsKey(fighterId)) {
				playerSkills.Add(fighterId, new List<SkillRegistry>());
			}
			playerSkills[fighterId].Add(new SkillRegistry(skill));
		}


		// The kill handler's only job is to unsubscribe itself from the dead fighter.
		_fighter.MyLifeModule.OnKill += HandleOnKill;
	}

	/// <summary>
	/// Expects _who to carry an AbstractFighter component.
	/// </summary>
	private void HandleOnKill(GameObject _who) {
		AbstractFighter fighter = _who.GetComponent<AbstractFighter>();
		fighter.MyLifeModule.OnKill -= HandleOnKill;
	}


	/// <summary>
	/// Selects the first closer target available if any
	/// </summary>
	/// <returns>The target if any.</returns>
	AbstractFighter SelectTargetIfAny( AbstractFighter fighterInCell, AbstractFighter[] availableExecuters) {
		// Uses the fighter's world position as the point to snap from.
		return SelectTargetIfAny(fighterInCell.MyTransform.position, availableExecuters);
	}

	/// <summary>
	/// Finds the candidate nearest the hex cell under the position, then rejects it when its world
	/// distance exceeds snapUmbral. Returns null when there is no candidate or none is close
	/// enough.
	/// </summary>
	AbstractFighter SelectTargetIfAny(Vector3 _position, AbstractFighter[] _availableTargets) {
		AbstractFighter selectedTarget = null;
		GFFGrid grid = CombatManager.Instance.Grid;

		selectedTarget = grid.GetNearestFighter(HexCoord.AtPosition(_position), _availableTargets);

		if (selectedTarget != null) {
			if ((selectedTarget.MyTransform.position - _position).magnitude > snapUmbral) {
				selectedTarget = null;
			}
		}

		return selectedTarget;
	}

	/// <summary>
	/// if action can be completed with position and mode
	/// </summary>
	/// <returns>The error key, empty if the skill can be applied.</returns>
	/// <param name="_skill">Skill.</param>
	/// <param name="_position">_position.</param>
	public string CanApplySkill(SkillScriptableObject _skill, Vector3 _position, AbstractFighter _executer = null, AbstractFighter _target = null, bool _showErrors = false) {

		// Null arguments fall back to the current picks. Checks run in this order: executer
		// readiness, that both picks exist for fighter-targeted kinds, team rules, and position.
		// The method returns an error key, or an empty string when the skill can be applied.
		bool applyAction = true;
		string msgError = string.Empty;
		if (_executer == null) {
			_executer = SelectedExecuter;
		}

		if (_target == null) {
			_target = SelectedSkillTarget;
		}

		if (_executer != null) {
			applyAction = _executer.IsReadyToExecuteSkill();
			if (!applyAction) {
				msgError = "CANT_EXECUTE_SKILL";
			}
		}

		if (applyAction) {
			if (_skill.skillTarget == SkillTarget.MYSELF || _skill.skillTarget == SkillTarget.ENEMY || _skill.skillTarget == SkillTarget.SOME_ALLY) {
				if (_executer == null || _target == null) {
					// Whichever pick is missing, the key is SKILL_TARGET_ERROR and the skill
					// fails.
					if (_executer == null && SkillExecuterCandidates.Count == 0) {
						msgError = "SKILL_TARGET_ERROR";
					} else if (_target == null && SkillTargetCandidates.Count == 0) {
						msgError = "SKILL_TARGET_ERROR";
					} else {
						msgError = "SKILL_TARGET_ERROR";
					}


					applyAction = false;
				}
			}
		}

		if (applyAction) {
			// MYSELF passes once both picks exist. Only SOME_ALLY also needs a valid position.
			if (_skill.skillTarget == SkillTarget.MYSELF || _skill.skillTarget == SkillTarget.SOME_ALLY) {
				if (_target.IsPlayer != _target.IsPlayer) {
					msgError = "SKILL_TARGET_ERROR";
					applyAction = false;
				} else if (_skill.skillTarget == SkillTarget.SOME_ALLY) {
					applyAction = CheckSkillValidPosition(_skill, _position, _executer, _showErrors);
					if (!applyAction) {
						msgError = "SKILL_POSITION_ERROR";
					}
				}
			} else if (applyAction && _skill.skillTarget == SkillTarget.ENEMY) {
				// Same-team targets fail. An uninterruptible target overwrites the key with
				// TARGET_EXECUTING_SKILL_ERROR, and the position is checked only when both tests
				// passed.
				if (_executer.IsPlayer == _target.IsPlayer) {
					msgError = "SKILL_TARGET_ERROR";
					applyAction = false;
				}

				if (!_target.CanBeInterrupted() ) {
					msgError = "TARGET_EXECUTING_SKILL_ERROR";
					applyAction = false;
				}

				if (applyAction) {
					applyAction = CheckSkillValidPosition(_skill, _position, _executer, _showErrors);
					if (!applyAction) {
						msgError = "SKILL_POSITION_ERROR";
					}
				}
			} else if (applyAction && _skill.skillTarget == SkillTarget.FLOOR) {
				// A floor skill needs only an executer. Its position is then checked, including
				// whether the cell can be stood on.
				if (_executer == null) {
					msgError = "SKILL_TARGET_ERROR";
					applyAction = false;

				} else {

					applyAction = CheckSkillValidPosition(_skill, _position, _executer, _showErrors);
					if (!applyAction) {
						msgError = "SKILL_POSITION_ERROR";
					}
				}
			}
		}

		// The key is localized and shown only on request. DragSkillEnds always asks for it.
		if (_showErrors && !string.IsNullOrEmpty(msgError)) {
			string error = RebornLocalization.Get(msgError);
			ErrorMessageManager.Instance.ShowError(error);
		}


		return msgError;
	}

	/// <summary>
	/// The skill level comes from the executer's data, or is 0 without data. When the area is above
	/// 0, the hex distance from the executer's cell to the target cell must not exceed it, so with
	/// area 3 a distance of 4 fails. An area of -1 or 0 skips the range test. The cell must then
	/// lie inside the grid, and for floor skills it must allow standing.
	/// </summary>
	public bool CheckSkillValidPosition(SkillScriptableObject _skill, Vector3 _position, AbstractFighter _executer, bool _showErrors = false) {
		bool applyAction = true;
		float area = -1;
		int skillLevel = 0;

		if (_executer.HasData()) {
			skillLevel = _executer.Data.GetSkillLevel(_skill.ID(), false);
		}

		HexCoord targetCell = HexCoord.AtPosition(_position);
		area = _skill.GetArea(skillLevel);
		if (area > 0) {
			float distanceToTarget = HexCoord.Distance(_executer.GetPoint(), targetCell);
			if (distanceToTarget > area) {
				applyAction = false;
			}
		}

		if (applyAction && !CombatManager.Instance.Grid.IsInsideGrid(targetCell)) {
			applyAction = false;
		}

		if (applyAction && _skill.skillTarget == SkillTarget.FLOOR) {
			GFFGridCell cell = CombatManager.Instance.Grid.GetCell(targetCell);
			if (!cell.CanStay) {
				applyAction = false;
			}
		}

		return applyAction;
	}


	/// <summary>
	/// Force creation and inmediate execution
	/// </summary>
	/// <returns><c>true</c>, if skill was applied, <c>false</c> otherwise.</returns>
	/// <param name="_skill">Skill.</param>
	/// <param name="_executer">_executer.</param>
	/// <param name="_target">_target.</param>
	/// <param name="_position">_position.</param>
	/// <param name="_auto">If set to <c>true</c> _auto.</param>
	public bool ApplyActiveSkill(ActiveSkillSO _skill, AbstractFighter _executer, AbstractFighter _target, Vector3 _position, bool _auto = false) {
		bool actionCreated = false;
		// An executer already running a skill is refused with a localized message, and nothing is
		// created or charged.
		bool playerIsExecutingASkill = _executer.IsExecutingASkill();

		if (playerIsExecutingASkill) {
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SKILL_IN_USE_ERROR));
			return actionCreated;
		}

		Vector3 futurePosition = _position;

		int skillLevel = 0;
		if (_executer.HasData()) {
			skillLevel = _executer.Data.GetSkillLevel(_skill.ID(), false);
		}

		float area = _skill.GetArea(skillLevel);
		// For MYSELF and SOME_ALLY the flag equals the executer's IsPlayer. For every other kind
		// it is the opposite. For example, a player executer casting an ENEMY skill gets false.
		bool findPlayerEnemies = _skill.skillTarget != SkillTarget.MYSELF && _skill.skillTarget != SkillTarget.SOME_ALLY ? !_executer.IsPlayer : _executer.IsPlayer;
		AbstractFighter[] designateds = null;

		// An area of -1 takes every fighter from GetFighters. An area of 0 takes a single fighter,
		// the executer for MYSELF and FLOOR or the target otherwise. An area of 1 or more takes
		// the single target, unless the skill applies to all fighters in range, which are gathered
		// with the area rounded up.
		if (area == -1) {
			designateds = CombatManager.Instance.GetFighters(findPlayerEnemies, _executer);
		} else if (area == 0) {
			if (_skill.skillTarget == SkillTarget.MYSELF || _skill.skillTarget == SkillTarget.FLOOR) {
				designateds = new AbstractFighter[] { _executer };
			} else {
				designateds = new AbstractFighter[] { _target };
			}
		} else if (area >= 1) {
			if (!_skill.applySkillToAllTargetsInsideArea) {
				designateds = new AbstractFighter[] { _target };
			} else {
				GFFGrid grid = CombatManager.Instance.Grid;
				int maxDistance = Mathf.CeilToInt(_skill.GetArea(skillLevel));
				AbstractFighter[] fighters = grid.InAttackRange(_executer, maxDistance, !findPlayerEnemies);

				// When the flag is true the executer is placed first, at index 0, which is the
				// slot the interrupt logic below treats as the first action.
				if (findPlayerEnemies) {
					designateds = new AbstractFighter[fighters.Length + 1];
					designateds[0] = _executer;
					Array.Copy(fighters, 0, designateds, 1, fighters.Length);
				} else {
					designateds = fighters;
				}
			}
		}

		List<ActionController> actions = new List<ActionController>();
		string msgError = null;
		bool areAllErrorsEquals = true;
		// Creates one controller per designated fighter. Controllers that report errors are
		// cancelled, and the others are kept.
		for (int i = 0; i < designateds.Length; i++) {
			AbstractFighter designatedTarget = designateds[i];
			ActionController actionController = CreateNewActionController<ActionController>(_executer, designatedTarget, _skill, skillLevel, futurePosition);
			string errors = actionController.DoErrorsCheckBeforeApply();
			if (i == 0) {
				msgError = errors;
			}

			if (!string.IsNullOrEmpty(errors)) {
				areAllErrorsEquals &= msgError == errors;
				actionController.CancelAction();
			} else {
				areAllErrorsEquals = false;
				actions.Add(actionController);
			}
		}

		// True only when no controller passed and every error matched the first. For errors
		// "A","A" the skill aborts. For "A","B" it goes on to the cost step with an empty action
		// list.
		if (areAllErrorsEquals) {
			if (!_auto) {
				ErrorMessageManager.Instance.ShowError(msgError);
			}
			return actionCreated;
		}

		// The cost is computed before the use count rises, so a first use pays the base cost. It
		// is charged once to the executer's team however many actions follow.
		_executer.Fx.OnSkill();
		int skillPointCost = GetSkillFinalCost(_executer, _skill);

		IncreaseSkillUsesAndLastCost(_executer, _skill, skillPointCost);

		if (_executer.IsPlayer) {
			CombatManager.Instance.skillPointsManagerPlayer.SubstractSkillPoints(skillPointCost);
		} else {
			CombatManager.Instance.skillPointsManagerEnemy.SubstractSkillPoints(skillPointCost);
		}

		for (int i = 0; i < actions.Count; i++) {
			var actionController = actions[i];
			// Prevent duplication of actions
			string duplicateId = GetActionId(_executer, actionController.Target, _skill);
			bool skillAlreadyRelatedWithExecuterAndTarget = false;
			// When no controller is stored for this executer, target and skill, this one is stored
			// under that key and removed when it finishes. Otherwise the stored one stays in
			// place.
			skillAlreadyRelatedWithExecuterAndTarget = GetActiveSkillIfExist(actionController.Executer, actionController.Target, _skill) != null;
			if (!skillAlreadyRelatedWithExecuterAndTarget) {
				this.activeSkillsDuplicateList.Add(duplicateId, actionController);
				actionController.OnActionFinishes += (ActionController _skillConctroller) => {
					this.activeSkillsDuplicateList.Remove(duplicateId);
				};

			}

			// A mergeable repeat folds into the stored controller, and the new one is destroyed. A
			// repeat that can't be merged runs as its own action.
			bool isDuplicatedSkill = skillAlreadyRelatedWithExecuterAndTarget && _skill.canBeMerged;
			if (isDuplicatedSkill) {
				ActionController originalActionController = this.activeSkillsDuplicateList[duplicateId];
				originalActionController.MergeWith(actionController);
				Destroy(actionController.gameObject);
				actionController = originalActionController;
			} else {
				// A new action registers stat modifiers on the target and damage conditions on the
				// executer. The local function unregisters the same set when the action finishes.
				AbstractFighter statsTarget = actionController.Target;
				RegisterOrUnregisterSkillStats(_skill, _executer, statsTarget, true, false);
				int activeSkillIndex = _executer.GetActiveSkillIndex(_skill);
				actionController.animationSelectionIndex = activeSkillIndex;

				if (OnActiveSkillActionCreated != null) {
					OnActiveSkillActionCreated(actionController);
				}
				void OnActionControllerFinished(ActionController _skillConctroller) {
					RegisterOrUnregisterSkillStats(_skill, _executer, statsTarget, false, false);
				}
				actionController.OnActionFinishes += OnActionControllerFinished;
			}

			// Auto use always interrupts. Otherwise the skill's flag decides, and failing that the
			// controller's ShouldInterrupt. Only the first action can interrupt the executer. A
			// first action that neither interrupts nor merges starts at once, and later actions
			// always start at once.
			bool interrupt = _auto ? _auto : _skill.interrupt;
			bool skillInterrupted = false;
			bool actionStarted = isDuplicatedSkill;
			if (!interrupt) {
				interrupt = actionController.ShouldInterrupt();
			}
			
			if (interrupt && i == 0) {
				skillInterrupted = actionController.Executer.InterruptAndExecuteSkill(_skill, actionController, isDuplicatedSkill);
			} else if (!_skill.interrupt && !isDuplicatedSkill && i == 0) {
				actionController.StartExecutingAction(null);
				actionStarted = true;
			} else if(    i >= 1){
                actionController.StartExecutingAction(null);
				actionStarted = true;
			}
			
			string readableEffect = null;
			// Raised once per action with the merge, interrupt and started flags. A merged action
			// counts as started.
			if (OnSkillApplied != null) {
				OnSkillApplied(_skill, actionController, isDuplicatedSkill, skillInterrupted, actionStarted);
			}
			actionCreated = true;

			// Counted per action, so a skill hitting three fighters adds three uses to the stats
			// while its point cost was charged once.
			CombatManager.Instance.Stats.IncreaseSkillUses(_skill);

			string targetName = _target != null ? _target.name : "NONE";
			string executerName = _executer != null ? _executer.name : "NONE";
			if (Debug.isDebugBuild) Debug.Log("<b>Remote call</b> ha mandado ejecutar la habilidad : <color=#25b525><b>" + _skill.ID() + "</b></color> ejecutada por: <color=#bd2c2c><b>" + executerName + "</b></color> para <color=#76b050><b>" + targetName + "</b></color>");

			CombatManager.Instance.ReplayManager.IncrementTickCount(readableEffect);
		}


    

		return actionCreated;
	}



	/// <summary>
	/// Looks up the passive level of the skill, or 0 without data, and defers to the overload
	/// below.
	/// </summary>
	public void ApplyPassiveSkill(PassiveSkillSO _skill, AbstractFighter _executer, AbstractFighter _optionalTarget = null, bool _positive = true, bool _refreshed = false) {
		int skillLevel = 0;
		if (_executer.HasData()) {
			skillLevel = _executer.Data.GetSkillLevel(_skill.ID(), true);
		}

		ApplyPassiveSkill(_skill, _executer, skillLevel, _optionalTarget, _positive, _refreshed);
	}

	public void ApplyPassiveSkill(PassiveSkillSO _skill, AbstractFighter _executer, int skillLevel, AbstractFighter _optionalTarget = null, bool _positive = true, bool _refreshed = false) {

		// A dead executer applies nothing. A missing optional target defaults to the executer.
		if (_executer.IsDead()) {
			return;
		}
		_optionalTarget = _optionalTarget != null ? _optionalTarget : _executer;

		AbstractFighter[] designateds = null;

		float area = _skill.GetArea(skillLevel);
		bool findPlayerEnemies = _skill.skillTarget != SkillTarget.MYSELF && _skill.skillTarget != SkillTarget.SOME_ALLY ? !_executer.IsPlayer : _executer.IsPlayer;

		// Unlike active skills, area 1 counts as a single target here. An area above 1 gathers
		// fighters in range with the area rounded up, so 2.3 gives a distance of 3.
		if (area == -1) {
			designateds = CombatManager.Instance.GetFighters(findPlayerEnemies, _executer);
		} else if (area == 0 || area == 1) {
			if (_skill.skillTarget == SkillTarget.MYSELF) {
				designateds = new AbstractFighter[] { _executer };
			} else {
				designateds = new AbstractFighter[] { _optionalTarget };
			}
		} else if (area > 1) {
			GFFGrid grid = CombatManager.Instance.Grid;
			int maxDistance = Mathf.CeilToInt(_skill.GetArea(skillLevel));
			designateds = grid.InAttackRange(_executer, maxDistance, !findPlayerEnemies);
		}
		
		List<PassiveActionController> actions = new List<PassiveActionController>(10);
		for (int i = 0; i < designateds.Length; i++) {
			AbstractFighter target = designateds[i];

			// Passive controllers are created at the executer's position, and each one checks on
			// its own whether it can apply to its target.
			PassiveActionController actionController = CreateNewActionController<PassiveActionController>(_executer, target, _skill, skillLevel, _executer.MyTransform.position, true);
			actionController.PassiveSkillSO = _skill;
			bool applyAction = actionController.CanApplyActionForCombat(target);
			// With avoidDuplicates, a running controller with the same executer, target and skill
			// key blocks this one. An applicable new controller is stored under the key until it
			// finishes.
			if (_skill.avoidDuplicates) {
				string duplicateId = null;
				bool isAlreadyApply = IsPassiveSkillAlreadyApplied(_executer, target, _skill, out duplicateId);

				if (!isAlreadyApply) {
					if (applyAction) {
						passiveSkillsDuplicateList.Add(duplicateId, actionController);
						actionController.OnActionFinishes += (ActionController _skillConctroller) => {
							passiveSkillsDuplicateList.Remove(duplicateId);
						};
					}
				} else {
					applyAction = false;
				}
			}

			if (applyAction) {
				actions.Add(actionController);
			} else {
				// Rejected controllers are destroyed instead of being cancelled.
				Destroy(actionController.gameObject);
			}
		}

		// Raised only when at least one action survives, yet it receives the whole designated
		// array, rejected fighters included.
		if (actions.Count > 0 && OnPassiveSkillEvaluated != null) {
			OnPassiveSkillEvaluated(_skill, _executer, designateds);
		}

		// For each surviving action: announce it with its readable effect, register its stats,
		// mark refreshes, then start it with a callback that unregisters the stats when it ends.
		foreach (var actionController in actions) {
			AbstractFighter finalTarget = actionController.Target;
			if (OnPassiveSkillApplied != null) {
				string readableEffect = actionController.GetReadableEffect(_positive);
				OnPassiveSkillApplied(_skill, actionController, _executer, finalTarget, _positive, readableEffect);
			}
			RegisterOrUnregisterSkillStats(_skill, _executer, finalTarget, true, true);
			if (_refreshed) {
				actionController.SetAsRefreshed();
			}

			actionController.StartExecutingAction(() => {
				RegisterOrUnregisterSkillStats(_skill, _executer, finalTarget, false, true);
			});

		}

	}

	/// <summary>
	/// Stat modifiers go on the target's stats, and damage conditions go on the executer. Null
	/// entries are skipped. A register and its matching unregister read the level entry at
	/// different times, so they pair up only if the skill level is the same both times.
	/// </summary>
	void RegisterOrUnregisterSkillStats(SkillScriptableObject _skill, AbstractFighter _executer, AbstractFighter _target, bool _register, bool _passive) {
		int skillLevel = 0;
		if (_executer.HasData()) {
			skillLevel = _executer.Data.GetSkillLevel(_skill.ID(), _passive);
		}

		var skillLevelData = _skill[skillLevel];
		foreach (var modifierStat in skillLevelData.statsModifiers) {
			if (modifierStat == null) {
				continue;
			}

			if (_register) {
				_target.MyStats.RegisterStatModifier(modifierStat);
			} else {
				_target.MyStats.UnregisterStatModifier(modifierStat);
			}
		}

		foreach (var damageCondition in skillLevelData.damageModifiers) {
			if (damageCondition == null) {
				continue;
			}

			if (_register) {
				_executer.RegisterDamageCondition(damageCondition);
			} else {
				_executer.UnregisterDamageConditions(damageCondition);
			}
		}
	}


	/// <summary>
	/// Search enemies or player who can be affected by the current skill
	/// </summary>
	/// <returns>The available targets.</returns>
	AbstractFighter[] GetAvailableTargets(SkillScriptableObject skill, AbstractFighter _executer, SkillTarget _skillTarget) {
		// FLOOR collects every fighter from GetFighters(true) with grounded fighters excluded.
		// MYSELF returns an empty array for a non-player executer and otherwise the executer
		// alone. ENEMY and SOME_ALLY filter by team and range.
		List<AbstractFighter> _availableFighters = new List<AbstractFighter>();
		if (_skillTarget == SkillTarget.FLOOR) {
			foreach (var item in CombatManager.Instance.GetFighters(true)) {
				AddFighterIfAvailable(item, ref _availableFighters, false);
			}
		} else if (_skillTarget == SkillTarget.MYSELF) {
			if (!_executer.IsPlayer) {
				return _availableFighters.ToArray();
			}
			AddFighterIfAvailable(_executer, ref _availableFighters);
		} else if (_skillTarget == SkillTarget.ENEMY || _skillTarget == SkillTarget.SOME_ALLY) {
			bool findPlayerEnemies = _skillTarget != SkillTarget.SOME_ALLY ? !_executer.IsPlayer : _executer.IsPlayer;

			int skillLevel = 0;
			if ( _executer.HasData()) {
				skillLevel = _executer.Data.GetSkillLevel(skill.ID(), false);
			}
			// The area is rounded to the nearest integer here, while ApplyActiveSkill rounds up.
			// An area of 2.3 gives 2 here and 3 there.
			int area = Mathf.RoundToInt(skill.GetArea(skillLevel));
			AbstractFighter[] allFighters = CombatManager.Instance.GetFighters(findPlayerEnemies);
			foreach (var item in allFighters) {
				bool isAvailable = false;
				// An area of -1 or 0 puts no range limit on candidates. Other areas use the grid's
				// cheap range test.
				if (area == -1 || area == 0) {
					isAvailable = true;
				} else {
					isAvailable = CombatManager.Instance.Grid.CheapInAttackRange(_executer, item, area, findPlayerEnemies);
				}

				if (isAvailable) {
					AddFighterIfAvailable(item, ref _availableFighters, skill.canTargetGrounded);
				}
			}

		}

		return _availableFighters.ToArray();
	}

	/// <summary>
	/// Fighters flagged with any memorable death, as executer or as receiver, are always excluded.
	/// Grounded fighters are excluded unless the skill can target grounded ones.
	/// </summary>
	void AddFighterIfAvailable(AbstractFighter _fighter, ref List<AbstractFighter> _availableFighters, bool canTargetGrounded = false) {
		bool fighterIsGrounded = _fighter.IsGrounded();
		bool fighterHasMemorableDeaths = _fighter.MemorableDeathExecuter != AbstractFighter.MEMORABLE_DEATHS.None || _fighter.MemorableDeathReceiver != AbstractFighter.MEMORABLE_DEATHS.None;
		if (canTargetGrounded) {
			fighterIsGrounded = false;
		}

		if (!fighterIsGrounded && !fighterHasMemorableDeaths) {
			_availableFighters.Add(_fighter);
		}
	}


	/// <summary>
	/// The position is snapped to its hex cell's center. The context's "Skill" entry is what
	/// GetAllActiveSkills and GetAllPassiveSkills later read back.
	/// </summary>
	public T CreateNewActionController<T>(AbstractFighter _executer, AbstractFighter _target, SkillScriptableObject _skill, int skillLevel, Vector3 _positon = default(Vector3), bool _passive = false) where T : ActionController {
		_positon = HexCoord.AtPosition(_positon).Position3D();
		ActionController.SerializableAction action = _skill.GetAcion(skillLevel);
		System.Collections.Hashtable context = new System.Collections.Hashtable();
		context.Add("Skill", _skill);
		return ActionController.CreateNewActionController<T>(action, skillLevel, _executer, _target, _positon, context);
	}

	#region UTIL
	/// <summary>
	/// Aims from the first touch or else the mouse, through the render camera, as a sphere cast of
	/// radius 0.25 reaching 99 units. On a miss the hit has a null transform and a zero point,
	/// which callers check. Any other kind keeps mask 0 and hits nothing. _hitExecuter affects only
	/// ENEMY.
	/// </summary>
	public RaycastHit GetSkillHit(SkillTarget _skillTarget, bool _hitExecuter = false) {
		Vector2 touch = Vector2.zero;

		if (Input.touches.Length > 0) {
			Touch t = Input.GetTouch(0);
			touch = t.position;
		} else {
			touch = Input.mousePosition;
		}

		Ray ray = ScreenResolutionChanger.RtCamera.ScreenPointToRay(touch);

		LayerMask selectorMask = 0;
		switch (_skillTarget) {
			case SkillTarget.MYSELF:
				selectorMask = playerGladiatorsMask;
				break;
			case SkillTarget.SOME_ALLY:
				selectorMask = playerGladiatorsMask;
				break;
			case SkillTarget.ENEMY:
				selectorMask = !_hitExecuter ? enemyGladiatorsMask : playerGladiatorsMask;
				break;
			case SkillTarget.FLOOR:
				selectorMask = floorMask;
				break;
		}

		RaycastHit hit = new RaycastHit();
		Physics.SphereCast(ray, 0.25f, out hit, 99, selectorMask);


		return hit;
	}

	/// <summary>
	/// A linear search by skill reference. Returns null when the fighter or skill was never
	/// registered.
	/// </summary>
	SkillRegistry GetSkillRegistry(AbstractFighter _who, ActiveSkillSO _skill) {
		SkillRegistry registry = null;

		string playerId = _who.GetFighterId();
		if (playerSkills.ContainsKey(playerId)) {
			foreach (var item in playerSkills[playerId]) {
				if (item.skill == _skill) {
					registry = item;
					break;
				}
			}
		}

		return registry;
	}

	/// <summary>
	/// Returns -1 for an unregistered skill, which is different from a registered skill with zero
	/// uses.
	/// </summary>
	public int GetSkillUses(AbstractFighter _who, ActiveSkillSO _skill) {
		int uses = -1;

		SkillRegistry registry = GetSkillRegistry(_who, _skill);
		if (registry != null) {
			uses = registry.uses;
		}

		return uses;
	}

	/// <summary>
	/// Does nothing for skills that were never registered.
	/// </summary>
	void IncreaseSkillUsesAndLastCost(AbstractFighter _who, ActiveSkillSO _skill, int _lastCost) {
		SkillRegistry registry = GetSkillRegistry(_who, _skill);
		if (registry != null) {
			registry.uses++;
			registry.lastCost = _lastCost;
		}
	}

	/// <summary>
	/// Unregistered skills and first uses pay the base points. Later uses pay base + floor(base ×
	/// curve(uses) × uses). For base 4, 2 uses and a curve value of 0.25, that is 4 + floor(2) = 6.
	/// </summary>
	public int GetSkillFinalCost(AbstractFighter _who, ActiveSkillSO _skill) {
		int skillLevel = 0;
		if (_who.HasData()) {
			skillLevel = _who.Data.GetSkillLevel(_skill.ID(), false);
		}

		SkillRegistry registry = GetSkillRegistry(_who, _skill);
		if (registry == null) {
			return _skill.GetSkillPoints(skillLevel);
		}

		int uses = registry.uses;
		int cost = 0;

		if (uses == 0) {
			cost = _skill.GetSkillPoints(skillLevel);
		} else {

			int mandatorySkillPoints = _skill.GetSkillPoints(skillLevel);
			cost = mandatorySkillPoints + Mathf.FloorToInt(mandatorySkillPoints * skillCostModifierByUses.Evaluate(uses) * uses);
		}

		return cost;
	}


	/// <summary>
	/// Always fills _actionId, even when avoidDuplicates is off and the result is false.
	/// </summary>
	bool IsPassiveSkillAlreadyApplied(AbstractFighter _executer, AbstractFighter _target, PassiveSkillSO _skill, out string _actionId) {
		_actionId = GetActionId(_executer, _target, _skill);
		return _skill.avoidDuplicates && passiveSkillsDuplicateList.ContainsKey(_actionId);
	}

	/// <summary>
	/// Joins the executer id, the target id and the skill id with no separator, using data ids when
	/// present and object names otherwise. A null target repeats the executer id, so executer "e",
	/// no target and skill "s" give "ees".
	/// </summary>
	string GetActionId(AbstractFighter _executer, AbstractFighter _target, SkillScriptableObject _skill) {
		string executerId = !_executer.HasData() ? _executer.name : _executer.Data.id;
		string targetId = null;
		if (_target != null) {
			targetId = !_target.HasData() ? _target.name : _target.Data.id;
		} else {
			targetId = executerId;
		}

		string skillId = _skill.ID();
		return string.Format("{0}{1}{2}", executerId, targetId, skillId);
	}

	/// <summary>
	/// Both dictionaries are keyed by GetActionId and emptied entry by entry by OnActionFinishes
	/// handlers.
	/// </summary>
	Dictionary<string, ActionController> passiveSkillsDuplicateList = new Dictionary<string, ActionController>();
	Dictionary<string, ActionController> activeSkillsDuplicateList = new Dictionary<string, ActionController>();
	/// <summary>
	/// When the stored controller has been destroyed it compares equal to null under Unity's rules,
	/// so the key is dropped and null is returned.
	/// </summary>
	public ActionController GetActiveSkillIfExist(AbstractFighter _executer, AbstractFighter _target, SkillScriptableObject _skill) {
		ActionController controller = null;
		string actionId = GetActionId(_executer, _target, _skill);
		if (activeSkillsDuplicateList.ContainsKey(actionId)) {
			controller = activeSkillsDuplicateList[actionId];
			if (controller == null) {
				activeSkillsDuplicateList.Remove(actionId);
			}
		}

		return controller;
	}

	/// <summary>
	/// Scans every running active action for this target whose "Skill" context entry has the same
	/// ID. Passive actions are looked up the same way below.
	/// </summary>
	public List<ActionController> GetAllActiveSkills(AbstractFighter _target, SkillScriptableObject _skill) {
		List<ActionController> controller = new List<ActionController>();
		foreach (var item in activeSkillsDuplicateList) {

			var actionController = item.Value;
			if (actionController.Target == _target) {
				ActiveSkillSO skillInside = actionController.GetContextEntry<ActiveSkillSO>("Skill");
				if (skillInside != null && skillInside.ID() == _skill.ID()) {
					controller.Add(actionController);
				}
			}
		}

		return controller;
	}

	public List<ActionController> GetAllPassiveSkills(AbstractFighter _target, SkillScriptableObject _skill) {
		List<ActionController> controller = new List<ActionController>();
		foreach (var item in passiveSkillsDuplicateList) {

			var actionController = item.Value;
			if (actionController.Target == _target) {
				PassiveSkillSO skillInside = actionController.GetContextEntry<PassiveSkillSO>("Skill");
				if (skillInside != null && skillInside.ID() == _skill.ID()) {
					controller.Add(actionController);
				}
			}
		}

		return controller;
	}

	void ToggleSkillsClickAndDrag(bool _toggle) {
		skillClickDragUpdate = _toggle;

	}

	#endregion
	
	/// <summary>
	/// Usage record for one active skill of one fighter. uses starts at 0 and rises in
	/// IncreaseSkillUsesAndLastCost.
	/// </summary>
	public class SkillRegistry {
		public ActiveSkillSO skill;
		public int uses;
		public int lastCost;

		public SkillRegistry(ActiveSkillSO _skill) {
			skill = _skill;
		}
	}

	/// <summary>
	/// _inmediate receives ApplyActiveSkill's actionStarted flag, which is also true for merged
	/// actions.
	/// </summary>
	public delegate void HandleSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate);
	public delegate void HandlePassiveSkillEvaluated(PassiveSkillSO _skill, AbstractFighter _executer, AbstractFighter[] _targets);
	public delegate void HandlePassiveSkillApplied(PassiveSkillSO _skill, PassiveActionController _action, AbstractFighter _executer, AbstractFighter _target, bool _positive, string _effectText);
	public delegate void HandleSkillCancelled(SkillScriptableObject _skill, ActionController _skillAction);
	public delegate void HandleFighterSelected(AbstractFighter _fighter);
	public delegate void HandleActiveSkillActionCreated(ActionController _action);
}

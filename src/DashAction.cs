/*
 * Runs a dash skill for a grid fighter. StartExecutingAction asks GetValidAttackPosition for a
 * destination hex on the line toward TargetPosition, reserves it and subscribes to hit, death and
 * animation events. Once the animation's movement-start event fires, Update moves the transform by
 * lerping with the animator float "movementCurveControlled". Subclasses strike on their own
 * animation callbacks and then call ReturnToPosition, whose lerp also ends on the destination hex
 * and, unless endActionWhenReturnToPosition is cleared, ends the action. EndAction undoes the
 * subscriptions, releases the reservation and restores snapping, and every hex change during
 * movement advances the replay tick count.
 */
using System;
using System.Collections.Generic;
using Zalrinix.Hexagons;
using UnityEngine;

public class DashAction : ActionController
{
	public const string SEED_ID = "DashAction";
	private const float RETURN_POSITION_TIME = 0.8f;
	/// <summary>
	/// When set, the dash must end beside an opposing fighter and candidates are taken one or two
	/// entries short of the line's end; when clear, the dash lands on the picked cell and Update
	/// waits for the pre-rotation.
	/// </summary>
	[SerializeField] private bool	requireEnemyTarget;
	[SerializeField] private bool CanInterrupted = true;
	/// <summary>
	/// With this set, only an enemy whose PUSH_MULTIPLIER stat is exactly 0 blocks the path or
	/// becomes the target.
	/// </summary>
	[SerializeField] private bool	goThroughEnemies; //para ignorar enemigos si los hubiera
	
	private const string NO_POSITION_FOUND_ERROR = "INVALID_DASH_POSITION_ERROR";
	
	/// <summary>
	/// Set by Update when the return reaches the destination hex and cleared by ReturnToPosition;
	/// DashActionWithPush reads it to decide when to end.
	/// </summary>
	protected bool returnToPositionCompleted;
	/// <summary>
	/// Minimum hex distance to the destination for the movement-start callback to enable goToCord;
	/// with the default 1, a dash whose destination is the current hex does not move.
	/// </summary>
	public		int minDistanceForDisplacement = 1;
	/// <summary>
	/// Destination hex chosen by GetValidAttackPosition; both movement phases lerp toward it, and
	/// subclasses test adjacency to Target from it.
	/// </summary>
	protected	HexCoord validTargetPoint;

	private GFFGridCell	 validTargetCell;
	private const float  STOP_DISTANCE			= 3.3f;
	/// <summary>
	/// True while moving toward validTargetPoint; set by the movement-start callback and cleared by
	/// Update on arrival.
	/// </summary>
	private bool  goToCord						= false;
	/// <summary>
	/// True from ReturnToPosition onwards; it also blocks interruption and makes EndAction snap to
	/// validTargetPoint.
	/// </summary>
	private bool returnToPosition				= false;
	private float movementTime;
	private Vector3 originalPosition;
	private Vector3 originalHitPosition;
	protected bool isAreaAttack;
	private HexCoord previousPoint;
	private Transform enemyToLookAt;
	/// <summary>
	/// Sideways offset added when sampling the current hex for tick counting, computed once at
	/// start.
	/// </summary>
	private Vector3 offsetToAvoidIndeterministicBehaviour = Vector3.zero;
	private bool preRotated;      //Si el ataque no necesita target al principio, se rota en la direccion de la posicion donde se activo. Luego se bloquea la rotacion y continua en esa posicion.
	/// <summary>
	/// Subclasses that end the action themselves clear this, so reaching the destination after
	/// ReturnToPosition only sets returnToPositionCompleted.
	/// </summary>
	protected bool endActionWhenReturnToPosition = true;

	// CLASS OVERRIDES
	public override void StartExecutingAction(Action _callback)
	{		
		base.StartExecutingAction(_callback);

		bool validPositionExist = false; //Se usa para saber si hay alguna casilla par que el personaje pueda avanzar hasta el target.
		AbstractFighter validTarget = null;
		// The search also run by DoErrorsCheckBeforeApply is repeated here, so validTargetPoint
		// and Target reflect the board at execution time.
		validTargetPoint 		= GetValidAttackPosition(Executer, this.Target, this.TargetPosition, out validPositionExist, out validTarget);
	    // The outbound lerp starts from the centre of the current hex, not from the transform
	    // position.
	    originalPosition		= GFFExtensionMethods.Position3D(Executer.GetPoint());

		if (!validPositionExist)
		{
			// With no reachable cell the action ends before any cell is reserved or any event
			// subscribed.
			this.EndAction();

			return;
		}

		if(requireEnemyTarget && validTarget == null)
		{
			return;
		}

		// Target is replaced by the fighter the search settled on, which may be an enemy blocking
		// the line instead of the one selected, or null.
		this.Target = validTarget;

		GFFGrid 	 grid 		= CombatManager.Instance.Grid;
		validTargetCell 		= grid.GetCell(validTargetPoint);
		// The reservation is released in EndAction.
		validTargetCell.Reserve(Executer);
	    // Crossing the normalized direction to the target with up gives a vector perpendicular to
	    // both; scaled by 1.1 it shifts the point Update samples to one side of the dash line.
	    offsetToAvoidIndeterministicBehaviour = Vector3.Cross((this.TargetPosition - Executer.transform.position).normalized, Vector3.up) * 1.1f;

	    int			 dist		= HexCoord.Distance(Executer.GetPoint(), validTargetPoint);
		if(dist > 0)
		{
			// Snapping is turned off only when the destination differs from the current hex,
			// leaving Update free to set the position; EndAction turns it back on.
			Executer.ToggleSnapToDesiredPosition(false, default);
		}

		Executer.OnAttackReceived 	+= Executer_OnAttackReceived;
		Executer.MyLifeModule.OnKill+= Executer_MyLifeModule_OnKill;
		previousPoint				 = Executer.GetPoint();

		if(Target !=  null)
		{
			enemyToLookAt = Target.transform;
		}

		AnimationNotifier animNotifier = Executer.GetComponent<AnimationNotifier>();
		// Each skill tick raised by the animation advances the replay tick count until EndAction
		// unsubscribes.
		animNotifier.OnSkillTickIncrease += AnimationNotifier_OnSkillTickIncrease;
		
		StartDashAttack();
	}

	protected override void	EndAction()
	{
		// Once the action has finished only the base runs, so the cleanup below is not repeated.
		if (HasFinished())
		{
			base.EndAction();
			return;
		}
		
		Executer.OnAttackReceived 	-= Executer_OnAttackReceived;
		Executer.MyLifeModule.OnKill-= Executer_MyLifeModule_OnKill;

		if(validTargetCell != null)
		{
			validTargetCell.CancelReserve(Executer);
		}

		// After a return the fighter snaps to validTargetPoint; otherwise to the hex it occupies
		// now.
		if(returnToPosition)
		{
			Executer.ToggleSnapToDesiredPosition(true, GFFExtensionMethods.Position3D(validTargetPoint));
		}
		else
		{
			Executer.ToggleSnapToDesiredPosition(true, GFFExtensionMethods.Position3D(Executer.GetPoint()));
		}
		
		AnimationNotifier animNotifier = Executer.GetComponent<AnimationNotifier>();
		animNotifier.OnSkillTickIncrease -= AnimationNotifier_OnSkillTickIncrease;
		// Clears the pushed effect switched on by the movement-start callback.
		Executer.Fx.TogglePushed(false);
		base.EndAction();
	}

	// PUBLIC
	public override string	DoErrorsCheckBeforeApply()
	{
		string error = null;

		bool validPositionExist = false; //Se usa para saber si hay alguna casilla par que el personaje pueda avanzar hasta el target.
		AbstractFighter validTarget = null;
		// Besides the error, this overwrites validTargetPoint. A null result means the skill can
		// be applied.
		validTargetPoint 	= GetValidAttackPosition(Executer, this.Target, this.TargetPosition, out validPositionExist, out validTarget);
		if (!validPositionExist)
		{
			error = RebornLocalization.Get(NO_POSITION_FOUND_ERROR);
		}
		
		return error;
	}

	public override bool CanBeInterrupted()
	{
		// No interruption while moving in either phase, and never when CanInterrupted is false.
		return !this.goToCord && !this.returnToPosition && CanInterrupted;
	}

	// PROTECTED
	protected override void Update()
	{
		base.Update();

		if (Executer.IsDead())
		{
			this.EndAction();

			return;
		}

		// Without a required enemy, movement waits until the LookAtPoint callback sets preRotated.
		if(!requireEnemyTarget && !preRotated)
		{
			return;
		}
		
		if (this.goToCord && !HasFinished())
		{
			Vector3 objectivePoint 			= GFFExtensionMethods.Position3D(validTargetPoint);
			Vector3 finalTargetPosition	= default;
			float progress 				= Executer.MyAnimator.GetFloat("movementCurveControlled");
			// Vector3.Lerp clamps progress to 0..1, so a curve value of 0.5 places the fighter
			// halfway between originalPosition and the destination centre, and values above 1 hold
			// it at the destination.
			Vector3 pos						= Vector3.Lerp(originalPosition, objectivePoint, progress);

			var distance					= (pos - objectivePoint).magnitude;

			// Arrival is taken within 0.25 units or when the curve is at 0 or below; the fighter
			// is then turned toward Target if one was kept.
			if (distance < 0.25f || progress <= 0)
			{
				Executer.MyTransform.position = pos;
				this.goToCord = false;
				if(enemyToLookAt != null)
				{
					Executer.GetComponent<FighterRotationMovement>().FixRotation(this.Target.transform.position - Executer.transform.position);
				}    
				else
				{
					Executer.GetComponent<FighterRotationMovement>().FixRotation(finalTargetPosition);
				}	               
			}
			else
			{
				Executer.MyTransform.position = pos;
			}
		}
		else if (this.returnToPosition && !HasFinished())
		{
			float progress 			= Executer.MyAnimator.GetFloat("movementCurveControlled");
			Vector3 pos				= Vector3.Lerp(originalHitPosition, GFFExtensionMethods.Position3D(validTargetPoint), progress);
			// Unlike the outbound phase, arrival is measured from the current transform with a
			// tighter 0.15 tolerance, and the position is then snapped to the hex centre.
			var distance			= (Executer.transform.position - GFFExtensionMethods.Position3D(validTargetPoint)).magnitude;

			if (distance <= 0.15f || progress <= 0)
			{
				Executer.MyTransform.position = GFFExtensionMethods.Position3D(validTargetPoint);
				returnToPositionCompleted = true;
				if(this.endActionWhenReturnToPosition)
				{
					this.EndAction();
				}				
			}
			else
			{
				if(enemyToLookAt != null)
				{
					var newRot			= (enemyToLookAt.transform.position - Executer.transform.position);
					// The turn is smoothed by a factor of deltaTime times IN_AIR_ROTATION_SPEED;
					// at 60 frames per second that is 40/60, about 0.67 of the remaining angle
					// each frame.
					Executer.transform.rotation = Quaternion.Lerp(Executer.transform.rotation, Quaternion.LookRotation(newRot), Time.deltaTime * IN_AIR_ROTATION_SPEED);
				}
				Executer.MyTransform.position = pos;
			}
		}

		if(goToCord || returnToPosition)
		{
			if(!HasFinished())
			{
				// The hex is sampled with the sideways offset, and each change of sampled hex
				// while moving increments the replay tick count once.
				HexCoord point = Executer.GetPoint(offsetToAvoidIndeterministicBehaviour);
				if (point != previousPoint)
				{
					String error = null;
					CombatManager.Instance.ReplayManager.IncrementTickCount(error);
					previousPoint = point;
				}
			}
		}
	}

	/// <summary>
	/// Returns the hex to dash to, reports whether one exists and which fighter counts as the
	/// target; with no valid hex it returns origin and false. Candidates come from the hex line to
	/// the target, checked against a path search or, when no path is found, cut at the first
	/// obstacle.
	/// </summary>
	protected virtual HexCoord GetValidAttackPosition(AbstractFighter _executer, AbstractFighter _targetEnemy, Vector3 _targetPosition, out bool _validPositionExist, out AbstractFighter _validTarget)
	{
		GFFGrid 	grid			= CombatManager.Instance.Grid;
		HexCoord	origin			= _executer.GetPoint();
		HexCoord 	target			= HexCoord.AtPosition(_targetPosition);
		HexCoord	finalTarget 	= target;

		if (!grid.IsInsideGrid(target))
		{
			_validPositionExist = false;
			_validTarget = null;

			return finalTarget;
		}
		
		if(!requireEnemyTarget)
		{
			// Without a required enemy, an opposing fighter on the clicked cell rules the dash
			// out.
			AbstractFighter targetFighter = grid.GetCell(target).GetFighterIfAny(!Executer.IsPlayer, null);
			if(targetFighter != null)
			{
				//Si el ataque no necesita que haya un enemigo en la casilla a la que se tiene que mover y no se permite que haya enemigos en la casilla donde se selecuiona el ataque, se obtiene esta condicion para que no busque una posible casilla donde pararse y haga otras comprobaciones
				_validPositionExist = false;
				_validTarget = null;
				return finalTarget;
			}
		}

		IEnumerable<HexCoord> 	coordPositionsInLine 			= HexKit.Line(origin, target);
        List<HexCoord>			hexCordsInLine					= new List<HexCoord>(coordPositionsInLine);
		// The target hex is appended after the line, so the list always ends with it.
		hexCordsInLine.Add(target);

		GFFGridCell 			targetCell				= grid.GetCell(target);
		AbstractFighter 		fighterInTargetCell		= targetCell.GetFighterIfAny(!_executer.IsPlayer);

		HexPathNode[] 			action					= null;
		// The cost callback gives 0 for cells outside the grid, traps, cells that cannot be stood
		// on, cells holding an ally other than the executer and cells with a blocking enemy; any
		// other cell gives 1 when on the line and 0 otherwise.
		bool 					validPositionExist		= HexKit.Path(out action, origin, target, (HexPathNode _pathNode, HexCoord _coord) =>
		{
			uint 			value 		= 1;

			GFFGridCell		cell 		= grid.GetCell(_coord);

			if (!grid.IsInsideGrid(_coord))
			{
				return 0;
			} 

			bool			isATrap		= cell.IsATrap();
			bool			canStay		= cell.CanStay;
			bool 			fighter		= (cell.GetFighterIfAny(_executer.IsPlayer, _executer) != null);
			AbstractFighter enemy		= cell.GetFighterIfAny(!_executer.IsPlayer, fighterInTargetCell);
			bool			isVulnerable = false; 
			if(!goThroughEnemies)
			{
				isVulnerable 				= enemy != null; 
			}
			else
			{
				isVulnerable				= enemy != null && enemy.GetStatValue(StatType.PUSH_MULTIPLIER) == 0;
			}

			if (isATrap || !canStay || isVulnerable || fighter)
			{
				return 0;
			}

			bool			isInsideLine 	= hexCordsInLine.Contains(_coord);
			
			if (isInsideLine)
			{
				value = 1;
			}
			else
			{
				value = 0;
			}
			return value;
		});
		
		AbstractFighter eneTarget = null;
		if(!validPositionExist)
		{
			// No path: walk the line from its start to the first obstacle, recording an enemy
			// found there as eneTarget, then drop that cell and all after it. Example: line [a, b,
			// c, d] with an enemy on c stops at i = 2, leaving [a, b] with eneTarget set to that
			// enemy.
			if(hexCordsInLine.Count > 0)
			{
				bool stopFindingCorrectTarget	= false;
				int	i = 0;
				while(!stopFindingCorrectTarget)
				{
					HexCoord		opoint			= hexCordsInLine[i];
					GFFGridCell		ocell			= grid.GetCell(opoint);

					AbstractFighter oenemy			= ocell.GetFighterIfAny(!_executer.IsPlayer);
					
					
					if (!goThroughEnemies)
					{
						eneTarget			= oenemy;
					}
					else
					{
						if(oenemy != null && oenemy.GetStatValue(StatType.PUSH_MULTIPLIER) == 0)
						{
							eneTarget		= oenemy;
						}
					}
					
					AbstractFighter ofighter		= ocell.GetFighterIfAny(_executer.IsPlayer, _executer);
					bool			hasObstacle		= ocell.IsATrap() || !ocell.CanStay || eneTarget != null || ofighter != null;
					if(hasObstacle)
					{
						stopFindingCorrectTarget = true;
					}
					else
					{
						i++;
					}
				}

				hexCordsInLine.RemoveRange(i, hexCordsInLine.Count - i);
			}
		}

		List<HexCoord> validPoints = new List<HexCoord>();
		// An empty list yields origin. Otherwise requireEnemyTarget takes the second-to-last
		// entry, plus the third-to-last with three or more, and origin for a single entry; without
		// it the last entry is taken. Example: [a, b, c, d] gives c and b, or just d.
		if(hexCordsInLine.Count == 0)
		{
			validPoints.Add(origin);
		}
		if(hexCordsInLine.Count == 1)
		{
			if(requireEnemyTarget)
			{
				validPoints.Add(origin);
			}
			else
			{
				validPoints.Add(hexCordsInLine[0]);
			}
		}
		else if(hexCordsInLine.Count == 2)
		{
			if(requireEnemyTarget)
			{
				validPoints.Add(hexCordsInLine[hexCordsInLine.Count - 2]);
			}
			else
			{
				validPoints.Add(hexCordsInLine[hexCordsInLine.Count - 1]);
			}
		}
		else if(hexCordsInLine.Count >= 3)
		{
			HexCoord point  = default;
			HexCoord point2 = default;
			
			if(requireEnemyTarget)
			{
				point  = hexCordsInLine[hexCordsInLine.Count - 2];
				point2 = hexCordsInLine[hexCordsInLine.Count - 3];
			}
			else
			{
				point  = hexCordsInLine[hexCordsInLine.Count - 1];
				point2 = hexCordsInLine[hexCordsInLine.Count - 2];
			}

			// When a path was found a candidate must lie on it; when none was, the truncated line
			// is accepted as is.
			bool containedInPath = (!validPositionExist || this.ContainedInPath(point, action));
			if(containedInPath)
			{
				validPoints.Add(point);
			}

			if(requireEnemyTarget)
			{
				bool containedInPath2 = (!validPositionExist || this.ContainedInPath(point2, action));
				if(containedInPath2)
				{
					validPoints.Add(point2);
				}
			}
		}

		_validTarget = null;
		// A found path keeps the requested enemy; otherwise the enemy met while walking the line,
		// if any.
		if(validPositionExist)
		{
			_validTarget = _targetEnemy;
		}
		else if(eneTarget != null)
		{
			_validTarget = eneTarget;
		}
		
		List<HexCoord> validPoints2		= new List<HexCoord>(2);
		// With a required enemy, only candidates exactly one hex from an opposing target survive;
		// without one, candidates survive only if the path search succeeded.
		bool	foundValightPoint	= requireEnemyTarget && _validTarget != null && _validTarget.IsPlayer != Executer.IsPlayer;
		if (foundValightPoint)
		{
			HexCoord tpoint		= _validTarget.GetPoint();

			int minDist					= 1;
			for(int i = 0; i < validPoints.Count; i++)
			{
				int	distance			= HexCoord.Distance(validPoints[i], tpoint);
				if(distance == minDist)
				{
					validPoints2.Add(validPoints[i]);
				}
			}
		}
		else if(!foundValightPoint && !requireEnemyTarget)
		{
			if(validPositionExist)
			{
				validPoints2.AddRange(validPoints);
			}
		}

		HexCoord cord2Return	= origin;
		_validPositionExist = false;
		if(validPoints2.Count > 0)
		{
			_validPositionExist = true;
			// Among several survivors the pick is drawn through CombatRandom keyed by SEED_ID.
			int		x				= CombatRandom.Range(SEED_ID, 0, validPoints2.Count, "[DashAction] Point");
			cord2Return 			= validPoints2[x];
		}

		return cord2Return;
	}

	/// <summary>
	/// Linear scan of the path nodes' Location; a null or empty path gives false.
	/// </summary>
	protected bool ContainedInPath(HexCoord _hexCoord, HexPathNode[] _aStarPath)
	{
		bool coordinateInsidePath = false;
		if (_aStarPath == null || _aStarPath.Length == 0)
		{
			return coordinateInsidePath; 
		}

		for (int i = 0; i < _aStarPath.Length; i++)
		{
			if (_aStarPath[i].Location == _hexCoord)
			{
				coordinateInsidePath = true;
				break;
			}
		}
		return coordinateInsidePath;
	}

	/// <summary>
	/// Starts the return phase from wherever the transform is now; Update lerps from there to
	/// validTargetPoint.
	/// </summary>
	protected void					ReturnToPosition()
	{
		returnToPosition	= true;
		returnToPositionCompleted = false;
		originalHitPosition	= Executer.transform.position;
	}

	/// <summary>
	/// Movement does not start here: only the movement-start callback below switches goToCord on.
	/// </summary>
	private void StartDashAttack()
	{
		if(!requireEnemyTarget)
		{
			Executer.FighterMovementRotation.LookAtPoint(TargetPosition, false, () =>
			{
				// The rotation callback may arrive after the component is destroyed or the action
				// has finished; both leave preRotated unset.
				if(this == null)
				{
					return;
				}
				if(HasFinished())
				{
					return;
				}
				preRotated = true;
			});
		}

		PlayActionAnim(false);
        
        AnimationNotifier animNotifier = Executer.GetComponent<AnimationNotifier>();
        animNotifier.RegisterMovementStartCallback(() =>
        {
	        float movementMiliseconds	= animNotifier.MeasureTimeBetweenTwoEventsInCurrentState("MovementStartEvent", "MovementEndEvent");
			movementTime				= movementMiliseconds;
			
			int			dist		= HexCoord.Distance(Executer.GetPoint(), validTargetPoint);
	        // Distance is measured again at this moment, from the executer's current hex.
	        this.goToCord						= dist >= minDistanceForDisplacement;

	        ParticleSystemManager.Instance.Emit(
		        Executer.Fx.fxContainer.particlesDodge,
		        Executer.transform.position + Vector3.up,
		        -Executer.transform.forward, true);

	        // The pushed effect stays on until EndAction.
	        Executer.Fx.TogglePushed(true);
        });
	}

	virtual protected void			Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
	{
		// A hit during the dash plays the hit animation, ends the action and then interrupts it.
		Executer.MyAnimator.SetTrigger(Executer.hitAnimatorParameter);
		this.EndAction();
        Interrupt();
	}
	
	// EVENTS
	private void	Executer_MyLifeModule_OnKill(GameObject _who)
	{
		this.EndAction();
	}

	private void AnimationNotifier_OnSkillTickIncrease()
	{
		string error = null;
		CombatManager.Instance.ReplayManager.IncrementTickCount(error);
	}
	private static readonly float IN_AIR_ROTATION_SPEED = 40f;
}

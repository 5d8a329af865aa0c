/*
 * A jump action that, on landing, hits each opposing fighter standing on the grid hexes that
 * neighbour the executer. Action.value is either a push distance, with damage scaled by
 * damageMultiplier, or a damage multiplier that can also ground the survivors. Each push or
 * grounding that starts increments a counter, and FSM state changes and animation callbacks
 * decrement it. The action ends only when that counter reaches zero, or at once if nothing was
 * started. EvaluateWeightForAI scores the skill by how many suitable fighters surround the chosen
 * attack position.
 */
using Zalrinix.Hexagons;
using UnityEngine;

public class AreaAttackAction : JumpBaseAction
{
    public float damageMultiplier = 0.5f;
    public bool actionValueIsPushCells = true;

    public bool groundTargets;
    public float endActionDelayAfterHit;

    private int expectedPushes;
    private int expectedEnemysGrounded;

    public override void InitializeAction(SerializableAction _action, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        base.InitializeAction(_action, level, _executer, _target, _targetPosition);
        isAreaAttack = true;
    }

    protected override void HitAction()
    {
        HexCoord point = Executer.GetPoint();
        GFFGrid grid = CombatManager.Instance.Grid;
        // Counted once per hit action, not once per fighter struck.
        Executer.MyCombatStatistics.attacksDone++;
        foreach (HexCoord item in point.Neighbors())
        {
            // Neighbours outside the grid are skipped before GetCell is called.
            bool isCellInGrid = grid.IsInsideGrid(item);
            if(!isCellInGrid)
            {
                continue;
            }
            GFFGridCell cell = grid.GetCell(item);
            // Passes the opposite of the executer's side, so only opponents are struck.
            AbstractFighter enemyTarget = cell.GetFighterIfAny(!Executer.IsPlayer);
            if (enemyTarget != null)
            {
                AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, enemyTarget, 1, AttackTypes.SKILL);

                int pushes = 0;

                float damage = result.damage;

                if(actionValueIsPushCells)
                {
                    // Push mode example: a value of 2 and a generated damage of 40 give 2 pushed
                    // cells and 40 × 0.5 = 20 damage. The cast truncates, so a value of 1.9 pushes
                    // 1 cell.
                    pushes = (int)Action.value;
                    damage *= damageMultiplier;
                }
                else
                {
                    // Damage mode example: a value of 1.5 turns 40 damage into 60, with no pushes.
                    damage *= Action.value;
                }

                result.pushedCells = pushes;
                // The result is passed by ref, so the later push check reads pushedCells as
                // adjusted here, while the hit animation still uses the unadjusted pushes count.
                Executer.CheckAttackResultTable(ref result);
                AbstractFighter.HIT_ANIMATIONS anim = Executer.GetHitAnimation(enemyTarget, AttackTypes.SKILL, pushes);

                // Each struck fighter is turned toward TargetPosition before taking damage.
                enemyTarget.FighterMovementRotation.LookAtPoint(TargetPosition);

                enemyTarget.ApplyDamage(Executer, result.attackType, damage, false, true, anim);

                if(actionValueIsPushCells)
                {
                    if (!enemyTarget.IsDead() && result.pushedCells > 0)
                    {

                        // Dead fighters and fighters left with zero pushes are neither pushed nor
                        // counted. Each counted fighter gets the FSM listener that later
                        // decrements expectedPushes.
                        enemyTarget.ChangeStateToPush(result);

                        expectedPushes++;
                        if(actionValueIsPushCells)
                        {
                            enemyTarget.Fsm.OnStateChange += Target_Fsm_OnStateChangeForPushAction;
                        }
                    }

                }
                else
                {

                    if (!enemyTarget.IsDead() && groundTargets)
                    {
                        // A fighter that is next in an interrupted turn order loses that turn,
                        // with a label shown over it.
                        if(CombatManager.Instance.TurnsManager.IAmTheNext(enemyTarget) && CombatManager.Instance.TurnsManager.Interrupted)
                        {
                            enemyTarget.SkipNextTurn();
                            GFFLabelManager.Instance.ShowInterrumptedLabel(enemyTarget.MyTransform);
                        }

                        // Fighters that are already grounded are neither grounded again nor
                        // counted, so they register no callbacks.
                        if (!enemyTarget.IsGrounded())
                        {
                            enemyTarget.ChangeStatusToGround();

                            expectedEnemysGrounded++;
                            enemyTarget.AnimationNotifier.RegistreHitGroundCallback(HitGroundCallback);
                            enemyTarget.AnimationNotifier.RegisterStandUpCallback(StandUpCallback);
                        }
                    }

                }
            }
        }

        //hay pushes pendientes, no acabamos la acción.
        if (actionValueIsPushCells ? expectedPushes == 0 : (!groundTargets || expectedEnemysGrounded == 0))
        {
            // Ends immediately when no push or grounding is pending; otherwise the listeners below
            // end the action when their counter returns to zero.
            EndAction();
        }
    }


    /// <summary>
    /// Receives the state changes of every pushed fighter. Leaving PushedState, or moving from
    /// EndStepState to IdleState, counts as one finished push. The listener is then removed from
    /// the owning fighter so that each fighter is counted once.
    /// </summary>
    void Target_Fsm_OnStateChangeForPushAction(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if(_oldState.GetType() == typeof(AbstractFighter.PushedState))
        {
            AbstractFighter causeFighter = _oldState.owner as AbstractFighter;
            causeFighter.Fsm.OnStateChange -= Target_Fsm_OnStateChangeForPushAction;
            expectedPushes --;

            if(expectedPushes == 0)
            {
                EndAction();
            }
        }
        else if(_oldState.GetType() == typeof(AbstractFighter.EndStepState) && _newState.GetType() == typeof(AbstractFighter.IdleState))
        {
            AbstractFighter executerFighter = _oldState.owner as AbstractFighter;
            executerFighter.Fsm.OnStateChange -= Target_Fsm_OnStateChangeForPushAction;
            expectedPushes --;
            if(expectedPushes == 0)
            {
                EndAction();
            }
        }
    }

    /// <summary>
    /// Both this callback and StandUpCallback decrement the shared grounding counter, and whichever
    /// one brings it to zero ends the action.
    /// </summary>
    void HitGroundCallback()
    {
        expectedEnemysGrounded --;
        if(expectedEnemysGrounded == 0)
        {
            EndAction();
        }
    }
    void StandUpCallback()
    {
        expectedEnemysGrounded--;
        if(expectedEnemysGrounded == 0)
        {
            EndAction();
        }
    }

    /// <summary>
    /// Returns -int.MaxValue when no valid attack position exists, and otherwise a weight from 0 to
    /// 2 based on the number of eligible fighters around that position.
    /// </summary>
    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        int weigth = 0;
 
        //ver en donde deberiamos estar para lanzar el skill
        bool validPosition = false;
        HexCoord hCoord = GetValidAttackPosition(_executer, _target, _position, out validPosition);

        if(!validPosition)
        {
            //tiramos el peso al infinitesimo para no tirar este skill
            weigth = -int.MaxValue;            
        }
        else
        {
            GFFGrid grid = CombatManager.Instance.Grid;
            //comprobar si hay mas target potenciales no solo el que tenemos de objetivo
            int targetEntities = 0;
            foreach (HexCoord item in hCoord.Neighbors())
            {
                bool isCellInGrid = grid.IsInsideGrid(item);
                if (!isCellInGrid)
                {
                    continue;
                }
                GFFGridCell cell = grid.GetCell(item);
                // Counts the fighters around the computed attack position, not around the
                // executer's current point.
                AbstractFighter enemyTarget = cell.GetFighterIfAny(!_executer.IsPlayer, null, false);
                if (enemyTarget != null)
                {
                    //el enemigo solo tiene que ser "empujable" para que aumentemos el weight
                    bool catalogueAsEnemy = false;
                    // In push mode a fighter counts only if it can be pushed (its PUSH_MULTIPLIER
                    // is nonzero) or if it is below 10% life.
                    if(!actionValueIsPushCells)
                    {
                        //la intensidad de este skill no se lee como pushes... asique no afecta al resto de enemigos
                        catalogueAsEnemy = true;
                    }
                    else
                    {
                        //aqui miramos si les puede pushear
                        float statValueForPushes = enemyTarget.GetStatValue(StatType.PUSH_MULTIPLIER);
                        if(statValueForPushes != 0)
                        {
                            //se pueden recibir pushes
                            catalogueAsEnemy = true;
                        }
                        else
                        {
                            //como no tiene el stat de pushes, miramos la barra de vida:
                            //se puede lanzar la habilidad si el resto de bichos estan casi a cero también y asi pueden morir con el skill
                            catalogueAsEnemy = enemyTarget.MyLifeModule.GetPercentage() < 0.1f;
                        }
                    }

                    if (catalogueAsEnemy)
                    {
                        targetEntities++;
                    }
                }
            }

            AbstractFighter[] allEnemies = CombatManager.Instance.GetFighters(!_executer.IsPlayer, null, false);

            //>= 3 == 1, so a single enemy has an average cost for the ai
            if(targetEntities == 1)
            {
                // Example: two eligible targets give 2 when only two enemies exist in total and 1
                // otherwise. Three or more targets give 2, and zero targets leave the weight at 0.
                weigth = 0;
            }
            //2 targest, coste medio aumentado si hay mas de 2 personajes.
            else if(targetEntities == 2)
            {
                weigth = allEnemies.Length == 2 ? 2 : 1;
            }
            else if(targetEntities >= 3)
            {
                weigth = 2;
            }
        }

        return weigth;
    }

}

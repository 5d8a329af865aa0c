/*
 * Lets the player press on a fighter's grid cell and drag away from it to give that fighter an
 * order. CheckDragFromFighter watches mouse input and reports a fighter once the pointer has moved
 * far enough from the pressed cell. StartDraggingToGiveOrder then switches a two-state FSM into
 * the drag state, passing the fighter in a Hashtable. While dragging, that state moves a finger
 * marker and line over the grid, classifies the hovered cell and tints the fighters in reach. On
 * release it registers or clears the fighter's orders and returns to idle, and the static Dragging
 * and DragDone flags expose this to other code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zalrinix.Hexagons;

public class DragToGiveOrderController : MonoBehaviour
{
    [System.Serializable]
    public class IdleState : FSM.FSMState
    {
    }

    /// <summary>
    /// Active from the start of a drag until release, the fighter's death or StopDrag. Enter and
    /// Exit pair the time-control switch, the marker visibility and the flags.
    /// </summary>
    [System.Serializable]
    public class DragToGiveOrderState : FSM.FSMState
    {
        public const string FIGHTER_PARAM = "Fighter";
        private const float TIME_TOUCHING_UMBRAL = 0.0f;
        public FighterWorldMarker fingerMarker;
        public SkillLineController lineController;
        [SerializeField] AudioClip m_dragStartedSound;

        private DragToGiveOrderController myOwner;
        private AbstractFighter fighter;

        public Color enemiesAtReachColor = Color.green;

        /// <summary>
        /// Out-of-grid sentinel, reset on each Enter so that no location from the previous drag
        /// carries over.
        /// </summary>
        private HexCoord selectedLocation = new HexCoord(-999, -999);

        private OrderTargetType orderTargetType;

        private FighterOrder fighterOrder;
        /// <summary>
        /// Filled with one flag per fighter and read by index against the array
        /// CombatManager.GetFighters returns, so both must list fighters in the same order.
        /// </summary>
        private List<bool> enemiesAtOrderReach = new List<bool>(10);

        float timeTouchingCounter = 0.0f;

        public override void Init()
        {
            base.Init();

            myOwner = owner as DragToGiveOrderController;
            // Replaces the serialized prefab references with scene instances, so later calls act
            // on the copies; the marker stays hidden until a drag begins.
            fingerMarker = Instantiate(fingerMarker);
            fingerMarker.name = "Finger Marker";
            fingerMarker.Initialize(myOwner.m_combatHud, FighterWorldMarker.ColorScheme.Neutral);
            lineController = Instantiate(lineController);
            fingerMarker.gameObject.SetActive(false);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            fighter = _parameters[FIGHTER_PARAM] as AbstractFighter;
            selectedLocation = new HexCoord(-999, -999);

            fingerMarker.gameObject.SetActive(true);
            fingerMarker.Initialize(myOwner.m_combatHud, FighterWorldMarker.ColorScheme.Neutral);

            var fighterMarker = myOwner.m_combatHud.GetFighterMarker(fighter);
            lineController.Enable(fighterMarker, fingerMarker, TIME_TOUCHING_UMBRAL);
            orderTargetType = OrderTargetType.None;
            fighterOrder = fighter.GetComponent<FighterOrder>();
            Dragging = true;
            SoundManager.Instance.Play2DSound(m_dragStartedSound, SoundManager.SoundMangerAudiomixers.FXCombat);
            // Combat time switches to the tactic view for the length of the drag; Exit calls
            // Restore to undo it, so the two calls must stay paired.
            CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            // Passing true empties the reach list, so every listed fighter is tinted black again.
            SetReachableEnemiesColor(true);

            fingerMarker.gameObject.SetActive(false);
            lineController.Disable();
            Dragging = false;
            // DragDone stays true until the owner's next LateUpdate, so code running later in the
            // frame the drag ended can tell the input belonged to a drag.
            DragDone = true;
            CombatManager.Instance.CombatTimeController.Restore();
        }

        public override void Update()
        {
            base.Update();

            // Checked first, so a fighter killed mid-drag ends the drag without giving an order.
            if (fighter.IsDead())
            {
                ChangeState(myOwner.m_idleState);
                return;
            }


            // GetMouseButton is false on the release frame, so the held branch never swallows the
            // release and upOnce handles it.
            var isDown = Input.GetMouseButton(0);
            var upOnce = Input.GetMouseButtonUp(0);


            if (isDown)
            {

				Vector3 mouseOnGround = Vector3.zero;
				// If the ray misses the grid, the previous target type and location are kept, so
				// releasing off the grid still acts on the last hovered cell.
				if (myOwner.m_combatHud.RaycastGrid(out mouseOnGround ))
                {


                    HexCoord location = HexCoord.AtPosition(mouseOnGround);
                    selectedLocation = location;

                    orderTargetType = IsNearValidTarget(location);
                    // A valid target snaps the marker to the cell centre, raised 0.1 units;
                    // otherwise the marker follows the exact ground point and shows the disabled
                    // scheme.
                    if (orderTargetType != OrderTargetType.None)
                    {
                        if (orderTargetType == OrderTargetType.Enemy || orderTargetType == OrderTargetType.Cover)
                        {
                            fingerMarker.UpdatePosition(location.Position3D() + Vector3.up * 0.1f);
                        }
                        else if (orderTargetType == OrderTargetType.Position)
                        {
                            fingerMarker.UpdatePosition(location.Position3D() + Vector3.up * 0.1f);
                        }

                        fingerMarker.CanBeSelectedMarker();
                        if (orderTargetType == OrderTargetType.Cover)
                        {
                            fingerMarker.SetScheme(FighterWorldMarker.ColorScheme.Neutral);
                        }
                        else if (orderTargetType == OrderTargetType.Enemy)
                        {

						    fingerMarker.SetScheme(FighterWorldMarker.ColorScheme.Neutral);
                        }
                        else if (orderTargetType == OrderTargetType.Position)
                        {

                            fingerMarker.SetScheme(FighterWorldMarker.ColorScheme.Neutral);
                        }
                    }
                    else
                    {
                        orderTargetType = OrderTargetType.None;
                        fingerMarker.UpdatePosition(mouseOnGround + Vector3.up * 0.1f);
                        fingerMarker.DefaultMarker();
                        fingerMarker.SetScheme(FighterWorldMarker.ColorScheme.Disabled);
                    }

                    SetReachableEnemiesColor(false);
                }
            }
            else if (upOnce)
            {
                if (orderTargetType != OrderTargetType.None)
                {
                    if (orderTargetType == OrderTargetType.Cover)
                    {
                        fingerMarker.SetScheme(FighterWorldMarker.ColorScheme.Neutral);
                    }
                    else if (orderTargetType == OrderTargetType.Enemy)
                    {
                        fingerMarker.SetScheme(FighterWorldMarker.ColorScheme.Neutral);
                    }
                    else if (orderTargetType == OrderTargetType.Position)
                    {
                        fingerMarker.SetScheme(FighterWorldMarker.ColorScheme.Neutral);
                    }

                    int orderLifeTurns = CombatManager.Instance.TurnsManager.StepCount;
                    CombatManager.Instance.SoftOrderSystem.RegisterOrder(orderTargetType, fighter, selectedLocation, orderLifeTurns);
                }
                else
                {
                    // Releasing over no valid target clears all of the fighter's orders.
                    CombatManager.Instance.SoftOrderSystem.RemoveAllOrders(fighter);
                }

                ChangeState(myOwner.m_idleState);
            }
        }

        /// <summary>
        /// With forceOff false, the reach list is refreshed from fighterOrder; with true, it is
        /// emptied. Each fighter returned for !fighter.IsPlayer whose index holds a true flag gets
        /// enemiesAtReachColor. Every other fighter is tinted black, including any past the end of
        /// the list.
        /// </summary>
        void SetReachableEnemiesColor(bool forceOff)
        {
            if (!forceOff)
            {
                fighterOrder.GetRechableEnemiesForOrder(ref enemiesAtOrderReach);
            }
            else
            {
                enemiesAtOrderReach.Clear();
            }

            var fightersAtReach = CombatManager.Instance.GetFighters(!fighter.IsPlayer);
            for (int i = 0; i < fightersAtReach.Length; i++)
            {
                var itFighter = fightersAtReach[i];
                if (i < enemiesAtOrderReach.Count && enemiesAtOrderReach[i])
                {
                    itFighter.Fx.TintFighter(enemiesAtReachColor);
                }
                else
                {
                    itFighter.Fx.TintFighter(Color.black);
                }
            }
        }

        /// <summary>
        /// A cell where any fighter from GetFighters(false) stands becomes an Enemy target. Only if
        /// no fighter is there and position orders are enabled does a cell inside the grid that
        /// CanStay become a Position target; any other cell gives None.
        /// </summary>
        OrderTargetType IsNearValidTarget(HexCoord _mouseLocation)
        {
            OrderTargetType orderTargetType = OrderTargetType.None;

            foreach( var itFighter in CombatManager.Instance.GetFighters(false) )
            {
                if( itFighter.GetPoint() == _mouseLocation)
                    orderTargetType = OrderTargetType.Enemy;

            }

            if (orderTargetType == OrderTargetType.None && CombatManager.Instance.SoftOrderSystem.PositionOrderEnabled())
            {
				GFFGrid grid = CombatManager.Instance.Grid;
				if (grid.IsInsideGrid( _mouseLocation))
				{
					GFFGridCell cell = grid.GetCell(_mouseLocation);
					if (cell.CanStay)
						orderTargetType = OrderTargetType.Position;
				}
			}
            return orderTargetType;
        }
    }

    /// <summary>
    /// The fraction of the screen width the pointer must travel from the press before a drag
    /// counts.
    /// </summary>
    private const float DRAG_UMBRAL = 0.06f;

    [SerializeField] IdleState m_idleState;
    [SerializeField] DragToGiveOrderState m_dragToGiveOrderState;
    FSM Fsm;

    NewCombatHud m_combatHud;

    Vector3 m_dragStartScreenPosition;
    HexCoord m_dragStartLocation; 
    bool validDragStartPosition;

    /// <summary>
    /// Reused for every drag; its key must equal DragToGiveOrderState.FIGHTER_PARAM.
    /// </summary>
    Hashtable dragToGiveOrderStateParams = new Hashtable() { { "Fighter", null } };

    public static bool Dragging { get; private set; }
    public static bool DragDone { get; private set; }

    private void Awake()
    {
        Fsm = FSM.CreateFSM(this);
        Fsm.AddFSMState(m_idleState, m_dragToGiveOrderState);
        m_combatHud = FindObjectOfType<NewCombatHud>();
    }

    private void LateUpdate()
    {
        if (DragDone)
        {
            DragDone = false;
        }
    }
    public void StartDraggingToGiveOrder(AbstractFighter followOrderFighter)
    {
        dragToGiveOrderStateParams[DragToGiveOrderState.FIGHTER_PARAM] = followOrderFighter;
        Fsm.ChangeState(m_dragToGiveOrderState, dragToGiveOrderStateParams);
    }

    public void StopDrag()
    {
        Fsm.ChangeState(m_idleState, null);
    }

    /// <summary>
    /// Works across frames using the stored start cell: a press records it, holding past the
    /// threshold returns true on every such frame while that cell has a fighter, and a release
    /// fills the out fighter but still returns false. A frame with no button held clears the stored
    /// start.
    /// </summary>
    public bool CheckDragFromFighter(out AbstractFighter _fighterInDragOrigin)
    {
        _fighterInDragOrigin = null;
        if (!CombatManager.Instance.SoftOrderSystem.IsEnabled( SoftOrderSystem.OrderSystemMode.Drag))
        {
            return false;
        }
        bool dragAvailable = false;

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mouseOnLocation;
            
            // A press off the grid, or on a point outside it, marks the start invalid, so holding
            // or releasing afterwards does nothing.
            if (m_combatHud.RaycastGrid(out mouseOnLocation))
            {
                m_dragStartLocation = HexCoord.AtPosition(mouseOnLocation);
				if (CombatManager.Instance.Grid.IsInsideGrid(m_dragStartLocation))
				{
					validDragStartPosition = true;
					m_dragStartScreenPosition = Input.mousePosition;
				}
				else
				{
					validDragStartPosition = false;
				}
            }
            else
            {
                validDragStartPosition = false;
            }
        }
        else if (Input.GetMouseButton(0) && validDragStartPosition)
        {
            // Holds the distance in pixels; dividing by screen width makes
            // the threshold resolution independent, e.g. 1920 wide needs more than about 115
            // pixels.
            var dragDistance = (Input.mousePosition - m_dragStartScreenPosition).magnitude;
            var distancePercent = dragDistance / Screen.width;
            if (distancePercent > DRAG_UMBRAL)
            {
                var grid = CombatManager.Instance.Grid;
                // The press branch only sets validDragStartPosition for locations inside the grid.
                var cell = grid.GetCell(m_dragStartLocation);
                _fighterInDragOrigin = cell.GetFighterIfAny(true);
                if ( _fighterInDragOrigin != null)
                {
                    dragAvailable = true;
                }
            }
        }
        else if (Input.GetMouseButtonUp(0) && validDragStartPosition)
        {
            var grid = CombatManager.Instance.Grid;
            var cell = grid.GetCell(m_dragStartLocation);
            if (cell != null )
            {
                // The fighter is handed back, but dragAvailable stays false, so a short press and
                // release never starts a drag.
                _fighterInDragOrigin = cell.GetFighterIfAny(true);
            }

            validDragStartPosition = false;
          
        }
        else
        {
            validDragStartPosition = false;
        }

        return dragAvailable;
    }
}

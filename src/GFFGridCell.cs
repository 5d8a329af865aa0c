/*
 * Represents one hexagonal cell of the combat grid: it holds the cell's coordinate and type,
 * colours its sprite, and answers which fighter stands on it. Occupancy is not stored on the cell;
 * it is worked out on each query by asking CombatManager for the fighters and mapping each one's
 * transform back to a cell through the grid. ConfigureCellAsType sets CanStay, AssignedTrap and
 * the trap flag together, and the Color setter reads those values. A fighter can also reserve the
 * cell for a combo, which makes it inaccessible to everyone else until the reservation is
 * cancelled or the reserver is killed.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using Zalrinix.Hexagons;
using HoneyTween;
using DG.Tweening;

[SelectionBase]
public class GFFGridCell : MonoBehaviour {

	public enum CellTypes {
		NORMAL, TRAP_CANT_STAY, TRAP_STAY, WALL, CLIFF, NEUTRAL
	}

	public TextMesh cellText;
	
	public HexCoord hexCoord;

	public SpriteRenderer spriteRenderer;

	public bool endsJustInTheBorder;

	public Color obstacleColor;

	public Color cantStayColor;

	public CellTypes celltype;

	/// <summary>
	/// Only one fighter can hold the reservation at a time; it is set by Reserve and cleared by
	/// CancelReserve or by the reserver's OnKill event.
	/// </summary>
	private AbstractFighter reservedBy; //Reserved for combo movement

	private bool isATrap;

	public bool CanStay { get; set;}

	public TrapController AssignedTrap { get; set; }

	#region INTERFACE_METHODS
	//--------------------------------------------------------------------
	public void Initialize(bool _showGrid) {

		if(_showGrid){
			
			spriteRenderer = GetComponentInChildren<SpriteRenderer>();

			// Assigning Color its own value runs the setter's rules again, so the sprite colour is
			// worked out from CanStay and the trap state; the getter needs spriteRenderer, which
			// is fetched just above.
			this.Color = Color;
		}

		ConfigureCellAsType(celltype, AssignedTrap);

	}

	public void SetHexCoord(HexCoord _hexCoord){

		hexCoord = _hexCoord;
	}

	/// <summary>
	/// A cell is accessible only when no player fighter and no enemy fighter stands on it, and no
	/// other fighter has reserved it; the fighter passed in is skipped in both occupancy checks.
	/// </summary>
	public bool IsAccessible(AbstractFighter _ignoreFighter = null)
	{
		bool p1 = OccupiedBy(true, _ignoreFighter);
		bool p2 = OccupiedBy(false, _ignoreFighter);
		// True when someone holds the reservation and the ignored fighter is not that holder: with
		// no fighter given, any reservation blocks; if the reserver itself is passed, its own
		// reservation does not block.
		bool reservedPlayer = (reservedBy!=null && _ignoreFighter==null) || (reservedBy!=null && _ignoreFighter!=null && _ignoreFighter!=reservedBy); //Who is not reserved?

		return !p1 && !p2 && !reservedPlayer;
	}

	public bool IsATrap()
	{
		return isATrap;
	}

	public bool OccupiedBy(bool _player, AbstractFighter _ignoreFighter = null)
	{
		AbstractFighter fighter = GetFighterIfAny(_player, _ignoreFighter);
		return fighter != null;
	}

	/// <summary>
	/// Goes through every fighter on the requested side, banners only if includeBanners is set, and
	/// turns each fighter's transform into a grid cell; the first fighter whose cell is this one is
	/// returned, otherwise null.
	/// </summary>
	public AbstractFighter GetFighterIfAny(bool _player = true, AbstractFighter _ignoreFighter = null, bool includeBanners = false)
	{
		
		AbstractFighter fighterToReturn = null;

		AbstractFighter[] fighters = CombatManager.Instance.GetFighters(_player, null, false, includeBanners);

		foreach(AbstractFighter _fighter in fighters)
		{

      		if(_ignoreFighter != null && _fighter == _ignoreFighter) {
				//Ignoring fighter
				continue;
			}

			GFFGrid grid = CombatManager.Instance.Grid;
			GFFGridCell fighterCell = grid.GetCell(_fighter.MyTransform); //Look for coordinates

			if(fighterCell == this)
			{
				fighterToReturn = _fighter;
				break;
			}
		}	

		return fighterToReturn;
	}

	/// <summary>
	/// Banners are always included here and the loop does not stop early, so if several fighters
	/// share the cell, the last banner found goes to targetBanner and the last non-banner found is
	/// returned.
	/// </summary>
	public AbstractFighter GetFighterAndTargetBannerIfAny(bool _player, out AbstractFighter targetBanner, AbstractFighter _ignoreFighter = null)
	{
		
		AbstractFighter fighterToReturn = null;
		targetBanner = null;

		AbstractFighter[] fighters = CombatManager.Instance.GetFighters(_player, null, false, true);

		foreach(AbstractFighter _fighter in fighters)
		{

      		if(_ignoreFighter != null && _fighter == _ignoreFighter) {
				//Ignoring fighter
				continue;
			}

			GFFGrid grid = CombatManager.Instance.Grid;
			GFFGridCell fighterCell = grid.GetCell(_fighter.MyTransform); //Look for coordinates

			if(fighterCell == this)
			{
				if(_fighter.IsBanner)
					targetBanner = _fighter;
				else
					fighterToReturn = _fighter;
			}
		}	

		return fighterToReturn;
	}

	public void DrawWeight(float _weight)
	{
		// In a .NET custom format a comma between digit placeholders is a group separator, not a
		// decimal point, so the text is a whole number padded to at least three digits, for
		// example 7.6 becomes 008.
		this.cellText.text = _weight.ToString("0,00");
	}

	/// <summary>
	/// Every cell costs the same 1 to enter, whatever its type.
	/// </summary>
	public float Cost()
	{
		return 1f;
	}

	public Color Color
	{
		get { return spriteRenderer.color; }
		// Only a plain cell that can be stayed on takes the given colour; a plain blocked cell
		// gets cantStayColor, a trap you can stay on gets obstacleColor, and a trap you cannot
		// stay on gets blue if it is a cliff and cantStayColor otherwise.
		set { 	

			if(this.spriteRenderer==null){

				this.spriteRenderer = GetComponentInChildren<SpriteRenderer>();
			}
			
			if(!IsATrap())
			{
				if(CanStay){
					this.spriteRenderer.color = value;
				}else{
					this.spriteRenderer.color = cantStayColor;
				}

			} else if(CanStay) {
				this.spriteRenderer.color = obstacleColor;
			} else {

				if(celltype == CellTypes.CLIFF){
					this.spriteRenderer.color = Color.blue;
				}else{
					this.spriteRenderer.color = cantStayColor;
				}

			}
		}
	}

	public void ConfigureCellAsType(CellTypes _celltype, TrapController _trapController = null)
	{
		// A trap type without a TrapController cannot work as a trap, so the cell is turned into a
		// wall, which is blocked and has no trap.
		if((_celltype == CellTypes.TRAP_CANT_STAY || _celltype == CellTypes.TRAP_STAY) && _trapController == null){
			//Not has trap controller, set cell to wall (Maybe wrong trap)
			_celltype = CellTypes.WALL;
		}
		
		TrapController trapController = null;
		//Configure blocked attribute
		switch (_celltype)
		{
			case CellTypes.NORMAL:
				this.CanStay = true;
				trapController = null;
				break;
			case CellTypes.TRAP_CANT_STAY:
				this.CanStay = false;
				trapController = _trapController;
				break;
			case CellTypes.TRAP_STAY:
				this.CanStay = true;
				trapController = _trapController;
				break;
			case CellTypes.WALL:
				this.CanStay = false;
				trapController = null;
				break;
			case CellTypes.CLIFF:
				this.CanStay = false;
				trapController = null;
				break;
		}

		// NEUTRAL matches no case, so CanStay keeps its earlier value and the cell ends up with no
		// trap; the trap flag follows only from whether a controller was kept.
		AssignedTrap = trapController;
		celltype = _celltype;

		if(AssignedTrap != null) {
			isATrap = true;
		} else {
			isATrap = false;
		}


	}
	//--------------------------------------------------------------------
	#endregion

	#region COMBO_RESERVE
	//--------------------------------------------------------------------
	/// <summary>
	/// Reserve this instance to a a fighter, used for combos.
	/// </summary>
	public void Reserve(AbstractFighter _who)
	{
		
		// The first reservation wins, and later calls are ignored until it is cancelled; a dead
		// fighter cannot reserve.
		if(reservedBy != null){
			return;
		}

		if(_who.IsDead()){
			return;
		}

		reservedBy = _who;
		// Subscribing to the reserver's death lets the reservation clear itself if that fighter
		// dies before releasing it.
		reservedBy.MyLifeModule.OnKill += ReservedBy_MyLifeModule_OnKill;
	}

	public void CancelReserve(AbstractFighter _who)
	{
		
		// Only the current holder can cancel, which also unsubscribes the kill handler so it does
		// not fire after the reservation is gone.
		if(reservedBy == _who)
		{
			reservedBy.MyLifeModule.OnKill -= ReservedBy_MyLifeModule_OnKill;
			reservedBy = null;
		}
	}

	private void ReservedBy_MyLifeModule_OnKill (GameObject _who)
	{
		
		// The event passes a GameObject, so it is checked against the reserver's own object before
		// the reservation is dropped.
		if(reservedBy!=null && _who == reservedBy.gameObject){
			
			CancelReserve(reservedBy);

		}

	}

	public AbstractFighter WhoHasReserved(){

		return reservedBy;
	}
	//--------------------------------------------------------------------
	#endregion

}

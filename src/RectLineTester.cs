/*
 * Debug helper driven by grid clicks. It draws the hex line from the fighter to the clicked cell,
 * colouring blocked cells black, open cells blue with their line index, and the target green. It
 * then searches for a path weighted toward the line. If none is found, it trims the line at its
 * first blocked cell. It picks the last one or two remaining cells, or the fighter's own cell, and
 * whitens those that have a fighter beside them, matched by the side flag, before resetting the
 * grid for a new round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalrinix.Hexagons;
using System.Linq;

public class RectLineTester : MonoBehaviour {

	public AbstractFighter fighter;
	public bool superCover;

	GFFGrid grid;

	// Use this for initialization
	void Start () {
		grid = CombatManager.Instance.Grid;
		grid.OnCellClicked += Grid_OnCellClicked;
	}

	private void Grid_OnCellClicked(HexCoord _targetCoord)
    {
		HexCoord start = fighter.GetPoint();
		

		grid.ClearColor();

		IEnumerable<HexCoord> lineCoords = HexKit.Line(start, _targetCoord, superCover);

		List<HexCoord> hexCordsInLine = new List<HexCoord>(lineCoords);
		// The clicked coord is appended, so it is always the last element, even when the line
		// already ends on it.
		hexCordsInLine.Add(_targetCoord);

		//DEBUG IN GREEN ENDING CELL
		GFFGridCell endingCell = grid.GetCell(_targetCoord);
		endingCell.Color = Color.green;

		List<HexCoord> coordsInLineInOrder = new List<HexCoord>();


		for (int i = 0; i < hexCordsInLine.Count; i++)
		{
			HexCoord hexAtIndex = hexCordsInLine[i];
			GFFGridCell cell = grid.GetCell(hexAtIndex);

			// The same blocked test (trap, cannot stay, or inaccessible with no fighter) is used
			// again when the line is trimmed.
			bool obstruted = cell.IsATrap() || !cell.CanStay || !cell.IsAccessible(null);


			if (obstruted)
			{
				cell.Color = Color.black;
			}
			else
			{
				cell.Color = Color.blue;
				cell.cellText.text = "L" + i;
				coordsInLineInOrder.Add(hexAtIndex);
			}
		}

		if (grid.IsInsideGrid(_targetCoord))
		{
			//DEBUG des cellules accessibles depuis la cellule de destination
			GFFGridCell targetCell = grid.GetCell(_targetCoord);
			AbstractFighter fighterInTargetCell = targetCell.GetFighterIfAny(!fighter.IsPlayer, null, false);

			HexPathNode[] path = null;

			// The cost callback returns 1 for coords on the line, 0 for other coords, and 0 for
			// coords that are outside the grid or blocked for fighterInTargetCell.
			bool pathFound = HexKit.Path(out path, start, _targetCoord
				, (HexPathNode _pathNode, HexCoord _coord) =>
				{
					uint cost = 1;
					GFFGridCell cell = grid.GetCell(_coord);

					if (!grid.IsInsideGrid(_coord))
					{
						return 0;
					}

					if (cell.IsATrap() || !cell.CanStay || !cell.IsAccessible(fighterInTargetCell))
					{
						return 0;
					}

					if (hexCordsInLine.Contains(_coord))
					{
						cost = 1;
					}
					else
					{
						cost = 0;
					}

					return cost;
				},
				true);

			//******SI LA CASE N'EST PAS ACCESSIBLE, ON RECULE JUSQU'À PRENDRE UN CHEMIN PRATICABLE******
			if (pathFound == false && hexCordsInLine.Count > 0)
			{
				bool obstructionFound = false;
				int index = 0;

				while (obstructionFound == false)
				{
					HexCoord coord = hexCordsInLine[index];
					GFFGridCell cell = grid.GetCell(coord);

					bool obstructed = cell.IsATrap() || !cell.CanStay || !cell.IsAccessible(null);

					if (obstructed)
					{
						obstructionFound = true;
					}
					else
					{
						index++;
					}
				}

				hexCordsInLine.RemoveRange(index, hexCordsInLine.Count - (index));
			}

			List<HexCoord> possibleCoordsToHit = new List<HexCoord>();

			// With zero or one cell left, the fighter's own cell is used; with two or more, the
			// last cell and then the one before it are used.
			if (hexCordsInLine.Count == 0)
			{
				possibleCoordsToHit.Add(start);
			}

			if (hexCordsInLine.Count == 1)
			{
				possibleCoordsToHit.Add(start);
			}
			else if (hexCordsInLine.Count >= 2)
			{
				possibleCoordsToHit.Add(hexCordsInLine[hexCordsInLine.Count - 1]);
				possibleCoordsToHit.Add(hexCordsInLine[hexCordsInLine.Count - 2]);
			}

			// A coord is added as a key only once it has at least one neighbouring fighter, and
			// coordWithEnnemiesAround keeps those keys in first-found order. A fighter next to
			// both candidates appears in both lists.
			Dictionary<HexCoord, List<AbstractFighter>> dicFighters = new Dictionary<HexCoord, List<AbstractFighter>>();
			List<HexCoord> coordWithEnnemiesAround = new List<HexCoord>();

			for (int i = 0; i < possibleCoordsToHit.Count; i++)
			{
				HexCoord coord = possibleCoordsToHit[i];

				List<HexCoord> neighbours = new List<HexCoord>(coord.Neighbors());
				for (int j = 0; j < neighbours.Count; j++)
				{
					GFFGridCell neighbourCell = grid.GetCell(neighbours[j]);

					AbstractFighter neighbourFighter = neighbourCell.GetFighterIfAny(!fighter.IsPlayer);

					if (neighbourFighter != null)
					{
						if (!dicFighters.ContainsKey(coord))
						{
							dicFighters.Add(coord, new List<AbstractFighter>());
							coordWithEnnemiesAround.Add(coord);
						}

						dicFighters[coord].Add(neighbourFighter);
					}
				}
			}

			// White overrides the colour each candidate cell got earlier from the line.
			foreach (KeyValuePair<HexCoord, List<AbstractFighter>> pair in dicFighters)
			{
				GFFGridCell cell = grid.GetCell(pair.Key);
				cell.Color = Color.white;
			}

			grid.ResetForNewRound();
		}
	}
}

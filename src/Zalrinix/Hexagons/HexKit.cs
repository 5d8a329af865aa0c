using System;
using System.Collections.Generic;

namespace Zalrinix.Hexagons {

	/// <summary>
	/// Shapes and searches over hex coordinates: lines, rings, ranges and A* paths.
	/// </summary>
	public static class HexKit {

		// Nudges keep points that fall exactly on an edge from rounding differently run to run;
		// the supercover pass also samples with the opposite nudge to catch both sides.
		private const float NUDGE_Q = 1e-4f;
		private const float NUDGE_R = 2e-4f;

		/// <summary>
		/// The hexes a straight line from a to b crosses, in order from a, leaving out a and b.
		/// With supercover, where the line runs exactly along an edge both hexes beside it are
		/// given.
		/// </summary>
		public static IEnumerable<HexCoord> Line(HexCoord a, HexCoord b, bool supercover = false) {
			int steps = HexCoord.Distance(a, b);
			for (int i = 1; i < steps; i++) {
				float t = (float)i / steps;
				float fq = a.q + (b.q - a.q) * t;
				float fr = a.r + (b.r - a.r) * t;

				HexCoord hex = HexCoord.Round(fq + NUDGE_Q, fr + NUDGE_R);
				if (hex != a && hex != b) {
					yield return hex;
				}

				if (supercover) {
					HexCoord other = HexCoord.Round(fq - NUDGE_Q, fr - NUDGE_R);
					if (other != hex && other != a && other != b) {
						yield return other;
					}
				}
			}
		}

		/// <summary>
		/// The hexes at exactly radius steps from center, walking counterclockwise from the corner
		/// in direction first + 4 (the centre alone for radius 0).
		/// </summary>
		public static IEnumerable<HexCoord> Ring(HexCoord center, int radius, int first = 0) {
			if (radius <= 0) {
				yield return center;
				yield break;
			}

			HexCoord hex = center + HexCoord.NeighborVector(first + 4).Scale(radius);
			for (int side = 0; side < 6; side++) {
				for (int step = 0; step < radius; step++) {
					yield return hex;
					hex = hex.Neighbor(first + side);
				}
			}
		}

		/// <summary>
		/// The hexes within range steps of center, ring by ring from the inside.
		/// </summary>
		public static IEnumerable<HexCoord> WithinRange(HexCoord center, int range, bool includeCenter = true) {
			if (includeCenter) {
				yield return center;
			}
			for (int radius = 1; radius <= range; radius++) {
				foreach (HexCoord hex in Ring(center, radius)) {
					yield return hex;
				}
			}
		}

		/// <summary>
		/// A* search from start to goal. cost(from, to) gives the cost of stepping from the node
		/// "from" onto the adjacent hex "to"; 0 means the hex cannot be entered. On success the
		/// path runs from start (cost 0) to goal and true is returned. Otherwise, with partial, the
		/// path leads to the reached hex nearest the goal (null without), and false is returned.
		/// </summary>
		public static bool Path(out HexPathNode[] path, HexCoord start, HexCoord goal, Func<HexPathNode, HexCoord, uint> cost, bool partial = false) {
			HexBRPQ open = new HexBRPQ();
			Dictionary<HexCoord, int> bestCost = new Dictionary<HexCoord, int>();
			HashSet<HexCoord> closed = new HashSet<HexCoord>();

			HexBRPQNode startNode = new HexBRPQNode(start, 0, 0, null);
			startNode.Priority = HexCoord.Distance(start, goal);
			open.Enqueue(startNode);
			bestCost[start] = 0;

			HexBRPQNode nearest = startNode;
			int nearestDistance = HexCoord.Distance(start, goal);

			while (open.Count > 0) {
				HexBRPQNode current = open.Dequeue();
				if (closed.Contains(current.Location) || current.PathCost > bestCost[current.Location]) {
					continue;
				}
				closed.Add(current.Location);

				if (current.Location == goal) {
					path = BuildPath(current);
					return true;
				}

				int distance = HexCoord.Distance(current.Location, goal);
				if (distance < nearestDistance) {
					nearestDistance = distance;
					nearest = current;
				}

				for (int direction = 0; direction < 6; direction++) {
					HexCoord next = current.Location.Neighbor(direction);
					if (closed.Contains(next)) {
						continue;
					}

					uint stepCost = cost(current, next);
					if (stepCost == 0) {
						continue;
					}

					int nextCost = current.PathCost + (int)stepCost;
					int known;
					if (bestCost.TryGetValue(next, out known) && known <= nextCost) {
						continue;
					}
					bestCost[next] = nextCost;

					// The step back from next to current is the opposite direction.
					HexBRPQNode node = new HexBRPQNode(next, nextCost, direction + 3 >= 6 ? direction - 3 : direction + 3, current);
					node.Priority = nextCost + HexCoord.Distance(next, goal);
					open.Enqueue(node);
				}
			}

			path = partial ? BuildPath(nearest) : null;
			return false;
		}

		private static HexPathNode[] BuildPath(HexBRPQNode last) {
			List<HexPathNode> nodes = new List<HexPathNode>();
			for (HexBRPQNode node = last; node != null; node = node.Previous) {
				nodes.Add(node);
			}
			nodes.Reverse();
			return nodes.ToArray();
		}
	}
}

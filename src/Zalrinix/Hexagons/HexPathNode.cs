/*
 * Defines a read-only step on a path across the grid. Subclasses report the step's location, the
 * cost so far and the neighbour direction pointing back to the previous step. Ancestor derives
 * that previous location from the location and direction.
 */
namespace Zalrinix.Hexagons {
    /// <summary>
    /// An abstract class for nodes of a path through the HexGrid.
    /// </summary>
	public abstract class HexPathNode {
		/// <summary>
		/// The grid location of this node.
		/// </summary>
		public abstract HexCoord Location { get; }

		/// <summary>
		/// The accumulated cost of travelling to this node.
		/// </summary>
		public abstract int PathCost { get; }

		/// <summary>
		/// The direction from this node to the adjacent node that precedes
		/// it on the path; the ancestor can be obtained as
		///         HexCoord ancestor = this.Location.Neighbor(this.FromDirection);
		/// </summary>
		public abstract int FromDirection { get; }

		/// <summary>
		/// Protected, so only subclasses can create instances.
		/// </summary>
		protected HexPathNode() {
		}

        /// <summary>
		/// The node adjacent to this one that precedes it on the path; shorthand for
		///     this.Location.Neighbor(this.FromDirection)
		/// </summary>
		public HexCoord Ancestor => Location.Neighbor(FromDirection);

	}
}

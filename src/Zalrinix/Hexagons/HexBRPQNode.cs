namespace Zalrinix.Hexagons {

	/// <summary>
	/// A node of a path search: a HexPathNode that can wait in a HexBRPQ.
	/// </summary>
	public class HexBRPQNode : HexPathNode {
		private readonly HexCoord _location;
		private readonly int _pathCost;
		private readonly int _fromDirection;

		/// <param name="location">The grid location of this node.</param>
		/// <param name="pathCost">The accumulated cost of travelling to this node.</param>
		/// <param name="fromDirection">The direction from this node to the one before it.</param>
		/// <param name="previous">The node before this one on the path, or null at the start.</param>
		public HexBRPQNode(HexCoord location, int pathCost, int fromDirection, HexBRPQNode previous) {
			_location = location;
			_pathCost = pathCost;
			_fromDirection = fromDirection;
			Previous = previous;
		}

		public override HexCoord Location {
			get { return _location; }
		}

		public override int PathCost {
			get { return _pathCost; }
		}

		public override int FromDirection {
			get { return _fromDirection; }
		}

		/// <summary>
		/// The node before this one on the path, or null at the start.
		/// </summary>
		public HexBRPQNode Previous { get; private set; }

		/// <summary>
		/// Order in the queue: lower leaves first.
		/// </summary>
		public float Priority { get; set; }

		/// <summary>
		/// The queue holding this node.
		/// </summary>
		public HexBRPQ Queue { get; set; }

		/// <summary>
		/// Slot of this node in its queue's heap.
		/// </summary>
		public uint QueueIndex { get; set; }

		/// <summary>
		/// How many nodes the queue had taken before this one; breaks priority ties.
		/// </summary>
		public ulong InsertionIndex { get; set; }

		/// <summary>
		/// Heap slot of this node's parent (0 for the root).
		/// </summary>
		public uint ParentIndex {
			get { return QueueIndex == 0 ? 0 : (QueueIndex - 1) / 2; }
		}
	}
}

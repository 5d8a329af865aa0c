/*
 * Implements a min-heap priority queue in a growable array. Each node records its own slot in
 * QueueIndex, so Contains, Remove and OnNodeUpdated find it without searching. Every move goes
 * through Swap, CascadeUp or CascadeDown, which keep slots and stored indices in step. A running
 * counter stamps each enqueue so that equal priorities keep first-in, first-out order.
 */
namespace Zalrinix.Hexagons {

	/// <summary>
	/// A binary heap priority queue of HexBRPQNode objects.
	/// Lower priority values are dequeued first; equal priorities leave in insertion order.
	/// </summary>
	public class HexBRPQ {
		private ulong _numNodesEverEnqueued;
		private uint _numNodes;
		private HexBRPQNode[] _nodes = new HexBRPQNode[4];

		public HexBRPQ() {
		}

		public uint Count {
			get { return _numNodes; }
		}

		public bool Contains(HexBRPQNode node) {
			// A removed node fails the reference check because its old slot is nulled or later
			// reused by another node; the length check guards indices that exceed this array.
			return node.QueueIndex < _nodes.Length && ReferenceEquals(_nodes[node.QueueIndex], node);
		}

		public void Enqueue(HexBRPQNode node) {
			while (_numNodes >= _nodes.Length) {
				IncreaseCapacity();
			}
			// The node is placed at slot _numNodes and sifted up before the count grows; CascadeUp
			// never reads the count, so this order works.
			_nodes[_numNodes] = node;
			node.Queue = this;
			node.QueueIndex = _numNodes;
			node.InsertionIndex = _numNodesEverEnqueued++;
			CascadeUp(node);
			_numNodes++;
		}

		private void IncreaseCapacity() {
			// Doubling from the starting 4 gives 8, 16, 32 slots and so on.
			HexBRPQNode[] grown = new HexBRPQNode[_nodes.Length * 2];
			for (uint i = 0; i < _nodes.Length; i++) {
				grown[i] = _nodes[i];
			}
			_nodes = grown;
		}

		private void Swap(HexBRPQNode node1, HexBRPQNode node2) {
			_nodes[node1.QueueIndex] = node2;
			_nodes[node2.QueueIndex] = node1;

			uint temp = node1.QueueIndex;
			node1.QueueIndex = node2.QueueIndex;
			node2.QueueIndex = temp;
		}

		private void CascadeUp(HexBRPQNode node) {
			while (node.QueueIndex > 0) {
				HexBRPQNode parent = _nodes[node.ParentIndex];
				if (HasHigherPriority(parent, node)) {
					break;
				}
				Swap(node, parent);
			}
		}

		private void CascadeDown(HexBRPQNode node) {
			uint index = node.QueueIndex;
			while (true) {
				// Instead of swapping at each level, better children shift up into a moving hole
				// and the node is written once, at its final slot.
				HexBRPQNode best = node;

				uint leftIndex = (index << 1) + 1;
				if (leftIndex >= _numNodes) {
					node.QueueIndex = index;
					_nodes[index] = node;
					break;
				}

				HexBRPQNode left = _nodes[leftIndex];
				if (HasHigherPriority(left, best)) {
					best = left;
				}

				uint rightIndex = leftIndex + 1;
				if (rightIndex < _numNodes) {
					HexBRPQNode right = _nodes[rightIndex];
					if (HasHigherPriority(right, best)) {
						best = right;
					}
				}

				if (!ReferenceEquals(best, node)) {
					// move the better child up into the hole and continue from its old slot
					_nodes[index] = best;
					uint temp = best.QueueIndex;
					best.QueueIndex = index;
					index = temp;
				} else {
					node.QueueIndex = index;
					_nodes[index] = node;
					break;
				}
			}
		}

		private bool HasHigherPriority(HexBRPQNode higher, HexBRPQNode lower) {
			// At equal priority a node stamped 3 beats one stamped 7, so the earlier enqueue
			// leaves first.
			return higher.Priority < lower.Priority
				|| (higher.Priority == lower.Priority && higher.InsertionIndex < lower.InsertionIndex);
		}

		public HexBRPQNode Dequeue() {
			// On an empty queue slot 0 is null, so this returns null and Remove takes its early
			// branch.
			HexBRPQNode first = _nodes[0];
			Remove(first);
			return first;
		}

		public void OnNodeUpdated(HexBRPQNode node) {
			// Call this after changing the priority of a queued node: it moves up if it now beats
			// its parent, otherwise down.
			if (node.QueueIndex > 0 && HasHigherPriority(node, _nodes[node.ParentIndex])) {
				CascadeUp(node);
			} else {
				CascadeDown(node);
			}
		}

		public void Remove(HexBRPQNode node) {
			// With one node or none left, slot 0 is cleared whichever node was passed.
			if (_numNodes <= 1) {
				_nodes[0] = null;
				_numNodes = 0;
				return;
			}

			_numNodes--;
			bool swapped = false;
			HexBRPQNode last = _nodes[_numNodes];
			// The removed node trades places with the last one, which may belong above or below
			// its new slot, so OnNodeUpdated re-sorts it.
			if (node.QueueIndex != _numNodes) {
				Swap(node, last);
				swapped = true;
			}

			_nodes[node.QueueIndex] = null;

			if (swapped) {
				OnNodeUpdated(last);
			}
		}
	}
}

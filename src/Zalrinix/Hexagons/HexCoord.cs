using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalrinix.Hexagons {

	/// <summary>
	/// Axial coordinate (q, r) of a flat-topped hex on the ground plane.
	/// World positions lie on the XZ plane: Position() returns (x, z) as a Vector2, and AtPosition
	/// takes a world position and reads its x and z.
	/// Neighbour i lies at 30 + 60 * i degrees counterclockwise from +X (seen from above), so
	/// neighbour 1 is straight along +Z; corner i lies at 60 * i degrees.
	/// </summary>
	[Serializable]
	public struct HexCoord : IEquatable<HexCoord> {

		/// <summary>
		/// Square root of 3.
		/// </summary>
		public static readonly float SQRT3 = Mathf.Sqrt(3f);

		/// <summary>
		/// World distance between the centres of two neighbouring hexes.
		/// </summary>
		public const float SPACING = 3.5f;

		/// <summary>
		/// World distance from the centre of a hex to its corners.
		/// </summary>
		public static readonly float RADIUS = SPACING / SQRT3;

		/// <summary>
		/// The hex at (0, 0).
		/// </summary>
		public static readonly HexCoord origin = new HexCoord(0, 0);

		private static readonly HexCoord[] NEIGHBOR_VECTORS = {
			new HexCoord(1, 0),
			new HexCoord(0, 1),
			new HexCoord(-1, 1),
			new HexCoord(-1, 0),
			new HexCoord(0, -1),
			new HexCoord(1, -1)
		};

		public int q;
		public int r;

		public HexCoord(int q, int r) {
			this.q = q;
			this.r = r;
		}

		#region Neighbours
		/// <summary>
		/// The six neighbours, counterclockwise, starting at the given direction.
		/// </summary>
		public IEnumerable<HexCoord> Neighbors(int first = 0) {
			for (int i = 0; i < 6; i++) {
				yield return Neighbor(first + i);
			}
		}

		/// <summary>
		/// Writes the six neighbours into the array (grown to six when shorter or null).
		/// </summary>
		public void Neighbors(ref HexCoord[] neighbors) {
			if (neighbors == null || neighbors.Length < 6) {
				neighbors = new HexCoord[6];
			}
			for (int i = 0; i < 6; i++) {
				neighbors[i] = Neighbor(i);
			}
		}

		/// <summary>
		/// The neighbour in direction index (taken modulo 6).
		/// </summary>
		public HexCoord Neighbor(int index) {
			return this + NeighborVector(index);
		}

		/// <summary>
		/// The unit offset of direction index (taken modulo 6).
		/// </summary>
		public static HexCoord NeighborVector(int index) {
			return NEIGHBOR_VECTORS[NormalizeDirection(index)];
		}

		/// <summary>
		/// The direction index of an adjacent hex, or -1 when it is not adjacent.
		/// </summary>
		public int NeighborIndex(HexCoord neighbor) {
			HexCoord offset = neighbor - this;
			for (int i = 0; i < 6; i++) {
				if (NEIGHBOR_VECTORS[i] == offset) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Maps any integer onto 0..5.
		/// </summary>
		public static int NormalizeDirection(int index) {
			index %= 6;
			return index < 0 ? index + 6 : index;
		}
		#endregion

		#region Distance and arithmetic
		/// <summary>
		/// Number of steps between two hexes.
		/// </summary>
		public static int Distance(HexCoord a, HexCoord b) {
			return (a - b).AxialLength();
		}

		/// <summary>
		/// Number of steps from the origin.
		/// </summary>
		public int AxialLength() {
			return (Math.Abs(q) + Math.Abs(r) + Math.Abs(q + r)) / 2;
		}

		/// <summary>
		/// This offset multiplied by a factor, each coordinate rounded to the nearest integer.
		/// </summary>
		public HexCoord Scale(float factor) {
			return new HexCoord(Mathf.RoundToInt(q * factor), Mathf.RoundToInt(r * factor));
		}

		public static HexCoord operator +(HexCoord a, HexCoord b) {
			return new HexCoord(a.q + b.q, a.r + b.r);
		}

		public static HexCoord operator -(HexCoord a, HexCoord b) {
			return new HexCoord(a.q - b.q, a.r - b.r);
		}

		public static HexCoord operator *(HexCoord a, int factor) {
			return new HexCoord(a.q * factor, a.r * factor);
		}

		public static bool operator ==(HexCoord a, HexCoord b) {
			return a.q == b.q && a.r == b.r;
		}

		public static bool operator !=(HexCoord a, HexCoord b) {
			return a.q != b.q || a.r != b.r;
		}

		public bool Equals(HexCoord other) {
			return q == other.q && r == other.r;
		}

		public override bool Equals(object obj) {
			return obj is HexCoord && Equals((HexCoord)obj);
		}

		public override int GetHashCode() {
			return (q * 397) ^ r;
		}

		public override string ToString() {
			return "(" + q + "," + r + ")";
		}
		#endregion

		#region World positions
		/// <summary>
		/// World position of the centre, as (x, z).
		/// </summary>
		public Vector2 Position() {
			return new Vector2(RADIUS * 1.5f * q, RADIUS * SQRT3 * (r + q * 0.5f));
		}

		/// <summary>
		/// World position of corner index (taken modulo 6), as (x, z).
		/// </summary>
		public Vector2 Corner(int index) {
			float angle = 60f * NormalizeDirection(index) * Mathf.Deg2Rad;
			return Position() + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * RADIUS;
		}

		/// <summary>
		/// The hex containing a world position (its x and z; y is ignored).
		/// </summary>
		public static HexCoord AtPosition(Vector3 position) {
			return AtPosition(new Vector2(position.x, position.z));
		}

		/// <summary>
		/// The hex containing a position given as (x, z).
		/// </summary>
		public static HexCoord AtPosition(Vector2 position) {
			float fq = position.x / (RADIUS * 1.5f);
			float fr = position.y / (RADIUS * SQRT3) - fq * 0.5f;
			return Round(fq, fr);
		}

		/// <summary>
		/// The hex nearest to fractional axial coordinates.
		/// </summary>
		public static HexCoord Round(float fq, float fr) {
			float fs = -fq - fr;
			int rq = Mathf.RoundToInt(fq);
			int rr = Mathf.RoundToInt(fr);
			int rs = Mathf.RoundToInt(fs);
			float dq = Math.Abs(rq - fq);
			float dr = Math.Abs(rr - fr);
			float ds = Math.Abs(rs - fs);
			if (dq > dr && dq > ds) {
				rq = -rr - rs;
			} else if (dr > ds) {
				rr = -rq - rs;
			}
			return new HexCoord(rq, rr);
		}
		#endregion
	}
}

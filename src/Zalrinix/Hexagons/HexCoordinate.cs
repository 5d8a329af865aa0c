/*
 * Stores a hex position as two serialized ints that Unity can save, converting implicitly to and
 * from HexCoord; each conversion builds a new object rather than sharing one.
 */
using UnityEngine;

namespace Zalrinix.Hexagons {

	/// <summary>
	/// A serializable holder for a HexCoord, convertible to and from it.
	/// </summary>
	[System.Serializable]
	public class HexCoordinate {
		[SerializeField]
		public int q;
		[SerializeField]
		public int r;

		public HexCoordinate() {
		}

		public HexCoordinate(HexCoord hex) {
			Become(hex);
		}

		public HexCoord HexCoord {
			// Goes through the implicit conversion, so each read builds a new HexCoord from the
			// current q and r.
			get { return this; }
		}

		public void Become(HexCoord hex) {
			q = hex.q;
			r = hex.r;
		}

		public bool Is(HexCoord hex) {
			return q == hex.q && r == hex.r;
		}

		public static implicit operator HexCoord(HexCoordinate hex) {
			// A null HexCoordinate throws here when its q is read.
			return new HexCoord(hex.q, hex.r);
		}

		public static implicit operator HexCoordinate(HexCoord hex) {
			return new HexCoordinate(hex);
		}
	}
}

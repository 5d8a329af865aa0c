/*
 * Defines a read-only record of one hex reached by a ray, with its location, an angle and an
 * integer intensity, all supplied by subclasses.
 */
namespace Zalrinix.Hexagons {

	/// <summary>
	/// An abstract class describing a hex touched by a ray cast across the grid.
	/// </summary>
	public abstract class HexRayHit {
		public abstract HexCoord Location { get; }

		public abstract float Angle { get; }

		public abstract int Intensity { get; }

		protected HexRayHit() {
		}
	}
}

// Stand-in for the Unity engine's RectOffset (UnityEngine): insets of a rectangle (GUI padding, margins).
using System.Globalization;

namespace UnityEngine
{
	public class RectOffset
	{
		public RectOffset()
		{
		}

		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
		}
	}
}

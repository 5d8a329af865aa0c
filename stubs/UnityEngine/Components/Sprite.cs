// Stand-in for the Unity engine's Sprite (UnityEngine): a region of a texture with a pivot and a
// pixels-per-unit scale; its bounds follow from them.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Vector2 m_pivot;

		private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			this.texture = texture;
			this.rect = rect;
			m_pivot = pivot;
			this.pixelsPerUnit = pixelsPerUnit;
			name = texture != null ? texture.name : string.Empty;
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// The sprite's box in its own units, around the pivot (pivot given as 0..1 of the rect).
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				Vector3 center = new Vector3((0.5f - m_pivot.x) * size.x, (0.5f - m_pivot.y) * size.y, 0f);
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite(texture, rect, pivot, pixelsPerUnit);
		}
	}
}

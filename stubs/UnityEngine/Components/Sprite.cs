// Stand-in for the Unity engine's Sprite (UnityEngine): a region of a texture with a pivot and a
// pixels-per-unit scale.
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

// Stand-in for the Unity engine's RawImage (UnityEngine.UI): a graphic showing a texture through a UV rect.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		private Texture m_Texture;
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
					return;
				m_Texture = value;
				SetVerticesDirty();
			}
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set
			{
				m_UVRect = value;
				SetVerticesDirty();
			}
		}

		public override Texture mainTexture
		{
			get { return m_Texture != null ? m_Texture : base.mainTexture; }
		}
	}
}

// Stand-in for the Unity engine's Image (UnityEngine.UI): a graphic showing a sprite; keeps its sprites and fill
// settings.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		private Sprite m_Sprite;
		private Sprite m_OverrideSprite;
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
					return;
				m_Sprite = value;
				SetVerticesDirty();
			}
		}

		/// <summary>Shown instead of sprite while set.</summary>
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set
			{
				m_OverrideSprite = value;
				SetVerticesDirty();
			}
		}

		public bool preserveAspect { get; set; }

		public bool fillClockwise { get; set; } = true;

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public override Texture mainTexture
		{
			get
			{
				Sprite s = overrideSprite;
				if (s != null)
					return s.texture;
				return base.mainTexture;
			}
		}
	}
}

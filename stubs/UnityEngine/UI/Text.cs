// Stand-in for the Unity engine's Text (UnityEngine.UI): a graphic holding a string and its font settings.
// Nothing is rendered; measuring goes through the stand-in TextGenerator.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string m_Text = string.Empty;
		private TextGenerator m_TextCache;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? string.Empty;
				if (m_Text == v)
					return;
				m_Text = v;
				SetVerticesDirty();
			}
		}

		public Font font { get; set; }

		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

		public bool supportRichText { get; set; } = true;

		public TextGenerator cachedTextGenerator
		{
			get
			{
				if (m_TextCache == null)
					m_TextCache = new TextGenerator();
				return m_TextCache;
			}
		}

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			TextGenerationSettings settings = new TextGenerationSettings();
			settings.generationExtents = extents;
			settings.font = font;
			settings.textAnchor = alignment;
			settings.richText = supportRichText;
			settings.color = color;
			return settings;
		}
	}
}

// Stand-in for the Unity engine's text pieces (UnityEngine): TextMesh and GUIText keep their text, Font
// is an asset with no glyphs here, and TextGenerator lays text out by a plain estimate (each character
// half the font size wide, each line the font size high, wrapping at the last space that fits).
using System.Collections.Generic;
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; }
	}

	public sealed class GUIText : Behaviour
	{
		public string text { get; set; }
		public Material material { get; set; } = new Material((Shader)null);
	}

	public sealed class Font : Object
	{
	}

	public struct TextGenerationSettings
	{
		public Font font;
		public Color color;
		public int fontSize;
		public bool richText;
		public TextAnchor textAnchor;
		public Vector2 generationExtents;
	}

	public struct UILineInfo
	{
		public int startCharIdx;
	}

	public sealed class TextGenerator
	{
		private readonly List<UILineInfo> m_lines = new List<UILineInfo>();

		/// The lines of the last Populate (a List, as in Unity).
		public IList<UILineInfo> lines => m_lines;

		public int lineCount => m_lines.Count;

		public bool Populate(string str, TextGenerationSettings settings)
		{
			m_lines.Clear();
			int fontSize = settings.fontSize > 0 ? settings.fontSize : 14;
			float charWidth = fontSize * 0.5f;
			float width = settings.generationExtents.x;
			int perLine = width > 0f && width < float.MaxValue ? System.Math.Max(1, (int)(width / charWidth)) : int.MaxValue;
			string text = str ?? string.Empty;
			int start = 0;
			while (true)
			{
				m_lines.Add(new UILineInfo { startCharIdx = start });
				int newline = text.IndexOf('\n', start);
				int end = newline >= 0 ? newline : text.Length;
				if (end - start > perLine)
				{
					int cut = text.LastIndexOf(' ', start + perLine, perLine);
					start = cut > start ? cut + 1 : start + perLine;
					continue;
				}
				if (newline < 0)
				{
					break;
				}
				start = newline + 1;
			}
			return true;
		}

		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			Populate(str, settings);
			int fontSize = settings.fontSize > 0 ? settings.fontSize : 14;
			return m_lines.Count * fontSize;
		}
	}
}

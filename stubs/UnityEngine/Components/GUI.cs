// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUILayoutOption,
// GUISkin and GUIStyle. Nothing is drawn and nothing is clicked: buttons return false, text fields
// return the text they were given, scroll views stay where they are; styles keep their settings.
using System.Collections.Generic;
namespace UnityEngine
{
	public sealed class GUI
	{
		private static GUISkin s_skin;

		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;

		public static GUISkin skin
		{
			get
			{
				if (s_skin == null)
				{
					s_skin = new GUISkin();
				}
				return s_skin;
			}
			set { s_skin = value; }
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static string TextField(Rect position, string text)
		{
			return text;
		}

		public static void BeginGroup(Rect position)
		{
		}

		public static void EndGroup()
		{
		}
	}

	public sealed class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return false;
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return text;
		}

		public static void Space(float pixels)
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		private readonly Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>();

		public GUIStyle box { get; set; } = new GUIStyle("box");
		public GUIStyle label { get; set; } = new GUIStyle("label");
		public GUIStyle button { get; set; } = new GUIStyle("button");
		public GUIStyle textField { get; set; } = new GUIStyle("textfield");

		/// The style of that name, made on first request.
		public GUIStyle FindStyle(string styleName)
		{
			GUIStyle style;
			if (!m_styles.TryGetValue(styleName, out style))
			{
				style = new GUIStyle(styleName);
				m_styles[styleName] = style;
			}
			return style;
		}
	}

	public sealed class GUIStyle
	{
		/// A style named like a skin's built-in style; it starts with default settings.
		public GUIStyle(string styleName)
		{
		}

		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public RectOffset padding { get; set; } = new RectOffset();
	}
}

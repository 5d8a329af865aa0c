// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUILayoutOption,
// GUISkin and GUIStyle. Nothing is drawn: text fields return the text they were given, scroll views stay where they
// are; styles keep their settings. A button is clicked by a caller: GUI.Press(label) presses the button of that label
// on the next OnGUI pass of the frame loop (once, and only while GUI.enabled), as a click would; other buttons return
// false. A caller types into a text field with GUI.Type(shown, typed): on the next pass the first text field showing
// that text returns the typed text instead.
using System.Collections.Generic;
namespace UnityEngine
{
	public sealed class GUI
	{
		private static GUISkin s_skin;
		private static readonly List<string> s_toPress = new List<string>();
		private static readonly List<string> s_pressing = new List<string>();
		private static readonly List<KeyValuePair<string, string>> s_toType = new List<KeyValuePair<string, string>>();
		private static readonly List<KeyValuePair<string, string>> s_typing = new List<KeyValuePair<string, string>>();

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
			return Pressed(text);
		}

		/// <summary>Stand-in only: the button of that label is pressed on the next OnGUI pass.</summary>
		public static void Press(string text)
		{
			s_toPress.Add(text);
		}

		/// <summary>True once for a label pressed before this pass, while the GUI is enabled.</summary>
		internal static bool Pressed(string text)
		{
			return enabled && s_pressing.Remove(text);
		}

		/// <summary>Stand-in only: the first text field showing that text gets the typed text on the next OnGUI pass.</summary>
		public static void Type(string shown, string typed)
		{
			s_toType.Add(new KeyValuePair<string, string>(shown, typed));
		}

		/// <summary>What a text field showing that text returns in this pass.</summary>
		internal static string Typed(string text)
		{
			int i = s_typing.FindIndex(t => t.Key == text);
			if (!enabled || i < 0)
			{
				return text;
			}
			string typed = s_typing[i].Value;
			s_typing.RemoveAt(i);
			return typed;
		}

		/// <summary>The frame loop's OnGUI pass begins: the presses and typing made so far are this pass's.</summary>
		internal static void BeginPass()
		{
			s_pressing.AddRange(s_toPress);
			s_toPress.Clear();
			s_typing.AddRange(s_toType);
			s_toType.Clear();
		}

		/// <summary>The pass ends: a press or typing no control took is dropped, as a click on nothing.</summary>
		internal static void EndPass()
		{
			s_pressing.Clear();
			s_typing.Clear();
		}

		public static string TextField(Rect position, string text)
		{
			return Typed(text);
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
			return GUI.Pressed(text);
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Pressed(text);
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return GUI.Typed(text);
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
